/*
 * A log record: the time, the user, a level and message, any exception as text, a request token,
 * and the app-user and installation ids.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    public class LogDto
    {
        public DateTime Timestamp { get; set; }

        public long UserId { get; set; }

        public string Level { get; set; }

        public string Message { get; set; }

        public string Exception { get; set; }

        public Guid RequestToken { get; set; }

        public string MobileAppUserId { get; set; }

        public string ShortInstallationId { get; set; }
    }
}
