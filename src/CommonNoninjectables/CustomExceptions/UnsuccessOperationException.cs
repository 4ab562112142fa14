/*
 * An exception that carries only a message text, with no error code.
 */
namespace ZalreTia.CommonNoninjectables.CustomExceptions;

public class UnsuccessOperationException : Exception
{
    public UnsuccessOperationException(string message) : base(message)
    {
    }
}
