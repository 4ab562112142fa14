/*
 * Reads and saves the count sheet of one movement as a list of CountSheetItemDto, keyed by
 * movementId.
 */
using ZalreTia.CommonNoninjectables.DTOs;
namespace ZalreTia.Interfaces.DataServices;
public interface ICountsheetDataService
{
    Task<List<CountSheetItemDto>> GetCountSheetItemDtoList(string movementId);
    Task Save(List<CountSheetItemDto> countsheetItemDtoList, string movementId);
}
