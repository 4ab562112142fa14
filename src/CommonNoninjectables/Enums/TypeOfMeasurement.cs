namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Measurement kinds: length, area, volume, weight, temperature, or Other.
/// </summary>
public enum TypeOfMeasurement
{
    Length,
    Area,
    Volume,
    Weight,
    Temperature,
    Other
}
