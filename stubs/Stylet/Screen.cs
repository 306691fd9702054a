// Stand-in for Stylet's screen types (Stylet is not served here): IScreenState (activate, deactivate,
// close, with events so other screens can follow), IScreen and the Screen base with its On... hooks.
namespace Stylet;

public interface IScreenState
{
    event EventHandler? Activated;

    event EventHandler? Deactivated;

    event EventHandler? Closed;

    void Activate();

    void Deactivate();

    void Close();
}

public interface IScreen : IScreenState
{
}

public class Screen : PropertyChangedBase, IScreen
{
    private bool _isClosed;

    public event EventHandler? Activated;

    public event EventHandler? Deactivated;

    public event EventHandler? Closed;

    internal bool IsActive { get; private set; }

    /// <summary>Runs OnActivate once per transition from inactive to active.</summary>
    public void Activate()
    {
        if (IsActive)
        {
            return;
        }

        IsActive = true;
        _isClosed = false;
        OnActivate();
        Activated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Runs OnDeactivate once per transition from active to inactive.</summary>
    public void Deactivate()
    {
        if (!IsActive)
        {
            return;
        }

        IsActive = false;
        OnDeactivate();
        Deactivated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Deactivates, then runs OnClose once until the screen is activated again.</summary>
    public void Close()
    {
        if (_isClosed)
        {
            return;
        }

        Deactivate();
        _isClosed = true;
        OnClose();
        Closed?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual void OnDeactivate()
    {
    }

    protected virtual void OnClose()
    {
    }
}
