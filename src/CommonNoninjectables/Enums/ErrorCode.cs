/*
 * Error codes numbered explicitly from 1 to 16, so default(ErrorCode), which is 0, matches no
 * member.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum ErrorCode
{
    NotSet = 1,
    NetworkNotEnabled = 2,
    Forbidden = 3,
    UnsuccessfulNetworkOperation = 4,
    InternetConnectionProblem = 5,
    ResponseTypeNotSupported = 6,
    OperationCancelled = 7,
    JsonDeserializeProblem = 8,
    InvalidVersion = 9,
    WrongPassCode = 10,
    PassCodeExpired = 11,
    HttpRequestProblem = 12,
    UserIsNotRegistered = 13,
    Timeout = 14,
    LogFileNotFound = 15,
    UserRemovedFromJobsite = 16
}
