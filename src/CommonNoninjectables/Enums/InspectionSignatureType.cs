/*
 * Inspection signature kinds: Main, which is zero and the default, or Additional.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum InspectionSignatureType
{
    Main,
    Additional,
}
