/*
 * Dropdown item for a requisition that also carries a scaffold pair, plus actual and requisition
 * dates held as strings.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Movement
{
    public class RequisitionViewModel : DropDownViewModel 
    {
        public PairViewModel Scaffold { get; set; }
        public string ActualDate { get; set; }
        public string RequisitionDate { get; set; }
    }
}
