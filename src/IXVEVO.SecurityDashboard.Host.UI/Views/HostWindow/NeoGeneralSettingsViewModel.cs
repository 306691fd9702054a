/*
 * A Stylet screen that keeps a user opt-in flag in step with an IUserOptIn store. Setting
 * UserOptedIn writes to the store only when the value really changes. Activation loads the stored
 * value and subscribes to the store's OnChange, and deactivation unsubscribes. The opt-in section
 * is visible only when the suite's features lack the Telemetry flag. IsEmpty recomputes each
 * section's visibility and returns true when none is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.SecurityDashboard.Host.Services.AgentSettings;
using IXVEVO.SecurityDashboard.Sdk.Services;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class NeoGeneralSettingsViewModel : Screen, INeoSettingPage
    {
        private readonly IUserOptIn _userOptIn;
        private readonly ISuiteFeatureProvider _suiteFeatureProvider;
        private bool _userOptedIn;
        private bool _optInSectionVisible;
        private enum Sections { OpiInSection };
        /// <summary>
        /// Holds each section's last computed visibility; IsEmpty reads it only after
        /// UpdateAllSections has refreshed it.
        /// </summary>
        private IDictionary<Sections, bool> _sectionsVisibility = new Dictionary<Sections, bool>();
        public bool UserOptedIn
        {
            get
            {
                return _userOptedIn;
            }

            set
            {
                // SetAndNotify returns true only on a real change, so assigning the current value
                // (such as a store change echoed back through OnChange) does not call SetUserOptIn
                // again.
                if (SetAndNotify(ref _userOptedIn, value))
                {
                    _userOptIn.SetUserOptIn(value);
                }
            }
        }
        public NeoGeneralSettingsViewModel(IUserOptIn userOptIn, ISuiteFeatureProvider suiteFeatureProvider)
        {
            _userOptIn = userOptIn;
            _suiteFeatureProvider = suiteFeatureProvider;
            // The section is hidden whenever Features includes Telemetry; UpdateOptInSection
            // repeats this check each time IsEmpty runs.
            OptInSectionVisible = !_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.Telemetry);
        }

   
        public NeoGeneralSettingsViewModel()
        {
            // Design-time constructor: the dependencies stay null, so it throws unless the
            // designer is running.
            if (!Execute.InDesignMode)
            {
                throw new InvalidOperationException("This constructor must only be called while in design mode.");
            }
        }

        protected override void OnActivate()
        {
            // Assigns the field, not the property, so loading the stored value does not write it
            // back through SetUserOptIn; the change is raised by hand so the bound checkbox shows it.
            _userOptedIn = _userOptIn.GetUserOptIn();
            NotifyOfPropertyChange(nameof(UserOptedIn));
            // Paired with the unsubscribe in OnDeactivate, so an inactive screen no longer reacts
            // to store changes.
            _userOptIn.OnChange += UserOptInChanged;
        }

        protected override void OnDeactivate()
        {
            _userOptIn.OnChange -= UserOptInChanged;
        }

        public bool OptInSectionVisible
        {
            get
            {
                return _optInSectionVisible;
            }
            set
            {
                SetAndNotify(ref _optInSectionVisible, value);
            }
        }

        private void UserOptInChanged(object sender, UserOptInChangedEventArgs e)
        {
            // Goes through the property so the binding is notified; SetUserOptIn runs only if the
            // value differs from the current one.
            this.UserOptedIn = e.UserOptInValue;
        }

        public bool IsEmpty()
        {
            UpdateAllSections();
            // With one section, this is true exactly when the opt-in section is hidden, that is,
            // when Telemetry is among the features.
            return !_sectionsVisibility.Values.Any(v => v);
        }

        private void UpdateAllSections()
        {
            UpdateOptInSection();
        }

        private void UpdateOptInSection()
        {
            OptInSectionVisible = !_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.Telemetry);
            _sectionsVisibility[Sections.OpiInSection] = _optInSectionVisible;
        }
    }
}
