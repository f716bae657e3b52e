/*
 * Turns a NotificationType into the lowercase keyword used in command text; each handled value has
 * its own fixed string.
 */
using System;

namespace Velteto.TestSetControl.Core
{
    
    internal static class NotificationTypeHelper
    {
        public static string ToCmp(this NotificationType value)
        {
            switch (value)
            {
                case NotificationType.Progress:
                    return "progress";
                case NotificationType.PtpSniffing:
                    return "ptpsniffing";
                case NotificationType.Edsi:
                    return "edsi";
                case NotificationType.SVSniffing:
                    return "svsniffing";
                case NotificationType.GooseSniffing:
                    return "goosesniffing";
                case NotificationType.GooseStatus:
                    return "goosestatus";
                case NotificationType.CTStatus:
                    return "ctstatus";
                case NotificationType.Safety:
                    return "safety";
                default:
                    // Any value without a case, including a newly added enum member, throws
                    // NotSupportedException naming the value, so new members need a case here.
                    throw new NotSupportedException(value.ToString());
            }
        }
    }
}
