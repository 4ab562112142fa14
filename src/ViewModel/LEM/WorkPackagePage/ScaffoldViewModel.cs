/*
 * A scaffold entry that points to its area by id and carries project and area names as plain text,
 * with an optional completion value and status.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage
{
    public class ScaffoldViewModel : PairViewModel
    {
        public string? AreaId { get; set; }

        public int? Completion { get; set; }

        public string? ProjectName { get; set; }

        public string? AreaName { get; set; }
        
        public ScaffoldStatusViewModel? Status { get; set; }
    }
}
