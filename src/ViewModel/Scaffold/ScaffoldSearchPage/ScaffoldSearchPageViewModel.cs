/*
 * Backs a searchable, paged list of scaffolds. Setting Pattern runs Search, which rebuilds
 * Scaffolds with the first page of matches, and LoadItemsCommand appends later pages of 20. Each
 * page is drawn from the app data container's scaffold list for the current Pattern, sorted by
 * label, with area and project labels looked up for every entry. Picking an item sends it as a
 * ListItemSelected message and then navigates back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using IOperationHelper = ZalreTia.Interfaces.IOperationHelper;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage
{
    public class ScaffoldSearchPageViewModel : PageViewModel
    {
        private readonly IAppDataContainerService _appDataContainerService;
        private string _pattern;
        private ICommand _doneCommand;
        private ICommand _searchCommand;
        private ICommand _loadItemsCommand;
        /// <summary>
        /// Starts empty rather than null, so LoadMore can add to it before any search has run;
        /// Search replaces the whole instance.
        /// </summary>
        private ObservableCollection<ScaffoldViewModel> _scaffolds = new ObservableCollection<ScaffoldViewModel>();
        private bool _isLoadingMoreItems;
        /// <summary>
        /// Items per page; LoadMore also uses it to turn the number of loaded items into the next
        /// page index.
        /// </summary>
        private const int PageSize = 20;

        public ScaffoldSearchPageViewModel(INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IOperationHelper operation,
            ITranslationService translationService,
            IAppDataContainerService appDataContainerService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _appDataContainerService = appDataContainerService;
        }

        public bool ScaffoldsAreEmpty => Scaffolds == null || Scaffolds.Count == 0;

        public ObservableCollection<ScaffoldViewModel> Scaffolds
        {
            get => _scaffolds;
            // ScaffoldsAreEmpty depends on this collection, so its change is raised with it.
            set
            {
                SetProperty(ref _scaffolds, value);
                OnPropertyChanged(nameof(ScaffoldsAreEmpty));
            }
        }

        public bool IsLoadingMoreItems
        {
            get => _isLoadingMoreItems;
            set => SetProperty(ref _isLoadingMoreItems, value);
        }

        public string Pattern
        {
            get => _pattern;
            // Every assignment stores the pattern and then runs a fresh search through
            // SearchCommand, both inside Operation.Exec.
            set => Operation.Exec(() =>
            {
                SetProperty(ref _pattern, value);
                SearchCommand.Execute(null);
            });
        }

        public virtual bool LoadingIndicatorIsVisible => false;

        public ICommand SearchCommand => _searchCommand ?? (_searchCommand = CommandFactory.CreateCommand(() =>
                Operation.UserAction(Search)
            ));

        public ICommand LoadItemsCommand => _loadItemsCommand ?? (_loadItemsCommand = CommandFactory.CreateCommand(() =>
                Operation.UserAction(LoadMore)
            ));

        public ICommand DoneCommand => _doneCommand ?? (_doneCommand = CommandFactory.CreateCommand<SelectionChangedEventArgs>(
                item =>
                {
                    // Only the first selected item is passed back; a selection event with no items
                    // is ignored.
                    if (item.CurrentSelection.Count == 0)
                        return;
                    // A selected item that is not a ScaffoldViewModel becomes null here and is
                    // passed on as null.
                    var entry = item.CurrentSelection[0] as ScaffoldViewModel;
                    Operation.UserActionAsync(async () => await DoneAsync(entry));
                }));

        protected void LoadMore()
        {
            IsLoadingMoreItems = true;
            // The full match count for the current Pattern decides whether any pages remain.
            var scaffoldsCount = _appDataContainerService.GetScaffoldList(Pattern).Count;
            if (Scaffolds.Count < scaffoldsCount)
            {
                // Example: with 45 matches and 20 shown, index 1 adds items 21 to 40; at 40 shown,
                // index 2 adds the last 5; at 45 shown, nothing more is loaded.
                var pageIndex = Scaffolds.Count / PageSize;
                foreach (var scaffold in GetScaffoldViewModelList(pageIndex))
                {
                    Scaffolds.Add(scaffold);
                }
            }
            IsLoadingMoreItems = false;
        }

        protected void Search()
        {
            _loggerManager.Start(nameof(Search));
            IsLoadingMoreItems = true;
            // A new collection replaces the old one, so the Scaffolds setter also raises
            // ScaffoldsAreEmpty, and paging restarts from page 0.
            Scaffolds = new ObservableCollection<ScaffoldViewModel>(GetScaffoldViewModelList(0));
            IsLoadingMoreItems = false;
            _loggerManager.End("76883755", nameof(Search));
        }

        private async Task DoneAsync(ScaffoldViewModel scaffold)
        {
            _loggerManager.Start(nameof(DoneAsync));
            // The selection is sent to listeners before the page is left.
            MessagingHelper.SendMessage(this, MessagesTypes.ListItemSelected, scaffold);
            await NavigationService.NavigateBackAsync(true, 1);
            _loggerManager.End("7688321", nameof(DoneAsync));
        }

        private List<ScaffoldViewModel> GetScaffoldViewModelList(int pageIndex)
        {
            var scaffoldViewModels = new List<ScaffoldViewModel>();
            // Every call sorts by Label, which keeps page boundaries the same between Search and
            // later LoadMore calls; Skip and Take then cut out one page of at most PageSize items.
            var scaffolds = _appDataContainerService.GetScaffoldList(Pattern).OrderBy(x => x.Label).Skip(pageIndex * PageSize).Take(PageSize);
            foreach (var scaffold in scaffolds)
            {
                var area = _appDataContainerService.GetArea(scaffold.AreaId);
                // When the area lookup returns null, area?.ProjectId passes null on, and AreaName
                // or ProjectName is left null when its lookup returns null.
                var projec = _appDataContainerService.GetProject(area?.ProjectId);
                scaffoldViewModels.Add(new ScaffoldViewModel
                {
                    Id = scaffold.Id,
                    Label = scaffold.Label,
                    Description = scaffold.Description,
                    AreaName = area?.Label,
                    ProjectName = projec?.Label
                });
            }
            return scaffoldViewModels;
        }
    }
}
