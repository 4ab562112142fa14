/*
 * Collects OperationStepInfo items through AddItem and returns them through GetItems.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Services;
public interface ISyncOperationInfoService
{
    void AddItem(OperationStepInfo item);
    List<OperationStepInfo> GetItems();
}
