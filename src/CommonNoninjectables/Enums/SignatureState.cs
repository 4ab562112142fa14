/*
 * Signature states; NotSet, which is zero, is distinct from Unknown, NotExist and Exist.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum SignatureState
{
    NotSet,
    Unknown,
    NotExist,
    Exist
}
