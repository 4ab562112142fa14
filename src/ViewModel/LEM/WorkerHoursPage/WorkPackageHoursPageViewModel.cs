/*
 * Edits overtime and double time for every worker's hours record on the current work package at
 * once. OnLoading takes the most frequent standard, overtime and double-time values across those
 * records and turns overtime and double time into slider positions and TimeSpans. It also loads
 * scaffold and work type labels. Only after these initial assignments does it subscribe OnChanged,
 * so later slider moves recompute the TimeSpan and set the matching dirty flag; OnDisappearing
 * unsubscribes. DoneCommand writes just the dirty values into each record and saves it, or shows a
 * nothing-changed message, then goes back. OnBackButton asks for confirmation while either flag is
 * set.
 */
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using System;
using ZalreTia.DataAccess;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.LEM.WorkerHoursPage;

public class WorkPackageHoursPageViewModel : PageViewModel
{
    #region Fields

    private readonly IWorkPackageManager _workPackageManager;
    private readonly IPersonManager _personManager;
    private readonly IScaffoldDataService _scaffoldDataService;
    private readonly ILemTimeSliderHelper _lemTimeSliderHelper;

    private ICommand _doneCommand;
    private WorkPackageModel _workPackage;
    private decimal _standardTime;
    private int _overTimeForSlider;
    private int _doubleTimeForSlider;
    private string _workType;
    private string _scaffold;
    /// <summary>
    /// Set by OnChanged when its slider moves after loading; DoneAsync uses it to decide which
    /// field to write.
    /// </summary>
    private bool _overtimeIsDirty;
    private bool _doubleTimeIsDirty;

    #endregion

    #region Constructors

