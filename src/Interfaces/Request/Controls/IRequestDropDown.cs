/*
 * Clearable drop-down control that reads its selected DropDownItemDto and item list, and refreshes
 * from a DropDownDto, the type IAbstractDropDownLogic.Update returns.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestDropDown : IRequestClearableControl
{
    DropDownItemDto GetValue();
    List<DropDownItemDto> GetItemsSource();
    void RefreshView(DropDownDto dropDownDto);
    void Update(IAbstractDropDownLogic logic);
}
