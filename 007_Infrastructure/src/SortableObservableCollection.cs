/*
 * ObservableCollection that reorders itself in place by a key, raising Move notifications instead
 * of a Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Infrastructure
{
    /// <summary>
    /// 可排序的 ObservableCollection
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// 按键升序排序（逐项移动，绑定的控件收到 Move 通知）
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            // The sorted copy is taken first; OrderBy is stable, so equal keys keep their current
            // relative order.
            List<T> sorted = this.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = i;
                // Positions before i are already in place, so the search for the item that belongs
                // at i starts at i.
                while (!EqualityComparer<T>.Default.Equals(this[oldIndex], sorted[i]))
                {
                    oldIndex++;
                }
                if (oldIndex != i)
                {
                    Move(oldIndex, i);
                }
            }
        }
    }
}
