namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// NotSet is 0 and is the default reason.
/// </summary>
public enum MobileAppFactoryResetReason
{
    NotSet,
    LeaderChanged,
    UserChanged,
    UserIsNotRegistered,
    Other
}
