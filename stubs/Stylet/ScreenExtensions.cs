// Stand-in for Stylet.ScreenExtensions (Stylet is not served here): ties a child screen's lifecycle
// to a parent's. The parent holds the child weakly, so a dropped child is not kept alive or revived.
namespace Stylet;

public static class ScreenExtensions
{
    /// <summary>The child is activated whenever the parent activates.</summary>
    public static void ActivateWith(this IScreenState child, IScreenState parent)
        => Follow(child, parent, (p, h) => p.Activated += h, (p, h) => p.Activated -= h, c => c.Activate());

    /// <summary>The child is deactivated whenever the parent deactivates.</summary>
    public static void DeactivateWith(this IScreenState child, IScreenState parent)
        => Follow(child, parent, (p, h) => p.Deactivated += h, (p, h) => p.Deactivated -= h, c => c.Deactivate());

    /// <summary>The child is activated, deactivated and closed with the parent.</summary>
    public static void ConductWith(this IScreenState child, IScreenState parent)
    {
        child.ActivateWith(parent);
        child.DeactivateWith(parent);
        Follow(child, parent, (p, h) => p.Closed += h, (p, h) => p.Closed -= h, c => c.Close());
    }

    private static void Follow(
        IScreenState child,
        IScreenState parent,
        Action<IScreenState, EventHandler> subscribe,
        Action<IScreenState, EventHandler> unsubscribe,
        Action<IScreenState> apply)
    {
        var weakChild = new WeakReference<IScreenState>(child);
        EventHandler? handler = null;
        handler = (_, _) =>
        {
            if (weakChild.TryGetTarget(out IScreenState? target))
            {
                apply(target);
            }
            else
            {
                unsubscribe(parent, handler!);
            }
        };
        subscribe(parent, handler);
    }
}
