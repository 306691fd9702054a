// Stand-in for ControlzEx.KeyboardNavigationEx (ControlzEx is not served by the package registry here).
// Holds only what the host's child-window views call: Focus(UIElement).
using System.Windows;
using System.Windows.Input;

namespace ControlzEx;

public static class KeyboardNavigationEx
{
    /// <summary>Gives the element logical and keyboard focus; a null element is ignored.</summary>
    public static void Focus(UIElement? element)
    {
        if (element is null)
        {
            return;
        }

        element.Focus();
        Keyboard.Focus(element);
    }
}
