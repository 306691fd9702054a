/*
 * Builds a view model for one update package from a nested dictionary: release identity, status,
 * download progress and the install outcome, which is flattened into success, failure and detail
 * strings for display. DisplayOrder places each package in a hidden, completed, installing or
 * queued group, and CompareTo sorts by that value. GetIdentity and UpdateFrom serve the synced
 * collection in StatusModel: a package built fresh on each read can be matched to an existing one
 * by identity, and its changed fields copied over. Every property writes through Setter from
 * ModelHelper.
 */
using ValneMex;
using SecurityUpdateStatus.res;
using System;
using System.Collections.Generic;

namespace SecurityUpdateStatus
{
    public class PackageModel
        : ModelHelper, IComparable<PackageModel>, SyncableItem
    {
        /// <summary>
        /// Each sub-dictionary is read once here. Release gives the identity, params the total
        /// chunk count, progress the stage and current chunk, and outcome the error, the events and
        /// the installer error code.
        /// </summary>
        public PackageModel(Dictionary<string, object> package)
        {
            var release = Value.AsDict(Value.Get(package, "release"));
            var packageParams = Value.AsDict(Value.Get(package, "params"));
            var progress = Value.AsDict(Value.Get(package, "progress"));
            var installLog = Value.AsDict(Value.Get(package, "outcome"));

            // Upper-casing the upgrade code keeps GetIdentity the same when the source varies the
            // letter case of one code.
            this.UpgradeCode = Value.AsString(Value.Get(release, "upgrade_code")).ToUpperInvariant();
            this.Version = Value.AsString(Value.Get(release, "version"));
            this.Platform = Value.AsLong(Value.Get(release, "platform"));
            this.Product = Value.AsString(Value.Get(release, "product"));
            // Product and version joined by a space, e.g. product "Agent" with version "4.2" gives
            // "Agent 4.2".
            this.ProductVersion = string.Format("{0} {1}", this.Product, this.Version);
            // A number outside an enum's named values is kept as it is, since C# enum casts do not
            // check range.
            this.Status = (PackageStatus)Value.AsLong(Value.Get(package, "status"));
            this.Stage = (InstallStage)Value.AsLong(Value.Get(progress, "stage"));
            this.Chunk = Value.AsLong(Value.Get(progress, "chunks"));
            this.Chunks = Value.AsLong(Value.Get(packageParams, "chunks"));
            this.Error = (PackageError)Value.AsLong(Value.Get(installLog, "error"));
            this.Eligibility = (PackageEligibility)Value.AsLong(Value.Get(package, "eligibility"));
            this.QueuePriority = Value.AsLong(Value.Get(package, "queue_priority"));
            this.LastModified = Value.AsDateTime(Value.Get(package, "last_modified"));

            // Tries counts whole attempts for a failed package and attempts at the current stage
            // for one being installed. Any other status gets zero, which StatusModel reads as not
            // retrying.
            if (this.Status == PackageStatus.Failed)
            {
                this.Tries = Value.AsLong(Value.Get(package, "full_tries"));
            }
            else if (this.Status == PackageStatus.Installing)
            {
                this.Tries = Value.AsLong(Value.Get(package, "stage_tries"));
            }
            else
            {
                this.Tries = 0;
            }

            // Both texts are built whatever the status, and Tries here is the value chosen above,
            // so an installed package formats a zero into FailureInfo.
            var errorTitle = (string)new TitleFromEnumConverter().Convert(this.Error, null, null, null);
            var lastModified = new LocalDateTimeConverter().Convert(this.LastModified, null, null, null);

            this.SuccessInfo = string.Format(Resources.InstallDetail_Installed, lastModified);
            this.FailureInfo = string.Format(Resources.InstallDetail_Retrying, errorTitle, lastModified, this.Tries);
            
            // Events are read in order, and those that render to empty text are dropped, so the
            // detail lists only events with a message or an action.
            var installEvents = new List<string>();
            foreach (var eventObj in Value.AsList(Value.Get(installLog, "install_events")))
            {
                var installEvent = new InstallEvent(Value.AsDict(eventObj));
                var eventText = installEvent.ToString();
                if (eventText != "")
                {
                    installEvents.Add(eventText);
                }
            }
            // The installer error code is only a fallback: it is shown when no event produced
            // text, and then only if it is non-zero.
            if (installEvents.Count == 0)
            {
                var msiError = Value.AsLong(Value.Get(installLog, "msierror"));
                if (msiError != 0)
                {
                    installEvents.Add(string.Format(Resources.InstallDetail_FailedWithMsierror, msiError));
                }
            }
            // Lines are joined with newlines. With no events and no error code the detail is the
            // empty string.
            this.InstallDetail = string.Join("\n", installEvents.ToArray());
        }

        /// <summary>
        /// This is what we sort by to put items in order in the UI.
        /// Group 0 is hidden (e.g. delayed). Group 1 is for things that are downloaded
        /// and have completed (failed or succeed). Group 2 is for packages that
        /// are being installed. Group 3 is for packages that will be installed.
        /// Group 0 has zero for this; groups 1, 2 and 3 have increasingly larger values.
        /// </summary>
        public Int64 DisplayOrder
        {
            get
            {
                // Worked example: an installed package with LastModified 1970-01-02 00:00 gives
                // 86400. An installing one gives 4294967296, which exceeds any group 1 value for
                // times before about 2106. A queued one with QueuePriority 3 gives 4294967300.
                if (Status == PackageStatus.Installed || Status == PackageStatus.Failed)
                {
                    // Group 1.
                    return (Int64)LastModified.Subtract(
                        new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                }
                else if (Status == PackageStatus.Installing)
                {
                    // Group 2. We need to return the same value in this group every time, because
                    // only one item is allowed to be in this group, so we never reorder items in it.
                    return 0x1_0000_0000;
                }
                else if (Status == PackageStatus.Available && Eligibility == PackageEligibility.Eligible)
                {
                    // Group 3, ordered by queue priority.
                    return 0x1_0000_0001 + QueuePriority;
                }
                else
                {
                    // Invisible group 0.
                    return 0;
                }
            }
        }

        /// <summary>
        /// A null other sorts before this item. Otherwise the order is ascending DisplayOrder, so
        /// List.Sort puts completed packages first (oldest first), then the one installing, then
        /// the queue by priority.
        /// </summary>
        public int CompareTo(PackageModel other)
        {
            if (other == null)
            {
                return 1;
            }
            return this.DisplayOrder.CompareTo(other.DisplayOrder);
        }

        /// <summary>
        /// Release identity as "CODE:version:platform", e.g. "AB12:1.0:64", so the same release on
        /// two platforms stays two items.
        /// </summary>
        public object GetIdentity()
        {
            return UpgradeCode + ":" + Version + ":" + Platform.ToString();
        }

        /// <summary>
        /// UpgradeCode, Version and Platform are not copied because they make up the identity both
        /// items already share. Every other field is assigned only when it differs, so unchanged
        /// values never pass through Setter.
        /// </summary>
        public void UpdateFrom(SyncableItem other)
        {
            // The cast throws InvalidCastException if other is not a PackageModel.
            var package = (PackageModel)other;
            if (this.Product != package.Product)
            {
                this.Product = package.Product;
            }
            if (this.ProductVersion != package.ProductVersion)
            {
                this.ProductVersion = package.ProductVersion;
            }
            if (this.Status != package.Status)
            {
                this.Status = package.Status;
            }
            if (this.Stage != package.Stage)
            {
                this.Stage = package.Stage;
            }
            if (this.Chunk != package.Chunk)
            {
                this.Chunk = package.Chunk;
            }
            if (this.Chunks != package.Chunks)
            {
                this.Chunks = package.Chunks;
            }
            if (this.Tries != package.Tries)
            {
                this.Tries = package.Tries;
            }
            if (this.Error != package.Error)
            {
                this.Error = package.Error;
            }
            if (this.Eligibility != package.Eligibility)
            {
                this.Eligibility = package.Eligibility;
            }
            if (this.QueuePriority != package.QueuePriority)
            {
                this.QueuePriority = package.QueuePriority;
            }
            if (this.LastModified != package.LastModified)
            {
                this.LastModified = package.LastModified;
            }
            if (this.SuccessInfo != package.SuccessInfo)
            {
                this.SuccessInfo = package.SuccessInfo;
            }
            if (this.FailureInfo != package.FailureInfo)
            {
                this.FailureInfo = package.FailureInfo;
            }
            if (this.InstallDetail != package.InstallDetail)
            {
                this.InstallDetail = package.InstallDetail;
            }
        }

        /// <summary>
        /// The constructor stores this upper-cased, but the public setter accepts any case.
        /// </summary>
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

        public Int64 Platform
        {
            get { return _Platform; }
            set { Setter(ref _Platform, value); }
        }
        protected Int64 _Platform;

        public string Product
        {
            get { return _Product; }
            set { Setter(ref _Product, value); }
        }
        protected string _Product = "";

        public string ProductVersion
        {
            get { return _ProductVersion; }
            set { Setter(ref _ProductVersion, value); }
        }
        protected string _ProductVersion = "";

        public PackageStatus Status
        {
            get { return _Status; }
            set { Setter(ref _Status, value); }
        }
        protected PackageStatus _Status = PackageStatus.Available;

        public InstallStage Stage
        {
            get { return _Stage; }
            set { Setter(ref _Stage, value); }
        }
        protected InstallStage _Stage = InstallStage.None;
        
        public Int64 Chunk
        {
            get { return _Chunk; }
            set { Setter(ref _Chunk, value); }
        }
        protected Int64 _Chunk = 0;

        public Int64 Chunks
        {
            get { return _Chunks; }
            set { Setter(ref _Chunks, value); }
        }
        protected Int64 _Chunks = 1;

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

        public PackageEligibility Eligibility
        {
            get { return _Eligibility; }
            set { Setter(ref _Eligibility, value); }
        }
        protected PackageEligibility _Eligibility;

        public Int64 QueuePriority
        {
            get { return _QueuePriority; }
            set { Setter(ref _QueuePriority, value); }
        }
        protected Int64 _QueuePriority;

        public DateTime LastModified
        {
            get { return _LastModified; }
            set { Setter(ref _LastModified, value); }
        }
        protected DateTime _LastModified;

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
    }
}
