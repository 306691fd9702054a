/*
 * Forwards Stylet screen lifecycle calls to a view or view model. Each method runs synchronously
 * on the application's UI dispatcher and resolves a FrameworkElement to its DataContext, using any
 * other object as it is. It acts only if the result implements IScreenState and otherwise does
 * nothing.
 */
namespace IXVEVO.SecurityDashboard.Host.UI;


using Stylet;

using Application = System.Windows.Application;
using FrameworkElement = System.Windows.FrameworkElement;

public static class ScreenHelper
{
    public static void BindToParent(this object child , IScreenState parent)
    {
        // Invoke blocks the caller until the delegate has run on the UI thread, and
        // Application.Current must exist at that point.
        Application.Current.Dispatcher.Invoke(() =>
            {
                // Passing a view reaches its view model, while a null DataContext or a non-screen
                // object skips the call silently.
                var dataContext = child is not FrameworkElement frameworkElement
                    ? child
                    : frameworkElement.DataContext;

                if (dataContext is IScreenState screenState)
                {
                    // ConductWith ties the child's activation, deactivation and closing to those
                    // of parent.
                    screenState.ConductWith(parent);
                }
            });
    }

    public static void TryActivate(object component)
    {
        Application.Current.Dispatcher.Invoke(() =>
            {
                var dataContext = component is not FrameworkElement frameworkElement
                    ? component
                    : frameworkElement.DataContext;

                if (dataContext is IScreenState screenState)
                {
                    screenState.Activate();
                }
            });
    }

    public static void TryDeactivate(object component)
    {
        Application.Current.Dispatcher.Invoke(() =>
            {
                var dataContext = component is not FrameworkElement frameworkElement
                    ? component
                    : frameworkElement.DataContext;

                if (dataContext is IScreenState screenState)
                {
                    screenState.Deactivate();
                }
            });
    }

    public static void TryClose(object component)
    {
        Application.Current.Dispatcher.Invoke(() =>
            {
                var dataContext = component is not FrameworkElement frameworkElement
                    ? component
                    : frameworkElement.DataContext;

                if (dataContext is IScreenState screenState)
                {
                    screenState.Close();
                }
            });
    }
}