    public WorkPackageHoursPageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        IOperationHelper operation,
        IWorkPackageManager workPackageManager,
        IPersonManager personManager,
        ITranslationService translationService,
        IScaffoldDataService scaffoldDataService,
        ILemTimeSliderHelper lemTimeSliderHelper)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager,translationService,operation)
    {
        _workPackageManager = workPackageManager;
        _personManager = personManager;
        _scaffoldDataService = scaffoldDataService;
        _lemTimeSliderHelper = lemTimeSliderHelper;
        OvertimeIsDirty = false;
        DoubleTimeIsDirty = false;
    }

    #endregion

    #region Properties

    public decimal StandardTime
    {
        get => _standardTime;
        set => SetProperty(ref _standardTime, value);
    }

    /// <summary>
    /// Has no notifying setter; its change is announced from OverTimeForSlider after OnChanged has
    /// recomputed it.
    /// </summary>
    public TimeSpan OverTime { get; set; }

    public TimeSpan DoubleTime { get; set; }

    public int OverTimeForSlider
    {
        get => _overTimeForSlider;
        set
        {
            SetProperty(ref _overTimeForSlider, value);
            // Raised after SetProperty, where OnChanged sets OverTime from the new position, so
            // bindings read the updated time.
            OnPropertyChanged(nameof(OverTime));
        }
    }

    public int DoubleTimeForSlider
    {
        get => _doubleTimeForSlider;
        set
        {
            SetProperty(ref _doubleTimeForSlider, value);
            OnPropertyChanged(nameof(DoubleTime));
        }
    }

    /// <summary>
    /// Upper bound for both sliders, taken from the helper on every read.
    /// </summary>
    public int SliderMax => _lemTimeSliderHelper.GetCalculatedSliderMax();

    public string WorkType
    {
        get => _workType;
        set => SetProperty(ref _workType, value);
    }

    public string Scaffold
    {
        get => _scaffold;
        set => SetProperty(ref _scaffold, value);
    }

    public bool DoubleTimeIsDirty
    {
        get => _doubleTimeIsDirty;
        set => SetProperty(ref _doubleTimeIsDirty, value);
    }

    public bool OvertimeIsDirty
    {
        get => _overtimeIsDirty;
        set => SetProperty(ref _overtimeIsDirty, value);
    }

    #endregion

    #region Commands

    public ICommand DoneCommand
    {
        get => _doneCommand ?? (_doneCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(DoneAsync)));
    }

    #endregion

    #region Overrides

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        
        _workPackage = await this._workPackageManager.GetCurrent(); // Current WorkPackage

        var list = await _personManager.GetAllHoursByWorkPackage(_workPackage.Id);

        // Gets value witch occurs most frequently
        var standardTime = GetMostFreaquentValue(list.Select(x => x.StandardHours).ToList());
        // An empty record list yields 0 for each of the three values.
        var overTime = GetMostFreaquentValue(list.Select(x => x.Overtime).ToList());
        var doubleTime = GetMostFreaquentValue(list.Select(x => x.DoubleTime).ToList());

        // Converting hours to a slider position and back gives OverTime the time that position
        // stands for, not the raw stored hours.
        var overTimeForSlider = _lemTimeSliderHelper.CalculateTimeForSlider(overTime);
        var doubleTimeForSlider = _lemTimeSliderHelper.CalculateTimeForSlider(doubleTime);

        StandardTime = standardTime;
        OverTime = _lemTimeSliderHelper.CalculateTime(overTimeForSlider);
        DoubleTime = _lemTimeSliderHelper.CalculateTime(doubleTimeForSlider);
        // These assignments run before OnChanged is subscribed, so loading never marks either
        // value dirty.
        OverTimeForSlider = overTimeForSlider;
        DoubleTimeForSlider = doubleTimeForSlider;

        if (_workPackage?.ScaffoldId != null)
            this.Scaffold = (await _scaffoldDataService.Get(_workPackage.ScaffoldId)).Label;

        if (_workPackage?.WorkTypeId != null)
            this.WorkType = (await _workPackageManager.GetWorkType(_workPackage.WorkTypeId)).Label;

        await base.OnLoading();

        // Each OnLoading adds the handler and OnDisappearing removes it, so the two must stay
        // paired.
        PropertyChanged += OnChanged;

        _loggerManager.End("5980920");
    }

    public override void OnDisappearing()
    {
        _loggerManager.Start();
        
        PropertyChanged -= OnChanged;

        base.OnDisappearing();

        _loggerManager.End("1337972");
    }

    #endregion

    #region Methods

    private async Task DoneAsync()
    {
        _loggerManager.Start();
        // Only save if there is a time change
        if (DoubleTimeIsDirty || OvertimeIsDirty)
        {
            // Records are reloaded, and each gets the same new value; a field that is not dirty
            // keeps each worker's own stored value, and StandardHours is never written.
            var list = await _personManager.GetAllHoursByWorkPackage(_workPackage.Id);

            foreach (var workPackageHours in list)
            {
                if (OvertimeIsDirty)
                {
                    // For example 1 h 30 min gives TotalHours 1.5, stored as 1.5m.
                    workPackageHours.Overtime = (decimal)OverTime.TotalHours;
                }
                if (DoubleTimeIsDirty)
                {
                    workPackageHours.DoubleTime = (decimal)DoubleTime.TotalHours;
                }

                await _personManager.SaveHours(workPackageHours);
            }
        }
        else
        {
            await this.PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Save_Information"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Save_NothingChanged"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Save_OK"));
        }

        // Navigates back directly in both branches, bypassing OnBackButton, so no confirmation
        // appears even if dirty flags are still set.
        await this.NavigationService.NavigateBackAsync(true);

        _loggerManager.End("6073217");
    }

    /// <summary>
    /// Reacts only to the two slider properties; setting a dirty flag here raises PropertyChanged
    /// again and re-enters this handler, which then matches neither name.
    /// </summary>
    private void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(OverTimeForSlider))
        {
            OverTime = _lemTimeSliderHelper.CalculateTime(OverTimeForSlider);
            OvertimeIsDirty = true;
        }

        if (e.PropertyName == nameof(DoubleTimeForSlider))
        {
            DoubleTime = _lemTimeSliderHelper.CalculateTime(DoubleTimeForSlider);
            DoubleTimeIsDirty = true;
        }
    }

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        
        if (OvertimeIsDirty || DoubleTimeIsDirty)
        {
            var confirm = await this.PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Back_Confirmation"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Back_GoBackAndLooseChanges"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Back_OK"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageHoursPage_Message_Back_Cancel"));

            // Cancelling the confirmation keeps the user on the page with the changes intact.
            if (confirm)
                await base.OnBackButton();
        }
        else
        {
            await base.OnBackButton();
        }

        _loggerManager.End("5983079");
    }

    /// <summary>
    /// Groups equal values and takes the group with the highest count; GroupBy keeps
    /// first-appearance order and the sort is stable, so a tie goes to the value seen first, e.g.
    /// 8, 8, 10, 10, 7 gives 8, and an empty list gives 0.
    /// </summary>
    private decimal GetMostFreaquentValue(List<decimal> values)
    {
        var mostCommonValue = values.GroupBy(i => i).OrderByDescending(i => i.Count()).Take(1).Select(i => i.Key).ToList();

        if (mostCommonValue.Any())
            return mostCommonValue.First();
        else 
            return 0.0m;
    }

    #endregion
}
