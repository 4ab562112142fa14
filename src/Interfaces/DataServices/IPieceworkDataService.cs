/*
 * Piecework operations around work packages. A piecework work package has detail lines, and
 * SavePieceworkWorkPackageDetails shows that each one pairs a piecework accessory id with a
 * quantity. Reads work per work package, per LEM or by id, next to lookups of accessories,
 * countsheet groups and their link models. Count sheets travel as PieceworkCountSheetItemDto
 * lists. A movement view is read as PieceworkFromMovementListItemDto items, and
 * ApplyPieceworkListFromMovement takes only the work package id.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.DataServices;

public interface IPieceworkDataService
{
    Task<PieceworkWorkPackageModel> GetPieceworkWorkPackage(string workpackageId);
    Task<List<PieceworkWorkPackageModel>> GetAllByLem(string lemId);
    Task<List<PieceworkWorkPackageDetailsModel>> GetAllPieceworkWorkPackageDetails(string workPackageId);
    Task<List<PieceworkWorkPackageDetailsModel>> GetAllPieceworkWorkPackageDetailsFromLem(string lemId);
    Task<PieceworkWorkPackageDetailsModel> GetPieceworkWorkPackageDetails(string id);
    Task<List<PieceworkAccessoryListItemDto>> GetPieceworkAccessoryDtoList(string workPackageId);
    /// <summary>
    /// The first overload requires activeOnly. The second takes ids to exclude and defaults
    /// activeOnly to false. A call with only a bool binds to the first.
    /// </summary>
    Task<List<PieceworkAccessoryModel>> GetPieceworkAccessoryList(bool activeOnly);
    Task<List<PieceworkAccessoryModel>> GetPieceworkAccessoryList(List<string> excludedIdList, bool activeOnly = false);
    Task<List<PieceworkAccessoryJobsiteUtilizedArticleModel>> GetPieceworkAccessoryJobsiteUtilizedArticleList();
    /// <summary>
    /// notDeleted defaults to false, so a bare call passes false for it.
    /// </summary>
    Task<List<PieceworkCountsheetGroupModel>> GetPieceworkCountsheetGroupList(bool notDeleted = false);
    Task<List<PieceworkCountsheetGroupPieceworkAccessoryModel>> GetPieceworkCountsheetGroupPieceworkAccessoryList();
    /// <summary>
    /// Takes ids and a double quantity rather than a model, so fractional quantities can be stored.
    /// </summary>
    Task SavePieceworkWorkPackageDetails(string workPackageId, string pieceworkAccessoryId, double quantity);
    Task<List<string>> GetPieceworkWorkPackageDetailsIdList(string workPackageId);
    /// <summary>
    /// Three deletes: by piecework work package id, by the plain work package id, or one detail
    /// line by its id.
    /// </summary>
    Task<bool> DeletePieceworkWorkPackage(string id);
    Task<bool> DeletePieceworkWorkPackageByWorkPackageId(string workPackageId);
    Task<bool> DeletePieceworkWorkPackageDetail(string id);
    Task DeleteAllIfNoRights();
    Task<List<PieceworkCountSheetItemDto>> GetCountSheetItemDtoList(string workPackageId);
    Task<List<PieceworkFromMovementListItemDto>> GetPieceworkFromMovementListItemDtoList(string workPackageId);
    Task ApplyPieceworkListFromMovement(string workPackageId);
    Task UpdateAllQuantities(List<PieceworkWorkPackageDetailsModel> items);
    /// <summary>
    /// The count-sheet counterpart of GetCountSheetItemDtoList, keyed by the same work package id.
    /// </summary>
    Task SavePieceworkCountsheet(List<PieceworkCountSheetItemDto> pieceworkCountsheetItemDtoList, string workPackageId);
}
