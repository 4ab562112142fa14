/*
 * Declares work-package updates from a SyncDto. The scaffold and requisition lists they take have
 * the same types as the lists returned by the getter methods here.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IWorkPackageUpdaterDataService
    {
        Task UpdateWithScaffold(SyncDto syncData, List<ScaffoldDto> scaffoldCache);

        Task<List<ScaffoldDto>> GetScaffoldDtoList(List<string> scaffoldIdList);

        /// <summary>
        /// This is the only synchronous member; it returns the List&lt;RequisitionModel&gt;
        /// directly, in the type that UpdateWithRequisition takes as its second argument.
        /// </summary>
        List<RequisitionModel> GetOldRequisitionList(List<string> requisitionIdList);

        Task UpdateWithRequisition(SyncDto syncData, List<RequisitionModel> oldRequisitionDtoList);
    }
}
