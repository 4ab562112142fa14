/*
 * Request errors; the single member is zero, the default value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum RequestError
{
    RequestedDateIsBeforeMinimumDate,
}
