/*
 * Text entry control with get and set of a string value, refreshed from the EntryDto type that
 * IAbstractEntryLogic returns.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestEntry : IRequestControl
{
    public string GetValue();
    public void SetValue(string value);
    void RefreshView(EntryDto entryDto);
    void Update(IAbstractEntryLogic logic);
}
