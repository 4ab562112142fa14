/*
 * Declares conversions among a decimal time, an int slider value and a TimeSpan, plus queries for
 * the slider maximum and visibility.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface ILemTimeSliderHelper
{
    TimeSpan CalculateTime(int timeForSlider);
    int CalculateTimeForSlider(decimal time);
    int GetCalculatedSliderMax();

    bool IsSliderVisible();
}
