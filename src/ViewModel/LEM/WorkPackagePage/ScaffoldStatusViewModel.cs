/*
 * A scaffold status entry that tells whether a completion slider is shown for it.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage
{
    public class ScaffoldStatusViewModel : PairViewModel
    {
        public bool ShowCompletionSlider { get; set; }
    }
}
