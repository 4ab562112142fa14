/*
 * Builds full ScaffoldDto data for one id synchronously or for many ids asynchronously, and checks
 * a DTO for dimensions.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Services;

public interface IScaffoldService
{
    bool AnyDimensionExistOnScaffold(ScaffoldDto fullScaffoldData);
    ScaffoldDto GetFullScaffoldData(string id);
    Task<List<ScaffoldDto>> GetAllFullScaffoldDataAsync(List<string> scaffoldIdList);
}
