/*
 * State of a single-line text field, holding the entered text.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class EntryDto : AbstractBaseDto
    {
        public string Text { get; set; }
    }
}
