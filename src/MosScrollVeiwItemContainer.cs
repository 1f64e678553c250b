namespace MrGrpcStreamView
{
    /// <summary>
    /// The status log's rows.
    /// </summary>
    public class MosScrollVeiwItemContainer : MosScrollViewItemContainerBase<StatusModel>
    {
    }
}
