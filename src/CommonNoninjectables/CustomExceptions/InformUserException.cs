/*
 * An exception that carries only a message, with no error code.
 */
namespace ZalreTia.CommonNoninjectables.CustomExceptions;

public class InformUserException : Exception
{
    public InformUserException(string message) : base(message)
    {
    }
}
