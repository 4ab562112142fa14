/*
 * Declares asynchronous standing-material queries keyed by movement id or scaffold id that return
 * StandingMaterialListItemDto lists. It also declares one apply step per movement id that returns
 * no value.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IStandingMaterialDataService
    {
        Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoListByMovementId(string movementId);

        Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoListByScaffoldId(string scaffoldId);

        Task ApplyStandingMaterialForDelivery(string movementId);

        /// <summary>
        /// The nullable int lets an implementation return null instead of a number for a given
        /// movement id and jobsite-utilized article id pair.
        /// </summary>
        Task<int?> GetMaxQuantity(string movementId, string jobsiteUtilizedArticleId);

        Task<bool> ArticleExistsInStandingMaterial(string movementId, string jobsiteUtilizedArticleId);

        Task<List<StandingMaterialListItemDto>> GetListOfNonUsedStandingMaterial(string movementId);
    }
}
