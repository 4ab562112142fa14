/*
 * A row of tbDUsers describing an app user: name, linked person, role switches for requesting,
 * LEM, inspection, piecework, approval and planning, switches for each movement kind, plus
 * culture, password expiry in days, mobile app user id, log level and a message. Unlike most
 * models it is also marked Serializable.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using System;
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Serializable]
    [Table("tbDUsers")]
    public class UserModel : BaseModel
    {
        public string UserName { get; set; }

        public string PersonId { get; set; }

        public bool Requestor { get; set; }

        public bool Lem { get; set; }

        public bool Inspection { get; set; }

        public bool Piecework { get; set; }

        public bool IsMovementDeliveryEnabled { get; set; }

        public bool IsMovementReturnEnabled { get; set; }

        public bool IsMovementTransferEnabled { get; set; }

        public bool IsMovementInflowEnabled { get; set; }

        public bool IsMovementOutflowEnabled { get; set; }

        public bool RequestFormApprover { get; set; }

        public bool ScaffoldPlanner { get; set; }

        public bool IsActive { get; set; }

        public string Culture { get; set; }

        /// <summary>
        /// Plain int, so an unset value reads as 0.
        /// </summary>
        public int PasswordExpirationInDays { get; set; }

        public string MobileAppUserId { get; set; }

        /// <summary>
        /// Stored as a plain integer.
        /// </summary>
        public int LogLevel { get; set; }

        public string Message { get; set; }
    }
}
