using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// One line of a sync summary: what was handled, whether it succeeded, and why not.
    /// </summary>
    public class OperationStepInfo
    {
        public string Label { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public List<ISyncValidationResult> ValidationResultList { get; set; }
    }
}
