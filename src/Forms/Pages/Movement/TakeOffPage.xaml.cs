/*
 * Builds the page's XAML layout, then sets a view model from the service locator as its binding
 * context.
 */
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Movement.TakeOffPage;

namespace ZalreTia.Forms.Pages.Movement
{
    public partial class TakeOffPage : TelvavikPathContentPage
    {
        #region Constructors

        public TakeOffPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<TakeOffPageViewModel>();
        }

        #endregion // Constructors

    }
}
