// Stand-in for Stylet's WindowManager (Stylet is not served here): shows the
// window that the view manager finds for a view model, and runs the screen lifecycle with it
// (activated when shown, closed when the window closes).
using System.Windows;

namespace Stylet;

public class WindowManager
{
    private readonly IViewManager _viewManager;

    public WindowManager(IViewManager viewManager)
    {
        _viewManager = viewManager;
    }

    /// <summary>Shows (or shows again and restores) the view model's window and activates the view model.</summary>
    public void ShowWindow(object viewModel)
    {
        if (_viewManager.CreateAndBindViewForModelIfNecessary(viewModel) is not Window window)
        {
            throw new InvalidOperationException($"The view for {viewModel.GetType().FullName} is not a Window.");
        }

        if (!window.IsLoaded && viewModel is IScreenState closingScreen)
        {
            window.Closed += (_, _) => closingScreen.Close();
        }

        window.Show();
        if (window.WindowState == WindowState.Minimized)
        {
            window.WindowState = WindowState.Normal;
        }

        window.Activate();
        (viewModel as IScreenState)?.Activate();
    }
}
