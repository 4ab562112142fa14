/*
 * Code-behind for a landing detail page. It binds a LandingDetailViewModel from the service
 * locator and adds a menu toolbar item wired to that view model's OpenMenuCommand. When a jobsite
 * id is set, construction switches the translation culture before the XAML loads. Each appearance
 * shows or hides the navigation bar and hooks grid changes to re-measure the scroll view, and
 * disappearing removes that hook.
 */
using System;
using CommonServiceLocator;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.UiHelpers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Landing;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Consts;
using ZalreTia.ViewModel;
using System.ComponentModel;
using ToolbarItem = ZalreTia.Forms.UiHelpers.ToolbarItem;

namespace ZalreTia.Forms.Pages.LandingPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingDetailPage : ContentPage
    {
        public LandingDetailPage()
        {
            ServiceLocator.Current.GetInstance<IOperationHelper>().Exec(() =>
            {
                if (!string.IsNullOrEmpty(ServiceLocator.Current.GetInstance<IJobsitesInfoHelper>().GetCurrentJobsiteId()))
                {
                    // Runs before InitializeComponent, so the culture change finishes before any
                    // page content is created.
                    SetCurrentLanguage();
                }
                this.InitializeComponent();
                var viewModel = ServiceLocator.Current.GetInstance<LandingDetailViewModel>();
                BindingContext = viewModel;
                new ToolbarItem(this, viewModel, nameof(viewModel.IsReadOnly), new CustomToolBarItem()
                {
                    Command = viewModel.OpenMenuCommand,
                    AutomationId = "Menu",
                    Glyph = Icon.FA_menu
                }, true);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.BindingContext as LandingDetailViewModel)?.OnAppearing();
            // The handler is added on every appearance, and OnDisappearing removes it, so it is
            // not attached twice when the page reappears.
            this.grid.PropertyChanged += UpdateView;
            // The bar is hidden if registration has not succeeded or an error was recorded during
            // the last session, and shown otherwise.
            if (!ServiceLocator.Current.GetInstance<IAppSettingsHelper>().IsRegistrationProcessSuccess() || ServiceLocator.Current.GetInstance<IDiagnosticService>().GetErrorOccuredDuringLastSession())
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as PageViewModel)?.OnDisappearing();
            this.grid.PropertyChanged -= UpdateView;
        }

        private void UpdateView(object sender, PropertyChangedEventArgs e)
        {
            (this.scrollView as Microsoft.Maui.IView)?.InvalidateMeasure();
        }

        private void SetCurrentLanguage()
        {
            var appSettings = ServiceLocator.Current.GetInstance<IAppSettingsHelper>();
            var translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            var operationHelper = ServiceLocator.Current.GetInstance<IOperationHelper>();
            var consts = ServiceLocator.Current.GetInstance<IConstService>();
            Exception exceptione = null;
            // The async culture change runs on a thread-pool task, and Wait blocks the caller
            // until it finishes, which keeps this method synchronous.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var currentCulture = appSettings.GetAppSettingOrDefault(consts.AppSettings.CURRENT_CULTURE, string.Empty);
                    await translationService.ChangeCurrentCulture(currentCulture);
                }
                catch (Exception ex)
                {
                    // The exception is stored rather than rethrown, so Wait returns normally and
                    // the error is handled afterwards on the calling thread.
                    exceptione = ex;
                }
            }).Wait();
            if (exceptione != null)
            {
                operationHelper.HandleException(exceptione, nameof(SetCurrentLanguage));
            }
        }

    }
}
