/*
 * Provides the two-tab header for movement pages: a metadata tab and an articles tab, each bound
 * to a command that replaces the current view. The metadata command loads the current movement and
 * opens the page view model that matches its movement type constant. The articles command always
 * opens the article list page. Tabs and commands are created lazily on first read and then cached.
 * TabsAreVisible raises change notification through SetProperty so bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement;
using ZalreTia.ViewModel.Movement.ArticleListPage;
using ZalreTia.ViewModel.Movement.DeliveryMovementPage;
using ZalreTia.ViewModel.Movement.InflowMovementPage;
using ZalreTia.ViewModel.Movement.OutflowMovementPage;
using ZalreTia.ViewModel.Movement.ReturnMovementPage;
using ZalreTia.ViewModel.Movement.TransferMovementPage;

namespace ZalreTia.ViewModel.Movement
{
    public class MovementTabComponent : PageViewModel, IMovementTabComponent
    {
        #region Fields
        private readonly IMovementDataService _movementDataService;
        private readonly IConstService _consts;

        private ICommand _metadataCommand;
        private ICommand _articlesCommand;

        private bool _tabsAreVisible;
        private List<TabViewModel> _tabs;
        #endregion Fields

        #region Constructor
        public MovementTabComponent(INavigationService navigationService, ICommandFactory commandFactory,
          IPopupHelper popupHelper, IMessagingHelper messagingHelper,
          ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation,
          IMovementDataService movementDataService, IConstService consts)
          : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _movementDataService = movementDataService;
            _consts = consts;
        }
        #endregion Constructor

        #region Properties

        public List<TabViewModel> Tabs
        {
            get
            {
                // The list is built once, and later reads return the same list, so labels keep the
                // translation that was active at first access.
                return _tabs ??= new List<TabViewModel>
                {
                    new()
                    {
                        // Index 0 is metadata and 1 is articles; reading MetadataCommand and
                        // ArticlesCommand here creates those cached commands if they do not exist
                        // yet.
                        Index = 0,
                        Label = TranslationService.GetText("group:Mobile_Movement;key:MovementTabPage_Metadata"),
                        Icon = Icon.FA_tags,
                        Command = MetadataCommand
                    },
                    new()
                    {
                        Index = 1,
                        Label = TranslationService.GetText("group:Mobile_Movement;key:MovementTabPage_Articles"),
                        Icon= Icon.FA_truck_loading,
                        Command = ArticlesCommand
                    }
                };
            }
        }

        public bool TabsAreVisible
        {
            get => _tabsAreVisible;
            set => SetProperty(ref _tabsAreVisible, value);
        }
        #endregion Properties

        #region Commands

        /// <summary>
        /// The command body runs inside Operation.UserActionAsync, and the created command is
        /// stored in _metadataCommand so every read returns the same instance.
        /// </summary>
        public ICommand MetadataCommand => _metadataCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The movement is read when the command runs, not when the tab is built, so the tab
            // follows whatever movement the data service currently points to; a current movement
            // must exist because its MovementTypeId is read directly.
            var model = await _movementDataService.GetCurrent();
            // Type ids are compared with the IConstService constants in order; an id that matches
            // none of the five leaves the view unchanged.
            if (model.MovementTypeId == _consts.MovementType.DELIVERY)
            {
                await NavigationService.ReplaceViewAsync(typeof(DeliveryMovementPageViewModel).ToString());
            }
            else if (model.MovementTypeId == _consts.MovementType.RETURN)
            {
                await NavigationService.ReplaceViewAsync(typeof(ReturnMovementPageViewModel).ToString());
            }
            else if (model.MovementTypeId == _consts.MovementType.TRANSFER)
            {
                await NavigationService.ReplaceViewAsync(typeof(TransferMovementPageViewModel).ToString());
            }
            else if (model.MovementTypeId == _consts.MovementType.INFLOW)
            {
                // Inflow and outflow pass the Type itself, whereas the other branches pass its
                // full name from ToString().
                await NavigationService.ReplaceViewAsync(typeof(InflowMovementPageViewModel));
            }
            else if (model.MovementTypeId == _consts.MovementType.OUTFLOW)
            {
                await NavigationService.ReplaceViewAsync(typeof(OutflowMovementPageViewModel));
            }

        }));

        public ICommand ArticlesCommand => _articlesCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
           // The articles tab navigates to the same page whatever the movement type.
           await NavigationService.ReplaceViewAsync(typeof(ArticleListPageViewModel).ToString());
        }));

        #endregion Commands
    }
}
