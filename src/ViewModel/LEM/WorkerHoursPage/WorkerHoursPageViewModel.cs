/*
 * Edits overtime and double time for one worker-hours record, whose id is taken from the
 * navigation bucket on loading. WorkerHoursChanged loads the record, sets standard time, turns
 * overtime and double time into slider positions and TimeSpans, and shows the person's name. It
 * then subscribes OnChanged. From then on, any property change outside read-only mode marks the
 * page dirty, and slider moves recompute the TimeSpans. DoneCommand writes both values back and,
 * if the save succeeds, clears the dirty mark and goes back. The back button asks for confirmation
 * while dirty.
 */
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.DataAccess;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.ViewModel.LEM.WorkerHoursPage;

public class WorkerHoursPageViewModel : PageViewModel
{
    #region Fields

    /// <summary>
    /// Set by OnChanged on any property change after loading, not just slider moves, and cleared
    /// only by a successful save.
    /// </summary>
    private bool _isDirty;

    private readonly ILemTimeSliderHelper _lemTimeSliderHelper;
    private readonly IPersonManager _personManager;

    private ICommand _doneCommand;
    private WorkerHoursModel _workerHours;
    private decimal _standardTime;
    private string _fullName;
    private int _overTimeForSlider;
    private int _doubleTimeForSlider;

    #endregion

    #region Constructors

    public WorkerHoursPageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        IPersonManager personManager,
        IOperationHelper operation,
        ITranslationService translationService,
        ILemTimeSliderHelper lemTimeSliderHelper)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager,translationService,operation)
    {
        _lemTimeSliderHelper = lemTimeSliderHelper;
        _personManager = personManager;
        _isDirty = false;
    }

    #endregion

    #region Properties

    public decimal StandardTime
    {
        get => _standardTime;
        set => SetProperty(ref _standardTime, value);
    }

    public TimeSpan Overtime { get; set; }

    public TimeSpan DoubleTime { get; set; }

    public int OvertimeForSlider
    {
        get => _overTimeForSlider;
        set
        {
            SetProperty(ref _overTimeForSlider, value);
            // Overtime has no notifying setter, so its change is announced here after OnChanged
            // has recomputed it.
            OnPropertyChanged(nameof(Overtime));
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

    public int SliderMax => _lemTimeSliderHelper.GetCalculatedSliderMax();

    public string FullName
    {
        get => _fullName;
        set => SetProperty(ref _fullName, value);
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
        
        // The record id is read from the navigation bucket entry stored under WorkerHoursId for
        // this page.
        var workerHoursId = NavigationService.TakeFromBucket<string>(BucketItem.WorkerHoursId, this);

        await WorkerHoursChanged(workerHoursId);

        await Task.CompletedTask;

        _loggerManager.End("2290702");
    }

    public override void OnDisappearing()
    {
        _loggerManager.Start();
        
        // Removes the handler that WorkerHoursChanged added.
        PropertyChanged -= OnChanged;

        base.OnDisappearing();

        _loggerManager.End("5871018");
    }
    #endregion

    #region Methods

    private async Task WorkerHoursChanged(string workerHoursId)
    {
        _loggerManager.Start();
        
        _workerHours = await _personManager.GetHours(workerHoursId);

        StandardTime = _workerHours.StandardHours;

        var overTimeForSlider = _lemTimeSliderHelper.CalculateTimeForSlider(_workerHours.Overtime);
        var doubleTimeForSlider = _lemTimeSliderHelper.CalculateTimeForSlider(_workerHours.DoubleTime);

        // Converting to a slider position and back makes Overtime the time the slider position
        // stands for, not the raw stored hours.
        Overtime = _lemTimeSliderHelper.CalculateTime(overTimeForSlider);
        DoubleTime = _lemTimeSliderHelper.CalculateTime(doubleTimeForSlider);

        OvertimeForSlider = overTimeForSlider;
        DoubleTimeForSlider = doubleTimeForSlider;

        var person = await _personManager.GetByWorkerHoursId(_workerHours.Id);
        // Shown as last name, a space, then first name.
        FullName = person.LastName + " " + person.FirstName;

        // Subscribed only after the initial assignments, so loading does not set _isDirty.
        PropertyChanged += OnChanged;

        _loggerManager.End("8560789");
    }

    private async Task DoneAsync()
    {
        _loggerManager.Start();
        
        // Both values are written every time, whichever slider moved; for example 2 h 15 min is
        // stored as 2.25m.
        _workerHours.Overtime = (decimal)Overtime.TotalHours;
        _workerHours.DoubleTime = (decimal)DoubleTime.TotalHours;

        // When the save returns false the page stays open and still counts as dirty.
        if (await _personManager.SaveHours(_workerHours))
        {
            // Cleared before OnBackButton so leaving after a save asks no confirmation.
            _isDirty = false;
            await OnBackButton();
        }

        _loggerManager.End("3961650");
    }

    private void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // In read-only mode changes never mark the page dirty, but sliders still update the
        // TimeSpans.
        if (this.PageMode != PageMode.ReadOnly)
            _isDirty = true;

        if (e.PropertyName == nameof(OvertimeForSlider))
        {
            Overtime = _lemTimeSliderHelper.CalculateTime(OvertimeForSlider);
        }

        if (e.PropertyName == nameof(DoubleTimeForSlider))
        {
            DoubleTime = _lemTimeSliderHelper.CalculateTime(DoubleTimeForSlider);
        }
    }

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        
        if (_isDirty)
        {
            var confirm = await this.PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkerHoursPage_Message_Back_Confirmation"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkerHoursPage_Message_Back_GoBackAndLooseChanges"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkerHoursPage_Message_Back_OK"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkerHoursPage_Message_Back_Cancel"));

            // Cancelling the confirmation keeps the user on the page with the changes intact.
            if (confirm)
                await base.OnBackButton();
        }
        else
        {
            await base.OnBackButton();
        }

        _loggerManager.End("4094821");
    }

    #endregion
}
