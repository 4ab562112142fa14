using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Controls.BarcodeReader;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Helpers;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Xaml;
using PERIpathResources.ErrorHandling;
using PERIpathResources.Localization.Language.Enum;
using PERIpathResources.Localization.Language.Messages;
using PERIpathResources.Localization.Language.Texts;
using PERIpathResources.Logging;
using PERIpathResources.Logging.Enum;
using ZalreTia.ViewModel.Device;
using ZalreTia.ViewModel.Movement;

namespace ZalreTia.Forms.Pages.Movement;

/// <summary>List page for  Artiles</summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ArticleListPage : TelvavikPathContentPage
{
    /// <summary>Constructor for a new instance of ArticleListPage/// </summary>
  public ArticleListPage()
  {
    // Builds the compiled XAML tree; it must run first, because the swipe items find the view
    // model through the named articleList element.
    InitializeComponent();
    // Sets the same AutomationId the XAML sets, so UI tests find the page by its class name.
    AutomationId = nameof (ArticleListPage);
  }
}
