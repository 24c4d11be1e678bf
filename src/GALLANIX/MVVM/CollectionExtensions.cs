using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace GALLANIX.MVVM
{
    /// <summary>
    /// Helpers for the observable collections that view models expose.
    /// </summary>
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Brings the list in line with freshly read data: items whose data is gone are removed,
        /// matching items (isSame) take the new data and keep their check state, and new data is
        /// appended unchecked. itemChanged is attached to added items and detached from removed
        /// ones.
        /// </summary>
        public static void MergeWithData<T>(this ObservableCollection<SelectableItem<T>> items, IEnumerable<T> data, Func<T, T, bool> isSame, PropertyChangedEventHandler itemChanged)
        {
            var dataList = data.ToList();
            foreach (var item in items.Where(x => !dataList.Any(d => isSame(x.Item, d))).ToList())
            {
                item.PropertyChanged -= itemChanged;
                items.Remove(item);
            }
            foreach (var value in dataList)
            {
                var existing = items.FirstOrDefault(x => isSame(x.Item, value));
                if (existing != null)
                {
                    existing.Item = value;
                    continue;
                }
                var added = new SelectableItem<T>(value);
                added.PropertyChanged += itemChanged;
                items.Add(added);
            }
        }
    }
}
