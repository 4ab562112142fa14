/*
 * Builds the inspection list page. LoadPage restores the switch and the filter, fills the project
 * and area pickers from the app data container, and then builds the list. Building the list
 * fetches every task from the inspection data service, follows each task to its scaffold, area and
 * project, drops tasks outside the filter, and turns the rest into view models that carry a harmed
 * check and a checklist flag. The filter commands update the selection, store it in the memory
 * service, and rebuild the list. The edit, checklist and pictures commands first set the data
 * service's current id, then navigate to the page that works on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionCheckListPage;
using ZalreTia.ViewModel.Inspections.InspectionPicturesPage;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Inspections.InspectionListPage
{
    /// <summary>
    /// Inspection tasks grouped by planned date, filtered by project and area of their scaffold.
    /// The filter is kept in IMemoryService for the session, the tagged-and-uploaded switch in the
    /// app settings.
    /// </summary>
    public class InspectionListPageViewModel : PageViewModel
    {
        #region Fields

        private readonly IInspectionDataService _inspectionDataService;
        private readonly IAppDataContainer _appDataContainer;
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly IMemoryService _memoryService;
        private readonly IUserManager _userManager;
        private readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        private readonly IMessageCreatorHelper _messageCreatorHelper;

        /// <summary>
        /// Each command is created on first read and cached here, so the view always binds to the
        /// same instance.
        /// </summary>
        private ICommand _filterCommand;
        private ICommand _projectSelectionChangedCommand;
        private ICommand _areaSelectionChangedCommand;
        private ICommand _searchAgainCommand;
        private ICommand _showTaggedAndUploadedCommand;
        private ICommand _inspectionAddCommand;
        private ICommand _inspectionEditCommand;
        private ICommand _inspectionDeleteCommand;
        private ICommand _inspectionCheckListCommand;
        private ICommand _addPicturesCommand;

        private ObservableCollection<InspectionGroupViewModel> _groupedInspectionList;
        private List<PairViewModel> _projectList;
        private List<PairViewModel> _areaList;
        /// <summary>
        /// A null selection means no filter on that level.
        /// </summary>
        private PairViewModel _selectedProject;
        private PairViewModel _selectedArea;
        private bool _filterPanelIsVisible;
        private bool _showTaggedAndUploaded;

        #endregion Fields

        #region Constructor

        public InspectionListPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper,
            IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation,
            IInspectionDataService inspectionDataService, IAppDataContainer appDataContainer, IAppSettingsHelper appSettings, IConstService consts,
            IMemoryService memoryService, IUserManager userManager, IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IMessageCreatorHelper messageCreatorHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _inspectionDataService = inspectionDataService;
            _appDataContainer = appDataContainer;
            _appSettings = appSettings;
            _consts = consts;
            _memoryService = memoryService;
            _userManager = userManager;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _messageCreatorHelper = messageCreatorHelper;
        }

        #endregion Constructor

        #region Properties

        public string Title => TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Title");

        public bool IsMobilePictureManagementOn => _appDataContainer.IsMobilePictureManagementOn;

        public ObservableCollection<InspectionGroupViewModel> GroupedInspectionList
        {
            // Created empty on first read so that ListIsEmpty never sees null.
            get => _groupedInspectionList ??= new ObservableCollection<InspectionGroupViewModel>();
            set
            {
                SetProperty(ref _groupedInspectionList, value);
                // ListIsEmpty is computed from the collection, so replacing the collection has to
                // raise its change explicitly. The delete command raises it too, because it edits
                // groups in place.
                OnPropertyChanged(nameof(ListIsEmpty));
            }
        }

        public bool ListIsEmpty => !GroupedInspectionList.Any();

        public List<PairViewModel> ProjectList
        {
            get => _projectList ??= new List<PairViewModel>();
            set => SetProperty(ref _projectList, value);
        }

        public List<PairViewModel> AreaList
        {
            get => _areaList ??= new List<PairViewModel>();
            set => SetProperty(ref _areaList, value);
        }

        public PairViewModel SelectedProject
        {
            get => _selectedProject;
            set => SetProperty(ref _selectedProject, value);
        }

        public PairViewModel SelectedArea
        {
            get => _selectedArea;
            set => SetProperty(ref _selectedArea, value);
        }

        public bool FilterPanelIsVisible
        {
            get => _filterPanelIsVisible;
            set
            {
                SetProperty(ref _filterPanelIsVisible, value);
                // Every set is written to the memory service, including the toggle from
                // FilterCommand. LoadPage sets the backing field directly so that restoring the
                // value does not write it back.
                _memoryService.SetInspectionFilterPanelIsVisible(value);
            }
        }

        public bool ShowTaggedAndUploaded
        {
            get => _showTaggedAndUploaded;
            set
            {
                SetProperty(ref _showTaggedAndUploaded, value);
                // Stored as "1" or "0". LoadPage reads it with "0" as the default and compares it
                // with "1".
                _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_TAGGED_AND_UPLOADED_INSPECTIONS, value ? "1" : "0");
            }
        }

        #endregion Properties

        #region Commands

        public ICommand FilterCommand => _filterCommand ??= CommandFactory.CreateCommand(() => Operation.UserAction(() =>
        {
            FilterPanelIsVisible = !FilterPanelIsVisible;
        }));

        /// <summary>
        /// A new project narrows the areas to its own; an area of another project is cleared.
        /// </summary>
        public ICommand ProjectSelectionChangedCommand => _projectSelectionChangedCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The id is stored before the areas are rebuilt. A null project gives every
            // non-deleted area.
            _memoryService.SetInspectionFilterSelectedProjectId(SelectedProject?.Id);
            AreaList = GetAreaList(SelectedProject?.Id);
            // Example: area A of project P1 is selected and the user picks P2. A is not among P2's
            // areas, so it is cleared in both the property and the memory service.
            if (SelectedArea != null && AreaList.All(x => x.Id != SelectedArea.Id))
            {
                SelectedArea = null;
                _memoryService.SetInspectionFilterSelectedAreaId(null);
            }

            await ReloadList();
        }));

        public ICommand AreaSelectionChangedCommand => _areaSelectionChangedCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // Clearing the area stores null, which lifts the area filter.
            _memoryService.SetInspectionFilterSelectedAreaId(SelectedArea?.Id);
            await ReloadList();
        }));

        /// <summary>
        /// Offered when the filter leaves nothing: clears it and lists everything again.
        /// </summary>
        public ICommand SearchAgainCommand => _searchAgainCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            SelectedProject = null;
            SelectedArea = null;
            _memoryService.SetInspectionFilterSelectedProjectId(null);
            _memoryService.SetInspectionFilterSelectedAreaId(null);
            // A null project id rebuilds the area picker with every non-deleted area of every
            // project.
            AreaList = GetAreaList(null);
            await ReloadList();
        }));

        public ICommand ShowTaggedAndUploadedCommand => _showTaggedAndUploadedCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The setter saves the new value first, and ReloadList then passes it to GetAll.
            ShowTaggedAndUploaded = !ShowTaggedAndUploaded;
            await ReloadList();
        }));

        /// <summary>
        /// No current inspection means a new task.
        /// </summary>
        public ICommand InspectionAddCommand => _inspectionAddCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The task page reads the current id, so null has to be set before it opens.
            _inspectionDataService.SetCurrentId(null);
            await NavigationService.PushViewAsync(typeof(InspectionTaskPageViewModel));
        }));

        public ICommand InspectionEditCommand => _inspectionEditCommand ??= CommandFactory.CreateCommand<InspectionViewModel>(inspection => Operation.UserActionAsync(async () =>
        {
            if (inspection == null)
            {
                return;
            }

            // The id is set before the harmed popup. The popup only informs the user, and the task
            // page opens after it closes either way.
            _inspectionDataService.SetCurrentId(inspection.Id);

            if (inspection.IsHarmed)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Message_IsHarmed_Information"),
                    _messageCreatorHelper.PrepareHarmedMessage(inspection.HarmedCodes),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Message_IsHarmed_OK"));
            }

            await NavigationService.PushViewAsync(typeof(InspectionTaskPageViewModel));
        }));

        public ICommand InspectionDeleteCommand => _inspectionDeleteCommand ??= CommandFactory.CreateCommand<InspectionViewModel>(inspection => Operation.UserActionAsync(async () =>
        {
            if (inspection == null)
            {
                return;
            }

            if (await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Message_Delete_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Message_Delete_AreYouSureToDeleteInspection"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Message_Delete_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionListPage_Message_Delete_Cancel")))
            {
                IsLoadingData = true;

                // The task is removed from the screen before the stored task is deleted. Its group
                // is found by membership.
                var group = GroupedInspectionList.FirstOrDefault(x => x.Contains(inspection));
                if (group != null)
                {
                    group.Remove(inspection);
                    // An emptied group is dropped so that no date header remains without tasks.
                    if (group.Count == 0)
                    {
                        GroupedInspectionList.Remove(group);
                    }
                }
                OnPropertyChanged(nameof(ListIsEmpty));

                // The delete is awaited only after the list has already changed. IsLoadingData is
                // cleared only when it completes.
                await _inspectionDataService.Delete(inspection.Id);

                IsLoadingData = false;
            }
        }));

        /// <summary>
        /// The checklist page resolves its view model itself, so it is opened by key.
        /// </summary>
        public ICommand InspectionCheckListCommand => _inspectionCheckListCommand ??= CommandFactory.CreateCommand<InspectionViewModel>(inspection => Operation.UserActionAsync(async () =>
        {
            if (inspection == null)
            {
                return;
            }

            // Set before navigating, because the checklist page works on the current inspection.
            _inspectionDataService.SetCurrentId(inspection.Id);
            await NavigationService.PushViewAsync(typeof(InspectionCheckListPageViewModel).ToString());
        }));

        public ICommand AddPicturesCommand => _addPicturesCommand ??= CommandFactory.CreateCommand<InspectionViewModel>(inspection => Operation.UserActionAsync(async () =>
        {
            if (inspection == null)
            {
                return;
            }

            // The pictures page also opens on the current inspection set here.
            _inspectionDataService.SetCurrentId(inspection.Id);
            await NavigationService.PushViewAsync(typeof(InspectionPicturesPageViewModel));
        }));

        #endregion Commands

        #region Methods

        /// <summary>
        /// Runs on every return to the page, so a task saved, tagged or deleted elsewhere shows as
        /// it is now.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            // LoadPage is awaited before the base OnLoading runs.
            await LoadPage();
            await base.OnLoading();
            _loggerManager.End();
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            IsLoadingData = true;

            // Backing fields are set so that loading does not write the same values straight back.
            _showTaggedAndUploaded = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_TAGGED_AND_UPLOADED_INSPECTIONS, "0").IsEqualTo("1");
            // The backing field skips the setter, so the change notifications are raised here by
            // hand.
            OnPropertyChanged(nameof(ShowTaggedAndUploaded));
            _filterPanelIsVisible = _memoryService.GetInspectionFilterPanelIsVisible();
            OnPropertyChanged(nameof(FilterPanelIsVisible));
            OnPropertyChanged(nameof(IsMobilePictureManagementOn));

            // Deleted projects are left out, and the rest are sorted by label.
            ProjectList = _appDataContainer.ProjectModels
                .Where(x => !x.IsDeleted)
                .Select(x => new PairViewModel { Id = x.Id, Label = x.Label })
                .OrderBy(x => x.Label)
                .ToList();
            // If the stored project id matches no listed project, for example a deleted one, the
            // selection is null and the list is not filtered by project.
            SelectedProject = ProjectList.FirstOrDefault(x => x.Id == _memoryService.GetInspectionFilterSelectedProjectId());
            AreaList = GetAreaList(SelectedProject?.Id);
            // The stored area is looked up only among the areas of the restored project. An area
            // from another project comes back as null.
            SelectedArea = AreaList.FirstOrDefault(x => x.Id == _memoryService.GetInspectionFilterSelectedAreaId());

            // The base LoadPage is awaited before the list is built.
            await base.LoadPage();
            await ConstructGroupedList();

            IsLoadingData = false;

            _loggerManager.End();
        }

        private async Task ReloadList()
        {
            _loggerManager.Start();
            IsLoadingData = true;
            await ConstructGroupedList();
            IsLoadingData = false;
            _loggerManager.End();
        }

        private List<PairViewModel> GetAreaList(string projectId)
        {
            // With a null project id, the project condition passes for every area, so only the
            // deletion flag filters them.
            return _appDataContainer.AreaModels
                .Where(x => !x.IsDeleted && (projectId == null || x.ProjectId == projectId))
                .Select(x => new PairViewModel { Id = x.Id, Label = x.Label })
                .OrderBy(x => x.Label)
                .ToList();
        }

        /// <summary>
        /// Groups follow the planned date, earliest first; a task matches the filter through the
        /// area of its scaffold.
        /// </summary>
        private async Task ConstructGroupedList()
        {
            _loggerManager.Start();

            // The tagged-and-uploaded switch is passed to GetAll, so the fetched set follows it
            // before the filter applies.
            var inspections = await _inspectionDataService.GetAll(ShowTaggedAndUploaded);
            var viewModels = new List<InspectionViewModel>();

            foreach (var inspection in inspections)
            {
                // Each link depends on the one before it. A missing scaffold makes both area and
                // project null, and a missing area makes project null.
                var scaffold = _appDataContainer.ScaffoldModels.FirstOrDefault(x => x.Id == inspection.ScaffoldId);
                var area = _appDataContainer.AreaModels.FirstOrDefault(x => scaffold != null && x.Id == scaffold.AreaId);
                var project = _appDataContainer.ProjectModels.FirstOrDefault(x => area != null && x.Id == area.ProjectId);

                // While a project is selected, a task whose chain breaks is skipped, because a
                // null project id never equals the selected id. With no filter, such a task is
                // kept.
                if (SelectedProject != null && project?.Id != SelectedProject.Id)
                {
                    continue;
                }

                if (SelectedArea != null && area?.Id != SelectedArea.Id)
                {
                    continue;
                }

                // View models are created one after another, each awaiting its harmed check and
                // checklist query.
                viewModels.Add(await CreateViewModel(inspection, scaffold, area, project));
            }

            // PlannedDate is a string parsed with DateTime.Parse under the current culture. Date
            // drops the time, so tasks at 08:00 and 14:30 on the same day share one group.
            var groups = viewModels
                .GroupBy(x => DateTime.Parse(x.PlannedDate).Date)
                .OrderBy(x => x.Key)
                .Select(x => new InspectionGroupViewModel(x.OrderBy(y => y.ScaffoldLabel).ToList()) { PlannedDate = x.Key });

            // Assigning through the setter also raises the ListIsEmpty change.
            GroupedInspectionList = new ObservableCollection<InspectionGroupViewModel>(groups);

            _loggerManager.End();
        }

        private async Task<InspectionViewModel> CreateViewModel(InspectionTaskModel inspection, ScaffoldModel scaffold, AreaModel area, ProjectModel project)
        {
            // The harmed result supplies both the flag and the codes that the edit command later
            // shows in its popup.
            var harmedResult = await _dataInconsistencyCheckerService.IsInspectionHarmed(inspection.Id);

            // A local-only task is editable and removable, while one known to the server is
            // read-only. IsAssignedToMe is false when the task has no inspector or there is no
            // current user.
            return new InspectionViewModel
            {
                Id = inspection.Id,
                // Local tasks have no number from the server yet.
                Label = inspection.IsLocalOnly ? string.Empty : inspection.Label.ToString(),
                PlannedDate = inspection.PlannedInspectionDate,
                IsReadOnly = !inspection.IsLocalOnly,
                IsHarmed = harmedResult.IsHarmed,
                HarmedCodes = harmedResult.HarmedCodes,
                HasChecklistData = await _inspectionDataService.IsAnyCriteriaAssigned(inspection),
                IsAssignedToMe = inspection.InspectorId != null && inspection.InspectorId == _userManager.CurrentUser?.PersonId,
                AreaName = area?.Label,
                ProjectName = project?.Label,
                ScaffoldLabel = scaffold?.Label,
                ScaffoldTag = inspection.ScaffoldTag,
                IsReadyToSync = inspection.IsReadyToSync,
                IsPossibleToRemove = inspection.IsLocalOnly
            };
        }

        #endregion Methods
    }
}
