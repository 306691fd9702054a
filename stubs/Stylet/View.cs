// Stand-in for Stylet.View (Stylet is not served here): the View.Model attached property. Setting it
// on a ContentControl (s:View.Model="{Binding ActiveItem}") puts the model's view into the control,
// using the view manager that the bootstrapper stored under ViewManagerResourceKey. The inherited
// View.ActionTarget attached property names the object that s:Action calls; the view manager sets it
// to the view model on each view it binds, so item templates inside the view still reach the model.
using System.Windows;
using System.Windows.Controls;

namespace Stylet;

public static class View
{
    /// <summary>Resource key under which the bootstrapper publishes the IViewManager.</summary>
    public const string ViewManagerResourceKey = "Stylet.View.ViewManager";

    public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
        "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

    public static readonly DependencyProperty ActionTargetProperty = DependencyProperty.RegisterAttached(
        "ActionTarget", typeof(object), typeof(View), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static object? GetActionTarget(DependencyObject obj) => obj.GetValue(ActionTargetProperty);

    public static void SetActionTarget(DependencyObject obj, object? value) => obj.SetValue(ActionTargetProperty, value);

    public static object? GetModel(DependencyObject obj) => obj.GetValue(ModelProperty);

    public static void SetModel(DependencyObject obj, object? value) => obj.SetValue(ModelProperty, value);

    private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (ReferenceEquals(e.OldValue, e.NewValue) || Execute.InDesignMode)
        {
            return;
        }

        if (d is not ContentControl host)
        {
            throw new InvalidOperationException("View.Model can only be set on a ContentControl.");
        }

        if (e.NewValue is null)
        {
            host.Content = null;
            return;
        }

        var viewManager = (host.TryFindResource(ViewManagerResourceKey) ?? Application.Current?.TryFindResource(ViewManagerResourceKey)) as IViewManager
                          ?? throw new InvalidOperationException($"No {nameof(IViewManager)} found under resource key {ViewManagerResourceKey}.");
        host.Content = viewManager.CreateAndBindViewForModelIfNecessary(e.NewValue);
    }
}
