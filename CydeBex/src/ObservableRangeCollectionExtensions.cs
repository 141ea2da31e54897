using System;
using PoolMath.Data;

namespace CydeBex
{
    public static class ObservableRangeCollectionExtensions
    {
        /// <summary>
        /// Puts the item in place of the one with its Id, or adds it at the end when there is none.
        /// </summary>
        public static void ReplaceItem<T>(this ObservableRangeCollection<T> collection, T item)
            where T : BaseModel
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Id == item.Id)
                {
                    collection[i] = item;
                    return;
                }
            }

            collection.Add(item);
        }

        /// <summary>
        /// Removes the item with the same Id, then inserts the item where its key keeps the
        /// collection sorted (ascending, or descending when ascending is false).
        /// </summary>
        public static void ReplaceItemSorted<T, TKey>(this ObservableRangeCollection<T> collection, T item, Func<T, TKey> keySelector, bool ascending = true)
            where T : BaseModel
            where TKey : IComparable<TKey>
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Id == item.Id)
                {
                    collection.RemoveAt(i);
                    break;
                }
            }

            var key = keySelector(item);
            int index = 0;
            while (index < collection.Count)
            {
                var compare = keySelector(collection[index]).CompareTo(key);
                if (ascending ? compare > 0 : compare < 0)
                {
                    break;
                }
                index++;
            }

            collection.Insert(index, item);
        }
    }
}
