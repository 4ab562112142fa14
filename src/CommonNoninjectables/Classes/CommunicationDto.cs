using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// Server reply wrapper; MobileAppFactoryResetReason comes with the data.
    /// </summary>
    public class CommunicationDto<T>
    {
        public CommunicationDto()
        {
        }

        /// <summary>
        /// A reply that never came: holds the exception that stopped the request.
        /// </summary>
        public CommunicationDto(Exception exception)
        {
            Exception = exception;
        }

        [Newtonsoft.Json.JsonIgnore]
        public Exception Exception { get; }

        public MobileAppFactoryResetReason MobileAppFactoryResetReason { get; set; }
        public T Data { get; set; }
    }
}
