using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using Stylet;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    ///  A view model for the pseudo status card that is displayed on the main dashboard.
    /// </summary>
    public sealed class StatusCardViewModel : Screen, ICard
    {
        private readonly IMessageQueue _messageQueue;
        private readonly IConfigurableModule _module;
        private readonly IHostChildWindowManager _childWindowManager;
        private MessageQueueSubscriber? _messageQueueSubscriber;
        private ApplicationHealth _applicationHealth;
        /// <summary>
        /// Stream.Null has length 0, so this starts as an empty BitmapImage until the module's
        /// image is loaded.
        /// </summary>
        private ImageSource _cardImage = StreamToImageSource(Stream.Null);
        private string _cardImageDesc = "";
        private string _message = "MESSAGE_PH";
        private string _messageHelpInfo = "";
        private string _messageHelpIcon = "";
        private bool _showMessageBackgroundColor = true;
        private string _cardInfoIcon = "";
        private string _status = "STATUS_PH";

        /// <summary>
        /// Name of the Card
        /// Note - A builder was not used for this view model (for minimal code changes to limit risk).
        /// </summary>
        public string Title { get; } = "TITLE_PH";

        /// <summary>
        /// Description of the Card.
        /// Note - A builder was not used for this view model (for minimal code changes to limit risk).
        /// </summary>
        public string CardDescription { get; } = string.Empty;

        /// <summary>
        /// Private so instances come from Create or, in the designer, the parameterless
        /// constructor.
        /// </summary>
        private StatusCardViewModel(IMessageQueue messageQueue, IConfigurableModule module, IHostChildWindowManager childWindowManager)
        {
            _messageQueue = messageQueue;
            _module = module;
            _childWindowManager = childWindowManager;

            SdkIdentifier = module.SdkIdentifier;
            // A module's DisplayName, when it provides one, takes precedence over its Title; Title
            // stays fixed after this.
            Title = module is IHaveDisplayName hasDisplayName ? hasDisplayName.DisplayName : module.Title;
            // Built once from the final Title; it is not refreshed later.
            CardDescription = string.Format(Strings.DashboardCardDesc, Title);
            // Replaces the placeholder text; modules that are not IStatusModule keep these empty.
            Message = string.Empty;
            Status = string.Empty;

            // Fills the card now so it shows the module's state before any health message arrives.
            UpdateCard();
        }

        public static StatusCardViewModel Create(IMessageQueue messageQueue, IConfigurableModule module, IHostChildWindowManager childWindowManager)
        {
            return new StatusCardViewModel(messageQueue, module, childWindowManager);
        }

        // parameterless constructor required for the designer
        public StatusCardViewModel()
        {
            // Outside the designer this constructor throws; instances built here have no module,
            // queue or window manager.
            if (!Execute.InDesignMode)
            {
                ExceptionHelper.ThrowInvalidOperationException("This constructor must only be called while in design mode.");
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // A fresh subscription is made on each activation and disposed on deactivation, so
            // health updates are only handled while the card is active.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
               .Subscribe<ModuleHealthMessage>(ModuleHealthMessage.MessageTypeId, HandleModuleHealthMessage);
            // Theme changes follow the same lifecycle, so a dropped card is not kept alive by the
            // static SystemEvents.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            _messageQueueSubscriber?.Dispose();
            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Repeats the deactivation cleanup so the subscription is disposed when the card
            // closes.
            OnDeactivate();
        }

        public SdkIdentifier SdkIdentifier { get; }

        /// <summary>
        /// Whether to show a message background color or not.
        /// </summary>
        public bool ShowMessageBackgroundColor
        {
            get => _showMessageBackgroundColor;
            set => SetAndNotify(ref _showMessageBackgroundColor, value);
        }

        /// <summary>
        /// The module's health.
        /// </summary>
        public ApplicationHealth ModuleHealth
        {
            get => _applicationHealth;
            set => SetAndNotify(ref _applicationHealth, value);
        }

        /// <summary>
        /// Information messages and small tasks to perform shown directly on the card.
        /// </summary>
        public string Message
        {
            get => _message;
            private set => SetAndNotify(ref _message, value);
        }

        /// <summary>
        /// Information messages that show up next to the associated Message field help button.
        /// </summary>
        public string MessageHelpInfo
        {
            get => _messageHelpInfo;
            private set => SetAndNotify(ref _messageHelpInfo, value);
        }

        /// <summary>
        /// Help icon for the MessageHelpInfo field.
        /// </summary>
        public string MessageHelpIcon
        {
            get => _messageHelpIcon;
            private set => SetAndNotify(ref _messageHelpIcon, value);
        }

        /// <summary>
        /// Card info description icon.
        /// </summary>
        public string CardInfoIcon
        {
            get => _cardInfoIcon;
            private set => SetAndNotify(ref _cardInfoIcon, value);
        }

        /// <summary>
        /// Description of the module.
        /// This is the description that shows up in the card information (i.e. module settings model).
        /// </summary>
        public string CardInfoDescription => _module.Description;

        /// <summary>
        /// Small description field that's displayed in a small status panel below the status module.
        /// </summary>
        public string Status
        {
            get => _status;
            private set => SetAndNotify(ref _status, value);
        }

        /// <summary>
        /// The image to show in the card.
        /// </summary>
        public ImageSource CardImage
        {
            get => _cardImage;
            private set => SetAndNotify(ref _cardImage, value);
        }

        /// <summary>
        /// Accessibility description of the current status card image. This can change depending on the status
        /// health being reported.
        /// </summary>
        public string CardImageDesc
        {
            get => _cardImageDesc;
            private set => SetAndNotify(ref _cardImageDesc, value);
        }

        /// <summary>
        /// Calls configure on the module if this status card is clicked.
        /// </summary>
        public void Configure()
        {
            // Configuration goes through the queue keyed by SdkIdentifier; the card does not touch
            // the module's settings itself.
            _messageQueue.Publish(new ConfigureModuleMessage(SdkIdentifier));
        }

        private static ImageSource StreamToImageSource(Stream stream)
        {
            // An empty stream gives a blank image rather than a decode attempt.
            if (stream.Length == 0)
            {
                return new BitmapImage();
            }

            // Any decode failure falls through to a blank image, so a bad card stream does not
            // stop the card from showing.
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = stream;
                // OnLoad decodes the whole stream during EndInit, so the image no longer needs the
                // stream afterwards; Freeze makes it immutable and usable from other threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch
            {
                // ignore
            }

            // return default Bitmap Image
            return new BitmapImage();
        }

        private void UpdateCard()
        {
            if (_module is IStatusModule statusModule)
            {
                // update properties based upon module information
                ModuleHealth = statusModule.ModuleHealth;
                Message = statusModule.Message;
                MessageHelpInfo = statusModule.HelpInfo;
                ShowMessageBackgroundColor = statusModule.ShowColorBar;
                // Must come after ModuleHealth and ShowMessageBackgroundColor are set, since the
                // icon choice reads both.
                UpdateMessageHelpIcon();
                Status = statusModule.Status;
            }

            // update underlying image
            UpdateCardImage();
            // Image and info icon are refreshed for every module, status module or not.
            UpdateCardInfoIcon();
        }

        private void UpdateCardImage()
        {
            CardImage = StreamToImageSource(_module.CardStream);
            // A health value not listed here leaves the previous description in place.
            switch (ModuleHealth)
            {
                case ApplicationHealth.Default:
                    CardImageDesc = Strings.StatusIconDesc_Default;
                    break;
                case ApplicationHealth.Error:
                    CardImageDesc = Strings.StatusIconDesc_Error;
                    break;
                case ApplicationHealth.Normal:
                    CardImageDesc = Strings.StatusIconDesc_Normal;
                    break;
                case ApplicationHealth.Warning:
                    CardImageDesc = Strings.StatusIconDesc_Warning;
                    break;
            }
        }

        private void UpdateMessageHelpIcon()
        {
            bool isDark = ThemeHelper.UseDarkTheme();
            bool isHCDark = ThemeHelper.UseHighContrastDarkTheme();

            string iconName = isDark || isHCDark ? "Help_White.png" : "Help_Black.png";
            // In high-contrast dark with the colour bar shown, the icon colour follows health
            // instead of the theme: white only for Default, black otherwise, e.g. Warning gives
            // Help_Black.png.
            if (ShowMessageBackgroundColor && isHCDark)
            {
                iconName = ModuleHealth == ApplicationHealth.Default ? "Help_White.png" : "Help_Black.png";
            }

            MessageHelpIcon = @"pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/" + iconName;
        }

        private void UpdateCardInfoIcon()
        {
            string iconName = "Info_Blue.png";

            // Dark and high-contrast dark take white, high-contrast light takes black, any other
            // theme keeps blue.
            if (ThemeHelper.UseDarkTheme() || ThemeHelper.UseHighContrastDarkTheme())
            {
                iconName = "Info_White.png";
            }
            else if (ThemeHelper.UseHighContrastLightTheme())
            {
                iconName = "Info_Black.png";
            }

            CardInfoIcon = @"pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/" + iconName;
        }

        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            // Only theme-related preference categories trigger a refresh; message and status text
            // are not re-read here.
            if (ThemeHelper.RequiresThemeChange(e.Category))
            {
                UpdateCardImage();
                UpdateMessageHelpIcon();
                UpdateCardInfoIcon();
            }
        }

        private void HandleModuleHealthMessage(ModuleHealthMessage message)
        {
            // Health messages for every module arrive here; only this card's module triggers an
            // update.
            if (message.SdkIdentifier == _module.SdkIdentifier)
            {
                UpdateCard();
            }
        }

        public async Task ShowHelpInfo()
        {
            // Message and help info are shown together, separated by a blank line.
            await _childWindowManager.ShowMessageDialog(Title, $"{Message}\n\n{MessageHelpInfo}", MessageDialogParameters.SimpleInformation());
        }

        public async Task ShowDescription()
        {
            await _childWindowManager.ShowMessageDialog(Title, CardInfoDescription, MessageDialogParameters.SimpleInformation());
        }
    }
}
