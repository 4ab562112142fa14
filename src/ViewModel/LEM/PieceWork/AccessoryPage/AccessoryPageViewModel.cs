/*
 * A view model for a page where the user picks an accessory for the current work package from two
 * linked drop-downs (by article number and by description), enters a quantity and saves it.
 * LoadPage fetches the work package's detail ids, then the accessory list, and builds both
 * drop-down lists from it. Only then does it attach OnChanged, so later property changes mark the
 * page dirty. The two selection setters keep each other in step through a shared reentrancy flag,
 * and each recomputes the measure unit, which drives Precision. DoneCommand navigates back in
 * read-only mode; otherwise it validates, saves the selected accessory with its quantity and
 * navigates back.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using System.ComponentModel;
using System.Windows.Input;

namespace ZalreTia.ViewModel.LEM.PieceWork.AccessoryPage
{
    public class AccessoryPageViewModel : FormPageViewModel
    {
        private readonly IPieceworkDataService _pieceworkDataService;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IConstService _consts;

        /// <summary>
        /// Raw accessory models from the last load; SetMeasureUnit looks the selection up here
        /// rather than in the drop-down lists. Empty until LoadPage runs.
        /// </summary>
        private List<PieceworkAccessoryModel> _accessoryList = new List<PieceworkAccessoryModel>();

        protected bool _isLoadingData;

        /// <summary>
        /// Set while one selection setter assigns the other. The inner setter then stores its value
        /// and measure unit and returns early, which stops the two setters from calling each other
        /// endlessly.
        /// </summary>
        private bool _isUpdatingFromDependentDropDown;

        protected List<DropDownViewModel>? _accessoryListByArticleNumber;

        /// <summary>
        /// Starts true, matching the initial state with nothing selected; the outer selection
        /// setter sets it to whether its value is null.
        /// </summary>
        private bool _accessoryIsMandatory = true;

        protected List<DropDownViewModel>? _accessoryListByDescription;

        protected DropDownViewModel? _selectedAccesssoryByNumber;

        protected DropDownViewModel? _selectedAccessoryByDescription;

        protected string? _measureUnit;

        private int _measureUnitId;

        protected double _quantity;

        protected ICommand? _accessorySelectionChangedCommand;

        protected ICommand? _doneCommand;

        public AccessoryPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IPieceworkDataService pieceworkDataService,
            IWorkPackageManager workPackageManager,
            ZalreTia.Interfaces.IOperationHelper operation, ITranslationService translationService,
            IConstService consts) :
            base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            // Cleared only at the end of LoadPage.
            IsLoadingData = true;
            _pieceworkDataService = pieceworkDataService;
            _workPackageManager = workPackageManager;
            _consts = consts;
        }

        public List<DropDownViewModel> AccessoryListByArticleNumber
        {
            // Created lazily so bindings see an empty list, never null, before the page loads.
            get => _accessoryListByArticleNumber ?? (_accessoryListByArticleNumber = new List<DropDownViewModel>());
            protected set => SetProperty(ref _accessoryListByArticleNumber, value);
        }

        public List<DropDownViewModel> AccessoryListByDescription
        {
            get => _accessoryListByDescription ?? (_accessoryListByDescription = new List<DropDownViewModel>());
            protected set => SetProperty(ref _accessoryListByDescription, value);
        }

        public DropDownViewModel? SelectedAccessoryByNumber
        {
            get
            {
                return _selectedAccesssoryByNumber;
            }
            set
            {
                Operation.Exec(() =>
                {
                    // Measure unit is recomputed from the description selection. So when this
                    // setter runs first, this call still sees the old description. The inner
                    // description setter, run below, recomputes it with the matched item.
                    SetProperty(ref _selectedAccesssoryByNumber, value);
                    SetMeasureUnit();

                    if (_isUpdatingFromDependentDropDown)
                    {
                        return;
                    }

                    _isUpdatingFromDependentDropDown = true;
                    // Example: picking Id 5 by number sets the flag, finds Id 5 in the description
                    // list and assigns it. That inner call updates the unit and returns at the
                    // flag check, and this outer call then sets AccessoryIsMandatory and clears
                    // the flag.
                    SelectedAccessoryByDescription =
                        AccessoryListByDescription.FirstOrDefault(x =>
                            x.Id == _selectedAccesssoryByNumber?.Id);

                    AccessoryIsMandatory = value == null;
                    _isUpdatingFromDependentDropDown = false;
                });
            }
        }

        public DropDownViewModel? SelectedAccessoryByDescription
        {
            get
            {
                return _selectedAccessoryByDescription;
            }
            set
            {
                Operation.Exec(() =>
                {
                    SetProperty(ref _selectedAccessoryByDescription, value);
                    SetMeasureUnit();

                    if (_isUpdatingFromDependentDropDown)
                    {
                        return;
                    }

                    _isUpdatingFromDependentDropDown = true;
                    // The number list leaves out accessories without an article number. Selecting
                    // one of those by description therefore sets the number selection to null.
                    SelectedAccessoryByNumber =
                        AccessoryListByArticleNumber.FirstOrDefault(x =>
                            x.Id == _selectedAccessoryByDescription?.Id);

                    AccessoryIsMandatory = value == null;
                    _isUpdatingFromDependentDropDown = false;
                });
            }
        }

        public bool AccessoryIsMandatory
        {
            get => _accessoryIsMandatory;
            set => SetProperty(ref _accessoryIsMandatory, value);
        }

        public double Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public string? MeasureUnit
        {
            get => _measureUnit;
            set
            {
                SetProperty(ref _measureUnit, value);
                // Precision is derived from MeasureUnit, so its change is raised here too.
                OnPropertyChanged(nameof(Precision));
            }
        }

        public bool IsLoadingData
        {
            get => _isLoadingData;
            set => SetProperty(ref _isLoadingData, value);
        }

        /// <summary>
        /// Example: "pieces" gives 0 decimal places; any other label, including the empty one used
        /// when nothing is selected, gives 2.
        /// </summary>
        public int Precision => MeasureUnit == "pieces" ? 0 : 2;

        public ICommand DoneCommand =>
            _doneCommand ?? (_doneCommand = CommandFactory.CreateCommand(() =>
            {
                Operation.UserActionAsync(
                    async () =>
                    {
                        if (PageMode == PageMode.ReadOnly)
                        {
                            await NavigationService.NavigateBackAsync();
                            return;
                        }

                        // SaveAndGoBackAsync clears this only after a successful save, so a failed
                        // validation leaves the page dirty.
                        IsDirty = true;

                        await SaveAndGoBackAsync();
                    });
            }));

        public ICommand AccessorySelectionChangedCommand =>
            _accessorySelectionChangedCommand ??
            (_accessorySelectionChangedCommand = CommandFactory.CreateCommand(() =>
            {
                Operation.UserAction(() =>
                {
                    // Quantity is reset to 0 whenever either drop-down has no selection.
                    if (_selectedAccessoryByDescription is null || _selectedAccesssoryByNumber is null)
                    {
                        Quantity = 0;
                    }
                });
            }));



        public override async Task OnLoading()
        {
            _loggerManager.Start();

            // The lists are loaded before the base loading step runs.
            await LoadPage();

            await base.OnLoading();
            _loggerManager.End("7048625");
        }

        public override void OnDisappearing()
        {
            _loggerManager.Start();
            Operation.Exec(() =>
            {
                // Detaches the handler attached at the end of LoadPage, so later changes no longer
                // mark the page dirty.
                PropertyChanged -= OnChanged;
                base.OnDisappearing();
            });
            _loggerManager.End("2853896");
        }

        public override async Task OnUnLoading()
        {
            _loggerManager.Start();

            await base.OnUnLoading();
            _loggerManager.End("6176439");
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            // Accessories are fetched for the work package's detail ids, not for the work package
            // id directly.
            var workPackageDetailsIdList =
                await _pieceworkDataService.GetPieceworkWorkPackageDetailsIdList(_workPackageManager.CurrentId);

            _accessoryList =
                await _pieceworkDataService.GetPieceworkAccessoryList(workPackageDetailsIdList, true);

            // Accessories with no article number are left out of this list. Label and Description
            // are swapped compared with the description list, so each drop-down shows the other
            // field as secondary text.
            AccessoryListByArticleNumber = _accessoryList
                .Where(x => x.ArticleNumber is not null)
                .Select(x => new DropDownViewModel
                {
                    Id = x.Id,
                    IsDeleted = false,
                    Label = x.ArticleNumber,
                    Description = x.Label,
                })
                .OrderBy(x => x.Label)
                .ToList();

            // Contains every loaded accessory, sorted by its label.
            AccessoryListByDescription = _accessoryList.Select(x => new DropDownViewModel
            {
                Id = x.Id,
                IsDeleted = false,
                Label = x.Label,
                Description = x.ArticleNumber,
            })
                .OrderBy(x => x.Label)
                .ToList();

            IsLoadingData = false;
            // Attached only after both lists are assigned, so loading them does not mark the page
            // dirty.
            PropertyChanged += OnChanged;

            await Task.CompletedTask;
            _loggerManager.End("3307111");
        }

        private void SetMeasureUnit()
        {
            // Stays empty when nothing is selected or the id matches no loaded accessory.
            var measureUnitLabel = string.Empty;

            // Only the description selection is used; the selection setters keep it matched to the
            // number selection.
            var selectedAccessory =
                _accessoryList.FirstOrDefault(x => x.Id == SelectedAccessoryByDescription?.Id);

            if (selectedAccessory != null)
            {
                measureUnitLabel = _consts.UnitOfMeasurement.Get(selectedAccessory.MeasureUnitId).Label;
            }

            MeasureUnit = measureUnitLabel;
        }

        protected async Task SaveAndGoBackAsync()
        {
            _loggerManager.Start();

            // On failure Validate has already shown the message, and the page stays open without
            // saving.
            if (!await Validate())
            {
                return;
            }

            // Validate has confirmed that the description selection and its id are not null.
            await _pieceworkDataService.SavePieceworkWorkPackageDetails(
                _workPackageManager.CurrentId,
                SelectedAccessoryByDescription.Id,
                Quantity);

            // Cleared before navigating back, after the save has completed.
            IsDirty = false;
            await NavigationService.NavigateBackAsync();
            _loggerManager.End("3755123");
        }


        public async Task<bool> Validate()
        {
            _loggerManager.Start();
            // Only the description selection is checked; the quantity is not, so a quantity of 0
            // passes.
            if (SelectedAccessoryByDescription?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                        TranslationService.GetText("group:Mobile_Main;key:AccessoryPage_Message_Validation_Information"),
                        TranslationService.GetText(
                            "group:Mobile_Main;key:AccessoryPage_Message_Validation_DescriptionIsMandatory"),
                        TranslationService.GetText("group:Mobile_Main;key:AccessoryPage_Message_Validation_OK")
                    );

                return false;
            }

            _loggerManager.End("7610237");
            return true;
        }

        protected void OnChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Changes in read-only mode never mark the page dirty.
            if (PageMode == PageMode.ReadOnly)
            {
                return;
            }

            // Any raised property change marks the page dirty, including changes to selection,
            // quantity and measure unit.
            IsDirty = true;
        }
    }
}
