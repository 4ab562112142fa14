/*
 * Holds one estimation's display data and its requisition link, for rows in the grouped estimation
 * list.
 */
namespace ZalreTia.ViewModel.Scaffold.EstimationListPage
{
    public class EstimationViewModel : ViewModel.Common.PairViewModel
    {
        public string RequisitionId { get; set; }

        public string RequisitionLabel { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }
    }
}
