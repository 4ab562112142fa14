/*
 * A ContinuationException subtype that passes each of its three constructors straight to the
 * matching base constructor and adds no state.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.CustomExceptions;

public class NetworkException : ContinuationException
{
    public NetworkException(string message) : base(message)
    {
    }

    public NetworkException(ErrorCode errorCode) : base(errorCode)
    {
    }

    public NetworkException(ErrorCode errorCode, Exception innerException) : base(errorCode, innerException)
    {
    }
}
