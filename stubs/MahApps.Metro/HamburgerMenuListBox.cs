// Stand-in for MahApps.Metro.Controls.HamburgerMenuListBox (MahApps.Metro is not served here).
// The host uses only what ListBox already provides (Items, SelectedItem, Name, IsKeyboardFocusWithin).
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

public class HamburgerMenuListBox : ListBox
{
}
