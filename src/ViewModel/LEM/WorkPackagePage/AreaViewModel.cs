/*
 * A view model for an area that copies its fields from an AreaModel and adds the project the area
 * belongs to.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage
{
    public class AreaViewModel: PairViewModel
    {
        public AreaViewModel()
        {
        }

        /// <summary>
        /// Id, IsDeleted and Label are inherited members; only ProjectId is declared here.
        /// </summary>
        public AreaViewModel(AreaModel areaModel)
        {
            Id = areaModel.Id;
            IsDeleted = areaModel.IsDeleted;
            Label = areaModel.Label;
            ProjectId = areaModel.ProjectId;
        }

        public string ProjectId { get; set; }
    }
}
