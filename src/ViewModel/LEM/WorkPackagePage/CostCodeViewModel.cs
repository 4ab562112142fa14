/*
 * A cost code entry that adds a full name and an active flag to the inherited pair fields.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage
{
    public class CostCodeViewModel : PairViewModel
    {
        public string FullName { get; set; }
        public bool IsActive { get; set; }
    }
}
