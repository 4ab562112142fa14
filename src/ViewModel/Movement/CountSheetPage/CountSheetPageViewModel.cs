/*
 * Loads the current movement's count sheet items, groups them by group name for display, and
 * records each quantity edit as a pending change that is saved when the page unloads. OnLoading
 * clears the pending changes before loading, and LoadPage builds the grouped list before it reads
 * the movement type. Each item's PropertyChanged event feeds OnCountSheetItemPropertyChanged. For
 * return movements that handler checks the edited quantity against standing material and may reset
 * it. Otherwise it updates the shared _changes list. SaveChanges hands that list to the countsheet
 * data service and empties it.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Movement.CountSheetPage
{
    public class CountSheetPageViewModel : PageViewModel
    {
        /// <summary>
        /// Backing field, created lazily by the getter so callers such as IsNotFilled never see
        /// null.
        /// </summary>
        private ObservableCollection<CountSheetGroupViewModel> _groupedCountSheetItems;
        private readonly IConstService _consts;
        private readonly ICountsheetDataService _countsheetDataService;
        private readonly IMovementDataService _movementDataService;
        private readonly IStandingMaterialDataService _standingMaterialDataService;
        /// <summary>
        /// Set true after the first load and not reset, so the empty-state flag stays false until
        /// data has been fetched at least once.
        /// </summary>
        private bool _itemsAreLoaded;
        /// <summary>
        /// One entry per article id and jobsite utilized article id, holding the latest edited quantity; cleared on load and after
        /// each save.
        /// </summary>
        private List<CountSheetItemDto> _changes = new List<CountSheetItemDto>();
        /// <summary>
        /// Movement type id of the current movement, read in LoadPage and compared with the RETURN
        /// constant to decide whether quantity edits are validated.
        /// </summary>
        private string _movementType;

        public CountSheetPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IConstService consts,
            ICountsheetDataService countsheetDataService,
            IMovementDataService movementDataService,
            IStandingMaterialDataService standingMaterialDataService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _consts = consts;
            _countsheetDataService = countsheetDataService;
            _movementDataService = movementDataService;
            _standingMaterialDataService = standingMaterialDataService;
        }

        /// <summary>
        /// True only after loading has finished and no group was produced, so an empty list is not
        /// reported before the fetch.
        /// </summary>
        public bool IsNotFilled
        {
            get
            {
                return _itemsAreLoaded && GroupedCountSheetItems.Count == 0;
            }
        }

        public ObservableCollection<CountSheetGroupViewModel> GroupedCountSheetItems
        {
            get
            {
                if (_groupedCountSheetItems == null)
                {
                    _groupedCountSheetItems = new ObservableCollection<CountSheetGroupViewModel>();
                }
                return _groupedCountSheetItems;
            }
            set
            {
                SetProperty(ref _groupedCountSheetItems, value);
            }
        }

        #region Page Function
        /// <summary>
        /// Builds the grouped list first, then marks items as loaded, then reads the movement type
        /// from the current movement.
        /// </summary>
        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            await base.LoadPage();
            await ConstructGroupedList();
            _itemsAreLoaded = true;
            MovementModel movement = await _movementDataService.GetCurrent();
            _movementType = movement.MovementTypeId;

            _loggerManager.End();
        }

        /// <summary>
        /// Pending changes are cleared before loading, so entries left from an earlier visit are
        /// not saved with this page's data.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            _changes.Clear();
            await LoadPage();
            await base.OnLoading();
            _loggerManager.End();
        }

        /// <summary>
        /// Fetches the item DTOs for the current movement id and groups them by GroupName. For each
        /// group key it reuses a temp group with an equal name or creates one. For example, names
        /// A, B, A give two groups, with two items under A.
        /// </summary>
        private async Task ConstructGroupedList()
        {
            _loggerManager.Start();

            var tempListGroupedItems = new List<CountSheetGroupViewModel>();
            foreach (var singleElement in (await _countsheetDataService.GetCountSheetItemDtoList(_movementDataService.CurrentId)).GroupBy(x => x.GroupName))
            {
                CountSheetGroupViewModel childLocation = null;
                if (tempListGroupedItems.Any(l => l.Name.Equals(singleElement.Key)))
                {
                    childLocation = tempListGroupedItems.First(l => l.Name.Equals(singleElement.Key));
                }
                else
                {
                    childLocation = new CountSheetGroupViewModel(singleElement.Key, true);
                    tempListGroupedItems.Add(childLocation);
                }

                // Each DTO becomes an item view model, and its ArticleId becomes the item's Id.
                childLocation.AddRange(singleElement.Select(e => new CountSheetItemViewModel
                {
                    Id = e.ArticleId,
                    JobsiteUtilizedArticleId = e.JobsiteUtilizedArticleId,
                    ArticleNumber = e.ArticleNumber,
                    ArticleDescription = e.ArticleDescription,
                    Quantity = e.Quantity,
                    WeightOfOneArticle = e.WeightOfOneArticle,
                }));
            }

            // Subscribe to PropertyChanged handler for each item
            tempListGroupedItems.ForEach(group =>
            {
                // Subscription happens only after all groups are filled, and each group element is
                // cast to CountSheetItemViewModel.
                foreach (CountSheetItemViewModel item in group)
                {
                    item.PropertyChanged += OnCountSheetItemPropertyChanged;
                }
            });

            // Assigning a new collection goes through SetProperty, and IsNotFilled is raised
            // separately because it depends on the count.
            GroupedCountSheetItems = new ObservableCollection<CountSheetGroupViewModel>(tempListGroupedItems);
            OnPropertyChanged(nameof(IsNotFilled));
            _loggerManager.End();
        }

        /// <summary>
        /// Reacts only to Quantity changes, with the work run through Operation.ExecAsync.
        /// </summary>
        private void OnCountSheetItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Operation.ExecAsync(async () =>
            {
                if (e.PropertyName == nameof(CountSheetItemViewModel.Quantity))
                {
                    if ((sender as CountSheetItemViewModel) is CountSheetItemViewModel item)
                    {
                        if (_movementType == _consts.MovementType.RETURN)
                        {
                            // Ensure quantity does not exceed standing material quantity
                            var maxQuantity = await _standingMaterialDataService.GetMaxQuantity(_movementDataService.CurrentId, item.JobsiteUtilizedArticleId);

                            // A null maximum skips clamping. With a maximum of 5 and an entered 8,
                            // the popup shows 5, the quantity is set to 5, and processing
                            // continues with 5.
                            if (maxQuantity.HasValue && item.Quantity > maxQuantity.Value)
                            {
                                // Detached so the corrective assignment below does not re-enter
                                // this handler and repeat the checks and popup.
                                item.PropertyChanged -= OnCountSheetItemPropertyChanged;
                                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:CountSheetPage_Warning"), $"{TranslationService.GetText("group:Mobile_Movement;key:CountSheetPage_Warning_QuantityCannotExceedStandingMaterial")}: {maxQuantity}", "OK");
                                item.Quantity = maxQuantity.Value;
                                item.PropertyChanged += OnCountSheetItemPropertyChanged;
                            }

                            // Check if article exists in standing material
                            if (item.Quantity > 0)
                            {
                                // Checked only for positive quantities, since zero needs no
                                // standing material.
                                var exists = await _standingMaterialDataService.ArticleExistsInStandingMaterial(_movementDataService.CurrentId, item.JobsiteUtilizedArticleId);
                                if (!exists)
                                {
                                    item.PropertyChanged -= OnCountSheetItemPropertyChanged;
                                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:CountSheetPage_Warning"), TranslationService.GetText("group:Mobile_Movement;key:CountSheetPage_Warning_ArticleCannotBeAssigned"), "OK");
                                    // Reset to zero, then the handler returns before the change
                                    // list is touched.
                                    item.Quantity = 0;
                                    item.PropertyChanged += OnCountSheetItemPropertyChanged;
                                    return;
                                }
                            }
                        }

                        // Matched by article id and jobsite utilized article id, so each row keeps
                        // its own change entry.
                        var changeItem = _changes.FirstOrDefault(x => x.ArticleId == item.Id && x.JobsiteUtilizedArticleId == item.JobsiteUtilizedArticleId);
                        // Updating the found entry keeps one entry per article and jobsite
                        // utilized article pair. Editing the same row to 3 and then to 7 leaves a
                        // single entry with 7.
                        if (changeItem != null)
                        {
                            changeItem.Quantity = item.Quantity;
                        }
                        else
                        {
                            _changes.Add(new CountSheetItemDto()
                            {
                                ArticleId = item.Id,
                                JobsiteUtilizedArticleId = item.JobsiteUtilizedArticleId,
                                Quantity = item.Quantity,
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Pending changes are saved before the base unloading runs.
        /// </summary>
        public override async Task OnUnLoading()
        {
            _loggerManager.Start();
            await SaveChanges();
            await base.OnUnLoading();
            _loggerManager.End();
        }

        private async Task SaveChanges()
        {
            _loggerManager.Start();

            // The whole change list is passed with the current movement id, even when it is empty.
            await _countsheetDataService.Save(_changes, _movementDataService.CurrentId);
            // Cleared after the save so the same changes are not sent again on a later unload.
            _changes.Clear();

            _loggerManager.End();
        }
        #endregion
    }
}
