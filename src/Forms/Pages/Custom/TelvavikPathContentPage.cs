/*
 * Base content page that turns on the iOS safe area. When built with a PageViewModel, it links
 * that view model to the page, makes it the binding context and forwards appearing, disappearing
 * and back-button events to it. Back-button handling goes through IOperationHelper from the
 * service locator. A reload request from the view model makes the page re-add its current content.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Custom;

public class TelvavikPathContentPage : ContentPage, IBackConfirmable
{
    public TelvavikPathContentPage()
    {
        Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
    }

    public TelvavikPathContentPage(PageViewModel pageViewModel) : this()
    {
        pageViewModel.Page = this;
        BindingContext = pageViewModel;

        pageViewModel.ReloadRequested += OnReloadRequested;
    }

    protected override void OnAppearing()
    {
        // The view model is notified before base.OnAppearing here, while OnDisappearing runs base
        // first; keep this order if you change either.
        if (BindingContext is PageViewModel vmBindBase)
        {
            vmBindBase.OnAppearing();
        }

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        if (BindingContext is PageViewModel vmBindBase)
        {
            vmBindBase.OnDisappearing();
        }
    }

    protected override bool OnBackButtonPressed()
    {
        IOperationHelper operationHelper = ServiceLocator.Current.GetInstance<IOperationHelper>();
        if (BindingContext is PageViewModel vmBase && !operationHelper.IsBusy)
        {
            // ExecAsync's task is not awaited, so this method returns before the view model's
            // OnBackButton finishes.
            operationHelper.ExecAsync(async () => await vmBase.OnBackButton());
        }
        
        base.OnBackButtonPressed();
        // Returning true marks the press as handled, so MAUI's default back navigation does not
        // run.
        return true;
    }

    public async Task OnBackButton()
    {
        IOperationHelper operationHelper = ServiceLocator.Current.GetInstance<IOperationHelper>();
        if (BindingContext is PageViewModel vmBase && !operationHelper.IsBusy)
        {
            await vmBase.OnBackButton();
        }
    }

    private void OnReloadRequested(object sender, EventArgs e)
    {
        // Setting Content to null and back makes the page drop and re-add the same view.
        View oldContent = Content;
        Content = null;
        Content = oldContent;
    }
}
