/*
 * Edits the weather text and the optional temperature of the LEM held by the parent time-recording
 * page model, and saves each change right away. OnLoading copies the LEM's values and the
 * jobsite's temperature unit into bindable properties while its own change handler is detached,
 * then attaches it again. After that, any change to the temperature, its enabled flag or the
 * weather text starts a save and marks the LEM dirty. Picking a weather appends its translated
 * name to the text and briefly highlights that weather before resetting it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.LEM.WeatherPage
{
    public class WeatherPageViewModel : ViewModelBase, IWeatherPageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ICommandFactory _commandFactory;
        private readonly ILemManager _lemManager;
        private readonly IOperationHelper _operation;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly ITranslationService _translationService;
        private readonly IUnitConversionHelper _conversionHelper;
        private ICommand _changeWeatherCommand;
        private ICommand _clearWeatherCommand;
        private ICommand _switchTemperatureCommand;

        private Weather _weather;
        private double _temperature;
        private bool _temperatureEnabled;
        private string _weatherString;
        private char _temperatureUnit;

        /// <summary>
        /// Parent page model, assigned in OnLoading and read by the load, the save and the change
        /// handler.
        /// </summary>
        private TimeRecordingTabPageViewModel _timeRecordingTabPageViewModel;

        public WeatherPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, ILemManager lemManager, ILoggerManager loggerManager, IOperationHelper operation, IJobsiteManager jobsiteManager, ITranslationService translationService, IUnitConversionHelper conversionHelper) : base(loggerManager)
        {
            _navigationService = navigationService;
            _commandFactory = commandFactory;
            _lemManager = lemManager;
            _operation = operation;
            _jobsiteManager = jobsiteManager;
            _translationService = translationService;
            _conversionHelper = conversionHelper;
        }

        #region Commands

        public ICommand ChangeWeatherCommand
        {
            get { return _changeWeatherCommand ?? (_changeWeatherCommand = _commandFactory.CreateCommand<Weather>(newWeather => _operation.UserAction(() =>
            {
                Weather = newWeather;
                // Adds a comma only when text already exists. Empty text plus Rain gives just
                // Rain's translated description, while "Sunny" plus Rain gives "Sunny, " followed
                // by that description.
                WeatherString = WeatherString + (string.IsNullOrWhiteSpace(WeatherString) ? "" : ", ") + _translationService.GetText(newWeather.GetDescription());

                // Weather is not among the properties that trigger a save, so this value only
                // drives the highlight.
                ResetIconHighlightTimeout();
            }))); }
        }

        public ICommand ClearWeatherCommand
        {
            get { return _clearWeatherCommand ?? (_clearWeatherCommand = _commandFactory.CreateCommand(() => _operation.UserAction(() =>
            {
                WeatherString = string.Empty;
            }))); }
        }

        public ICommand SwitchTemperatureCommand
        {
            get { return _switchTemperatureCommand ?? (_switchTemperatureCommand = _commandFactory.CreateCommand(() => _operation.UserAction(() =>
            {
                // Toggling triggers a save through OnPropertyChanged, the same as any other edit.
                TemperatureEnabled = !TemperatureEnabled;
            }))); }
        }

        #endregion Commands

        #region Public Properties

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        public bool TemperatureEnabled
        {
            get => _temperatureEnabled;
            set => SetProperty(ref _temperatureEnabled, value);
        }

        public Weather Weather
        {
            get => _weather;
            set => SetProperty(ref _weather, value);
        }

        public string WeatherString
        {
            get => _weatherString;
            set => SetProperty(ref _weatherString, value);
        }

        public char TemperatureUnit
        {
            get => _temperatureUnit;
            set => SetProperty(ref _temperatureUnit, value);
        }

        #endregion Public Properties

        #region Public Methods

        public async Task OnLoading(TimeRecordingTabPageViewModel timeRecordingTabPageViewModel)
        {
            _loggerManager.Start();

            _timeRecordingTabPageViewModel = timeRecordingTabPageViewModel;

            // Detaching first stops the values that LoadPage assigns from starting saves and
            // marking the LEM dirty. Removing the handler before adding it back also keeps
            // repeated OnLoading calls from subscribing it twice.
            PropertyChanged -= OnPropertyChanged;
            await LoadPage();
            PropertyChanged += OnPropertyChanged;

            _loggerManager.End();
        }

        #endregion Public Methods

        #region Protected Methods

        protected async Task LoadPage()
        {
            _loggerManager.Start();

            var jobsite = await _jobsiteManager.GetCurrentJobsite();

            // A null temperature on the LEM means the temperature is switched off, and the value
            // field then shows 0.
            TemperatureEnabled = _timeRecordingTabPageViewModel.Lem.Temperature != null;
            Temperature = _timeRecordingTabPageViewModel.Lem.Temperature ?? 0;
            WeatherString = _timeRecordingTabPageViewModel.Lem.Weather;
            TemperatureUnit = _conversionHelper.GetTemperatureUnitName(jobsite.TemperatureUnitType);

            _loggerManager.End();
        }

        #endregion Protected Methods

        #region Private Methods

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Temperature):
                case nameof(TemperatureEnabled):
                case nameof(WeatherString):
                    // The save is started without being awaited, so the dirty flag is set at once.
                    // This happens even when SavePage writes nothing because the page is
                    // read-only.
                    _operation.ExecAsync(SavePage);
                    _timeRecordingTabPageViewModel.LemManager.IsLemDirty = true;
                    break;
            }
        }

        private async Task SavePage()
        {
            _loggerManager.Start();

            if (_timeRecordingTabPageViewModel.PageMode != PageMode.ReadOnly && _timeRecordingTabPageViewModel.Lem != null)
            {
                // The cast to int truncates toward zero: 21.7 is stored as 21 and -3.9 as -3. A
                // disabled temperature is stored as null, which LoadPage reads back as switched
                // off.
                _timeRecordingTabPageViewModel.Lem.Temperature = TemperatureEnabled ? (int)Temperature : null;
                _timeRecordingTabPageViewModel.Lem.Weather = WeatherString;

                await _lemManager.Save(_timeRecordingTabPageViewModel.Lem);
            }

            _loggerManager.End();
        }

        private void ResetIconHighlightTimeout()
        {
            // The timer callback, given a 100 ms interval, sets Weather back to NotSet to clear
            // the highlight and then cancels the token passed to the timer. Each call creates its
            // own source.
            var source = new CancellationTokenSource();
            var cancellationToken = source.Token;
            Task.Factory.StartTimer(() =>
            {
                Weather = Weather.NotSet;
                source.Cancel();
            }, cancellationToken, TimeSpan.FromMilliseconds(100));
        }
        #endregion Private Methods
    }
}
