/*
 * Builds the two-tab bar shared by the piece-work pages: a list tab and a signature tab. Each tab
 * is bound to a cached command that replaces the current view with its page. The tab list is built
 * once on first access and then reused. RefreshTabsAccessibility toggles only the last tab, which
 * is the signature tab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.PieceWork;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkSignaturePage;

namespace ZalreTia.ViewModel.LEM.PieceWork
{
    public class PieceWorkTabComponent : PageViewModel, IPieceWorkTabComponent

    {
        #region Members

        private ICommand _workPieceListCommand;
        private ICommand _workPieceSignatureCommand;

        private List<TabViewModel> _tabs;
        /// <summary>
        /// Tabs start visible until a page sets this to false.
        /// </summary>
        private bool _tabsAreVisible = true;

        #endregion
        #region Constructor

        public PieceWorkTabComponent(INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager,
                   translationService, operation)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Built lazily, so TranslationService and the commands are ready when labels and bindings
        /// are created. The signature tab must stay last, because RefreshTabsAccessibility
        /// addresses it by position.
        /// </summary>
        public List<TabViewModel> Tabs => _tabs ?? (_tabs = new List<TabViewModel>
            {
                new TabViewModel
                {
                    Index = 0,
                    Label = TranslationService.GetText("group:Mobile_Main;key:PieceWorkTabPage_PieceWorkList"),
                    Icon = Common.Icon.FA_List,
                    Command = WorkPieceListCommand
                },
                new TabViewModel
                {
                    Index = 1,
                    Label = TranslationService.GetText("group:Mobile_Main;key:PieceWorkTabPage_Signature"),
                    Icon = Common.Icon.FA_thumbs_up,
                    Command = WorkPieceSignatureCommand
                }
            });

        public bool TabsAreVisible
        {
            get => _tabsAreVisible;
            set => SetProperty(ref _tabsAreVisible, value);
        }

        /// <summary>
        /// Created once and shared by the list tab.
        /// </summary>
        public ICommand WorkPieceListCommand => _workPieceListCommand ?? (_workPieceListCommand = CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () => { await NavigationService.ReplaceViewAsync(typeof(PieceWorkListPageViewModel)); });
                }));

        /// <summary>
        /// Created once and shared by the signature tab.
        /// </summary>
        public ICommand WorkPieceSignatureCommand => _workPieceSignatureCommand ?? (_workPieceSignatureCommand = CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () => { await NavigationService.ReplaceViewAsync(typeof(PieceWorkSignatureManagePageViewModel)); });
                }));

        #endregion

        #region Methods

        public void RefreshTabsAccessibility(List<AccessoryViewModel> accessoryViewModelList)
        {
            _loggerManager.Start(nameof(RefreshTabsAccessibility), className: "ViewModel/LEM/PieceWork/PieceWorkTabComponent.cs");


            // Enables the signature tab only if some accessory has a quantity above zero. Example:
            // quantities 0 and 2 enable it, while all zeros or an empty list disable it.
            Tabs[Tabs.Count - 1].IsEnabled = accessoryViewModelList.Any(x => x.Quantity > 0);
            _loggerManager.End("5377465", nameof(RefreshTabsAccessibility), className: "ViewModel/LEM/PieceWork/PieceWorkTabComponent.cs");
        }

        #endregion
    }
}
