/*
 * Builds a view model for one uninstallation from its dictionary. The display name comes from a
 * separate products dictionary keyed by upgrade code, with a fixed table as fallback when the name
 * is empty. Like PackageModel, it flattens the outcome into success, failure and detail strings.
 * It also adds a blocked line when a pending or failed uninstallation carries a non-eligible
 * eligibility value. GetIdentity and UpdateFrom let the synced collection in StatusModel match
 * rebuilt items to existing ones and copy changed fields over.
 */
using ValneMex;
using SecurityUpdateStatus.res;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SecurityUpdateStatus
{
    public class UninstallationModel
        : ModelHelper, SyncableItem
    {
        /// <summary>
        /// The products dictionary is shared by every uninstallation built in one pass of
        /// StatusModel.FromCurrent, and only the entry under this item's upgrade code is read.
        /// </summary>
        public UninstallationModel(Dictionary<string, object> uninstallation, Dictionary<string, object> products)
        {
            var release = Value.AsDict(Value.Get(uninstallation, "release"));

            // Upper-cased before it serves as both the identity and the products lookup key below.
            this.UpgradeCode = Value.AsString(Value.Get(release, "upgrade_code")).ToUpperInvariant();
            this.Version = Value.AsString(Value.Get(release, "version"));
            var product = Value.AsDict(Value.Get(products, this.UpgradeCode));
            this.Name = Value.AsString(Value.Get(product, "name"));
            // An empty name falls back to the fixed table keyed by upgrade code.
            if (this.Name == "")
            {
                this.Name = GetFallbackProductName(this.UpgradeCode);
            }
            // Name and version joined by a space, e.g. "Agent" and "1.0" give "Agent 1.0".
            this.NameVersion = string.Format("{0} {1}", this.Name, this.Version);

            this.Status = (UninstallationStatus)Value.AsLong(Value.Get(uninstallation, "status"));
            this.Error = (PackageError)Value.AsLong(Value.Get(uninstallation, "error"));
            this.Eligibility = (UninstallationEligibility)Value.AsLong(Value.Get(uninstallation, "eligibility"));
            // Unlike PackageModel, tries is read directly and is not chosen by status.
            this.Tries = Value.AsLong(Value.Get(uninstallation, "tries"));
            this.LastModified = Value.AsDateTime(Value.Get(uninstallation, "last_modified"));

            // Both texts are built whatever the status, with the same resource keys PackageModel
            // uses.
            var errorTitle = (string)new TitleFromEnumConverter().Convert(this.Error, null, null, null);
            var lastModified = new LocalDateTimeConverter().Convert(this.LastModified, null, null, null);

            this.SuccessInfo = string.Format(Resources.InstallDetail_Installed, lastModified);
            this.FailureInfo = string.Format(Resources.InstallDetail_Retrying, errorTitle, lastModified, this.Tries);

            // Events come straight from the uninstallation dictionary, not from a nested outcome,
            // and empty renderings are dropped.
            var installEvents = new List<string>();
            foreach (var eventObj in Value.AsList(Value.Get(uninstallation, "install_events")))
            {
                var installEvent = new InstallEvent(Value.AsDict(eventObj));
                var eventText = installEvent.ToString();
                if (eventText != "")
                {
                    installEvents.Add(eventText);
                }
            }
            // This check runs before any blocked line is added, so a blocked item with no event
            // text can still show its installer error code.
            if (installEvents.Count == 0)
            {
                var msiError = Value.AsLong(Value.Get(uninstallation, "msierror"));
                if (msiError != 0)
                {
                    installEvents.Add(string.Format(Resources.InstallDetail_FailedWithMsierror, msiError));
                }
            }
            // The blocked line applies only while the uninstallation is pending or failed.
            if (this.Status == UninstallationStatus.Pending || this.Status == UninstallationStatus.Failed)
            {
                // Zero is treated as unset here, so only an explicit non-eligible value adds a
                // line, named through TitleFromEnumConverter.
                if (this.Eligibility != UninstallationEligibility.Eligible && this.Eligibility != 0)
                {
                    var eligibilityTitle = (string)new TitleFromEnumConverter().Convert(this.Eligibility, null, null, null);
                    installEvents.Add(string.Format(Resources.InstallDetail_Blocked, eligibilityTitle));
                }
            }
            // Joined with newlines: event text or error code first, any blocked line last, or the
            // empty string if there is none.
            this.InstallDetail = string.Join("\n", installEvents.ToArray());
        }

        /// <summary>
        /// Identity is "CODE:version" with no platform, unlike packages, e.g. "AB12:1.0".
        /// </summary>
        public object GetIdentity()
        {
            return this.UpgradeCode + ":" + this.Version;
        }

        /// <summary>
        /// UpgradeCode and Version form the identity and are not copied. Every other field is
        /// assigned only when it differs, and the cast throws InvalidCastException for any other
        /// item type.
        /// </summary>
        public void UpdateFrom(SyncableItem other)
        {
            var uninstallation = (UninstallationModel)other;
            if (this.Name != uninstallation.Name)
            {
                this.Name = uninstallation.Name;
            }
            if (this.NameVersion != uninstallation.NameVersion)
            {
                this.NameVersion = uninstallation.NameVersion;
            }
            if (this.Status != uninstallation.Status)
            {
                this.Status = uninstallation.Status;
            }
            if (this.Eligibility != uninstallation.Eligibility)
            {
                this.Eligibility = uninstallation.Eligibility;
            }
            if (this.Tries != uninstallation.Tries)
            {
                this.Tries = uninstallation.Tries;
            }
            if (this.Error != uninstallation.Error)
            {
                this.Error = uninstallation.Error;
            }
            if (this.LastModified != uninstallation.LastModified)
            {
                this.LastModified = uninstallation.LastModified;
            }
            if (this.SuccessInfo != uninstallation.SuccessInfo)
            {
                this.SuccessInfo = uninstallation.SuccessInfo;
            }
            if (this.FailureInfo != uninstallation.FailureInfo)
            {
                this.FailureInfo = uninstallation.FailureInfo;
            }
            if (this.InstallDetail != uninstallation.InstallDetail)
            {
                this.InstallDetail = uninstallation.InstallDetail;
            }
        }

        /// <summary>
        /// Agent doesn't yet provide names for all products. Fix that with
        /// hardcoded names for now.
        /// </summary>
        /// <param name="upgradeCode">Product upgrade code.</param>
        /// <returns>Product name.</returns>
        public string GetFallbackProductName(string upgradeCode)
        {
            // Matching is exact, and the constructor passes an upper-cased code, so only
            // upper-case labels can match. Any other code gets the generic name.
            switch (upgradeCode)
            {
                case "C3F042ED-5749-460B-B0E0-739F2B9C0800": return "Sure Click";
                case "8992067B-8876-4027-9E95-1C1870E410F2": return "Sure Sense";
                case "1512547-0D54-4E18-8181-971639C258FD": return "Sure Admin";
                case "4115A9A2-EFB0-4FCB-9AA7-3DA888A25FCF": return "Wolf Protect and Trace";
                default: return "App pack";
            }
        }

        public string UpgradeCode
        {
            get { return _UpgradeCode; }
            set { Setter(ref _UpgradeCode, value); }
        }
        protected string _UpgradeCode = "";

        public string Version
        {
            get { return _Version; }
            set { Setter(ref _Version, value); }
        }
        protected string _Version = "";

        public string Name
        {
            get { return _Name; }
            set { Setter(ref _Name, value); }
        }
        protected string _Name = "";

        public string NameVersion
        {
            get { return _NameVersion; }
            set { Setter(ref _NameVersion, value); }
        }
        protected string _NameVersion = "";

        public UninstallationStatus Status
        {
            get { return _Status; }
            set { Setter(ref _Status, value); }
        }
        protected UninstallationStatus _Status = UninstallationStatus.Pending;

        public UninstallationEligibility Eligibility
        {
            get { return _Eligibility; }
            set { Setter(ref _Eligibility, value); }
        }
        protected UninstallationEligibility _Eligibility;

        public Int64 Tries
        {
            get { return _Tries; }
            set { Setter(ref _Tries, value); }
        }
        protected Int64 _Tries;

        public PackageError Error
        {
            get { return _Error; }
            set { Setter(ref _Error, value); }
        }
        protected PackageError _Error;

        public Int64 QueuePriority
        {
            get { return _QueuePriority; }
            set { Setter(ref _QueuePriority, value); }
        }
        protected Int64 _QueuePriority;

        public string SuccessInfo
        {
            get { return _SuccessInfo; }
            set { Setter(ref _SuccessInfo, value); }
        }
        protected string _SuccessInfo = "";

        public string FailureInfo
        {
            get { return _FailureInfo; }
            set { Setter(ref _FailureInfo, value); }
        }
        protected string _FailureInfo = "";

        public string InstallDetail
        {
            get { return _InstallDetail; }
            set { Setter(ref _InstallDetail, value); }
        }
        protected string _InstallDetail = "";

        public DateTime LastModified
        {
            get { return _LastModified; }
            set { Setter(ref _LastModified, value); }
        }
        protected DateTime _LastModified;
    }
}
