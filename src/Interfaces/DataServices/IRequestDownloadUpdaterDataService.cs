/*
 * Applies downloaded SyncDto data to stored requests for changed scaffolds, changed templates or
 * criteria, and deleted templates. GetScaffoldDtoList returns the element type that
 * UpdateWithScaffold takes as its cache.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IRequestDownloadUpdaterDataService
    {
        Task UpdateWithScaffold(SyncDto syncData, List<ScaffoldDto> scaffoldCache);
        Task UpdateWithChangedTemplateOrCriteria(SyncDto syncData);
        Task UpdateWithDeletedTemplate(SyncDto syncData);
        Task<List<ScaffoldDto>> GetScaffoldDtoList(List<string> scaffoldIdList);
    }
}
