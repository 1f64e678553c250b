/*
 * Draws one status log row in a dynamic scroll view: onUpdateItem reads the StatusModel at the
 * given index from the container and sets the message text, then an icon sprite and tint that
 * depend on the message type.
 */
using Mosframe;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MrGrpcStreamView
{
    public class Item_Status : MonoBehaviour, IDynamicScrollViewItem
    {
        public MosScrollVeiwItemContainer itemContainer;
        public TMP_Text txtMessage;
        public Image icon;
        public Sprite iconSprError;
        public Sprite iconSprWarning;
        public Sprite iconSprInfo;
        public Color colorError;
        public Color colorWarning;
        public Color colorInfo;
        /// <summary>
        /// Last index shown; stays -1 until a valid index arrives.
        /// </summary>
        private int dataIndex = -1;
        
        public void onUpdateItem(int index)
        {
            if (itemContainer != null)
            {
                // Negative indexes are ignored and leave the row unchanged.
                if (index > -1)
                {
                    dataIndex = index;
                    var item = itemContainer.GetItem(index);
                    if (item != null)
                    {
                        txtMessage.text = item.Message;
                        switch (item.MessageType)
                        {
                            case StatusModel.MSG_TYPE_ERROR:
                                icon.sprite = iconSprError;
                                icon.color = colorError;
                                break;
                            case StatusModel.MSG_TYPE_WARNING:
                                icon.sprite = iconSprWarning;
                                icon.color = colorWarning;
                                break;
                            // Any type other than error or warning, unknown values included, is
                            // shown as info.
                            default:    // StatusModel.MSG_TYPE_INFO
                                icon.sprite = iconSprInfo;
                                icon.color = colorInfo;
                                break;
                        }
                    }
                    else
                    {
                        // A row without data is hidden instead of keeping stale text.
                        gameObject.SetActive(false);
                        Debug.LogError("Item_Status data by index is NULL");
                    }
                }
            }
            else
            {
                Debug.LogError(GetType().Name + " MosScrollViewContainer is NULL");
            }
        }
    }
}
