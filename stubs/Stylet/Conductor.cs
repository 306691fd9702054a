// Stand-in for Stylet.Conductor<T> (Stylet is not served here): a screen with one active item that
// it activates, deactivates and closes along with itself.
namespace Stylet;

public class Conductor<T> : Screen
    where T : class
{
    private T? _activeItem;

    public T? ActiveItem
    {
        get => _activeItem;
        private set => SetAndNotify(ref _activeItem, value);
    }

    /// <summary>
    /// Makes newItem the active item. The previous item is closed when closePrevious is true and
    /// deactivated otherwise; the new item is activated when this conductor is active.
    /// </summary>
    protected void ChangeActiveItem(T? newItem, bool closePrevious)
    {
        if (ActiveItem is IScreenState previous && !ReferenceEquals(ActiveItem, newItem))
        {
            if (closePrevious)
            {
                previous.Close();
            }
            else
            {
                previous.Deactivate();
            }
        }

        ActiveItem = newItem;

        if (IsActive && newItem is IScreenState next)
        {
            next.Activate();
        }
    }

    protected override void OnActivate() => (ActiveItem as IScreenState)?.Activate();

    protected override void OnDeactivate() => (ActiveItem as IScreenState)?.Deactivate();

    protected override void OnClose() => (ActiveItem as IScreenState)?.Close();
}
