/*
 * Failure reasons for an operation result; every member except NotSet carries its own name as its
 * Description text.
 */
using System.ComponentModel;

namespace ZalreTia.CommonNoninjectables.Enums;

public enum OperationResultFailureReason
{
    [Description("")] NotSet,
    [Description("NetworkError")] NetworkError,
    [Description("ClientNetworkError")] ClientNetworkError,
    [Description("ServerNetworkError")] ServerNetworkError,
    [Description("PrivacyPolicyNotAccepted")] PrivacyPolicyNotAccepted
}
