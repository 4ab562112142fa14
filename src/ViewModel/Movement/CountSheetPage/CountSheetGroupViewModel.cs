/*
 * A named, collapsible list of count sheet items that starts expanded unless the caller passes
 * false.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Movement.CountSheetPage
{
    public class CountSheetGroupViewModel : CollapsibleGroupListViewModel<CountSheetItemViewModel>
    {
        public CountSheetGroupViewModel(string name, bool isExpanded = true) : base(name, isExpanded)
        {
        }
    }
}
