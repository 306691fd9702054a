/*
 * Shows a child window that counts down from the given number of seconds and then closes itself,
 * or closes earlier when OK is clicked. On load, a background task updates the message text once a
 * second on the UI thread and closes the window when the counter reaches zero.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using ControlzEx;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    /// <summary>
    /// Interaction logic for ShutdownView.xaml
    /// </summary>
    public partial class ShutdownView
    {
        private int _delaySeconds;

        public ShutdownView(int delaySeconds) 
        {
            InitializeComponent();

            _delaySeconds = delaySeconds;
        }

        private void ShutdownView_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
            KeyboardNavigationEx.Focus(OkButton);

            Task.Run(async () =>
            {
                // Starting from 3, the text shows 3, 2 and 1 about a second apart and then the
                // window closes. A value of zero or less closes the window at once without setting
                // the text.
                while (_delaySeconds > 0)
                {
                    Execute.OnUIThread(() =>
                    {
                        MessageText.Text = String.Format(IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.ShutdownText1, _delaySeconds);
                    });
                    _delaySeconds--;
                    await Task.Delay(1000);
                }

                Execute.OnUIThread(() =>
                {
                    Close();
                });
            });
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
