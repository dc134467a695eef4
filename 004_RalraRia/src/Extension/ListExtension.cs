using System.Collections.Generic;

namespace RalraRia.Extension
{
    public static class ListExtension
    {
        /// <summary>
        /// Inserts the item at index while every item at a locked index stays at that index; the
        /// unlocked items move down by one, past the locked ones. A locked index takes the next
        /// free slot for the item.
        /// </summary>
        public static void Insert<T>(this List<T> list, int index, T item, int[] lockedIndices)
        {
            var locked = new HashSet<int>();
            foreach (int i in lockedIndices)
            {
                if (i >= 0 && i < list.Count)
                {
                    locked.Add(i);
                }
            }

            var moving = new List<T>();
            int insertAt = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (!locked.Contains(i))
                {
                    moving.Add(list[i]);
                    if (i < index)
                    {
                        insertAt++;
                    }
                }
            }
            moving.Insert(insertAt, item);

            var result = new List<T>(list.Count + 1);
            int next = 0;
            for (int i = 0; i <= list.Count; i++)
            {
                result.Add(locked.Contains(i) ? list[i] : moving[next++]);
            }

            list.Clear();
            list.AddRange(result);
        }
    }
}
