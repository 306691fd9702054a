/*
 * Collects a PIN in a child window in one of two modes: a single box that accepts 4 to 8
 * characters, or a create mode with two boxes that accept 6 to 8 characters and must match. Each
 * box's PasswordChanged and LostFocus events run that box's handler. The handler checks the
 * length, compares the two boxes when the confirm box is visible, and shows or hides a validation
 * error on the box. It then recomputes whether Submit is enabled from both error flags and the
 * match result. Submit or Enter closes the window with the first box's Unicode bytes, and Cancel
 * closes it with null.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using MahApps.Metro.SimpleChildWindow;
using Key = System.Windows.Input.Key;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public partial class PinView
    {
        /// <summary>
        /// Used only to open the forgot-PIN window. The link that calls it is hidden and disabled
        /// in create mode.
        /// </summary>
        private readonly IChildWindowManager _windowService;
        /// <summary>
        /// Minimum used when isConfirmPin is true. MinEnterPinLength is used otherwise, and
        /// MaxPinLength applies in both modes.
        /// </summary>
        private const uint MinCreatePinLength = 6;
        private const uint MinEnterPinLength = 4;
        private const uint MaxPinLength = 8;
        /// <summary>
        /// Chosen once in the constructor and read by PasswordIsValid, the handlers and the
        /// watermark text.
        /// </summary>
        private readonly uint _minPinLength;
        /// <summary>
        /// Set by the matching handler on every run. Submit can be enabled only while both flags
        /// are false.
        /// </summary>
        private bool _enterPinError;
        private bool _confirmPinError;

        public PinView(IChildWindowManager windowService, bool isConfirmPin)
        {
            InitializeComponent();
            DataContext = this;
            SubmitButton.IsEnabled = false;
            // In single-box mode the confirm controls are hidden. Because ConfirmPinBox is then
            // not Visible, EnterPinBox_PasswordChanged never compares the two boxes.
            if (!isConfirmPin)
            {
                TitleTextBlock.Text = IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.ProvidePINTitle;
                EnterPinTextBlock.Visibility = Visibility.Hidden;
                ConfirmPinTextBlock.Visibility = Visibility.Hidden;
                ConfirmPinBox.Visibility = Visibility.Hidden;

                _minPinLength = MinEnterPinLength;
            }
            else
            {
                ForgotPinLink.Visibility = Visibility.Hidden;
                ForgotPinLink.IsEnabled = false;
                _minPinLength = MinCreatePinLength;
            }

            EnterPinBox.Focus();
            EnterPinBox.PasswordChanged += EnterPinBox_PasswordChanged;
            // Leaving a non-empty box turns error display on even below the minimum length. For
            // example, typing "12" in create mode shows no error, but tabbing away shows the
            // length requirement.
            EnterPinBox.LostFocus += (o, a) =>
            {
                if (EnterPinBox.SecurePassword.Length > 0)
                {
                    _enterPinSuppressErrorMessage = false;
                }

                EnterPinBox_PasswordChanged(o, a);
            };
            ConfirmPinBox.PasswordChanged += ConfirmPinBox_PasswordChanged;
            ConfirmPinBox.LostFocus += (o, a) =>
            {
                if (ConfirmPinBox.SecurePassword.Length > 0)
                {
                    _confirmPinSuppressErrorMessage = false;
                }

                ConfirmPinBox_PasswordChanged(o, a);
            };

            _windowService = windowService;

            // The hint uses the same text as the length error, formatted with the current minimum
            // and the maximum, for example 6 and 8 in create mode.
            EnterPinBox.SetValue(MahApps.Metro.Controls.TextBoxHelper.WatermarkProperty, string.Format(IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.PINDoesNotMeetRequirements, _minPinLength, MaxPinLength));
            ConfirmPinBox.SetValue(MahApps.Metro.Controls.TextBoxHelper.WatermarkProperty, string.Format(IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.PINDoesNotMeetRequirements, _minPinLength, MaxPinLength));
        }

        /// <summary>
        /// Each read returns a new, empty object that carries no data.
        /// </summary>
        public object EnterPinTag => new object();
        public object ConfirmPinTag => new object();
        /// <summary>
        /// Both flags start true, so an untouched box shows no error. A flag is cleared when its
        /// box reaches the minimum length or loses focus with content in it.
        /// </summary>
        private bool _enterPinSuppressErrorMessage = true;
        private bool _confirmPinSuppressErrorMessage = true;

        /// <summary>
        /// An empty box is invalid but returns no message, so Submit stays off and no text appears.
        /// Otherwise the length must lie in the inclusive range from the minimum to MaxPinLength:
        /// with a minimum of 4, lengths 3 and 9 fail and 4 through 8 pass. Characters are not
        /// checked here.
        /// </summary>
        private (bool, string) PasswordIsValid(SecureString secureString)
        {
            if (secureString.Length == 0)
            {
                return (false, string.Empty);
            }

            if ((secureString.Length < _minPinLength) || (secureString.Length > MaxPinLength))
            {
                return (false, String.Format(IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.PINDoesNotMeetRequirements, _minPinLength, MaxPinLength));
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// The two entries are compared through GetUnicodeBytes rather than as text, and a message
        /// is returned only on a mismatch.
        /// </summary>
        private (bool, string) PasswordDoesMatch(SecureString xPassword, SecureString yPassword)
        {
            if (!xPassword.GetUnicodeBytes().SequenceEqual(yPassword.GetUnicodeBytes()))
            {
                return (false, IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.PINDoesNotMatch);
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Runs on each change to the first box and when it loses focus. It revalidates the box and
        /// updates its error display and the Submit state.
        /// </summary>
        private void EnterPinBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var errorMessage = string.Empty;
            _enterPinError = false;

            if (EnterPinBox.SecurePassword.Length >= _minPinLength)
            {
                _enterPinSuppressErrorMessage = false;
            }

            var passwordIsValid = PasswordIsValid(EnterPinBox.SecurePassword);
            if (passwordIsValid.Item1 == false)
            {
                _enterPinError = true;
                errorMessage = passwordIsValid.Item2;
            }

            var passwordsDoMatch = true;
            if (passwordIsValid.Item1)
            {
                // Create mode only. While the confirm box is empty, the mismatch message stays
                // hidden, so it does not appear before the second PIN has been typed.
                if (ConfirmPinBox.Visibility == Visibility.Visible)
                {
                    _enterPinSuppressErrorMessage = (ConfirmPinBox.SecurePassword.Length == 0);
                    passwordIsValid = PasswordDoesMatch(EnterPinBox.SecurePassword, ConfirmPinBox.SecurePassword);
                    if (passwordIsValid.Item1 == false)
                    {
                        passwordsDoMatch = false;
                        errorMessage = passwordIsValid.Item2;
                    }
                }
            }

            if (_enterPinSuppressErrorMessage)
            {
                ShowErrorMessage(sender as FrameworkElement, "");
            }
            else
            {
                ShowErrorMessage(sender as FrameworkElement, errorMessage);
            }

            // The match result comes from this run only. In single-box mode passwordsDoMatch stays
            // true, so only the length errors decide.
            SubmitButton.IsEnabled = !_enterPinError && !_confirmPinError && passwordsDoMatch;
        }

        /// <summary>
        /// Mirrors the first box's handler, except that it compares the two boxes whenever the
        /// confirm box's length is valid, without checking visibility.
        /// </summary>
        private void ConfirmPinBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var errorMessage = string.Empty;
            _confirmPinError = false;

            if (ConfirmPinBox.SecurePassword.Length >= _minPinLength)
            {
                _confirmPinSuppressErrorMessage = false;
            }

            var passwordIsValid = PasswordIsValid(ConfirmPinBox.SecurePassword);
            if (passwordIsValid.Item1 == false)
            {
                _confirmPinError = true;
                errorMessage = passwordIsValid.Item2;
            }

            var passwordsDoMatch = true;
            if (passwordIsValid.Item1)
            {
                // In this branch the length is at least the minimum, so this line always clears
                // suppression for the confirm box.
                _confirmPinSuppressErrorMessage = (ConfirmPinBox.SecurePassword.Length == 0);

                passwordIsValid = PasswordDoesMatch(EnterPinBox.SecurePassword, ConfirmPinBox.SecurePassword);
                if (passwordIsValid.Item1 == false)
                {
                    passwordsDoMatch = false;
                    errorMessage = passwordIsValid.Item2;
                }
            }

            if (_confirmPinSuppressErrorMessage)
            {
                ShowErrorMessage(sender as FrameworkElement, "");
            }
            else
            {
                ShowErrorMessage(sender as FrameworkElement, errorMessage);
            }

            SubmitButton.IsEnabled = !_enterPinError && !_confirmPinError && passwordsDoMatch;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The caller receives the bytes of the first box. In create mode Submit is enabled only
            // when both boxes match. Cancel returns null instead.
            Close(CloseReason.ProgrammaticClose, EnterPinBox.SecurePassword.GetUnicodeBytes());
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close(CloseReason.UserClosing, null);
        }

        /// <summary>
        /// The awaited forgot-PIN window opens while this PIN window stays open.
        /// </summary>
        private async void ForgotPin_Click(object sender, RoutedEventArgs e)
        {
            await _windowService.ShowForgotPinWindow();
        }

        /// <summary>
        /// Only the last character of the composed text is tested. A non-digit is blocked, and its
        /// message is shown regardless of the suppression flags.
        /// </summary>
        private void NumbersOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
                ShowErrorMessage(sender as FrameworkElement, IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.PINInvalidCharacter);
            }
        }

        /// <summary>
        /// Enter submits only when Submit is enabled, and it is consumed either way. Space is
        /// consumed and reported as an invalid character. All other keys pass through.
        /// </summary>
        private void Keyboard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    e.Handled = true;
                    if (SubmitButton.IsEnabled)
                    {
                        Close(CloseReason.ProgrammaticClose, EnterPinBox.SecurePassword.GetUnicodeBytes());
                    }
                    break;
                case Key.Space:
                    e.Handled = true;
                    ShowErrorMessage(sender as FrameworkElement, IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.PINInvalidCharacter);
                    break;
            }
        }

        /// <summary>
        /// The error is attached to the box's binding on its Tag property through WPF validation,
        /// and the same text is set as the automation ItemStatus for assistive tools. An empty
        /// message clears both.
        /// </summary>
        private void ShowErrorMessage(FrameworkElement box, string errorMessage)
        {
            var bindingExpression = box.GetBindingExpression(Control.TagProperty);
            if (string.IsNullOrEmpty(errorMessage))
            {
                Validation.ClearInvalid(bindingExpression);
                AutomationProperties.SetItemStatus(box, string.Empty);
            }
            else
            {
                var validationError = new ValidationError(new DataErrorValidationRule(), bindingExpression)
                {
                    ErrorContent = errorMessage
                };
                Validation.MarkInvalid(bindingExpression, validationError);
                AutomationProperties.SetItemStatus(box, errorMessage);
            }
        }
    }
}
