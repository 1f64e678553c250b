/*
 * Host and port pair whose ToString trims both and joins them with an underscore.
 */
namespace MrGrpcStreamView
{
    public class ConnectionData
    {
        public string Host { get; set; }
        public string Port { get; set; }

        public override string ToString()
        {
            return $"{Host.Trim()}_{Port.Trim()}";
        }
    }
}
