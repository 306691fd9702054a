/*
 * Code-behind for a child window that, once loaded, moves keyboard focus to the close button in
 * its template and turns arrow, page and J/K/U/D keys pressed over the Modules list into scroll
 * commands. Other keys pass through untouched.
 */
using ControlzEx;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public partial class AboutView : UI.ChildWindow.NeoChildWindow
    {
        public AboutView()
        {
            InitializeComponent();

            
        }

        /// <summary>
        /// Focuses the window itself first, then the element named PART_CloseButton in the control
        /// template; the cast yields null if no such element is found.
        /// </summary>
        private void AboutViewWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Focus();
            KeyboardNavigationEx.Focus(this.Template.FindName("PART_CloseButton", this) as UIElement);
        }

        private void Modules_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Any key outside these eight returns early, so other input still reaches the list
            // normally.
            if ((e.Key != Key.Down) &&
                (e.Key != Key.Up) &&
                (e.Key != Key.PageDown) &&
                (e.Key != Key.PageUp) &&
                 (e.Key != Key.J) &&
                (e.Key != Key.K) &&
                (e.Key != Key.U) &&
                (e.Key != Key.D))
            {
                return;
            }

            // Marking the event handled keeps the list's own key handling from also acting on
            // these keys.
            e.Handled = true;

            // The scroll commands are routed upward from the first item's container, so they reach
            // whatever encloses the list.
            var scrollItem = Modules.ItemContainerGenerator.ContainerFromIndex(0);
            switch (e.Key)
            {
                case Key.Down:
                case Key.J:
                    ScrollBar.LineDownCommand.Execute(null, scrollItem as IInputElement);
                    break;

                case Key.Up:
                case Key.K:
                    ScrollBar.LineUpCommand.Execute(null, scrollItem as IInputElement);
                    break;

                case Key.PageDown:
                case Key.D:
                    ScrollBar.PageDownCommand.Execute(null, scrollItem as IInputElement);
                    break;

                case Key.PageUp:
                case Key.U:
                    ScrollBar.PageUpCommand.Execute(null, scrollItem as IInputElement);
                    break;
            }
        }
    }
}
