/*
 * Declares conversions of a double between DTO values and displayed values for a
 * TypeOfMeasurement. It also returns a char temperature unit from a nullable int configuration
 * value.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Helpers;

public interface IUnitConversionHelper
{
    double ToDisplay(double dtoValue, TypeOfMeasurement typeOfMeasurement);
    double FromDisplay(double dtoValue, TypeOfMeasurement typeOfMeasurement);
    char GetTemperatureUnitName(int? jobsiteConfigurationUnitIntValue);
}
