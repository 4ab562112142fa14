/*
 * Multi-switch control whose value and item source are both MultiSwitchItemDto lists. RefreshView
 * takes a MultiSwitchDto, the type its logic's Update returns.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestMultiSwitch : IRequestControl
{
    List<MultiSwitchItemDto> GetValue();
    List<MultiSwitchItemDto> GetItemsSource();
    void RefreshView(MultiSwitchDto multiSwitchDto);
    void Update(IAbstractMultiSwitchLogic logic);
}
