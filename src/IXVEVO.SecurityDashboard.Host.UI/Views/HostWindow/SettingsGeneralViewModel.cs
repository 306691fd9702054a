/*
 * Backs the general settings page, whose only section is the opt-in checkbox. The section is
 * visible unless the suite features include the FatTrial flag. UserOptedIn mirrors the opt-in
 * service in both directions: local changes are written to the service, and the service's OnChange
 * event updates the property. That handler is attached only between OnActivate and OnDeactivate.
 * IsEmpty recomputes section visibility first, so it gives a correct answer even before the page
 * has been activated.
 */
using IXVEVO.SecurityDashboard.Host.Services.AgentSettings;
using IXVEVO.SecurityDashboard.Sdk.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class SettingsGeneralViewModel : Screen, INeoSettingPage
    {
        private readonly IUserOptIn _userOptIn;
        private readonly ISuiteFeatureProvider _suiteFeatureProvider;
        private bool _userOptedIn;
        private bool _optInSectionVisible;

        public bool UserOptedIn
        {
            get => _userOptedIn;
            set
            {
                // SetAndNotify returns false for an unchanged value, so an OnChange that repeats
                // the current value is not written back to the service.
                if (SetAndNotify(ref _userOptedIn, value))
                {
                    _userOptIn.SetUserOptIn(value);
                }
            }
        }

        private enum Sections
        {
            OpiInSection
        }

        /// <summary>
        /// Empty until UpdateAllSections runs, which is why IsEmpty refreshes it before reading it.
        /// </summary>
        private IDictionary<Sections, bool> _sectionsVisibility =
            new Dictionary<Sections, bool>();

        public SettingsGeneralViewModel(IUserOptIn userOptIn,
            ISuiteFeatureProvider suiteFeatureProvider)
        {
            _userOptIn = userOptIn;
            _suiteFeatureProvider = suiteFeatureProvider;
        }

        /// <summary>
        /// Used only by the designer: the dependencies stay null, and any other caller gets an
        /// exception.
        /// </summary>
        public SettingsGeneralViewModel()
        {
            if (!Execute.InDesignMode)
            {
                throw new InvalidOperationException($"This constructor must only be called while in design mode.");
            }
        }

        protected override void OnActivate()
        {
            // Reads the backing field directly so activation does not push the current value back
            // through SetUserOptIn; the change is raised by hand so the bound checkbox shows it.
            _userOptedIn = _userOptIn.GetUserOptIn();
            NotifyOfPropertyChange(nameof(UserOptedIn));
            _userOptIn.OnChange += UserOptInChanged;
            UpdateAllSections();
        }

        protected override void OnDeactivate()
        {
            // Detaches the handler added in OnActivate, so repeated activations never leave more
            // than one subscription.
            _userOptIn.OnChange -= UserOptInChanged;
        }

        public bool OptInSectionVisible { 
            get => _optInSectionVisible; 
            set => SetAndNotify(ref _optInSectionVisible, value);
        }

        private void UserOptInChanged(object sender, UserOptInChangedEventArgs e)
        {
            UserOptedIn = e.UserOptInValue;
        }

        public bool IsEmpty()
        {
            UpdateAllSections();

            // For example, with FatTrial set the opt-in section is hidden, the dictionary holds
            // only a false entry, and the method returns true.
            return !_sectionsVisibility.Values.Any(v => v);
        }

        private void UpdateAllSections()
        {
            UpdateOptInSection();
        }

        private void UpdateOptInSection()
        {
            OptInSectionVisible = !_suiteFeatureProvider.Features
                .HasFlag(SuiteFeatureFlags.FatTrial);

            // Reads the field just assigned through OptInSectionVisible, so the dictionary and the
            // bound property hold the same value.
            _sectionsVisibility[Sections.OpiInSection] = _optInSectionVisible;
        }
    }
}
