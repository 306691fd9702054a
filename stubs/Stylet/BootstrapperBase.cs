// Stand-in for Stylet.BootstrapperBase and Stylet.IWindowManagerConfig (Stylet is not served here).
// Setup(application) attaches to the application; Start(args) then runs OnStart, ConfigureBootstrapper,
// publishes the view manager for View.Model, and runs Launch. Application exit calls OnExit.
using System.Windows;

namespace Stylet;

/// <summary>The bootstrapper as the window manager's configuration; the host registers it and calls no member of it.</summary>
public interface IWindowManagerConfig
{
}

public abstract class BootstrapperBase : IWindowManagerConfig
{
    /// <summary>The application this bootstrapper was set up with.</summary>
    public Application Application { get; private set; } = null!;

    /// <summary>Command-line arguments given to Start.</summary>
    public string[] Args { get; private set; } = [];

    public void Setup(Application application)
    {
        Application = application;
        Application.Exit += (_, e) => OnExit(e);
    }

    public void Start(string[] args)
    {
        Args = args;
        OnStart();
        ConfigureBootstrapper();
        Application.Resources[View.ViewManagerResourceKey] = GetInstance(typeof(IViewManager));
        Launch();
    }

    public abstract object GetInstance(Type type);

    /// <summary>First step of Start, before any container exists.</summary>
    protected virtual void OnStart()
    {
    }

    /// <summary>Second step of Start: build what GetInstance resolves from.</summary>
    protected virtual void ConfigureBootstrapper()
    {
    }

    /// <summary>Last step of Start: show whatever the application starts with.</summary>
    protected virtual void Launch()
    {
    }

    protected virtual void OnExit(ExitEventArgs e)
    {
    }
}
