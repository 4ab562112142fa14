namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the requisition picker of the request form.
/// </summary>
public interface IRequisitionControlLogic : IAbstractDataPickerLogic
{
}
