using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.UI.Views;

/// <summary>
/// The host's view manager, for Stylet (views of screens) and for the SDK's modules (view models
/// and their views). View models and views are built through the host's containers.
/// </summary>
public sealed class ViewManager(ViewManagerConfig config)
    : Stylet.ViewManager(new Stylet.ViewManagerConfig { ViewFactory = config.ViewFactory, ViewAssemblies = config.ViewAssemblies }),
      Sdk.UI.IViewManager
{
    public T GetViewModel<T>(IEnumerable<object>? parameters = null) => (T)GetViewModel(typeof(T), parameters);

    public object GetViewModel(Type viewModelType, IEnumerable<object>? parameters = null)
        => config.ViewFactoryWithParams(viewModelType, parameters);
}
