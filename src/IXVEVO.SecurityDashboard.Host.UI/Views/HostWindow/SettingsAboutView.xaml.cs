/*
 * Builds the feedback link shown on the About view. The constructor makes the URL from a base
 * feedback address, adds the UI language and, when it can be read, the current region, then gives
 * the URL and localized link text to a text-block helper.
 */
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using MahApps.Metro.Controls;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for SettingsAboutView.xaml
    /// </summary>
    public partial class SettingsAboutView : UserControl
    {
        public SettingsAboutView()
        {
            InitializeComponent();

            TextBlockHelper.SetHyperlinkUri(this.FeedbackText, this.GetFeedbackUrl());
            TextBlockHelper.SetHyperlinkText(this.FeedbackText, Strings.FeedbackHyperlinkText);
        }

        private String GetFeedbackUrl()
        {
            StringBuilder urlBuilder = new StringBuilder(UrlConstants.FeedbackUrl);

            // add culture specific "Q_Language" argument eg "Q_Language=en"
            var culture = CultureInfo.CurrentUICulture;
            string twoLetterISOLanguageName = culture.TwoLetterISOLanguageName;
            // The "?" is always added, so the language is the first query argument; for example,
            // an en-US UI culture adds "?Q_Language=en".
            urlBuilder.Append("?").Append("Q_Language=").Append(Uri.EscapeDataString(twoLetterISOLanguageName));

            // add user Country code argument eg "&countryCode=us"
            try //RegionInfo.CurrentRegion may throw Argument Exception
            {
                // For a US region this gives "US", so the result reads like base +
                // "?Q_Language=en&countryCode=US"; if the region lookup throws, the URL keeps only
                // the language argument.
                string twoLetterISORegionName = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                urlBuilder.Append("&").Append("countryCode=").Append(Uri.EscapeDataString(twoLetterISORegionName));
            } catch (ArgumentException)
            {
                // Ignore; just don't add the argument
            }

            return urlBuilder.ToString();
        }

    }
}
