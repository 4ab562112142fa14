/*
 * Encryption states; NoData is zero, the default for an unset value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum EncryptionStatus
{
    NoData,
    Active,
    ActiveWithNotSetKey,
    Inactive,
    Unsupported,
    InactiveOrNoPassword
}
