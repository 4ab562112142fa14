/*
 * Appends an empty action to the shared slider handler mapper under one key, so the mapping leaves
 * every slider unchanged.
 */
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace ZalreTia.Platforms.Android.HandlersCustomization
{
    public static class Slider
    {
        public static void Register() =>
            SliderHandler.Mapper.AppendToMapping<ISlider, ISliderHandler>("MyCustomization", (handler, view) =>
            {
            });
    }
}
