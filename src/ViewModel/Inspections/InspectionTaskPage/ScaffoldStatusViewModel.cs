/*
 * A scaffold status option carrying a flag for showing the completion slider.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage;

public class ScaffoldStatusViewModel : PairViewModel
{
    public bool ShowCompletionSlider { get; set; }
}
