/*
 * Checks whether a standard time is an exact multiple of a slider step that is passed as text.
 */
using System;
using System.Globalization;
using SkiaSharp;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;
using ZalreTia.ViewModel.LEM.WorkPackagesPage;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage.Logic
{
    public class WorkPackagesPageViewLogic: IWorkPackagesPageViewLogic
    {
        public bool IsTimeDividedEntirelyBySliderStep(double standardTime, string sliderStep)
        {
            // AllowDecimalPoint permits no sign, whitespace or thousands separators, so "-0.5" or
            // " 0.5" fails to parse and throws.
            if (Double.TryParse(sliderStep, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var sliderStepDouble))
            {
                // Takes the remainder of |time| over |step| and compares it to zero with no
                // tolerance; 7.5 with "0.5" gives 7.5 - 0.5 * 15 = 0 and returns true, while 7.6
                // leaves about 0.1 and returns false.
                return ((Math.Abs(standardTime) - Math.Abs(sliderStepDouble) * Math.Floor((Math.Abs(standardTime)) / (Math.Abs(sliderStepDouble)))) * Math.Sign(standardTime)).Equals(0);
            }
            else
            {
                throw new ArgumentException("WorkPackagesPageViewLogic.IsTimeDividedEntirelyBySliderStep: parameter sliderStep must contain positive double value, actual value: " + sliderStep);
            }
        }
    }
}
