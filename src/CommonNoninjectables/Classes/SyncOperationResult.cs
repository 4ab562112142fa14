namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// Result of a sync or upload run with the summary of its steps.
    /// </summary>
    public class SyncOperationResult : OperationResult
    {
        public List<OperationStepInfo> SyncSummaryItems { get; set; }

        public DateTime? OperationFinishDateTime { get; set; }
    }

    /// <summary>
    /// Sync result that also hands on the data a step prepared.
    /// </summary>
    public class SyncOperationResult<T> : SyncOperationResult
    {
        public SyncOperationResult(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
