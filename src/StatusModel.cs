/*
 * Status log entry: message text plus an integer severity that defaults to info.
 */
namespace MrGrpcStreamView
{
    public class StatusModel
    {
        public const int MSG_TYPE_ERROR = 0;
        public const int MSG_TYPE_WARNING = 1;
        public const int MSG_TYPE_INFO = 2;
        
        public string Message { get; set; }
        public int MessageType { get; set; } = MSG_TYPE_INFO;
    }
}
