/*
 * Second cost code control logic, adding nothing to ICostCodeControlViewLogic.
 */
namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface ICostCode2ControlViewLogic : ICostCodeControlViewLogic
{
}
