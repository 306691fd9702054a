// Stand-in for Stylet's s:Action markup extension (Stylet is not served here). On an ICommand property
// (Command="{s:Action Save}") it gives a command that calls the named public method on the element's
// View.ActionTarget (inherited, set to the view model when a view is bound), or on its DataContext
// where no target is set, passing the command parameter when the method takes one parameter.
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Stylet;

[MarkupExtensionReturnType(typeof(object))]
public class ActionExtension : MarkupExtension
{
    public ActionExtension()
    {
    }

    public ActionExtension(string method)
    {
        Method = method;
    }

    [ConstructorArgument("method")]
    public string Method { get; set; } = string.Empty;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
        if (target?.TargetObject is not DependencyObject element)
        {
            // Inside a template or style the real target is only known when the markup is applied.
            return this;
        }

        return target.TargetProperty switch
        {
            DependencyProperty { PropertyType: var type } when type == typeof(ICommand) => new ActionInvoker(element, Method),
            PropertyInfo { PropertyType: var type } when type == typeof(ICommand) => new ActionInvoker(element, Method),
            _ => throw new InvalidOperationException($"s:Action {Method} can only be set on an ICommand property.")
        };
    }

    private sealed class ActionInvoker(DependencyObject element, string methodName) : ICommand
    {
        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? argument)
        {
            object? model = View.GetActionTarget(element) ?? element switch
            {
                FrameworkElement frameworkElement => frameworkElement.DataContext,
                FrameworkContentElement contentElement => contentElement.DataContext,
                _ => null
            } ?? throw new InvalidOperationException($"s:Action {methodName}: the element has no action target or DataContext.");

            MethodInfo method = model.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1)
                                ?? throw new InvalidOperationException($"s:Action: {model.GetType().FullName} has no public method {methodName} with at most one parameter.");

            method.Invoke(model, method.GetParameters().Length == 0 ? null : [argument]);
        }
    }
}
