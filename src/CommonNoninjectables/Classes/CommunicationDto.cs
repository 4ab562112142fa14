using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// Server reply wrapper; MobileAppFactoryResetReason comes with the data.
    /// </summary>
    public class CommunicationDto<T>
    {
        public MobileAppFactoryResetReason MobileAppFactoryResetReason { get; set; }
        public T Data { get; set; }
    }
}
