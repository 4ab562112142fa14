/*
 * One summary line: a label plus an optional error message.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Synchronization;

public class SummaryItemViewModel : ViewModelBase
{
    public string Label { get; set; }
    public string ErrorMessage { get; set; }
}
