// Stand-in for Stylet's IViewManager, ViewManager and ViewManagerConfig (Stylet is not served here).
// The view for a view model is the type named like it without the trailing "Model"
// (…ViewModel → …View), looked up in the view model's assembly and the configured assemblies,
// created through the configured factory and bound by DataContext and View.ActionTarget. One view is kept per view model.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Stylet;

public interface IViewManager
{
    UIElement CreateAndBindViewForModelIfNecessary(object model);
}

public class ViewManagerConfig
{
    /// <summary>Creates a view of the given type.</summary>
    public Func<Type, object> ViewFactory { get; set; } = null!;

    /// <summary>Assemblies searched for views besides the view model's own.</summary>
    public List<Assembly> ViewAssemblies { get; set; } = [];
}

public class ViewManager : IViewManager
{
    private readonly ViewManagerConfig _config;
    private readonly ConditionalWeakTable<object, UIElement> _views = new();

    public ViewManager(ViewManagerConfig config)
    {
        _config = config;
    }

    /// <summary>Returns the model's view, creating and binding it the first time.</summary>
    public virtual UIElement CreateAndBindViewForModelIfNecessary(object model)
    {
        if (_views.TryGetValue(model, out UIElement? existing))
        {
            return existing;
        }

        Type viewType = LocateViewType(model.GetType());
        var view = (UIElement)_config.ViewFactory(viewType);

        // Views whose constructor does not load their XAML are loaded here; loading twice is a no-op.
        viewType.GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes)?.Invoke(view, null);

        if (view is FrameworkElement frameworkElement)
        {
            frameworkElement.DataContext = model;
        }

        View.SetActionTarget(view, model);

        _views.AddOrUpdate(model, view);
        return view;
    }

    private Type LocateViewType(Type modelType)
    {
        string modelName = modelType.FullName ?? modelType.Name;
        if (!modelName.EndsWith("ViewModel", StringComparison.Ordinal))
        {
            throw new ArgumentException($"Cannot find a view for {modelName}: its name does not end in ViewModel.", nameof(modelType));
        }

        string viewName = modelName[..^"Model".Length];
        return _config.ViewAssemblies.Prepend(modelType.Assembly)
                   .Select(assembly => assembly.GetType(viewName))
                   .FirstOrDefault(type => type is not null)
               ?? throw new InvalidOperationException($"No view type {viewName} found for {modelName}.");
    }
}
