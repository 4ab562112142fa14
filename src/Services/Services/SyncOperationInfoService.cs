/*
 * Collects OperationStepInfo entries in insertion order for one service instance. GetItems returns
 * the same list it fills, so callers see later additions and can change it directly.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class SyncOperationInfoService : ISyncOperationInfoService
    {
        private readonly List<OperationStepInfo> _summaryItems;

        public SyncOperationInfoService()
        {
            _summaryItems = new List<OperationStepInfo>();
        }

        public void AddItem(OperationStepInfo item)
        {
            _summaryItems.Add(item);
        }

        public List<OperationStepInfo> GetItems()
        {
            return _summaryItems;
        }
    }
}
