/*
 * Backs a page where the user picks one article and a quantity for the current movement and saves
 * that line to it. LoadPage reads the current movement's type and builds an article pool. For
 * returns the pool is unused standing material; for inflow it is all articles left-joined to
 * jobsite utilized articles, minus those already on the movement. For other types it is the
 * utilized articles not yet on the movement. Two dropdowns, one by number and one by description,
 * are built from the same pool and kept in step by their setters, and selection or quantity
 * changes recompute the total weight. After loading, a change handler marks the page dirty until
 * it disappears, and Done either goes back or validates, saves and goes back.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Movement.ArticleOfMovementPage
{
    public class ArticleOfMovementPageViewModel : FormPageViewModel
    {
        /// <summary>
        /// Holds the in-memory ArticleModels and JobsiteUtilizedArticleModels that LoadPage uses to
        /// build the pool for non-return movements.
        /// </summary>
        private readonly IAppDataContainer _data;
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        private readonly IStandingMaterialDataService _standingMaterialDataService;
        private readonly IConstService _consts;
        /// <summary>
        /// Supplies the current movement and its CurrentId, which keys every lookup, check and save
        /// on this page.
        /// </summary>
        private readonly IMovementDataService _movementDataService;

        protected bool _isLoadingData;
        /// <summary>
        /// Set while one dropdown setter updates the other, so the mirrored setter stores its value
        /// and returns instead of calling back.
        /// </summary>
        private bool _isUpdatingFromDependantDropDown;
        /// <summary>
        /// ReturnQuantityIsValid may assign Quantity, which re-enters the setter; this flag stops
        /// that nested pass from running the check again.
        /// </summary>
        private bool _quantityIsChanging;

        protected List<ArticleDropDownViewModel>? _articleListByNumber;
        protected List<ArticleDropDownViewModel>? _articleListByDescription;

        protected ArticleDropDownViewModel? _selectedArticleByNumber;
        protected ArticleDropDownViewModel? _selectedArticleByDescription;

        /// <summary>
        /// Pool filled by LoadPage; CalculateTotalWeight reads article weights from it.
        /// </summary>
        private List<ArticleViewModel> _articles = new List<ArticleViewModel>();
        /// <summary>
        /// MovementTypeId of the current movement, compared with the RETURN and INFLOW constants;
        /// it stays null until LoadPage runs.
        /// </summary>
        private string? _movementType;

        protected double _totalWeight;
        protected int _quantity;

        protected ICommand? _clearArticleByNumberCommand;
        protected ICommand? _clearArticleByDescriptionCommand;
        protected ICommand? _doneCommand;
        /// <summary>
        /// Starts true because nothing is selected yet; the dropdown setters set it false once an
        /// article is chosen.
        /// </summary>
        private bool _articleIsMandatory = true;

        public ArticleOfMovementPageViewModel(IAppDataContainer dataContainer, INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, IArticlesOfMovementDataService articlesOfMovementDataService, IOperationHelper operation, ITranslationService translationService, IStandingMaterialDataService standingMaterialDataService, IConstService consts, IMovementDataService movementDataService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            // Set in the constructor so the page shows its loading state until LoadPage clears the
            // flag.
            IsLoadingData = true;
            _data = dataContainer;
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _standingMaterialDataService = standingMaterialDataService;
            _consts = consts;
            _movementDataService = movementDataService;
        }

        public List<ArticleDropDownViewModel> ArticleListByNumber
        {
            // Creates an empty list on first read, so bindings never get null before LoadPage
            // assigns the real list.
            get => _articleListByNumber ?? (_articleListByNumber = new List<ArticleDropDownViewModel>());
            protected set => SetProperty(ref _articleListByNumber, value);
        }

        public List<ArticleDropDownViewModel> ArticleListByDescription
        {
            get => _articleListByDescription ?? (_articleListByDescription = new List<ArticleDropDownViewModel>());
            protected set => SetProperty(ref _articleListByDescription, value);
        }

        public ArticleDropDownViewModel? SelectedArticleByNumber
        {
            get => _selectedArticleByNumber;
            set
            {
                Operation.Exec(() =>
                {
                    SetProperty(ref _selectedArticleByNumber, value);
                    CalculateTotalWeight();

                    if (_isUpdatingFromDependantDropDown)
                    {
                        return;
                    }

                    _isUpdatingFromDependantDropDown = true;
                    // This keeps both dropdowns on the same article by Id and utilized-article Id. If
                    // the article is missing from the other list, that side becomes null.
                    SelectedArticleByDescription = ArticleListByDescription.FirstOrDefault(x => x.Id == _selectedArticleByNumber?.Id && x.JobsiteUtilizedArticleId == _selectedArticleByNumber?.JobsiteUtilizedArticleId);
                    // Only the outer setter gets here, because the mirrored call returns early
                    // above, so this follows the user's own choice: clearing it makes the article
                    // mandatory again.
                    ArticleIsMandatory = value == null;
                    _isUpdatingFromDependantDropDown = false;
                });
            }
        }

        public ArticleDropDownViewModel? SelectedArticleByDescription
        {
            get => _selectedArticleByDescription;
            set
            {
                Operation.Exec(() =>
                {
                    SetProperty(ref _selectedArticleByDescription, value);
                    // CalculateTotalWeight reads SelectedArticleByNumber, so here it still uses
                    // the old number selection; the mirrored assignment below recomputes it with
                    // the matched article.
                    CalculateTotalWeight();

                    if (_isUpdatingFromDependantDropDown)
                    {
                        return;
                    }

                    _isUpdatingFromDependantDropDown = true;
                    // This mirrors the number dropdown by Id and utilized-article Id. The guard flag
                    // stops it from calling back into this setter.
                    SelectedArticleByNumber = ArticleListByNumber.FirstOrDefault(x => x.Id == _selectedArticleByDescription?.Id && x.JobsiteUtilizedArticleId == _selectedArticleByDescription?.JobsiteUtilizedArticleId); 
                    ArticleIsMandatory = value == null;
                    _isUpdatingFromDependantDropDown = false;
                });
            }
        }

        public int Quantity
        {
            get => _quantity;
            set
            {
                Operation.ExecAsync(async () =>
                {
                    SetProperty(ref _quantity, value);
                    CalculateTotalWeight();
                    // Only returns are capped by standing material. An article must be selected
                    // because ReturnQuantityIsValid reads its JobsiteUtilizedArticleId.
                    if (SelectedArticleByNumber != null && _movementType == _consts.MovementType.RETURN && !_quantityIsChanging)
                    {
                        _quantityIsChanging = true;
                        // When the value is too large, the check sets Quantity to the maximum, and
                        // the flag makes that nested setter call skip the check.
                        await ReturnQuantityIsValid();
                        _quantityIsChanging = false;
                    }
                });
            }
        }

        public double TotalWeight
        {
            get => _totalWeight;
            set
            {
                SetProperty(ref _totalWeight, value);
                // TotalWeightToDisplay is computed from TotalWeight, so it needs its own change
                // notification whenever TotalWeight is set.
                OnPropertyChanged(nameof(TotalWeightToDisplay));
            }
        }

        /// <summary>
        /// Formatted with the current UI culture; for example, 12.5 shows as "12,5" in a culture
        /// that uses a comma as decimal separator.
        /// </summary>
        public string TotalWeightToDisplay => TotalWeight.ToString(CultureInfo.CurrentUICulture);

        /// <summary>
        /// Always false, so the weight field can never be edited.
        /// </summary>
        public bool WeightIsEnabled => false;

        public bool ArticleIsMandatory
        {
            get => _articleIsMandatory;
            set => SetProperty(ref _articleIsMandatory, value);
        }

        #region Skeleton

        public bool IsLoadingData
        {
            get => _isLoadingData;
            set => SetProperty(ref _isLoadingData, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Created on first access and cached in _doneCommand.
        /// </summary>
        public ICommand DoneCommand => _doneCommand ?? (_doneCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // In read-only mode nothing is validated or saved; the page just goes back.
            if (PageMode is PageMode.ReadOnly)
            {
                await NavigationService.NavigateBackAsync(true);
            }
            else
            {
                // If validation fails the page stays dirty, because only a successful save sets
                // IsDirty back to false.
                IsDirty = true;
                await SaveAndGoBackAsync();
            }
        })));

        #endregion

        private void CalculateTotalWeight()
        {
            // Matches on article Id only, so the first pool entry with that Id supplies the
            // weight. Example: weight 2.5 and quantity 4 give TotalWeight 10. With no selection or
            // no match, the product is null and TotalWeight falls back to 0.
            var selectedArticle = _articles.FirstOrDefault(x => x.Id == SelectedArticleByNumber?.Id);
            var weightOfOne = selectedArticle?.Weight;
            double quantity = Quantity;
            var articleWeight = weightOfOne * quantity;
            TotalWeight = articleWeight ?? 0;
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start();
            await LoadPage();
            await base.OnLoading();
            _loggerManager.End();
        }

        public override void OnDisappearing()
        {
            _loggerManager.Start();
            Operation.Exec(() =>
            {
                // Detaches the handler that LoadPage attaches, so it does not keep firing once the
                // page is gone.
                PropertyChanged -= OnChanged;
                base.OnDisappearing();
            });
            _loggerManager.End();
        }

        public override async Task OnUnLoading()
        {
            _loggerManager.Start();
            await base.OnUnLoading();
            _loggerManager.End();
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            // The movement type chosen here decides which of the three pools is built below.
            _movementType = (await _movementDataService.GetCurrent()).MovementTypeId;

            if (_movementType == _consts.MovementType.RETURN)
            {
                // Each standing-material row maps its ArticleId to Id and its own Id to
                // JobsiteUtilizedArticleId.
                var list = await GetListOfArticlesBasedOnStandingMaterial();

                _articles = list.Select(x => new ArticleViewModel
                {
                    Id = x.ArticleId,
                    JobsiteUtilizedArticleId = x.Id,
                    Number = x.Number,
                    Label = x.Label,
                    Weight = x.Weight
                }).ToList();
            }
            else
            {
                if (_movementType == _consts.MovementType.INFLOW)
                {
                    var articlesOfCurrentMovment = await _articlesOfMovementDataService.GetAll(_movementDataService.CurrentId);

                    var toBeExcluded = articlesOfCurrentMovment;

                    // Left join: an article appears once per matching utilized article, or once
                    // with a null JobsiteUtilizedArticleId if none match. An article whose Id is
                    // already on the movement is dropped entirely, whatever its utilized Id.
                    _articles = (from art in _data.ArticleModels
                                 join utilizedArt in _data.JobsiteUtilizedArticleModels on art.Id equals utilizedArt.ArticleId into
                                     utilizedArticles
                                 from utilizedArt in utilizedArticles.DefaultIfEmpty() // default value is null - because a left join is used here
                                 select new ArticleViewModel
                                 {
                                     Id = art.Id,
                                     JobsiteUtilizedArticleId = utilizedArt?.Id,
                                     Number = art.Number,
                                     Label = art.Label,
                                     Weight = art.Weight
                                 })
                                 .Where(articleModel => toBeExcluded.All(articlesOfMovementModel => articlesOfMovementModel.ArticleId != articleModel.Id))
                                 .ToList();
                }
                else
                {
                    // For other movement types, utilized articles already on this movement are
                    // excluded by their utilized Id, so the same article can still appear through
                    // another utilized entry.
                    var jobsiteUtilizedArticles = await _articlesOfMovementDataService.GetJobsiteUtilizedArticleIdList(_movementDataService.CurrentId);
                    var toBeExcluded = jobsiteUtilizedArticles;

                    var list = _data.JobsiteUtilizedArticleModels.Where(x => !toBeExcluded.Contains(x.Id)).ToList();

                    _articles = list.Select(x => new ArticleViewModel
                    {
                        Id = x.ArticleId,
                        JobsiteUtilizedArticleId = x.Id,
                        Number = x.Number,
                        Label = x.Label,
                        Weight = x.Weight
                    }).ToList();
                }
            }

            // Number dropdown: Label shows the article number and Description its label, sorted by
            // number. Both lists keep Id and JobsiteUtilizedArticleId, which the setters match on.
            ArticleListByNumber = _articles
                .Select(x => new ArticleDropDownViewModel
                    {
                        Id = x.Id,
                        JobsiteUtilizedArticleId = x.JobsiteUtilizedArticleId,
                        IsDeleted = false,
                        Label = x.Number,
                        Description = x.Label
                    }
                ).OrderBy(x => x.Label).ToList();

            // Description dropdown: Label and Description are swapped compared with the number
            // list, and the list is sorted by description.
            ArticleListByDescription = _articles
                .Select(x => new ArticleDropDownViewModel
                    {
                        Id = x.Id,
                        JobsiteUtilizedArticleId = x.JobsiteUtilizedArticleId,
                        IsDeleted = false,
                        Label = x.Label,
                        Description = x.Number
                    }
                ).OrderBy(x => x.Label).ToList();

            // The change handler is attached only after the lists are assigned, so loading them
            // does not mark the page dirty.
            IsLoadingData = false;
            PropertyChanged += OnChanged;

            await Task.CompletedTask;
            _loggerManager.End();
        }

        protected async Task SaveAndGoBackAsync()
        {
            _loggerManager.Start();

            // A failed validation has already shown its own popup; the page stays open with its
            // current values.
            if (!await Validate())
            {
                _loggerManager.End();
                return;
            }

            // Validate returns false when SelectedArticleByNumber is null, so it is non-null here.
            var articlesOfMovementModel = new ArticlesOfMovementModel
                {
                    ArticleId = SelectedArticleByNumber!.Id,
                    JobsiteUtilizedArticleId = SelectedArticleByNumber.JobsiteUtilizedArticleId,
                    Quantity = Quantity,
                }
            ;

            // The line is stored under the current movement, and IsDirty is cleared before going
            // back.
            await _articlesOfMovementDataService.Save(articlesOfMovementModel, _movementDataService.CurrentId);

            IsDirty = false;

            await NavigationService.NavigateBackAsync(true);
            _loggerManager.End();
        }

        /// <summary>
        /// Wraps Validate with its own logging.
        /// </summary>
        protected async Task<bool> ValidateArticle()
        {
            _loggerManager.Start();
            var result = await Validate();
            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, each showing a popup. The order is:
        /// number chosen, description chosen, then for returns the assignment and quantity checks.
        /// Because the two dropdowns are mirrored, a missing description means the chosen article
        /// was not found in the description list.
        /// </summary>
        public async Task<bool> Validate()
        {
            _loggerManager.Start();
            if (SelectedArticleByNumber?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Message_Validation_NumberIsMandatory"),
                    TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }

            if (SelectedArticleByDescription?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Message_Validation_DescriptionIsMandatory"),
                    TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }

            if (_movementType == _consts.MovementType.RETURN)
            {
                if (!await ReturnAssignmentIsValid())
                {
                    _loggerManager.End();
                    return false;
                }

                // On failure the quantity has already been lowered to the maximum, so pressing
                // Done again can pass this check.
                if (!await ReturnQuantityIsValid())
                {
                    _loggerManager.End();
                    return false;
                }
            }

            _loggerManager.End();
            return true;
        }

        private async Task<List<JobsiteUtilizedArticleModel>> GetListOfArticlesBasedOnStandingMaterial()
        {
            _loggerManager.Start();

            var data = await _standingMaterialDataService.GetListOfNonUsedStandingMaterial(_movementDataService.CurrentId);
            // A null result from the service becomes an empty list, so a return movement then
            // offers no articles.
            var result = data != null ? data.Select(e => new JobsiteUtilizedArticleModel
            {
                Id = e.JobsiteUtilizedArticleId,
                ArticleId = e.ArticleId,
                Label = e.ArticleDescription,
                Number = e.ArticleNumber,
                Weight = e.WeightOfOneArticle,
            }).ToList() : new List<JobsiteUtilizedArticleModel>();

            _loggerManager.End();
            return result;
        }

        private async Task<bool> ReturnAssignmentIsValid()
        {
            _loggerManager.Start();

            // Validate reaches this only after confirming that an article is selected by number.
            var assignment =
                await _standingMaterialDataService.ArticleExistsInStandingMaterial(_movementDataService.CurrentId, SelectedArticleByNumber.JobsiteUtilizedArticleId);
            if (!assignment)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Warning"),
                    TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Warning_ArticleCannotBeAssigned")!, "OK");
                _loggerManager.End();
                return false;
            }

            _loggerManager.End();
            return true;
        }

        private async Task<bool> ReturnQuantityIsValid()
        {
            _loggerManager.Start();
            var maxQuantity = await _standingMaterialDataService.GetMaxQuantity(_movementDataService.CurrentId, SelectedArticleByNumber.JobsiteUtilizedArticleId);

            // A null maximum means no limit, and a quantity equal to the maximum passes. Example:
            // maximum 5 and quantity 8 show a popup ending in ": 5", set Quantity to 5 and return
            // false.
            if (maxQuantity.HasValue && Quantity > maxQuantity.Value)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Warning"),
                    $"{TranslationService.GetText("group:Mobile_Movement;key:ArticleOfMovementPage_Warning_QuantityCannotExceedStandingMaterial")}: {maxQuantity}", "OK");
                Quantity = maxQuantity.Value;
                _loggerManager.End();
                return false;
            }

            _loggerManager.End();
            return true;
        }

        protected void OnChanged(object? sender, PropertyChangedEventArgs e)
        {
            // In read-only mode property changes do not make the page dirty.
            if (PageMode != PageMode.ReadOnly)
            {
                IsDirty = true;
            }
        }
    }
}
