/*
 * Drives the inspection checklist page. On loading it reads the current inspection task and makes
 * sure the task has a criteria list, seeding one from the jobsite's default criteria when none is
 * stored. It wraps each criterion in an item view model and makes the page read-only once any
 * signature exists. The three answer commands set exactly one answer flag on an item and save it
 * at once, and so do selecting an item, an item disappearing from view and leaving the page. Every
 * save goes through SaveSingleCriteria, which refreshes tab accessibility after writing, and the
 * answer button flags follow the page mode and, when read-only, the selected item's answer.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Inspections.InspectionCheckListPage;

public class InspectionCheckListPageViewModel : FormPageViewModel
{
    private readonly IInspectionDataService _inspectionDataService;
    private readonly IInspectionSignatureStorageService _inspectionSignatureStorageService;
    private readonly IScaffoldDataService _scaffoldDataService;
    /// <summary>
    /// Replaced as a whole by PrepareInspectionCriteria rather than edited in place; the getter
    /// fills it in lazily.
    /// </summary>
    private List<InspectionCriteriaItemViewModel> _criteriaList;
    private InspectionCriteriaItemViewModel _selectedCriteriaItem = null;
    /// <summary>
    /// Criteria count kept as text for display, set from CriteriaList.Count after each criteria
    /// load.
    /// </summary>
    private string _criteriaCount;
    private string _title;
    private ICommand _answerYesCommand;
    private ICommand _answerNoCommand;
    private ICommand _answerNotAssignedCommand;
    private ICommand _itemDisappearingCommand;

    /// <summary>
    /// The three answer visibility flags are only recomputed together, by SetAnswersVisibility.
    /// </summary>
    private bool _answerYesIsVisible;
    public bool AnswerYesIsVisible
    {
        get => _answerYesIsVisible;
        set => SetProperty(ref _answerYesIsVisible, value, nameof(AnswerYesIsVisible));
    }

    private bool _answerNoIsVisible;
    public bool AnswerNoIsVisible
    {
        get => _answerNoIsVisible;
        set => SetProperty(ref _answerNoIsVisible, value, nameof(AnswerNoIsVisible));
    }

    private bool _answerNotAssignedIsVisible;
    public bool AnswerNotAssignedIsVisible
    {
        get => _answerNotAssignedIsVisible;
        set => SetProperty(ref _answerNotAssignedIsVisible, value, nameof(AnswerNotAssignedIsVisible));
    }

    public IInspectionTabComponent InspectionTabComponent { get; }

    public InspectionCheckListPageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        ITranslationService translationService,
        IOperationHelper operation,
        IInspectionDataService inspectionDataService,
        IInspectionTabComponent inspectionTabComponent,
        IInspectionSignatureStorageService inspectionSignatureStorageService,
        IScaffoldDataService scaffoldDataService)
        : base(
            navigationService: navigationService,
            commandFactory: commandFactory,
            popupHelper: popupHelper,
            messagingHelper: messagingHelper,
            loggerManager: loggerManager,
            translationService: translationService,
            operation: operation)
    {
        _inspectionDataService = inspectionDataService;
        _inspectionSignatureStorageService = inspectionSignatureStorageService;
        _scaffoldDataService = scaffoldDataService;
        InspectionTabComponent = inspectionTabComponent;
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value, nameof(Title));
    }

    public string CriteriaCount
    {
        get => _criteriaCount;
        set => SetProperty(ref _criteriaCount, value, nameof(CriteriaCount));
    }
    public List<InspectionCriteriaItemViewModel> CriteriaList
    {
        // Substitutes an empty list before the first load so bindings and Count never see null.
        get => _criteriaList ??= [];
        private set => SetProperty(ref _criteriaList, value, nameof(CriteriaList));
    }

    public InspectionCriteriaItemViewModel SelectedCriteriaItem
    {
        get => _selectedCriteriaItem;
        // Order matters: the field is stored first so SetAnswersVisibility reads the new item and
        // SaveSingleCriteria sees a non-null selection. The save writes the newly selected item,
        // not the one being left, and selecting null saves nothing.
        set
        {
            SetProperty(ref _selectedCriteriaItem, value, nameof(SelectedCriteriaItem));
            SetAnswersVisibility();
            Operation.UserActionAsync(async () => await SaveSingleCriteria(value), nameof(SelectedCriteriaItem));
        }
    }

    /// <summary>
    /// Persists an item when it leaves the view; like every save here it does nothing while no item
    /// is selected, because SaveSingleCriteria requires SelectedCriteriaItem.
    /// </summary>
    public ICommand ItemDisappearingCommand =>
        _itemDisappearingCommand ??= CommandFactory.CreateCommand<InspectionCriteriaItemViewModel>((item) =>
        {
            Operation.UserActionAsync(async () => await SaveSingleCriteria(item));
        });

    public ICommand AnswerYesCommand =>
        _answerYesCommand ??= CommandFactory.CreateCommand<InspectionCriteriaItemViewModel>((model) =>
        {
            Operation.UserActionAsync(async () =>
            {
                // On a read-only page the tap is ignored and the item's flags stay as they were.
                if (PageMode == PageMode.ReadOnly)
                {
                    _loggerManager.End("8402954");
                    return;
                }

                // Afterwards only Yes is set, which MapViewToCriteriaState stores as state 0.
                model.AnswerYes = true;
                model.AnswerNo = false;
                model.AnswerNotAssigned = false;
                await SaveSingleCriteria(model);
            });
        });

    public ICommand AnswerNoCommand =>
        _answerNoCommand ??= CommandFactory.CreateCommand<InspectionCriteriaItemViewModel>((model) =>
        {
            Operation.UserActionAsync(async () =>
            {
                if (PageMode == PageMode.ReadOnly)
                {
                    _loggerManager.End("1377010");
                    return;
                }

                // Afterwards only No is set, stored as state 1.
                model.AnswerNotAssigned = false;
                model.AnswerNo = true;
                model.AnswerYes = false;
                await SaveSingleCriteria(model);
            });
        });

    public ICommand AnswerNotAssignedCommand =>
        _answerNotAssignedCommand ??= CommandFactory.CreateCommand<InspectionCriteriaItemViewModel>((model) =>
        {
            Operation.UserActionAsync(async () =>
            {
                if (PageMode == PageMode.ReadOnly)
                {
                    _loggerManager.End("1223236");
                    return;
                }

                // Afterwards only NotAssigned is set, stored as state 2.
                model.AnswerYes = false;
                model.AnswerNo = false;
                model.AnswerNotAssigned = true;
                await SaveSingleCriteria(model);
            });
        });

    private async Task<string> PrepareTitle()
    {
        _loggerManager.Start();

        var inspectionTask = await _inspectionDataService.GetCurrent();
        // With no current task the scaffold is looked up by an empty id, and a missing scaffold
        // leaves the label null, so the title is just the translated text and a colon.
        var scaffoldId = inspectionTask != null ? inspectionTask.ScaffoldId : string.Empty;
        var scaffold = await _scaffoldDataService.Get(scaffoldId);
        var result = $"{TranslationService.GetText("group:Mobile_Main;key:InspectionCheckListPage_Title")}: {scaffold?.Label}";

        _loggerManager.End("4352586");
        return result;
    }

    public override async Task OnUnLoading()
    {
        _loggerManager.Start();
        // The selected item is saved before the base unloading logic runs.
        await SaveSingleCriteria(SelectedCriteriaItem);
        await base.OnUnLoading();
        _loggerManager.End("7055867");
    }

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        // LoadPage runs before base.OnLoading, and the title is built last from the current task's
        // scaffold label.
        await LoadPage();
        await base.OnLoading();
        Title = await PrepareTitle();
        _loggerManager.End("7267350");
    }
    protected override async Task LoadPage()
    {
        _loggerManager.Start();
        await base.LoadPage();
        // Item view models are built here, before the page mode below is decided, so each item's
        // IsReadOnly reflects the PageMode in effect at this point.
        await PrepareInspectionCriteria();
        await InspectionTabComponent.RefreshTabsAccessibility();

        var inspectionTask = await _inspectionDataService.GetCurrent();
        var isInspectionLocalOnly = await _inspectionDataService.IsCriteriaListLocalOnly(inspectionTask);

        // Either stored signature, main or additional, makes the page read-only regardless of
        // whether the criteria list is local only.
        var mainSignature =
            _inspectionSignatureStorageService.GetSignatureInfo(
                inspectionTask.Id,
                ZalreTia.CommonNoninjectables.Enums.InspectionSignatureType.Main);

        var additionalSignature =
            _inspectionSignatureStorageService.GetSignatureInfo(
                inspectionTask.Id,
                ZalreTia.CommonNoninjectables.Enums.InspectionSignatureType.Additional);

        if (mainSignature != null || additionalSignature != null)
        {
            SetReadOnlyPageMode();
        }
        else
        {
            // Unsigned inspections take their mode from whether the criteria list exists only
            // locally, passed with isNew false.
            SetPageMode(isLocalOnly: isInspectionLocalOnly, isNew: false);
        }

        // Recomputed after the mode is set so the answer buttons match it.
        SetAnswersVisibility();
        _loggerManager.End("9623248");
    }

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        await base.OnBackButton();
        // The current inspection id is cleared only after the base back handler has run.
        _inspectionDataService.SetCurrentId(null);
        _loggerManager.End("3027349");
    }

    private async Task PrepareInspectionCriteria()
    {
        _loggerManager.Start();
        var inspectionTask = await _inspectionDataService.GetCurrent();
        var defaultCriteriaForJobsiteList = await _inspectionDataService.GetDefaultInspectionCriteriaForJobsite();
        var criteriaList = await _inspectionDataService.GetCriteriaList(inspectionTask);

        // A task with no stored criteria is seeded: it is marked not ready to sync and saved, then
        // a default list is built from the jobsite criteria and saved, so later loads find it.
        if (criteriaList == null || criteriaList.Count == 0)
        {
            inspectionTask.IsReadyToSync = false;
            await _inspectionDataService.Save(inspectionTask);
            criteriaList = _inspectionDataService.GetDefaultCriteriaList(inspectionTask, defaultCriteriaForJobsiteList);
            await _inspectionDataService.SaveInspectionCriteriaList(criteriaList);
        }
        CriteriaList = CreateCriteriaViewModelList(criteriaList, defaultCriteriaForJobsiteList);
        // Example: five criteria give the text "5".
        CriteriaCount = CriteriaList.Count.ToString();
        _loggerManager.End("0229859");
    }

    private List<InspectionCriteriaItemViewModel> CreateCriteriaViewModelList(
        List<InspectionTaskCriteriaModel> criteriaList,
        List<InspectionCriteriaByJobsiteModel> defaultCriteriaForJobsiteList)
    {
        List<InspectionCriteriaItemViewModel> returnList = new();
        // OrderIndex is the 1-based position in the stored list, so the third criterion is shown
        // as 3.
        for (int i = 0; i < criteriaList.Count; i++)
        {
            var model  = criteriaList[i];
            // Text comes from the jobsite default whose Id matches; with no match Text stays null
            // and the item's short label is empty.
            var viewModel = defaultCriteriaForJobsiteList.FirstOrDefault(x => x.Id == model.InspectionCriteriaByJobsiteId);
            var itemViewModel = new InspectionCriteriaItemViewModel
            {
                Id = model.Id,
                Text = viewModel?.CriteriaText,
                OrderIndex = i + 1,
                IsReadOnly = (PageMode == PageMode.ReadOnly),
                Comment = model.Comment,
                InspectionCriteriaByJobsiteId = model.InspectionCriteriaByJobsiteId,
                InspectionTaskId = model.InspectionTaskId,
            };
            MapCriteriaStateToView(itemViewModel, model.CriteriaState);
            returnList.Add(itemViewModel);
        }

        return returnList;
    }

    private void MapCriteriaStateToView(InspectionCriteriaItemViewModel itemViewModel, int? state)
    {
        // All three flags are cleared first so a null or unknown state leaves the item unanswered.
        itemViewModel.AnswerYes = itemViewModel.AnswerNo = itemViewModel.AnswerNotAssigned = false;

        if (state == null) return;
        // States map as 0 Yes, 1 No and 2 NotAssigned; any other value is treated like null, the
        // reverse of MapViewToCriteriaState.
        switch (state)
        {
            case 0:
                itemViewModel.AnswerYes = true; break;
            case 1:
                itemViewModel.AnswerNo = true; break;
            case 2:
                itemViewModel.AnswerNotAssigned = true; break;
            default:
                break;
        }
    }

    private int? MapViewToCriteriaState(InspectionCriteriaItemViewModel itemViewModel)
    {
        // Flags are checked in the order Yes, No, NotAssigned, so if several are set the first
        // wins; with none set the result is null, meaning unanswered.
        if (itemViewModel.AnswerYes) { return 0; }
        if (itemViewModel.AnswerNo) { return 1; }
        if (itemViewModel.AnswerNotAssigned) { return 2; }
        return null;
    }

    private async Task SaveSingleCriteria(InspectionCriteriaItemViewModel viewModel)
    {
        _loggerManager.Start();
        // Nothing is written in read-only mode, for a null item or while no item is selected, even
        // when a different item is passed in.
        if (PageMode == PageMode.ReadOnly ||
            SelectedCriteriaItem == null || viewModel == null)
        {
            _loggerManager.End("0993268");
            return;
        }

        // A new model is built from the item's fields instead of loading the stored one, and it is
        // always marked active.
        var model = new InspectionTaskCriteriaModel
        {
            Id = viewModel.Id,
            Comment = viewModel.Comment,
            CriteriaState = MapViewToCriteriaState(viewModel),
            InspectionTaskId = viewModel.InspectionTaskId,
            InspectionCriteriaByJobsiteId = viewModel.InspectionCriteriaByJobsiteId,
            IsActive = true,
        };

        await _inspectionDataService.SaveInspectionCriteria(model);
        // Tab accessibility is refreshed after each save that gets past the guard above.
        await InspectionTabComponent.RefreshTabsAccessibility();
        _loggerManager.End("8182521");
    }

    private void SetAnswersVisibility()
    {
        // Editable pages show all three answer buttons; read-only pages show only the one matching
        // the selected item's answer, and with no selection the flags keep their previous values.
        if (!IsReadOnly)
        {
            AnswerYesIsVisible = true;
            AnswerNoIsVisible = true;
            AnswerNotAssignedIsVisible = true;
        }
        else
        {
            var item = SelectedCriteriaItem;
            if (item != null)
            {
                AnswerYesIsVisible = item.AnswerYes;
                AnswerNoIsVisible = item.AnswerNo;
                AnswerNotAssignedIsVisible = item.AnswerNotAssigned;
            }
        }
    }
}
