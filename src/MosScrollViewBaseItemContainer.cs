using System;

namespace MrGrpcStreamView
{
    /// <summary>
    /// Rows of plain text; a click on a row reaches the listener with the row's index.
    /// </summary>
    public class MosScrollViewBaseItemContainer : MosScrollViewItemContainerBase<MosScrollViewBaseItem>
    {
        private Action<int> itemClickListener;

        public void SetItemClickListener(Action<int> listener)
        {
            itemClickListener = listener;
        }

        public void InsertItem(int index, MosScrollViewBaseItem item)
        {
            InsertItem(index, item, true);
        }

        public void OnItemClicked(int index)
        {
            itemClickListener?.Invoke(index);
        }
    }
}
