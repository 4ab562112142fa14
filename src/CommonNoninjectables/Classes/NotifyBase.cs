/*
 * A base class with only an empty public constructor and no members.
 */
namespace ZalreTia.CommonNoninjectables.Classes
{
    public class NotifyBase
    {
        public NotifyBase()
        {

        }
    }
}
