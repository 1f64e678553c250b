/*
 * Holds one string Content value for a scroll view item.
 */
namespace MrGrpcStreamView
{
    public class MosScrollViewBaseItem
    {
        public string Content { get; set; }
    }
}
