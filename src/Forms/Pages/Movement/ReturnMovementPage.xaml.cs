using CommonServiceLocator;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.ReturnMovementPage;
using ToolbarItem = ZalreTia.Forms.UiHelpers.ToolbarItem;

namespace ZalreTia.Forms.Pages.Movement
{
    public partial class ReturnMovementPage : TelvavikPathContentPage
    {
        /// <summary>
        /// Called by the navigation service's string forms, which invoke the first constructor
        /// without arguments; the view model comes from the service locator.
        /// </summary>
        public ReturnMovementPage() : this(ServiceLocator.Current.GetInstance<ReturnMovementPageViewModel>())
        {
        }

        public ReturnMovementPage(PageViewModel pageViewModel) : base(pageViewModel)
        {
            InitializeComponent();

            // Each toolbar button's visibility follows the view model property named here.
            var viewModel = (ReturnMovementPageViewModel)pageViewModel;
            new ToolbarItem(this, viewModel, nameof(ReturnMovementPageViewModel.DeleteButtonIsVisible),
                new CustomToolBarItem { Command = viewModel.DeleteCommand, AutomationId = "DeleteTick", Priority = 0, Glyph = Icon.FA_trash_alt });
            new ToolbarItem(this, viewModel, nameof(ReturnMovementPageViewModel.SaveButtonIsVisible),
                new CustomToolBarItem { Command = viewModel.DoneCommand, AutomationId = "DoneTick", Priority = 1, Glyph = Icon.FA_check });

            // The comment editor grows as text is typed; the ScrollView scrolls once it outgrows
            // the screen.
            CommentEntry.AutoSize = EditorAutoSizeOption.TextChanges;
            CommentEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            CommentEntry.VerticalOptions = LayoutOptions.StartAndExpand;
        }
    }
}
