/*
 * Loads the current inspection task, turns it into the initial page state, and writes edited page
 * state back to it. Init must run first: it fetches the current task from the inspection data
 * service, or creates an empty model and marks the task as new, and the other members read that
 * model. Only the scaffold and inspector ids are stored, so the selected area and project are
 * rebuilt from the scaffold's AreaId and that area's ProjectId. Save copies the edited fields onto
 * the same model instance Init set and passes it to the data service.
 */
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class InspectionTaskPersistenceLogic
    : IInspectionTaskPersistenceLogic
{
    private readonly IPersonManager _personManager;
    private readonly IAppDataContainer _data;
    private readonly IInspectionDataService _inspectionDataService;
    private readonly IScaffoldDataService _scaffoldDataService;

    /// <summary>
    /// Set in Init. Reading IsLocalOnly, or calling GetInitialPageState or Save, before Init finds
    /// this field null.
    /// </summary>
    private InspectionTaskModel _inspectionTaskModel;

    public InspectionTaskPersistenceLogic(
        IAppDataContainer data,
        IPersonManager personManager,
        IInspectionDataService dataService,
        IScaffoldDataService scaffoldDataService)
    {
        _data = data;
        _personManager = personManager;
        _inspectionDataService = dataService;
        _scaffoldDataService = scaffoldDataService;
    }

    public async Task Init()
    {
        var currentInspectionTask = await _inspectionDataService.GetCurrent();
        // A null result means no task exists yet, so the page starts blank and Save stores the
        // freshly created model.
        IsNew = currentInspectionTask == null;
        _inspectionTaskModel = currentInspectionTask ?? new();
    }

    public bool IsNew { get; private set; }

    public bool IsLocalOnly
    {
        get => _inspectionTaskModel.IsLocalOnly;
    }

    public async Task<InspectionTaskPageState> GetInitialPageState()
    {
        // A new task starts with no selections, no date, not ready to sync, and the area drop-down
        // disabled.
        if (IsNew)
        {
            return new InspectionTaskPageState(
                selectedInspector: null,
                selectedScaffold: null,
                selectedProject: null,
                selectedArea: null,
                plannedInspectionDate: null,
                isReadyToSync: false,
                description: null,
                isInspectionVisible: true,
                isScaffoldGridVisible: true,
                isScaffoldVisible: true,
                isAreaVisible: true,
                isAreaEnabled: false,
                isPlannedInspectionDateEnabled: true,
                isAreaGridVisible: true,
                areas: null,
                projects: null,
                inspectors: null,
                changeSource: InspectionTaskChangeSource.NotSet,
                pageMode: PageMode.None);
        }

        DropDownViewModel? selectedScaffold = null;
        DropDownViewModel? selectedInspector = null;
        AreaViewModel? selectedArea = null;
        PairViewModel? selectedProject = null;

        if (!string.IsNullOrEmpty(_inspectionTaskModel.ScaffoldId))
        {
            ScaffoldModel? scaffoldModel;
            // Tasks that exist only on the device resolve their scaffold from the in-memory
            // scaffold models, while other tasks ask the scaffold data service.
            if (IsLocalOnly)
            {
                scaffoldModel = _data
                    .ScaffoldModels
                    .FirstOrDefault(
                        x => x.Id.Equals(_inspectionTaskModel.ScaffoldId));
            }
            else
            {
                scaffoldModel = await
                    _scaffoldDataService
                    .Get(
                        _inspectionTaskModel.ScaffoldId);
            }

            // Area and project are looked up in a chain: first the scaffold, then the area with
            // the scaffold's AreaId, then the project with that area's ProjectId. A missing link
            // leaves that selection and the ones after it null.
            if (scaffoldModel != null)
            {
                selectedScaffold = new()
                {
                    Id = scaffoldModel.Id,
                    Label = scaffoldModel.Label,
                    IsDeleted = scaffoldModel.IsDeleted,
                };

                var areaModel = _data
                        .AreaModels
                        .FirstOrDefault(
                            x => x.Id == scaffoldModel.AreaId);

                if (areaModel != null)
                {
                    selectedArea = new AreaViewModel(areaModel);

                    var projectModel = _data
                        .ProjectModels
                        .FirstOrDefault(
                            x => x.Id.Equals(areaModel.ProjectId));

                    if (projectModel != null)
                    {
                        selectedProject = new PairViewModel
                        {
                            Id = projectModel.Id,
                            Label = projectModel.Label,
                            IsDeleted = projectModel.IsDeleted,
                        };
                    }
                }
            }
        }

        if (!string.IsNullOrEmpty(_inspectionTaskModel.InspectorId))
        {
            PersonModel? personModel;
            if (IsLocalOnly)
            {
                personModel = _data
                    .PersonModels
                    .FirstOrDefault(
                        x => x.Id.Equals(_inspectionTaskModel.InspectorId));
            }
            else
            {
                personModel = await
                    _personManager
                    .Get(_inspectionTaskModel.InspectorId);
            }

            if (personModel != null)
            {
                // The label is last name, a space, then first name, in the same form the inspector
                // drop-down uses for its entries.
                selectedInspector = new()
                {
                    Id = personModel.Id,
                    Label = personModel.LastName + " " + personModel.FirstName,
                    IsDeleted = personModel.IsDeleted,
                };
            }
        }

        return new InspectionTaskPageState(
            selectedInspector,
            selectedScaffold,
            selectedProject,
            selectedArea,
            !string.IsNullOrEmpty(_inspectionTaskModel.PlannedInspectionDate)
                ? Convert.ToDateTime(_inspectionTaskModel.PlannedInspectionDate)
                : null,
            _inspectionTaskModel.IsReadyToSync,
            _inspectionTaskModel.Description,
            isInspectionVisible: true,
            isScaffoldGridVisible: true,
            isScaffoldVisible: true,
            isAreaVisible: true,
            isAreaEnabled: false,
            isPlannedInspectionDateEnabled: true,
            isAreaGridVisible: true,
            areas: null,
            projects: null,
            inspectors: null,
            changeSource: InspectionTaskChangeSource.NotSet,
            pageMode: PageMode.None);

    }

    public async Task Save(InspectionTaskPageState pageState)
    {
        // PlannedInspectionDate must have a value: with none, reading Value throws
        // InvalidOperationException before anything is saved. Area and project are not stored,
        // because the scaffold id carries them.
        _inspectionTaskModel.InspectorId = pageState.SelectedInspector?.Id;
        _inspectionTaskModel.PlannedInspectionDate = pageState.PlannedInspectionDate!.Value.ToSqLiteDateFormat();
        _inspectionTaskModel.ScaffoldId = pageState.SelectedScaffold?.Id;
        _inspectionTaskModel.Description = pageState.Description;
        _inspectionTaskModel.IsReadyToSync = pageState.IsReadyToSync;

        await _inspectionDataService.Save(_inspectionTaskModel);
    }
}
