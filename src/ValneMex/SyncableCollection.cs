using System.Collections.ObjectModel;
using SecurityUpdateStatus;

namespace ValneMex
{
    /// <summary>
    /// A bound list that is brought in line with a fresh list without being replaced, so rows the
    /// view shows keep their objects.
    /// </summary>
    public class SyncableCollection<T> : ObservableCollection<T>
        where T : SyncableItem
    {
        /// <summary>
        /// Rows are matched by GetIdentity: a match is moved to the incoming position and updated
        /// in place, a new item is inserted, and rows no longer present are removed. Items sharing
        /// one identity make one row, updated from each in turn.
        /// </summary>
        public void Update(List<T> items)
        {
            var placed = new Dictionary<object, T>();
            foreach (var item in items)
            {
                var identity = item.GetIdentity();
                if (placed.TryGetValue(identity, out var row))
                {
                    row.UpdateFrom(item);
                    continue;
                }
                var index = placed.Count;
                var found = IndexOfIdentity(identity, index);
                if (found < 0)
                {
                    Insert(index, item);
                }
                else
                {
                    if (found != index)
                    {
                        Move(found, index);
                    }
                    this[index].UpdateFrom(item);
                }
                placed[identity] = this[index];
            }
            while (Count > placed.Count)
            {
                RemoveAt(Count - 1);
            }
        }

        private int IndexOfIdentity(object identity, int start)
        {
            for (var i = start; i < Count; i++)
            {
                if (Equals(this[i].GetIdentity(), identity))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
