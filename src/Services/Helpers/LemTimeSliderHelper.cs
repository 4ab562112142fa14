/*
 * Converts between hours and integer slider positions, where one position is one step of the
 * jobsite's TimeStepInterval minutes, and reads whether the slider should be shown. Each
 * conversion uses the steps-per-hour factor from GetCalculatedFactorForSliderStep, read fresh from
 * the jobsite on every call.
 */
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Services.Helpers
{
    public class LemTimeSliderHelper : ILemTimeSliderHelper
    {
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;

        public LemTimeSliderHelper(IAppSettingsHelper appSettingsHelper, IConstService consts, IAppDataContainer data)
        {
            _appSettingsHelper = appSettingsHelper;
            _consts = consts;
            _data = data;
        }

        public TimeSpan CalculateTime(int timeForSlider)
        {
            // With a 15-minute interval the factor is 4, so slider value 10 becomes 2.5 hours
            // before conversion.
            return ((decimal)timeForSlider / GetCalculatedFactorForSliderStep()).ToTimeSpan();
        }

        public int CalculateTimeForSlider(decimal time)
        {
            // Convert.ToInt32 rounds to the nearest integer with halves to even: 2.5 hours at
            // factor 4 gives 10.
            return Convert.ToInt32(time * GetCalculatedFactorForSliderStep());
        }

        public int GetCalculatedSliderMax()
        {
            var stepsPerHour = GetCalculatedFactorForSliderStep();

            return _consts.TIME_RECORDING_TIME_MAX * stepsPerHour;
        }

        public bool IsSliderVisible()
        {
            // A missing or empty setting reads as "true"; text other than true or false, in any
            // case, makes bool.Parse throw.
            var isVisible = bool.Parse(_appSettingsHelper.GetAppSettingOrDefault(
                                           _consts.AppSettings.TIME_RECORDING_IS_SLIDER_VISIBLE, "true"
                                           )
                                      );

            return isVisible;
        }

        private int GetCalculatedFactorForSliderStep()
        {
            const int minutesInHour = 60;

            // A null interval falls back to one step per hour.
            // Intervals that do not divide 60 are truncated; for example, 25 min gives factor 2.
            var timeStepInterval = _data.Jobsite.TimeStepInterval ?? minutesInHour;

            // An interval of 0 throws DivideByZeroException here; one above 60 yields factor 0,
            // which makes CalculateTime divide by zero.
            return minutesInHour / timeStepInterval;
        }
    }
}
