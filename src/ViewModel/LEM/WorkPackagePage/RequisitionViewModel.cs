/*
 * A requisition dropdown entry that carries its linked scaffold, the scaffold status, a completion
 * value, up to three cost code ids and a comment.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage
{
    public class RequisitionViewModel : DropDownViewModel
    {
        public DropDownViewModel? Scaffold { get; set; }
        
        public ScaffoldStatusViewModel? ScaffoldStatus { get; set; }

        public int? Completion { get; set; }
        
        /// <summary>
        /// The three cost codes are held as ids, not as CostCodeViewModel objects.
        /// </summary>
        public string? CostCode1Id { get; set; }
        public string? CostCode2Id { get; set; }
        public string? CostCode3Id { get; set; }

        /// <summary>
        /// There is no initializer, so Comment is null until it is assigned.
        /// </summary>
        public string Comment { get; set; }
    }
}
