/*
 * MAUI content view built from compiled XAML; its Reset method gives Locator the
 * ILemReadyToSyncValidationData type for a new singleton.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Pages.LEM;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeoplePage : ContentView
    {
        public PeoplePage()
        {
            InitializeComponent();
        }

        public void Reset()
        {
            // Reset takes no arguments and passes a type, not an instance.
            Locator.SetNewSingleton(typeof(ILemReadyToSyncValidationData));
        }
    }
