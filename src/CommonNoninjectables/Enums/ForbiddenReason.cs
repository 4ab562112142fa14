/*
 * Forbidden reasons; names overlap ErrorCode but numbers differ, so casting between them
 * mismatches.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum ForbiddenReason
{
    NotSet,
    WrongPassCode,
    PassCodeExpired,
    UserIsNotRegistered,
    InvalidVersion,
    PreviousRequestIsPending,
    MobileLoggingDisabled,
    UserRemovedFromJobsite
}
