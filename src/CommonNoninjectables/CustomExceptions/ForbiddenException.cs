/*
 * Network exception for forbidden cases; the parameterless form uses ErrorCode.Forbidden, and one
 * overload also records a ForbiddenReason.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.CustomExceptions;

public class ForbiddenException : NetworkException
{
    public ForbiddenException() :base(ErrorCode.Forbidden)
    {
    }
    public ForbiddenException(string message) : base(message)
    {
    }

    public ForbiddenException(ErrorCode errorCode) : base(errorCode)
    {
    }

    public ForbiddenException(ErrorCode errorCode, Exception innerException) : base(errorCode, innerException)
    {
    }

    public ForbiddenException(ErrorCode errorCode, ForbiddenReason forbiddenReason) : base(errorCode)
    {
        ForbiddenReason = forbiddenReason;
    }
        
    /// <summary>
    /// Only the constructor that takes both a code and a reason sets this; every other constructor
    /// leaves it at the enum's default.
    /// </summary>
    public ForbiddenReason ForbiddenReason { get; }       
}
