using System.Windows;

namespace IXVEVO.SecurityDashboard.Sdk.UI;

/// <summary>
/// Resolves view models from the host's containers and builds the view that belongs to a view
/// model.
/// </summary>
public interface IViewManager
{
    /// <summary>
    /// Resolves a view model; each parameter is matched to a constructor parameter by its type.
    /// </summary>
    T GetViewModel<T>(IEnumerable<object>? parameters = null);

    object GetViewModel(Type viewModelType, IEnumerable<object>? parameters = null);

    /// <summary>
    /// Returns the view the model is already attached to, or creates its view and binds the two.
    /// </summary>
    UIElement CreateAndBindViewForModelIfNecessary(object model);
}
