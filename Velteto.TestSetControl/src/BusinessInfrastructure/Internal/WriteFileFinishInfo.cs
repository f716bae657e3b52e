/*
 * Carries the file id and error code of a finished file write, built by NotificationConverter.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class WriteFileFinishInfo
    {
        public WriteFileFinishInfo(int fileId, int errorCode)
        {
            FileId = fileId;
            ErrorCode = errorCode;
        }

        public int FileId { get; }
        public int ErrorCode { get; }
    }
}
