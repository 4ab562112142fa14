/*
 * A named collapsible group of count sheet item view models, expanded by default unless the caller
 * passes false.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.PieceWork.CountSheetPage;

public class CountSheetGroupViewModel: CollapsibleGroupListViewModel<CountSheetItemViewModel>
{
    public CountSheetGroupViewModel(string name, bool isExpanded = true) : base(name, isExpanded)
    {
    }
}
