using System;
using System.Collections.Generic;
using Mosframe;
using UnityEngine;

namespace MrGrpcStreamView
{
    /// <summary>
    /// Rows of T shown by a Mosframe DynamicScrollView, whose row views read them by index.
    /// </summary>
    public abstract class MosScrollViewItemContainerBase<T> : MonoBehaviour where T : class
    {
        public DynamicScrollView scrollView;
        private readonly List<T> itemList = new List<T>();

        /// <summary>
        /// An index past the end appends.
        /// </summary>
        public void InsertItem(int index, T item, bool updateUI)
        {
            itemList.Insert(Math.Min(index, itemList.Count), item);
            if (updateUI)
            {
                UpdateUI();
            }
        }

        public T GetItem(int index)
        {
            return index > -1 && index < itemList.Count ? itemList[index] : null;
        }

        public void ClearItem()
        {
            itemList.Clear();
            UpdateUI();
        }

        public void UpdateUI()
        {
            scrollView.totalItemCount = itemList.Count;
            scrollView.refresh();
        }
    }
}
