/*
 * Loads the Android inspection checklist page's XAML, then binds the page to a view model taken
 * from the service locator.
 */
using ZalreTia.ViewModel.Inspections.InspectionCheckListPage;

namespace ZalreTia.Forms.Pages.Inspections;

public partial class InspectionCheckListPage_Android
{
    public InspectionCheckListPage_Android()
    {
        InitializeComponent();

        // Whether this is a shared or a new view model depends on how the service locator
        // registered it.
        BindingContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<InspectionCheckListPageViewModel>();
    }
}
