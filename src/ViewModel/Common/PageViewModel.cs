/*
 * Base for page view models. It holds the shared services passed in by subclasses and tracks a
 * page mode with derived read-only, new and edit flags. It also exposes device and screen facts
 * and defines empty virtual lifecycle hooks for subclasses to override. Navigation history is fed
 * from OnAppearing, the default back action navigates back, and a language change is pushed to
 * every page view model on the navigation stack.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Common
{
    public class PageViewModel : ViewModelBase
    {
        protected readonly ICommandFactory CommandFactory;
        protected readonly IMessagingHelper MessagingHelper;
        protected readonly INavigationService NavigationService;
        protected readonly IPopupHelper PopupHelper;
        protected readonly ITranslationService TranslationService;
        protected readonly IOperationHelper Operation;

        public PageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager,
            ITranslationService translationService, IOperationHelper operation) : base(loggerManager)
        {
            TranslationService = translationService;
            NavigationService = navigationService;
            CommandFactory = commandFactory;
            PopupHelper = popupHelper;
            MessagingHelper = messagingHelper;
            Operation = operation;
            // Pages start in PageMode.None, so IsReadOnly, IsNew and IsEdit are all false until a
            // SetPageMode call.
            PageMode = PageMode.None;
            CancelChanges = false;
        }

        private bool _isLoadingData;
        public bool IsLoadingData
        {
            get
            {
                return _isLoadingData;
            }
            set
            {
                this.SetProperty(ref _isLoadingData, value);
                // The hook runs on every assignment, even when SetProperty found the value
                // unchanged.
                OnDataLoadingIndicatorChange();
            }
        }

        private PageMode _pageMode;
        public PageMode PageMode
        {
            get
            {
                return _pageMode;
            }
            private set
            {
                this.SetProperty(ref _pageMode, value);
                // The three derived flags are re-announced on every assignment so bindings re-read
                // them.
                this.OnPropertyChanged("IsReadOnly");
                this.OnPropertyChanged("IsNew");
                this.OnPropertyChanged("IsEdit");
            }
        }

        public bool CancelChanges { get; set; }

        public bool IsReadOnly => PageMode == PageMode.ReadOnly;

        public bool IsNew => PageMode == PageMode.New;

        public bool IsEdit => PageMode == PageMode.Edit;

        /// <summary>
        /// Compares the main display's current width in pixels with 1080.
        /// </summary>
        public bool IsFullHdAtLeast => Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width >= (double)1080;

        public double ScreenSize
        {
            get
            {
                var density = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density;
                var width = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width;
                var height = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Height;

                // The pixel diagonal divided by the density scale gives the diagonal in
                // device-independent units, not inches. For example, 1080 by 1920 at density 2.625
                // gives sqrt(4852800) / 2.625, about 839.2.
                var screenInches = System.Math.Sqrt(System.Math.Pow(width, 2) + System.Math.Pow(height, 2)) / density;
                return screenInches;
            }
        }

        /// <summary>
        /// Texts comes straight from the translation service, so raising a Texts change is enough
        /// for bindings to pick up a new language.
        /// </summary>
        public Dictionary<string, string> Texts => TranslationService.Texts;

        public bool IsTablet => Microsoft.Maui.Devices.DeviceInfo.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet;

        public bool IsAndroid => Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android;
        public Microsoft.Maui.Controls.Page Page { get; set; }

        /// <summary>
        /// Returns whether the page is editable. A local-only item becomes New or Edit depending on
        /// isNew and returns true; any other item becomes ReadOnly and returns false, ignoring
        /// isNew.
        /// </summary>
        protected bool SetPageMode(bool isLocalOnly, bool isNew = false)
        {
            if (isLocalOnly)
            {
                if (isNew)
                {
                    PageMode = PageMode.New;
                    return true;
                }
                else
                {
                    PageMode = PageMode.Edit;
                    return true;
                }
            }
            else
            {
                PageMode = PageMode.ReadOnly;
                return false;
            }
        }

        protected void SetReadOnlyPageMode()
        {
            PageMode = PageMode.ReadOnly;
        }

        protected bool SetPageMode(PageMode pageMode)
        {
            PageMode = pageMode;
            // Returns false only for ReadOnly; every other mode, None included, returns true.
            if (PageMode == PageMode.ReadOnly)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public virtual void DeviceOrientationChanged()
        {

        }

        public virtual Task OnCreating()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnLoading()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnUnLoading()
        {
            return Task.CompletedTask;
        }

        public virtual void OnAppearing()
        {
            // Records the full type name in navigation history; an override that skips the base
            // call leaves the page out of it.
            NavigationService.AddToHistory(this.GetType().ToString());
        }

        public virtual async Task OnBackButton()
        {
            await NavigationService.NavigateBackAsync(true);
        }

        public virtual void OnDisappearing()
        {

        }

        protected virtual async Task LoadPage()
        {
            await Task.CompletedTask;
        }

        protected virtual async Task UnloadPage()
        {
            await Task.CompletedTask;
        }

        public virtual async Task<bool> Validate()
        {
            await Task.CompletedTask;
            // Default validation always passes.
            return true;
        }

        public void OnTranslationsChanged()
        {
            OnPropertyChanged("Texts");
        }

        public virtual void OnDataLoadingIndicatorChange()
        {

        }

        /// <summary>
        /// The culture is changed and awaited first. Then each page view model on the navigation
        /// stack raises a Texts change, so its bindings re-read the new translations; notifying
        /// before the change would re-read the old text.
        /// </summary>
        public async Task ChangeCurrentLanguage(string culture)
        {
            _loggerManager.Start("ChangeCurrentLanguage", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/Common/PageViewModel.cs");

            await TranslationService.ChangeCurrentCulture(culture);

            var pageList = NavigationService.GetPageViewModelStack();

            foreach (var page in pageList)
            {
                page.OnTranslationsChanged();
            }

            _loggerManager.End(methodName: "ChangeCurrentLanguage", className: "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/Common/PageViewModel.cs");
        }

        public void ReloadPage()
        {
            // Does nothing when no handler is subscribed.
            ReloadRequested?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler ReloadRequested;
    }
}
