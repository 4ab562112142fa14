using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Interfaces.Request.Controls;

/// <summary>
/// A picker request control whose view is refreshed from a DataPickerDto produced by its logic.
/// </summary>
public interface IRequestDataPicker : IRequestClearableControl
{
    DataPickerItemDto GetValue();
    List<DataPickerItemDto> GetItemsSource();
    void RefreshView(DataPickerDto dataPickerDto);
    void Update(IAbstractDataPickerLogic logic);
}
