/*
 * Base view model for movement form pages. After a save it hands the current movement id back to
 * the movement list page, but only when that list sits directly below this page in the navigation
 * stack. The id is tagged as new or edited according to the page mode. Subclasses share the
 * injected movement data service.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Movement.MovementListPage;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.ViewModel.Movement
{
    public class BaseMovementPageViewModel : FormPageViewModel
    {
        #region Fields
        protected readonly IMovementDataService _movementDataService;
        #endregion Fields

        #region Constructor
        public BaseMovementPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper,
            ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IMovementDataService movementDataService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _movementDataService = movementDataService;
        }
        #endregion Constructor
        protected void PutToBucketCurrentId()
        {
            var pageModelStack = NavigationService.GetPageViewModelStack();
            // Index Count - 2 is the page just below the current one, so the stack must hold at
            // least two entries before this method is called.
            var secondLastPageModelStack = pageModelStack[pageModelStack.Count - 2];

            if (secondLastPageModelStack is MovementListPageViewModel)
            {
                // Only the New and Edit modes put an id in the bucket; any other page mode returns
                // without passing anything back to the list.
                if (PageMode == PageMode.New)
                {
                    NavigationService.PutToBucketBeforePopTo<MovementListPageViewModel>(_movementDataService.CurrentId, BucketItem.NewMovementId);
                }

                if (PageMode == PageMode.Edit)
                {
                    NavigationService.PutToBucketBeforePopTo<MovementListPageViewModel>(_movementDataService.CurrentId, BucketItem.EditMovementId);
                }
            }
        }
    }
}
