/*
 * Edits the team, date, shift and notes of the LEM held by a TimeRecordingTabPageViewModel, and
 * saves each change back to that record. OnLoading must run first: it fills the properties from
 * the LEM and its managers while this class's own change handler is detached, then attaches it.
 * After that, any change to SelectedTeam, Date, IsNightShift or Notes marks the LEM dirty and runs
 * SavePage. Changing the team while work packages exist asks the user to confirm and deletes them.
 * Choosing a date outside the window from seven days ago to today also asks for confirmation, and
 * reverts the date if the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.LEM.MetadataPage
{
	public class MetadataPageViewModel : ViewModelBase, IMetadataPageViewModel
	{
		readonly IAppSettingsHelper _appSettingsHelper;
		readonly IConstService _constService;
		readonly IOperationHelper _operation;
		readonly ITranslationService _translationService;
		readonly ICommandFactory _commandFactory;
		readonly IPopupHelper _popupHelper;
		readonly IUserManager _userManager;
		readonly IDataRetentionHelper _dataRetention;

		ICommand _shiftSelectCommand;
		ICommand _dateSelectedCommand;

		PairViewModel _selectedTeam;
		ObservableCollection<PairViewModel> _teams;

		DateTime _date;
		DateTime _minimumDate;
		DateTime _maximumDate;
		/// <summary>
		/// Last accepted date, restored by DateSelectedCommand when the user cancels.
		/// </summary>
		DateTime _previousDate;

		string _notes;

		bool _isNightShift;
		bool _isDateReadOnly;

		TimeRecordingTabPageViewModel _timeRecordingTabPageViewModel;

		/// <summary>
		/// Filled in LoadPage; a non-empty list makes team changes need confirmation and makes the
		/// date read-only.
		/// </summary>
		List<WorkPackageModel> _workPackages { get; set; }

		public MetadataPageViewModel(
			IAppSettingsHelper appSettingsHelper,
			IConstService constService,
			IOperationHelper operation,
			ITranslationService translationService,
			ICommandFactory commandFactory,
			IPopupHelper popupHelper,
			IUserManager userManager,
			ILoggerManager loggerManager,
			IDataRetentionHelper dataRetention) : base(loggerManager)
		{
			_appSettingsHelper = appSettingsHelper;
			_constService = constService;
			_operation = operation;
			_translationService = translationService;
			_commandFactory = commandFactory;
			_popupHelper = popupHelper;
			_userManager = userManager;
			_loggerManager = loggerManager;
			_dataRetention = dataRetention;
		}

		public string Notes
		{
			get => _notes;
			set => SetProperty(ref _notes, value);
		}

		public bool IsNightShift
		{
			get => _isNightShift;
			set
			{
				SetProperty(ref _isNightShift, value);
				// IsDayShift is derived from this value, so its change must be raised as well.
				OnPropertyChanged(nameof(IsDayShift));
			}
		}

		public bool IsDayShift => !IsNightShift;

		public DateTime Date
		{
			get => _date;
			set
			{
				// The default DateTime.MinValue becomes the current time, and this path skips the
				// clamp below.
				if (value == DateTime.MinValue)
				{
					SetProperty(ref _date, DateTime.Now);
					return;
				}

				// Clamps to the allowed range, e.g. with MaximumDate set to tomorrow, a value
				// three days ahead is stored as tomorrow.
				DateTime date = value < MinimumDate ? MinimumDate : value > MaximumDate ? MaximumDate : value;

				SetProperty(ref _date, date);
			}
		}

		public bool IsDateReadOnly
		{
			get => _isDateReadOnly;
			set => SetProperty(ref _isDateReadOnly, value);
		}

		public DateTime MinimumDate
		{
			get => _minimumDate;
			set
			{
				SetProperty(ref _minimumDate, value);
				// Re-raises Date so bound pickers refresh against the new bound; the stored _date
				// is not re-clamped here.
				OnPropertyChanged(nameof(Date));
			}
		}

		public DateTime MaximumDate
		{
			get => _maximumDate;
			set
			{
				SetProperty(ref _maximumDate, value);
				OnPropertyChanged(nameof(Date));
			}
		}

		public PairViewModel SelectedTeam
		{
			get => _selectedTeam;
			set
			{
				// The value is applied inside ExecAsync, so the setter may return before the field
				// changes; null is ignored.
				_operation.ExecAsync(async () =>
				{
					if (value == null)
					{
						return;
					}

					// While another operation is busy, the value is stored directly without any
					// confirmation.
					if (_operation.IsBusy)
					{
						SetProperty(ref _selectedTeam, value);
						return;
					}

					// Check if the work packages list is not empty, If it's not empty, There are instances in Work Packages
					if (_workPackages is not null && _workPackages.Any())
					{
						// Confirmation and deletion only happen when the team Id actually differs.
						if (_selectedTeam?.Id != value?.Id)
						{
							await ShowConfirmBeforeChangingTeamAndDeletingWorkPackagesAsync(value);
							// The above method will manage the change/delete operation
							return;
						}
					}
					SetProperty(ref _selectedTeam, value);
				});
			}
		}

		public ObservableCollection<PairViewModel> Teams
		{
			get => _teams;
			set => SetProperty(ref _teams, value);
		}

		public ICommand ShiftSelectCommand => _shiftSelectCommand ?? (_shiftSelectCommand = _commandFactory.CreateCommand(() => _operation.UserAction(OnShiftSelect)));

		public ICommand DateSelectedCommand => _dateSelectedCommand ?? (_dateSelectedCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
		{
			bool isAllowed = true;
			// Compares Date.Date here, but the early check below compares the full Date with
			// midnight, so exactly seven days ago at 10:00 gets no prompt.
			if (Date.Date > DateTime.Today)
			{
				isAllowed = await _popupHelper.ShowConfirmAsync(
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"),
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooLate_Message"),
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_OK"),
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
			}
			else if (Date < DateTime.Today.AddDays(-7))
			{
				isAllowed = await _popupHelper.ShowConfirmAsync(
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"),
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooEarly_Message"),
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_OK"),
					_translationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
			}

			if (!isAllowed)
			{
				// Goes through the Date setter, so the restored value is clamped and raises a
				// change that triggers a save.
				Date = _previousDate;
			}

			// Whatever date stands now becomes the baseline for the next revert.
			_previousDate = Date;

		})));

		/// <summary>
		/// Entry point; must be called before any edits so that _timeRecordingTabPageViewModel is
		/// set.
		/// </summary>
		public async Task OnLoading(TimeRecordingTabPageViewModel timeRecordingTabPageViewModel)
		{
			_loggerManager.Start();

			_timeRecordingTabPageViewModel = timeRecordingTabPageViewModel;

			// Detaching first keeps LoadPage's assignments from marking the LEM dirty and saving
			// it, and prevents a second subscription if OnLoading runs again.
			PropertyChanged -= OnPropertyChanged;

			await LoadPage();

			PropertyChanged += OnPropertyChanged;

			_loggerManager.End("5628484");
		}

		protected async Task LoadPage()
		{
			_loggerManager.Start();

			// Bounds are set before Date is assigned below, so the loaded date is clamped against
			// them.
			MaximumDate = DateTime.Now.AddDays(1);
			MinimumDate = await _dataRetention.GetDataRetentionDate();
			_loggerManager.InvestigationTempInfo("Bug #49019 _personManager:" + (_timeRecordingTabPageViewModel.PersonManager == null).ToString());
			_loggerManager.InvestigationTempInfo("Bug #49019 _userManager.CurrentUser:" + (_userManager.CurrentUser == null).ToString());
			_loggerManager.InvestigationTempInfo("Bug #49019 _lem:" + (_timeRecordingTabPageViewModel.Lem == null).ToString());

			// Requires Lem to be non-null, as do the team lookup and the assignments below.
			_workPackages = await _timeRecordingTabPageViewModel.WorkPackageManager.GetAll(_timeRecordingTabPageViewModel.Lem.Id);

			var teamModelList = await _timeRecordingTabPageViewModel.PersonManager.GetTeamList(_userManager.CurrentUser.PersonId, _timeRecordingTabPageViewModel.Lem.IsLocalOnly);

			Teams = new ObservableCollection<PairViewModel>(teamModelList.Select(x => new PairViewModel
			{
				Id = x.Id,
				Label = x.Label,
				IsDeleted = x.IsDeleted,
			}));

			// Falls back to an empty PairViewModel when the LEM's team is not in the list.
			SelectedTeam = Teams.FirstOrDefault(x => x.Id == _timeRecordingTabPageViewModel.Lem.TeamId) ?? new PairViewModel();

			Notes = _timeRecordingTabPageViewModel.Lem.Comments;
			IsNightShift = _timeRecordingTabPageViewModel.Lem.NightShift;
			Date = DateTime.Parse(_timeRecordingTabPageViewModel.Lem.Date);
			// The date is locked in read-only mode or once any work package exists.
			IsDateReadOnly = _timeRecordingTabPageViewModel.PageMode == Enums.PageMode.ReadOnly || _workPackages.Any();
			_previousDate = Date;
			_loggerManager.End("8893274");
		}

		void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Each of these four edits marks the LEM dirty and saves it in the background.
				case nameof(SelectedTeam):
				case nameof(Date):
				case nameof(IsNightShift):
				case nameof(Notes):
					_timeRecordingTabPageViewModel.LemManager.IsLemDirty = true;
					_operation.ExecAsync(SavePage);
					break;
			}
		}

		async Task SavePage()
		{
			_loggerManager.Start();

			// Nothing is written in read-only mode or without a LEM.
			if (_timeRecordingTabPageViewModel.PageMode != Enums.PageMode.ReadOnly && _timeRecordingTabPageViewModel.Lem != null)
			{
				// With no team selected, _constService.NONE is stored.
				_timeRecordingTabPageViewModel.Lem.TeamId = SelectedTeam?.Id ?? _constService.NONE;
				_timeRecordingTabPageViewModel.Lem.Comments = Notes;
				_timeRecordingTabPageViewModel.Lem.NightShift = IsNightShift;
				_timeRecordingTabPageViewModel.Lem.Date = Date.ToSqLiteDateFormat();

				await _timeRecordingTabPageViewModel.LemManager.SaveAndUpdateMovementDates(_timeRecordingTabPageViewModel.Lem);
			}

			_loggerManager.End("5559189");
		}
		/// <summary>
		/// Asks before a team change; on OK, it deletes all work packages and then stores the new
		/// team.
		/// </summary>
		async Task ShowConfirmBeforeChangingTeamAndDeletingWorkPackagesAsync(PairViewModel newTeam)
		{
			_loggerManager.Start();

			bool resultOfConfirmPopup = await _popupHelper.ShowConfirmAsync(
				_translationService.GetText("group:Mobile_TimeRecording;key:MetadataPage_Message_TeamChanged_TeamSelectionChanged"),
				_translationService.GetText("group:Mobile_TimeRecording;key:MetadataPage_Message_TeamChanged_AllWorkPackagesWillBeRemoved"),
				_translationService.GetText("group:Mobile_TimeRecording;key:MetadataPage_Message_TeamChanged_OK"),
				_translationService.GetText("group:Mobile_TimeRecording;key:MetadataPage_Message_TeamChanged_Cancel"));

			if (resultOfConfirmPopup)
			{
				await _timeRecordingTabPageViewModel.WorkPackagesPageViewModel.DeleteAllWorkPackages();
				// Sets the field directly so the SelectedTeam setter and its confirmation do not
				// run again.
				_selectedTeam = newTeam;
			}

			// Raised either way: on cancel, bound controls return to the old team; on OK, the
			// handler saves the new one.
			OnPropertyChanged(nameof(SelectedTeam));

			_loggerManager.End("9606275");
		}
		/// <summary>
		/// Toggling through the setter also raises IsDayShift and, once loaded, triggers a save.
		/// </summary>
		void OnShiftSelect() => IsNightShift = !IsNightShift;
	}
}
