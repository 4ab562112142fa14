namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the requisition type picker of the request form.
/// </summary>
public interface IRequisitionTypeControlLogic : IAbstractDataPickerLogic
{
}
