/*
 * Reports a request control as invalid only when it is enabled, mandatory and empty, carrying its
 * label value; every other combination returns the shared valid result.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Validation;

namespace ZalreTia.Services.Validation.Request
{
    public class RequestMandatoryValidator : IRequestMandatoryValidator
    {
        public ValidationResult Validate(IRequestControl control, bool valueIsEmpty)
        {
            if (!control.IsEnabled || !control.IsMandatory || !valueIsEmpty)
            {
                return ValidationResult.ValidResult;
            }

            return new ValidationResult(false, control.Label.GetValue());
        }
    }
}
