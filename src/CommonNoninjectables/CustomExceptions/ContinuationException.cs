/*
 * An exception that carries an ErrorCode alongside a message text or in place of one.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.CustomExceptions;

public class ContinuationException : Exception
{
    public ContinuationException(string message) : base(message)
    {
    }

    /// <summary>
    /// Message falls back to the base default, since no text is given.
    /// </summary>
    public ContinuationException(ErrorCode errorCode)
    {
        ErrorCode = errorCode;
    }
        
    public ContinuationException(ErrorCode errorCode, Exception innerException) : base(null, innerException)
    {
        ErrorCode = errorCode;
    }
    public ErrorCode ErrorCode { get; set; }
}
