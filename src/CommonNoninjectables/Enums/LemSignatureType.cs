/*
 * LEM signature roles: Foreman, which is zero and the default, or Customer.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum LemSignatureType
{
    Foreman,
    Customer
}
