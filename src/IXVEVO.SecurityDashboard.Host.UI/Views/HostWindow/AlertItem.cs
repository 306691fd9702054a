/*
 * Wraps one IAlert for display in the alerts list. At construction it turns the alert's type and
 * source icons into WPF ImageSources, formats the timestamp in local time, and records whether a
 * details view model is registered for the alert. Icon conversion accepts a URI string, a ready
 * ImageSource, a System.Drawing Icon or a Bitmap; any other value, or any exception during
 * conversion, gives null. UpdateAlertIcon reruns the conversion for the type icon only.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using Stylet;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXVEVO.SecurityDashboard.Host.UI.Resources;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// AlertItem is a ViewModel for Alerts.
    /// </summary>
    public class AlertItem : PropertyChangedBase
    {
        private ImageSource _typeIcon;
        private ImageSource _sourceIcon;
        private string _dateTimeString = "";

        public AlertItem(IAlert alert, IAlertViewModelManager alertViewModelManager, SdkIdentifier moduleId)
        {
            Alert = alert;
            ModuleId = moduleId;
            TypeIcon = TryGetImageSource(alert.Icon);
            // The alert must have a non-null Source, since its Icon is read here.
            SourceIcon = TryGetImageSource(alert.Source.Icon);
            DateTime = alert.DateTime;
            // Formatted once with the current culture; later changes to DateTime do not update
            // this string.
            DateTimeString = DateTime.ToLocalTime().ToString();
            // The key is the exact runtime type, so a subclass of a registered alert type does not
            // count as having details.
            CanShowAlertDetails = alertViewModelManager.AlertViewModels.ContainsKey(Alert.GetType());
        }

        public override string ToString()
        {
            return Strings.AlertDesc; 
        }

        #region Icons

        /// <summary>
        /// The first switch returns types that need no bitmap; the second re-encodes an Icon or
        /// Bitmap as PNG in memory and decodes it with BitmapFrame.
        /// </summary>
        private static ImageSource TryGetImageSource(object source)
        {
            try
            {
                switch (source)
                {
                    case string str:
                        // The string is parsed as an absolute URI; a relative path makes the Uri
                        // constructor throw, which the catch turns into null.
                        return new BitmapImage(new Uri(str));
                    case ImageSource image:
                        return image;
                    default:
                        // Intentional fallthrough
                        break;
                }

                Bitmap bitmap;
                switch (source)
                {
                    case Icon icon:
                        bitmap = icon.ToBitmap();
                        break;
                    case Bitmap bmp:
                        bitmap = bmp;
                        break;
                    default:
                        return null;
                }

                var iconStream = new MemoryStream();
                bitmap?.Save(iconStream, ImageFormat.Png);
                // A bitmap made here from an Icon is released; one the alert supplied stays its own.
                if (source is Icon)
                {
                    bitmap?.Dispose();
                }
                return BitmapFrame.Create(iconStream);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Updates the AlertItem icon to match the theme color.
        /// </summary>
        public void UpdateAlertIcon()
        {
            // SourceIcon is not reconverted, so it keeps the image it got at construction.
            TypeIcon = TryGetImageSource(Alert.Icon);
        }

        #endregion

        #region Bindings

        public ImageSource TypeIcon  
        {
            get => _typeIcon;
            set => SetAndNotify(ref _typeIcon, value);
        }

        public ImageSource SourceIcon
        {
            get => _sourceIcon;
            set => SetAndNotify(ref _sourceIcon, value);
        }

        /// <summary>
        /// SecurityAlertsViewModel matches a selection across reloads by ModuleId and DateTime, not
        /// by object reference.
        /// </summary>
        public IAlert Alert { get; set; }

        public SdkIdentifier ModuleId { get; set; }

        public DateTime DateTime { get; set; }

        public string DateTimeString
        { 
            get => _dateTimeString; 
            set => SetAndNotify(ref _dateTimeString, value); 
        }

        /// <summary>
        /// This is a plain property with no change notification, so a later change would not reach
        /// bindings.
        /// </summary>
        public bool CanShowAlertDetails { get; set; }

        #endregion
    }
}
