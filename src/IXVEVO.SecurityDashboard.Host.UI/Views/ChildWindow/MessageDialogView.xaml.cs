/*
 * Builds a message dialog from a title, a message and MessageDialogParameters. The constructor
 * picks an icon image by image kind and theme, gives the icon an accessible name, and shows only
 * the button group that matches the requested buttons. When the dialog loads, the Loaded handler
 * moves keyboard focus to the first button of that group. Each button click closes the dialog with
 * a MessageDialogResult whose Response names the clicked button.
 */
using System.Windows;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

using static IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow.MessageDialogParameters;
using static IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow.MessageDialogResult;
using System.Windows.Automation;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public partial class MessageDialogView
    {
        /// <summary>
        /// Set once in the constructor and read again on load to choose which button gets focus.
        /// </summary>
        private readonly MessageDialogButtons _buttons;

        public MessageDialogView(string title, string message, MessageDialogParameters dialogParameters)
        {
            InitializeComponent();

            Title = title;

            // The dark theme and the high-contrast dark theme both select the "_HighContrast"
            // image variant.
            var useHighContrastImages = IXVEVO.SecurityDashboard.Sdk.Modules.ThemeHelper.UseDarkTheme()
                || IXVEVO.SecurityDashboard.Sdk.Modules.ThemeHelper.UseHighContrastDarkTheme();

            var imageRootPath = $"../../Resources/Images/";
            var imageFileExtension = ".png";
            var imageContrastIndicator = useHighContrastImages ? "_HighContrast" : string.Empty;

            var imageName = dialogParameters.Image switch
            {
                MessageDialogImage.Information => "Modal_Info",
                MessageDialogImage.Warning => "Modal_Warning",
                MessageDialogImage.Error => "Modal_Error",
                MessageDialogImage.Confirmation => "Modal_Success",
                _ => "Modal_Info"
            };

            // For example, a Warning dialog in a dark theme gives
            // "../../Resources/Images/Modal_Warning_HighContrast.png", and the same dialog
            // otherwise gives ".../Modal_Warning.png". An unknown image kind falls back to
            // Modal_Info.
            var imageFilePath = imageRootPath + imageName + imageContrastIndicator + imageFileExtension;

            MessageImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imageFilePath, System.UriKind.Relative));
            MessageText.Text = message;

            _buttons = dialogParameters.Buttons;
            // The matching group is made visible and the rest are collapsed, so they take no
            // layout space. A Buttons value outside these four leaves no buttons visible.
            OkSoloButton.Visibility = _buttons == MessageDialogButtons.Ok ? Visibility.Visible : Visibility.Collapsed;
            OkCancelButtons.Visibility = _buttons == MessageDialogButtons.OkCancel ? Visibility.Visible : Visibility.Collapsed;
            YesNoButtons.Visibility = _buttons == MessageDialogButtons.YesNo ? Visibility.Visible : Visibility.Collapsed;
            YesNoCancelButtons.Visibility = _buttons == MessageDialogButtons.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;

            // The accessible name follows the same mapping and the same Information fallback as
            // the image choice, so the two switches must change together.
            var imageText = dialogParameters.Image switch
            {
                MessageDialogImage.Information => IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.GenericMessageDialogIconName_Information,
                MessageDialogImage.Warning     => IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.GenericMessageDialogIconName_Warning,
                MessageDialogImage.Error       => IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.GenericMessageDialogIconName_Error,
                MessageDialogImage.Confirmation=> IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.GenericMessageDialogIconName_Confirmation,
                _ => IXVEVO.SecurityDashboard.Host.UI.Resources.Strings.GenericMessageDialogIconName_Information,
            };
            MessageImage.SetValue(AutomationProperties.NameProperty, imageText);
        }

        private void MessageDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            // The dialog takes focus first, and then keyboard focus moves to the default button of
            // the visible group.
            Focus();

            // Any Buttons value not listed here leaves focus on the dialog itself.
            switch (_buttons)
            {
                case MessageDialogButtons.Ok:
                    ControlzEx.KeyboardNavigationEx.Focus(OkSoloButton);
                    break;
                case MessageDialogButtons.OkCancel:
                    ControlzEx.KeyboardNavigationEx.Focus(OkButton);
                    break;
                case MessageDialogButtons.YesNo:
                    ControlzEx.KeyboardNavigationEx.Focus(YesButton);
                    break;
                case MessageDialogButtons.YesNoCancel:
                    // The Yes/No/Cancel case targets YesButton2, a different control from the
                    // YesButton focused in the Yes/No case.
                    ControlzEx.KeyboardNavigationEx.Focus(YesButton2);
                    break;
            }
        }

        /// <summary>
        /// Each click handler passes a new result to Close, and only its Response value differs.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close(new MessageDialogResult { Response = MessageDialogResponse.Cancel });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close(new MessageDialogResult { Response = MessageDialogResponse.Ok });
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Close(new MessageDialogResult { Response = MessageDialogResponse.No });
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Close(new MessageDialogResult { Response = MessageDialogResponse.Yes });
        }
    }
}
