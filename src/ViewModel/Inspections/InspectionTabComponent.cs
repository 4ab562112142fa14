using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionCheckListPage;
using ZalreTia.ViewModel.Inspections.InspectionPicturesPage;
using ZalreTia.ViewModel.Inspections.InspectionSummaryPage;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask;

namespace ZalreTia.ViewModel.Inspections
{
    /// <summary>
    /// Tab bar of the inspection pages: task, checklist, pictures and summary, in that order of
    /// index. The pages all work on the current inspection of IInspectionDataService.
    /// </summary>
    public class InspectionTabComponent : PageViewModel, IInspectionTabComponent
    {
        #region Fields
        private readonly IInspectionDataService _inspectionDataService;

        private ICommand _taskCommand;
        private ICommand _checkListCommand;
        private ICommand _picturesCommand;
        private ICommand _summaryCommand;

        private bool _tabsAreVisible;
        private List<TabViewModel> _tabs;
        #endregion Fields

        #region Constructor
        public InspectionTabComponent(INavigationService navigationService, ICommandFactory commandFactory,
            IPopupHelper popupHelper, IMessagingHelper messagingHelper,
            ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation,
            IInspectionDataService inspectionDataService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _inspectionDataService = inspectionDataService;
            // The tab bar shows on the pages of a saved inspection; a new task's page hides it until saved.
            _tabsAreVisible = inspectionDataService.CurrentId != null;
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Built once on first read; the checklist label and the IsEnabled flags change on these
        /// same instances.
        /// </summary>
        public List<TabViewModel> Tabs => _tabs ??= new List<TabViewModel>
        {
            new()
            {
                Index = 0,
                Label = TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_Task"),
                Icon = Icon.FA_tags,
                Command = TaskCommand
            },
            new()
            {
                Index = 1,
                Label = TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_CheckList"),
                Icon = Icon.FA_List,
                Command = CheckListCommand
            },
            new()
            {
                Index = 2,
                Label = TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_Pictures"),
                Icon = Icon.FA_camera_alt,
                Command = PicturesCommand
            },
            new()
            {
                Index = 3,
                Label = TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_Summary"),
                Icon = Icon.FA_thumbs_up,
                Command = SummaryCommand
            }
        };

        public bool TabsAreVisible
        {
            get => _tabsAreVisible;
            set => SetProperty(ref _tabsAreVisible, value);
        }

        /// <summary>
        /// Set by the page on the tab that has to save before another tab opens.
        /// </summary>
        public Func<Task> SelectedTabChanging { get; set; }

        #endregion Properties

        #region Commands

        public ICommand TaskCommand => _taskCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await ChangeTab(() => NavigationService.ReplaceViewAsync(typeof(InspectionTaskPageViewModel)));
        }));

        public ICommand CheckListCommand => _checkListCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The checklist page resolves its view model itself, so it is opened by key.
            await ChangeTab(() => NavigationService.ReplaceViewAsync(typeof(InspectionCheckListPageViewModel).ToString()));
        }));

        public ICommand PicturesCommand => _picturesCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await ChangeTab(() => NavigationService.ReplaceViewAsync(typeof(InspectionPicturesPageViewModel)));
        }));

        public ICommand SummaryCommand => _summaryCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await ChangeTab(() => NavigationService.ReplaceViewAsync(typeof(InspectionSummaryPageViewModel)));
        }));

        #endregion Commands

        #region Methods

        /// <summary>
        /// A task without criteria offers to start its checklist.
        /// </summary>
        public void UpdateCheckListLabel(bool isAnyCriteriaExist)
        {
            _loggerManager.Start();
            Tabs[1].Label = isAnyCriteriaExist
                ? TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_CheckList")
                : TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_NewCheckList");
            _loggerManager.End();
        }

        /// <summary>
        /// Checklist and pictures need a saved task; the summary needs every criterion answered.
        /// </summary>
        public async Task RefreshTabsAccessibility()
        {
            _loggerManager.Start();

            var inspection = await _inspectionDataService.GetCurrent();
            Tabs[1].IsEnabled = inspection != null;
            Tabs[2].IsEnabled = inspection != null;
            Tabs[3].IsEnabled = await _inspectionDataService.IsCriteriaListFullyAnswered(inspection);

            _loggerManager.End();
        }

        /// <summary>
        /// Tabs replace the current page, so moving between them builds no back stack.
        /// </summary>
        private async Task ChangeTab(Func<Task> replaceView)
        {
            _loggerManager.Start();

            if (SelectedTabChanging != null)
            {
                await SelectedTabChanging();
            }

            await replaceView();

            _loggerManager.End();
        }

        #endregion Methods
    }
}
