// Stand-in for Stylet.BindableCollection<T> (Stylet is not served here): an observable collection
// with AddRange whose changes run on the UI thread, so views bound to it may be fed from any thread.
using System.Collections.ObjectModel;

namespace Stylet;

public class BindableCollection<T> : ObservableCollection<T>
{
    public BindableCollection()
    {
    }

    public BindableCollection(IEnumerable<T> items)
        : base(items)
    {
    }

    public void AddRange(IEnumerable<T> items)
    {
        foreach (T item in items.ToList())
        {
            Add(item);
        }
    }

    protected override void InsertItem(int index, T item) => Execute.OnUIThreadSync(() => base.InsertItem(index, item));

    protected override void SetItem(int index, T item) => Execute.OnUIThreadSync(() => base.SetItem(index, item));

    protected override void RemoveItem(int index) => Execute.OnUIThreadSync(() => base.RemoveItem(index));

    protected override void MoveItem(int oldIndex, int newIndex) => Execute.OnUIThreadSync(() => base.MoveItem(oldIndex, newIndex));

    protected override void ClearItems() => Execute.OnUIThreadSync(base.ClearItems);
}
