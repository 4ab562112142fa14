/*
 * Builds a ValidationResult for a control, given whether its value is empty.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Request.Controls;

namespace ZalreTia.Interfaces.Request.Validation;

public interface IRequestMandatoryValidator
{
    ValidationResult Validate(IRequestControl control, bool valueIsEmpty);
}
