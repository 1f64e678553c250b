/*
 * Holds one plate detection result with every field kept as a string; ToString writes each field
 * in brackets on a single line for logs.
 */
namespace MrGrpcStreamView
{
    public class CarDetectedModel
    {
        public string uuid { get; set; }
        public string creditMonthUsed { get; set; }
        public string creditMonthTotal { get; set; }
        public string dataType { get; set; }
        public string epochTime { get; set; }
        public string plate { get; set; }

        /// <summary>
        /// Shown as text next to the plate in status messages and never parsed to a number.
        /// </summary>
        public string confidence { get; set; }

        public override string ToString()
        {
            return
                $"[uuid:{uuid}], [creditMonthUsed:{creditMonthUsed}], [creditMonthTotal:{creditMonthTotal}], [datatype:{dataType}], [epochTime:{epochTime}], [plate:{plate}], [confidence:{confidence}]";
        }
    }
}
