using IXVEVO.Honeycomb.Sdk.Win10.Configuration.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using System;
using System.Globalization;

namespace IXVEVO.SecurityDashboard.Host.Configuration
{
    /// <summary>
    /// Fulfills the Honeycomb <see cref="IHostConfiguration"/> contract by supplying default
    /// configuration values specific to this host.
    /// </summary>
    public class HostConfiguration : IHostConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HostConfiguration"/> class.
        /// </summary>
        /// <param name="sdkIdentifier">
        /// Provides runtime identification information about this host.
        /// </param>
        public HostConfiguration(ILocalizationSettings localizationSettings, SdkIdentifier sdkIdentifier)
        {
            // Only a host-system identifier is accepted (this host's own, App.SdkIdentifier, is a
            // Presentation host); any other system makes construction fail before a property is
            // set, so no partially built configuration exists.
            if (sdkIdentifier.System is not (SdkSystem.Host or SdkSystem.Presentation))
                throw new ArgumentException("SDK identifier does not identify a host system.", nameof(sdkIdentifier));

            SdkIdentifier = sdkIdentifier;
            // Both cultures are read once here, which forces the settings' lazy values; later
            // changes to the stored culture name do not reach this instance.
            DefaultCulture = localizationSettings.EffectiveDefaultCulture;
            LocalizedCulture = localizationSettings.EffectiveLocalizedCulture;
        }

        /// <inheritdoc />
        public SdkIdentifier SdkIdentifier { get; }
        /// <inheritdoc />
        public CultureInfo DefaultCulture { get; }
        /// <inheritdoc />
        public CultureInfo LocalizedCulture { get; }


    }
}
