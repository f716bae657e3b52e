/*
 * Immutable progress notification holding a type, a numeric progress value and a message;
 * NotificationConverter.ToProgress builds it from "progress" JSON.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class ProgressInfo
    {
        public ProgressInfo(ProgressType type, int progress, string message)
        {
            Type = type;
            Progress = progress;
            Message = message;
        }

        public ProgressType Type { get; }
        public int Progress { get; }
        public string Message { get; }
    }
}
