/*
 * Builds the transfer movement page: it resolves its view model from the service locator and binds
 * to it. It adds delete and done toolbar buttons tied to the view model's visibility properties,
 * and makes the comment editor grow with its text.
 */
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.Forms.UiHelpers;
using ZalreTia.ViewModel.Common;
using CommonServiceLocator;
using Microsoft.Maui.Controls;
using ZalreTia.ViewModel.Movement.TransferMovementPage;
using ToolbarItem = ZalreTia.Forms.UiHelpers.ToolbarItem;

namespace ZalreTia.Forms.Pages.Movement
{
    public partial class TransferMovementPage : TelvavikPathContentPage
    {
        public TransferMovementPage()
        {
            // This must run first so that CommentEntry exists before its layout is set below.
            InitializeComponent();

            var viewModel = ServiceLocator.Current.GetInstance<TransferMovementPageViewModel>();
            BindingContext = viewModel;
            // The priorities order the buttons, with delete (0) placed before done (1).
            new ToolbarItem(this, viewModel, nameof(TransferMovementPageViewModel.DeleteButtonIsVisible),
                new CustomToolBarItem { Command = viewModel.DeleteCommand, AutomationId = "DeleteTick", Priority = 0, Glyph = Icon.FA_trash_alt });
            new ToolbarItem(this, viewModel, nameof(TransferMovementPageViewModel.SaveButtonIsVisible),
                new CustomToolBarItem { Command = viewModel.DoneCommand, AutomationId = "DoneTick", Priority = 1, Glyph = Icon.FA_check });

            // The editor resizes as text is entered instead of keeping a fixed height.
            CommentEntry.AutoSize = EditorAutoSizeOption.TextChanges;
            CommentEntry.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            CommentEntry.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.StartAndExpand;
        }
    }
}
