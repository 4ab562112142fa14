/*
 * Reuses the scaffold search page view model with the same injected services, passed to the base
 * constructor in the same order, and changes only what the back action does.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage
{
    public class ScaffoldDetailScaffoldSearchPageViewModel : ScaffoldSearchPageViewModel
    {
        public ScaffoldDetailScaffoldSearchPageViewModel(INavigationService navigationService, 
                                                        ICommandFactory commandFactory, 
                                                        IPopupHelper popupHelper, 
                                                        IMessagingHelper messagingHelper,
                                                        ILoggerManager loggerManager, 
                                                        IOperationHelper operation,
                                                        ITranslationService translationService, 
                                                        IAppDataContainerService appDataContainerService) 
                                                        : base(navigationService, 
                                                               commandFactory, 
                                                               popupHelper, 
                                                               messagingHelper,
                                                               loggerManager, 
                                                               operation,
                                                               translationService, 
                                                               appDataContainerService)
        {
        }

        /// <summary>
        /// Overrides the back handling so that leaving this search page returns all the way to the
        /// root page of the navigation stack, not just one step back.
        /// </summary>
        public override async Task OnBackButton()
        {
            // The Start and End logger calls bracket the navigation, as in the other page
            // handlers.
            _loggerManager.Start();

            await NavigationService.GoBackToRootAsync(true);

            _loggerManager.End();
        }
    }
}
