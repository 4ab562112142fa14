/*
 * Third cost code control logic, adding nothing to ICostCodeControlViewLogic.
 */
namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface ICostCode3ControlViewLogic : ICostCodeControlViewLogic
{
}
