/*
 * Cost code control logic with no members beyond ICostCodeControlViewLogic.
 */
namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface ICostCode1ControlViewLogic : ICostCodeControlViewLogic
{
}
