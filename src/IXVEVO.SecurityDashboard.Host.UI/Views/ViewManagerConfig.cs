using System;
using System.Collections.Generic;
using System.Reflection;

namespace IXVEVO.SecurityDashboard.Host.UI.Views;

/// <summary>
/// How the ViewManager builds objects (through the host's containers) and where it looks for views.
/// </summary>
public sealed class ViewManagerConfig
{
    public Func<Type, object> ViewFactory { get; set; } = null!;

    /// <summary>
    /// Builds a type; each parameter fills the constructor parameter of its own type.
    /// </summary>
    public Func<Type, IEnumerable<object>?, object> ViewFactoryWithParams { get; set; } = null!;

    public List<Assembly> ViewAssemblies { get; set; } = [];
}
