/*
 * A row view for a text list. The scroll view calls onUpdateItem with a row index; the row keeps
 * that index, shows that item's Content and hides itself when there is no item. A click sends the
 * same index to the container's listener.
 */
using Mosframe;
using TMPro;
using UnityEngine;

namespace MrGrpcStreamView
{
    public class Item_BaseItem : MonoBehaviour, IDynamicScrollViewItem
    {
        public MosScrollViewBaseItemContainer itemContainer;
        public TMP_Text txtContent;
        /// <summary>
        /// Stays -1 until the first update, so an earlier click reports -1.
        /// </summary>
        private int dataIndex = -1;

        public void onUpdateItem(int index)
        {
            dataIndex = index;
            var item = itemContainer.GetItem(index);
            if (item != null)
            {
                txtContent.text = item.Content;
            }
            else
            {
                gameObject.SetActive(false);
                Debug.LogError("Item_BaseItem data by index is NULL");
            }
        }

        public void OnItemClicked()
        {
            itemContainer.OnItemClicked(dataIndex);
        }
    }
}
