/*
 * Describes a user: account name, linked person, per-feature permission flags, culture, password
 * expiry, log level and a message.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class UserModelDto : BaseModelDto
    {
        public string UserName { get; set; }
        public long PersonId { get; set; }
        public bool Requestor { get; set; }
        public bool Lem { get; set; }
        public bool Inspection { get; set; }
        public bool Piecework { get; set; }
        public bool IsMovementDeliveryEnabled { get; set; }
        public bool IsMovementReturnEnabled { get; set; }
        public bool IsMovementTransferEnabled { get; set; }
        public bool RequestFormApprover { get; set; }
        public bool ScaffoldPlanner { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// A string here, while TranslationPhraseModelDto refers to a culture by long id, so the
        /// two can't be matched directly.
        /// </summary>
        public string Culture { get; set; }
        public int PasswordExpirationInDays { get; set; }
        /// <summary>
        /// A separate id from both the base Id and PersonId; don't mix them up.
        /// </summary>
        public long MobileAppUserId { get; set; }
        public int LogLevel { get; set; }
        public string Message { get; set; }
    }
}
