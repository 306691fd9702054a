/*
 * Shows a child dialog that collects a BIOS password and reports the attempts left. The
 * constructor sets up the input and the message from the attempt count. Typing enables submit once
 * the password reaches eight characters. OK closes with the password as bytes, and Cancel closes
 * with null.
 */
namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using IXVEVO.SecurityDashboard.Host.UI.Resources;
    using MahApps.Metro.SimpleChildWindow;

    /// <summary>
    /// Interaction logic for BiosPasswordView.
    /// </summary>
    public partial class BiosPasswordView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BiosPasswordView" /> class.
        /// </summary>
        /// <param name="attemptsRemaining">Remaining attempts for bios password.</param>
        public BiosPasswordView(uint attemptsRemaining)
        {
            this.InitializeComponent();

            // If attempts are exhausted, do not allow any input
            if (attemptsRemaining == 0)
            {
                this.PasswordBox.IsEnabled = false;
            }

            // The message is picked from the count: 0 and 1 use fixed strings, while any other
            // value, e.g. 3, is formatted into the plural text.
            this.ErrorText.Text = attemptsRemaining switch
            {
                0 => Strings.BiosPasswordNoAttemptsRemaining,
                1 => Strings.BiosPasswordOneAttemptRemaining,
                _ => string.Format(Strings.BiosPasswordAttemptsRemaining, attemptsRemaining),
            };

            this.PasswordBox.Focus();
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // The null-conditional turns a non-PasswordBox sender into a null comparison, which is
            // false. A seven-character entry also leaves submit disabled.
            this.SubmitButton.IsEnabled = passwordBox?.SecurePassword.Length >= 8;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Encoding.Unicode is UTF-16 little-endian, so an eight-character password becomes a
            // 16-byte result.
            this.Close(CloseReason.OkButton, Encoding.Unicode.GetBytes(this.PasswordBox.Password));
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close(CloseReason.CancelButton, null);
        }
    }
}
