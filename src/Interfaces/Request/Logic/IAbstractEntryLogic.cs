using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose Update returns the EntryDto that IRequestEntry.RefreshView takes.
/// </summary>
public interface IAbstractEntryLogic
{
    EntryDto Update();
}
