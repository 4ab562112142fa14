/*
 * Drives page navigation over a MAUI INavigation taken from the page passed to Initialize, which
 * must run before any push or pop. Configure maps view model type names to page types, and the
 * push, replace and insert methods build pages by reflection: the string overloads call the page's
 * first declared constructor with no arguments, while the Type overloads pass a view model
 * resolved from ServiceLocator. Every transition runs the same PageViewModel hooks: validation of
 * the page being left, then OnUnLoading, then OnCreating and OnLoading on the page that arrives. A
 * string-keyed bucket carries objects between pages, and Reset drops the entries addressed to a
 * page as it leaves the stack. A separate history list is kept only through AddToHistory and
 * GetLastFromHistory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Pages.LandingPage;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using CommonServiceLocator;
using ZalreTia.ViewModel.Landing;
using ZalreTia.ViewModel.PrivacyPolicy;

namespace ZalreTia.Forms.Services
{
    /// <summary>
    ///     Navigation Service
    /// </summary>
    public class NavigationService : INavigationService
    {
        #region Fields

        /// <summary>
        /// Used only to run the non-modal pop in GoBackAsyncWithCreatingEvent.
        /// </summary>
        private readonly IThreadManager _threadManager;
        /// <summary>
        /// Maps a key to a page type. Type-based callers look it up with key.ToString(), the view
        /// model's full type name, so those entries must be registered under that same string. A
        /// key that was never configured makes the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<string, Type> _pageViewModelDictionary = new Dictionary<string, Type>();
        /// <summary>
        /// Ordered oldest to newest. No navigation method in this class reads or writes it; callers
        /// keep it through AddToHistory.
        /// </summary>
        private readonly List<string> _history = new List<string>();
        /// <summary>
        /// Every public path calls Start and then End, and each early return calls End first so the
        /// two stay paired.
        /// </summary>
        private readonly ILoggerManager _loggerManager;

        /// <summary>
        ///     Bucket for items to send over or bring later.
        /// </summary>
        private Dictionary<string, object> _bucket = new Dictionary<string, object>();

        #endregion

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="threadManager">Thread manager.</param>
        public NavigationService(IThreadManager threadManager, ILoggerManager loggerManager)
        {
            _threadManager = threadManager;
            _loggerManager = loggerManager;
        }

        /// <summary>
        ///     Initialises the navigation and add the navigation page.
        /// </summary>
        public void Initialize(ContentPage bottomNavigationStackPage)
        {
            // Until this runs, Navigation is null. The push and root methods then skip all their
            // work.
            Navigation = bottomNavigationStackPage.Navigation;
        }

        /// <summary>
        ///     Property for getting type of view model that is currently on top of the navigation stack
        /// </summary>
        public Type TypeOfTopPage => GetTypeOfTopPage();

        /// <inheritdoc/>
        public INavigation Navigation { get; set; }

        /// <inheritdoc/>
        public Page CurrentPage { get; private set; }

        #region Public Methods

        /// <summary>
        /// Adds to history.
        /// </summary>
        /// <param name="viewModelType">Type of view model.</param>
        public void AddToHistory(string viewModelType)
        {
            // Only consecutive repeats are dropped. Adding A, A, B, A stores [A, B, A].
            if (_history.LastOrDefault() != viewModelType)
            {
                _history.Add(viewModelType);
            }
        }

        /// <summary>
        /// Gets last from history.
        /// </summary>
        public string GetLastFromHistory()
        {
            // Returns null when nothing has been added.
            return _history.LastOrDefault();
        }

        /// <summary>
        /// Get PageViewModel from the top on the non modal stack
        /// </summary>
        public PageViewModel GetPageViewModelFromTopPageStack()
        {
            // Reads only the non-modal NavigationStack, so a modal page on top is ignored. A top
            // page whose BindingContext isn't a PageViewModel also yields null.
            if (Navigation.NavigationStack.LastOrDefault()?.BindingContext is PageViewModel currentViewModel)
            {
                return currentViewModel;
            }

            return null;
        }

        /// <summary>
        /// Replaces view async with simple mvvm binding to given viewModel
        /// </summary>
        /// <param name="key">ViewModel key</param>
        [Obsolete("Use ReplaceViewAsync(Type key)")]
        public async Task ReplaceViewAsync(string key)
        {
            _loggerManager.Start();

            // Validation runs for any mode except ReadOnly. A false result leaves the stack
            // untouched.
            var currentViewModel = GetPageViewModelFromTopPageStack();
            if (currentViewModel != null )
            {
                if (currentViewModel.PageMode != PageMode.ReadOnly && !await currentViewModel.Validate())
                {
                    _loggerManager.End();
                    return;
                }
            }

            // ConstructorInfo.Invoke(null) calls a constructor with no arguments, so the first
            // constructor reflection lists for the page type must be parameterless.
            Page page = _pageViewModelDictionary[key].GetTypeInfo().DeclaredConstructors.First().Invoke(null) as Page;

            var topPage = GetTopPageFromStack();

            // The new page goes directly under the current top. The pop below then uncovers it,
            // which gives a replace without a visible push.
            Navigation?.InsertPageBefore(page, topPage);
            // fireCreatingEvent makes the uncovered page get OnCreating before OnLoading. The pop
            // step applies its own Edit-mode validation to the page being removed.
            await GoBackAsyncWithCreatingEvent(animated: false, fireCreatingEvent: true);

            _loggerManager.End();
        }

         /// <summary>
        /// Replaces view async with simple mvvm binding to given viewModel
        /// </summary>
        /// <param name="key">ViewModel key</param>
        public async Task ReplaceViewAsync(Type key)
        {
            _loggerManager.Start();

            var currentViewModel = GetPageViewModelFromTopPageStack();
            if (currentViewModel != null )
            {
                if (currentViewModel.PageMode != PageMode.ReadOnly && !await currentViewModel.Validate())
                {
                    _loggerManager.End();
                    return;
                }
            }

            // The dictionary is keyed by the view model's full type name, and the page's first
            // declared constructor must accept that view model as its only argument.
            var ctor = _pageViewModelDictionary[key.ToString()].GetTypeInfo().DeclaredConstructors.First();
            // The view model comes from the service locator rather than from the page, so whether
            // each call gets a new or shared instance depends on the container registration.
            var viewModel = ServiceLocator.Current.GetInstance(key);
            var page = ctor.Invoke(new[] { viewModel }) as Page;

            var topPage = GetTopPageFromStack();

            Navigation?.InsertPageBefore(page, topPage);
            await GoBackAsyncWithCreatingEvent(animated: false, fireCreatingEvent: true);

            _loggerManager.End();
        }

        /// <summary>
        /// Navigates back async
        /// </summary>
        /// <param name="animated">should be animated</param>
        /// <param name="noOfPages">number of pages to be popped</param>
        /// <returns>Task</returns>
        public async Task NavigateBackAsync(bool animated = true, int noOfPages = 1)
        {
            _loggerManager.Start();

            // Each pass removes one page and loads the one below it. If validation fails on, say,
            // the second of three passes, the first pop stays done and the loop stops.
            for (var i = 0; i < noOfPages; i++)
            {
                Page lastPage;
                PageViewModel lastPageOnStackViewModel;
                // Modal pages are removed first. Only when the modal stack is empty does a pass
                // pop the non-modal stack.
                if (Navigation?.ModalStack.Count > 0)
                {
                    lastPage = Navigation?.ModalStack.Last();
                    lastPageOnStackViewModel = lastPage?.BindingContext as PageViewModel;
                    if (lastPageOnStackViewModel != null)
                    {
                        // Going back validates only pages in Edit mode whose CancelChanges flag is
                        // false. Pushes validate every mode except ReadOnly.
                        if (lastPageOnStackViewModel.PageMode == PageMode.Edit 
                            && !lastPageOnStackViewModel.CancelChanges 
                            && !await lastPageOnStackViewModel.Validate())
                        {
                            _loggerManager.End();
                            return;
                        }

                        await lastPageOnStackViewModel.OnUnLoading();
                    }

                    // Runs before the pop so that bucket entries addressed to the leaving page and
                    // its view model are gone by the time the page below loads.
                    Reset(lastPage, lastPageOnStackViewModel);

                    await Navigation.PopModalAsync(animated);
                    // After a modal pop, the new current page is the next modal page if one
                    // remains, otherwise the top of the navigation stack.
                    lastPage = Navigation?.ModalStack.LastOrDefault() ?? Navigation?.NavigationStack.Last();
                    CurrentPage = lastPage;
                }
                else
                {
                    lastPage = Navigation?.NavigationStack.Last();
                    lastPageOnStackViewModel = lastPage?.BindingContext as PageViewModel;
                    if (lastPageOnStackViewModel != null)
                    {
                        if (lastPageOnStackViewModel.PageMode == PageMode.Edit
                            && !lastPageOnStackViewModel.CancelChanges 
                            && !await lastPageOnStackViewModel.Validate())
                        {
                            _loggerManager.End();
                            return;
                        }

                        await lastPageOnStackViewModel.OnUnLoading();
                    }

                    Reset(lastPage, lastPageOnStackViewModel); 

                    await Navigation.PopAsync(animated);
                    lastPage = Navigation?.NavigationStack.Last();
                    CurrentPage = lastPage;
                }

                // The page now on top gets OnLoading on every pass, including intermediate ones
                // when several pages are popped.
                lastPageOnStackViewModel = lastPage?.BindingContext as PageViewModel;
                if (lastPageOnStackViewModel != null)
                {
                    await lastPageOnStackViewModel.OnLoading();
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Inserts page before last page
        /// </summary>
        /// <param name="key">Key to page</param>
        public async Task InsertPageBeforeLastPage(Type key)
        {
            _loggerManager.Start();

            // Built the same way as in the Type overload of ReplaceViewAsync. No validation or
            // unloading of the current top page happens here.
            var ctor = _pageViewModelDictionary[key.ToString()].GetTypeInfo().DeclaredConstructors.First();
            var viewModel = ServiceLocator.Current.GetInstance(key);
            var page = ctor.Invoke(new[] { viewModel }) as Page;

            var topPage = GetTopPageFromStack();

            // The inserted page stays hidden under the current top. It receives OnCreating now,
            // and OnLoading only once a back navigation uncovers it.
            Navigation?.InsertPageBefore(page, topPage);

            var nextPageViewModel = page?.BindingContext as PageViewModel;
            if (nextPageViewModel != null)
            {
                await nextPageViewModel.OnCreating();
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Pushes view async with simple mvvm binding to given viewModel
        /// </summary>
        /// <param name="key">ViewModel key</param>
        /// <returns>Task</returns>
        public async Task PushViewAsync(string key, bool animated = true)
        {
            _loggerManager.Start();

            // A missing Navigation, or a top page without a PageViewModel, means nothing is pushed
            // and no hooks run.
            if (Navigation != null)
            {
                var lastPageViewModel = GetPageViewModelFromTopPageStack();
                if (lastPageViewModel != null)
                {
                    // A false validation result keeps the user on the current page.
                    if (lastPageViewModel.PageMode != PageMode.ReadOnly && !await lastPageViewModel.Validate())
                    {
                        _loggerManager.End();
                        return;
                    }
                    
                    // The old page is unloaded before the new page is even built. So if the new
                    // page has no PageViewModel, the push is skipped after the old page has
                    // already been unloaded.
                    await lastPageViewModel.OnUnLoading();

                    // Same parameterless-constructor requirement as the string overload of
                    // ReplaceViewAsync.
                    var nextPageType = _pageViewModelDictionary[key].GetTypeInfo().DeclaredConstructors.First().Invoke(null) as Page;
                    // The page's BindingContext must already be a PageViewModel once its
                    // constructor returns, or the push is skipped.
                    var nextPageViewModel = nextPageType?.BindingContext as PageViewModel;
                    if (nextPageViewModel != null)
                    {
                        // CurrentPage is set before PushAsync, so it already names the new page
                        // while OnCreating and OnLoading run.
                        CurrentPage = nextPageType;
                        await Navigation.PushAsync(nextPageType, animated);
                        await nextPageViewModel.OnCreating();                                                                   
                        await nextPageViewModel.OnLoading();
                    }
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Same sequence as the string overload, except that the page constructor receives a view
        /// model resolved from ServiceLocator for key. key must be registered under key.ToString().
        /// </summary>
        public async Task PushViewAsync(Type key, bool animated = true)
        {
            _loggerManager.Start();

            if (Navigation != null)
            {
                var lastPageViewModel = GetPageViewModelFromTopPageStack();
                if (lastPageViewModel != null)
                {
                    if (lastPageViewModel.PageMode != PageMode.ReadOnly && !await lastPageViewModel.Validate())
                    {
                        _loggerManager.End();
                        return;
                    }
                    
                    await lastPageViewModel.OnUnLoading();

                    var ctor = _pageViewModelDictionary[key.ToString()].GetTypeInfo().DeclaredConstructors.First();
                    var viewModel = ServiceLocator.Current.GetInstance(key);
                    var nextPageType = ctor.Invoke(new[] { viewModel }) as Page;
                    var nextPageViewModel = nextPageType?.BindingContext as PageViewModel;
                    if (nextPageViewModel != null)
                    {
                        CurrentPage = nextPageType;
                        await Navigation.PushAsync(nextPageType, animated);
                        await nextPageViewModel.OnCreating();                                                                   
                        await nextPageViewModel.OnLoading();
                    }
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Goes through the Type overload, so T is the view model type and is resolved from the
        /// service locator.
        /// </summary>
        public async Task PushViewAsync<T>(bool animated = true)
        {
            await PushViewAsync(typeof(T), animated);
        }

        /// <summary>
        /// Pushes modal async with simple mvvm binding to given viewModel
        /// </summary>
        /// <param name="key">ViewModel key</param>
        /// <returns>Task</returns>
        public async Task PushModalAsync(string key, bool animated = true)
        {
            _loggerManager.Start();

            if (Navigation != null)
            {
                // The page validated and unloaded is the top of the non-modal stack, even when a
                // modal page is already showing.
                var lastPageViewModel = GetPageViewModelFromTopPageStack();
                if (lastPageViewModel != null)
                {
                    if (lastPageViewModel.PageMode != PageMode.ReadOnly && !await lastPageViewModel.Validate())
                    {
                        _loggerManager.End();
                        return;
                    }
                    
                    await lastPageViewModel.OnUnLoading();

                    var nextPageType = _pageViewModelDictionary[key].GetTypeInfo().DeclaredConstructors.First().Invoke(null) as Page;
                    var nextPageViewModel = nextPageType?.BindingContext as PageViewModel;
                    if (nextPageViewModel != null)
                    {
                        CurrentPage = nextPageType;
                        // The new page goes onto the modal stack, which NavigateBackAsync pops
                        // before any non-modal page.
                        await Navigation.PushModalAsync(nextPageType, animated);
                        await nextPageViewModel.OnCreating();
                        await nextPageViewModel.OnLoading();
                    }
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// The modal counterpart of PushViewAsync(Type): the same view model resolution and hook
        /// order, with PushModalAsync.
        /// </summary>
        public async Task PushModalAsync(Type key, bool animated = true)
        {
            _loggerManager.Start();

            if (Navigation != null)
            {
                var lastPageViewModel = GetPageViewModelFromTopPageStack();
                if (lastPageViewModel != null)
                {
                    if (lastPageViewModel.PageMode != PageMode.ReadOnly && !await lastPageViewModel.Validate())
                    {
                        _loggerManager.End();
                        return;
                    }
                    
                    await lastPageViewModel.OnUnLoading();

                    var ctor = _pageViewModelDictionary[key.ToString()].GetTypeInfo().DeclaredConstructors.First();
                    var viewModel = ServiceLocator.Current.GetInstance(key);
                    var nextPageType = ctor.Invoke(new[] { viewModel }) as Page;
                    var nextPageViewModel = nextPageType?.BindingContext as PageViewModel;
                    if (nextPageViewModel != null)
                    {
                        CurrentPage = nextPageType;
                        await Navigation.PushModalAsync(nextPageType, animated);
                        await nextPageViewModel.OnCreating();
                        await nextPageViewModel.OnLoading();
                    }
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Goes back to root with simple mvvm binding to given viewModel
        /// </summary>
        /// <returns>Task</returns>
        public async Task GoBackToRootAsync(bool animated = true)
        {
            _loggerManager.Start();

            if (Navigation != null)
            {
                // Only the current top page is validated and reset. Pages between it and the root
                // are removed by PopToRootAsync without OnUnLoading or Reset.
                var lastPage = GetTopPageFromStack();
                var lastPageViewModel = lastPage.BindingContext as PageViewModel;

                if (lastPageViewModel != null)
                {
                    // If the top page has no PageViewModel, the whole method does nothing,
                    // including the pop.
                    if (lastPageViewModel.PageMode != PageMode.ReadOnly && !await lastPageViewModel.Validate())
                    {
                        _loggerManager.End();
                        return;
                    }
                    
                    await lastPageViewModel.OnUnLoading();

                    Reset(lastPage, lastPageViewModel);
                    
                    // CurrentPage is not updated on this path.
                    await Navigation.PopToRootAsync(animated);
                    // OnLoading runs on the root page once it is uncovered.
                    var nextPageViewModel = GetPageViewModelFromTopPageStack();
                    
                    if (nextPageViewModel != null)
                    {
                        await nextPageViewModel.OnLoading();
                    }
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Configures navigation service
        /// </summary>
        /// <param name="key">key for the ViewModel</param>
        /// <param name="pageType">page type for the ViewModel</param>
        public void Configure(string key, Type pageType)
        {
            // Re-registering a key replaces its page type, so the last call for a key wins.
            lock (_pageViewModelDictionary)
            {
                if (_pageViewModelDictionary.ContainsKey(key))
                {
                    _pageViewModelDictionary[key] = pageType;
                }
                else
                {
                    _pageViewModelDictionary.Add(key, pageType);
                }
            }
        }

        /// <summary>
        /// Returns a list of PageViewModels currently in the NavigationStack.
        /// </summary>
        public IReadOnlyList<PageViewModel> GetPageViewModelStack()
        {
            var viewModelList = new List<PageViewModel>();
            // The list runs from root to top and leaves out modal pages and pages without a
            // PageViewModel.
            foreach (var page in Navigation.NavigationStack)
            {
                if (page.BindingContext is PageViewModel viewModel)
                {
                    viewModelList.Add(viewModel);
                }
            }

            return viewModelList;
        }

        public async Task GoToPrivacyPolicyPage()
        {
            _loggerManager.Start();

            // Uses the Type overload, so the view model comes from the service locator.
            await PushViewAsync(typeof(PrivacyPolicyPageViewModel));

            _loggerManager.End();
        }

        public async Task GoToChangeJobsitePage()
        {
            _loggerManager.Start();

            await PushViewAsync(typeof(ChangeJobsitePageViewModel));

            _loggerManager.End();
        }

        public async Task GoTo<T>()
        {
            _loggerManager.Start();

            // Passes the type name as a string, which selects the overload that builds the page
            // with its parameterless constructor. PushViewAsync<T> instead uses the service
            // locator.
            await PushViewAsync(typeof(T).ToString());

            _loggerManager.End();
        }

        public void SetLandingPageAsMain()
        {
            // Initialize stores this page's Navigation, which all other methods use. The page then
            // becomes the root of a new NavigationPage that is set as the application's main page.
            var landingDetailPage = new LandingDetailPage();
            Initialize(landingDetailPage);
            Microsoft.Maui.Controls.Application.Current.MainPage = new NavigationPage(landingDetailPage);
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the BindingContext type of the top non-modal page. It is null when Navigation is
        /// unset, the stack is empty or the top page has no BindingContext.
        /// </summary>
        private Type GetTypeOfTopPage()
        {
            return Navigation
                ?.NavigationStack
                ?.LastOrDefault()?
                .BindingContext
                ?.GetType();
        }

        /// <summary>
        /// Returns null when Navigation is unset or the non-modal stack is empty.
        /// </summary>
        private Page GetTopPageFromStack()
        {
            return Navigation?.NavigationStack?.LastOrDefault();
        }

        /// <summary>
        /// Pops one non-modal page and loads the page uncovered beneath it. Only the replace
        /// methods call this, passing fireCreatingEvent true so the freshly inserted page gets
        /// OnCreating first.
        /// </summary>
        private async Task GoBackAsyncWithCreatingEvent(bool animated = true, bool fireCreatingEvent = false)
        {
            _loggerManager.Start();

            if (Navigation != null)
            {
                var lastPage = GetTopPageFromStack();
                var lastPageViewModel = lastPage.BindingContext as PageViewModel;

                if (lastPageViewModel != null)
                {
                    // Uses the back-navigation rule: only Edit mode without CancelChanges is
                    // validated. On failure the pop is skipped.
                    if (lastPageViewModel.PageMode == PageMode.Edit 
                        && !lastPageViewModel.CancelChanges 
                        && !await lastPageViewModel.Validate())
                    {
                        _loggerManager.End();
                        return;
                    }

                    await lastPageViewModel.OnUnLoading();
                }

                Reset(lastPage, lastPageViewModel);

                // The pop runs through the thread manager, and CurrentPage then takes the page
                // now on top, as the other back paths do.
                await _threadManager.BeginInvokeOnMainThreadAsync(() => Navigation.PopAsync(animated));
                CurrentPage = GetTopPageFromStack();
                var nextPageViewModel = GetPageViewModelFromTopPageStack();
                if (nextPageViewModel != null)
                {
                    // The uncovered page has just been constructed by a replace and has not yet
                    // received OnCreating.
                    if (fireCreatingEvent)
                    {
                        await nextPageViewModel.OnCreating();
                    }

                    await nextPageViewModel.OnLoading();
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Resets page and page view model
        /// </summary>
        /// <param name="lastPage">Last page</param>
        /// <param name="lastPageViewModel">Last page viewmodel</param>
        private void Reset(Page lastPage, PageViewModel lastPageViewModel)
        {
            // Drops every bucket entry whose key ends with the page's type name, meaning entries
            // addressed to this page type. Data left for a page that never took it therefore does
            // not reach a later page of the same type.
            RemoveAllForType(lastPage.GetType());
            // The view model may be null (NavigateBackAsync passes null for plain pages), and then
            // only the page's entries are dropped.
            if (lastPageViewModel != null)
            {
                RemoveAllForType(lastPageViewModel.GetType());
            }

            // Pages implementing IPageReset also get their own Reset call when they leave.
            var pageToReset = lastPage as IPageReset;
            if (pageToReset != null)
            {
                pageToReset.Reset();
            }
        }
        #endregion

        #region === Bucket ===
        /// <summary>
        /// Put object into bucket before doing PopTo.
        /// </summary>
        /// <typeparam name="TReceiverType">Receiver type.</typeparam>
        /// <param name="objToPass">Object to pass.</param>
        /// <param name="item">Bucket item to identify type of the item being passed over.</param>
        /// <exception cref="ArgumentException">Wrong receiver type.</exception>
        public void PutToBucketBeforePopTo<TReceiverType>(object objToPass, BucketItem item)
        {
            // IsSubclassOf is strict, so passing Page or PageViewModel itself as TReceiverType
            // throws.
            if (typeof (TReceiverType).IsSubclassOf(typeof (Page)) ||
                typeof (TReceiverType).IsSubclassOf(typeof (PageViewModel)))
            {
                // No sender is recorded, so the receiver type fills both ends of the key. A
                // receiver App.DetailVm with item name X gives "App.DetailVm.X.App.DetailVm". A
                // later put of the same item for the same receiver overwrites the earlier one.
                var key = typeof (TReceiverType) + "."
                          + item.ToString("G") + "."
                          + typeof (TReceiverType);
                _bucket[key] = objToPass;
            }
            else
            {
                throw new ArgumentException("Wrong type of receiver!!! Receiver has to be Page or PageViewModel");
            }
        }

        /// <summary>
        /// Put object into bucket before doing PushTo.
        /// </summary>
        /// <typeparam name="TReceiverType">Receiver type.</typeparam>
        /// <param name="objToPass">Object to pass.</param>
        /// <param name="item">Bucket item to identify type of the item being passed over.</param>
        /// <param name="thisSender">PageViewModel or Page that is passing the data.</param>
        /// <exception cref="ArgumentException">Wrong receiver type.</exception>
        public void PutToBucketBeforePushTo<TReceiverType>(object objToPass, BucketItem item, object thisSender)
        {
            // This is accepted in two cases. The first is a sender that is a Page or
            // PageViewModel, with a receiver that is a strict subclass of either. The second is
            // any sender that is INavigable, whatever the receiver type.
            if (
                (
                    ((thisSender is Page || thisSender is PageViewModel) &&
                     (typeof(TReceiverType).IsSubclassOf(typeof(Page)) ||
                      typeof(TReceiverType).IsSubclassOf(typeof(PageViewModel))))
                    ||
                    (thisSender is INavigable)
                )
                )
            {
                // Sender type, item name and receiver type, in that order. Sender App.ListVm, item
                // X and receiver App.DetailVm give "App.ListVm.X.App.DetailVm".
                var key = thisSender.GetType() + "."
                          + item.ToString("G") + "."
                          + typeof(TReceiverType);
                _bucket[key] = objToPass;
            }
            else
            {
                throw new ArgumentException("Wrong type of receiver!!! Receiver has to be Page or PageViewModel");
            }
        }


        /// <summary>
        /// Take the given object out from the bucket.
        /// </summary>
        /// <typeparam name="TObjectToTakeType">Type of object expected.</typeparam>
        /// <param name="item">Bucket item type.</param>
        /// <param name="thisSender">Who is taking the object.</param>
        /// <returns>Object that is being taken from the bucket.</returns>
        public TObjectToTakeType TakeFromBucket<TObjectToTakeType>(BucketItem item, object thisSender)
        {
            // Both key forms end with item plus receiver type. A receiver App.DetailVm asking for
            // X therefore matches "X.App.DetailVm" whichever method put the object.
            var partialKey = item.ToString("G") + "." + thisSender.GetType();
            // SingleOrDefault throws InvalidOperationException when more than one key matches.
            // That happens, for example, when two different senders put the same item for the same
            // receiver.
            var key = _bucket.Keys.SingleOrDefault(x => x.EndsWith(partialKey));
            if (string.IsNullOrEmpty(key))
            {
                return default(TObjectToTakeType);
            }
            var objToTake = _bucket[key];
            // Taking removes the entry, so a second take of the same item returns default. The
            // cast below throws if the stored object is not a TObjectToTakeType.
            _bucket.Remove(key);
            return (TObjectToTakeType) objToTake;
        }

        /// <summary>
        /// Look inside the bucket at the spot for the specific item type.
        /// </summary>
        /// <typeparam name="TObjectToTakeType">Type of object expected.</typeparam>
        /// <param name="item">Bucket item type.</param>
        /// <param name="thisSender">Who is looking into the bucket.</param>
        /// <returns>Object that was found in the bucket.</returns>
        public TObjectToTakeType LookIntoBucketAt<TObjectToTakeType>(BucketItem item, object thisSender)
        {
            // Uses the same matching as TakeFromBucket but leaves the entry in place, so repeated
            // looks return the same object.
            var partialKey = item.ToString("G") + "." + thisSender.GetType();
            var key = _bucket.Keys.SingleOrDefault(x => x.EndsWith(partialKey));
            if (string.IsNullOrEmpty(key))
            {
                return default(TObjectToTakeType);
            }
            return (TObjectToTakeType)_bucket[key];
        }

        /// <summary>
        /// Check bucket for specific item type.
        /// </summary>
        /// <param name="item">Bucket item type to look for.</param>
        /// <returns><code>True</code> if the item type was found.</returns>
        public bool CheckBucketForItem(BucketItem item)
        {
            // Matches the item name anywhere in any key, whichever sender put it and whichever
            // receiver it is meant for.
            var partialKey = item.ToString("G");

            return _bucket.Keys.Any(x => x.Contains(partialKey));
        }

        public void RemoveAllForType(Type puttersType)
        {
            // Matches keys by their last segment, which is the receiver type in both key forms.
            // Entries that the given type put for other receivers are kept.
            var items = _bucket.Keys.Where(x => x.EndsWith(puttersType.ToString())).ToList();
            foreach (var item in items)
            {
                _bucket.Remove(item);
            }
        }
        #endregion
    }
}
