/*
 * Groups summary items under a label; it counts as successful while ErrorMessage is null or empty.
 */
using ZalreTia.ViewModel.Common;
namespace ZalreTia.ViewModel.Synchronization;

public class SummaryItemGroupViewModel : ObservableCollectionRange<SummaryItemViewModel>
{
    public string Label { get; set; }
    public string ErrorMessage { get; set; }
    public bool Success { get => string.IsNullOrEmpty(ErrorMessage); }
}
