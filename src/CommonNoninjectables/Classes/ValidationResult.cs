namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// Outcome of a request form control's check; Message names what is missing.
    /// </summary>
    public class ValidationResult
    {
        public static ValidationResult ValidResult => new ValidationResult(true);

        public ValidationResult(bool isValid, string message = null)
        {
            IsValid = isValid;
            Message = message;
        }

        public bool IsValid { get; }
        public string Message { get; }
    }
}
