/*
 * Reads stored agent state and the current channel's package data through Reg, builds package and
 * uninstallation view models from them, and passes the new lists to the existing collections
 * through Update. It then picks one MajorStatus and MinorStatus pair. The channel status decides
 * the branch, and the activation status, the connection status or the package outcomes refine it.
 * FromCurrent does all the loading. It also formats the BMS.OEMFingerprint value into a grouped
 * label, keeps an initial-loadout flag that it only ever sets, and calls InvokeChanged by hand for
 * HaveOperations, which has no backing field.
 */
using ValneMex;
using SecurityUpdateStatus.res;
using System;
using System.Collections.Generic;

namespace SecurityUpdateStatus
{
    public class StatusModel
        : ModelHelper
    {
        /// <summary>
        /// Stays empty unless the value FromCurrent reads has at least 16 characters.
        /// </summary>
        protected string _UfidLabel = "";
        public string UfidLabel
        {
            get { return _UfidLabel; }
            set { Setter(ref _UfidLabel, value); }
        }

        /// <summary>
        /// Once FromCurrent sets this to true it never clears it, and later calls skip the time
        /// check.
        /// </summary>
        protected bool _IsInitialLoadout = false;

        protected MajorStatus _MajorStatus = MajorStatus.Progress;
        public MajorStatus MajorStatus
        {
            get { return _MajorStatus; }
            set { Setter(ref _MajorStatus, value); }
        }

        protected MinorStatus _MinorStatus = MinorStatus.ProgressWaitingForActivation;
        public MinorStatus MinorStatus
        {
            get { return _MinorStatus; }
            set { Setter(ref _MinorStatus, value); }
        }

        public bool IsInitialLoadout
        {
            get { return _IsInitialLoadout; }
            set { Setter(ref _IsInitialLoadout, value); }
        }

        public SyncableCollection<PackageModel> Packages
        {
            get { return _Packages; }
            set { Setter(ref _Packages, value); }
        }
        /// <summary>
        /// The backing collection is public, and HaveOperations reads it directly.
        /// </summary>
        public SyncableCollection<PackageModel> _Packages = new SyncableCollection<PackageModel>();

        public SyncableCollection<UninstallationModel> Uninstallations
        {
            get { return _Uninstallations; }
            set { Setter(ref _Uninstallations, value); }
        }
        public SyncableCollection<UninstallationModel> _Uninstallations = new SyncableCollection<UninstallationModel>();

        /// <summary>
        /// Computed from both collection counts, so it has no setter. FromCurrent calls
        /// InvokeChanged with its name when the value flips.
        /// </summary>
        public bool HaveOperations
        {
            get { return _Packages.Count > 0 || _Uninstallations.Count > 0; }
        }

        /// <summary>
        /// Order matters: the collections are updated before HaveOperations is compared and before
        /// the status flags are gathered, because both read the updated Packages rather than the
        /// freshly built list.
        /// </summary>
        public void FromCurrent()
        {
            if (!this.IsInitialLoadout)
            {
                // The stored value is an integer turned into a UTC DateTime. The flag is set only
                // while the current UTC time is before it.
                var hurryUntil = Value.AsDateTime(Reg.ReadInt("State", "Installer.ChannelHurryUntil"));
                this.IsInitialLoadout = DateTime.UtcNow < hurryUntil;
            }

            var ufid = Reg.ReadString("State", "BMS.OEMFingerprint");
            // A value shorter than 16 characters gives no label. A longer one keeps only its first
            // 16 characters, e.g. "0123456789ABCDEF" becomes "0123-4567-89AB-CDEF" before it goes
            // into the resource format.
            if (ufid.Length < 16)
            {
                this.UfidLabel = "";
            }
            else
            {
                ufid = string.Format("{0}-{1}-{2}-{3}",
                    ufid.Substring(0, 4), ufid.Substring(4, 4),
                    ufid.Substring(8, 4), ufid.Substring(12, 4));
                this.UfidLabel = string.Format(Resources.UfidLabel_Fmt, ufid);
            }

            // The three statuses are stored as integers and cast straight to their enums.
            // ConnectionStatus is later tested as bit flags.
            var activationStatus
                = (ActivationStatus)Reg.ReadInt("State", "IdM.ActivationStatus");
            var connectionStatus
                = (ConnectionStatus)Reg.ReadInt("State", "BMS.ConnectionStatus");
            var channelStatus
                = (ChannelStatus)Reg.ReadInt("State", "BMS.ChannelStatus");

            // A non-empty Policies value wins over Settings. It is read first as a string only to
            // test whether it is set, then read again as an integer.
            var channel = Reg.ReadString("Policies", "BMS.SoftwareUpdateChannel") != ""
                ? Reg.ReadInt("Policies", "BMS.SoftwareUpdateChannel")
                : Reg.ReadInt("Settings", "BMS.SoftwareUpdateChannel");

            // Both JSON values are named by the channel number as text, e.g. channel 2 reads the
            // value "2". The channel info supplies the packages and product names, and the channel
            // state supplies the uninstallations.
            var channelInfo = Reg.ReadJson("Components\\Agent\\Channel", channel.ToString());
            var channelState = Reg.ReadJson("Components\\Agent\\ChannelState", channel.ToString());

            var packages = new List<PackageModel>();
            foreach (var packageObj in Value.AsList(Value.Get(channelInfo, "packages_all")))
            {
                var package = new PackageModel(Value.AsDict(packageObj));
                // Packages whose DisplayOrder is 0 are left out. That means any status other than
                // installed, failed, installing, or available and eligible.
                if (package.DisplayOrder != 0)
                {
                    packages.Add(package);
                }
            }
            // Sort uses PackageModel.CompareTo, giving ascending DisplayOrder before the list
            // reaches the collection.
            packages.Sort();

            var uninstallations = new List<UninstallationModel>();
            var uninstallationList = Value.AsList(Value.Get(channelState, "uninstallations"));
            var products = Value.AsDict(Value.Get(channelInfo, "products"));
            // Uninstallations are neither filtered nor sorted. Each one gets the shared products
            // dictionary so it can look up its display name.
            foreach (var uninstallationObj in uninstallationList)
            {
                var uninstallation = new UninstallationModel(Value.AsDict(uninstallationObj), products);
                uninstallations.Add(uninstallation);
            }

            // Captured before Update so that a change in whether either collection is empty can be
            // detected afterwards.
            bool hadOperations = HaveOperations;

            // We don't provide an IsSameItem delegate here,
            // because we know PackageModels have an UpgradeCode,
            // so we don't need to resort to using the SyncableItem interface.
            Packages.Update(packages);
            Uninstallations.Update(uninstallations);

            // Only a flip between empty and non-empty calls InvokeChanged. Count changes that keep
            // it non-empty do not.
            if (HaveOperations != hadOperations)
            {
                this.InvokeChanged("HaveOperations");
            }

            // The flags come from the synced Packages only, so hidden packages and uninstallations
            // never affect the status.
            bool haveInstalled = false;
            bool haveFailed = false;
            bool haveRetryingInstall = false;
            foreach (var package in Packages)
            {
                if (package.Status == PackageStatus.Installed)
                {
                    haveInstalled = true;
                }
                if (package.Status == PackageStatus.Failed)
                {
                    haveFailed = true;
                }
                // For an installing package Tries is its per-stage retry count, so any value above
                // zero means the current install has been retried.
                if (package.Status == PackageStatus.Installing && package.Tries > 0)
                {
                    haveRetryingInstall = true;
                }
            }

            // A channel status that matches none of the branches below leaves MajorStatus and
            // MinorStatus at their previous values, which start as Progress and waiting for
            // activation.
            if (channelStatus == ChannelStatus.Disabled ||
                channelStatus == ChannelStatus.NoController)
            {
                this.MajorStatus = MajorStatus.Success;
                this.MinorStatus = MinorStatus.SuccessDisabled;
            }
            else if (channelStatus == ChannelStatus.FetchFailure)
            {
                this.MajorStatus = MajorStatus.Sadness;
                this.MinorStatus = MinorStatus.SadnessControllerChannel;
            }
            else if (channelStatus == ChannelStatus.AwaitingController)
            {
                // Each listed activation error maps to its own minor status, and all but the
                // delayed app give Sadness. Any unlisted value falls to waiting for activation.
                if (activationStatus == ActivationStatus.ConnectionError)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationConnection;
                }
                else if (activationStatus == ActivationStatus.ConnectionDns)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationConnectionDns;
                }
                else if (activationStatus == ActivationStatus.ConnectionTls)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationConnectionTls;
                }
                else if (activationStatus == ActivationStatus.ConnectionServer)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationConnectionServer;
                }
                else if (activationStatus == ActivationStatus.AppError)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationApp;
                }
                else if (activationStatus == ActivationStatus.AppUnavailable)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationAppUnavailable;
                }
                else if (activationStatus == ActivationStatus.AppUnrecognised)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationAppUnrecognised;
                }
                else if (activationStatus == ActivationStatus.AppExhausted)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationAppExhausted;
                }
                else if (activationStatus == ActivationStatus.AppBlocked)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationAppBlocked;
                }
                else if (activationStatus == ActivationStatus.AppDelayed)
                {
                    this.MajorStatus = MajorStatus.Progress;
                    this.MinorStatus = MinorStatus.ProgressActivationAppDelayed;
                }
                else if (activationStatus == ActivationStatus.TokenError)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationToken;
                }
                else if (activationStatus == ActivationStatus.TokenUntrusted)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationTokenUntrusted;
                }
                else if (activationStatus == ActivationStatus.TokenInauthentic)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessActivationTokenInauthentic;
                }
                else // OK, Waiting, or Rejected
                {
                    this.MajorStatus = MajorStatus.Progress;
                    this.MinorStatus = MinorStatus.ProgressWaitingForActivation;
                }
            }
            else if (channelStatus == ChannelStatus.AwaitingPolicy)
            {
                // Zero counts as success, so an unset connection status shows waiting for policy.
                // The later checks run in order: the DNS error must match exactly, then any
                // certificate or channel bit, then the response bits, then the registration bits.
                // A value with bits from several groups takes the first match, and anything left
                // is a generic connection error.
                if (connectionStatus == 0 || // Can't happen.
                    connectionStatus == ConnectionStatus.Success)
                {
                    this.MajorStatus = MajorStatus.Progress;
                    this.MinorStatus = MinorStatus.ProgressWaitingForPolicy;
                }
                else if (connectionStatus == ConnectionStatus.DnsError)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessControllerConnectionDns;
                }
                else if ((connectionStatus & (
                    ConnectionStatus.CertRevFailed |
                    ConnectionStatus.CertRevoked |
                    ConnectionStatus.InvalidCertCA |
                    ConnectionStatus.InvalidCertCN |
                    ConnectionStatus.InvalidCertDate |
                    ConnectionStatus.WrongCertUsage |
                    ConnectionStatus.ChannelErr |
                    ConnectionStatus.InvalidCert |
                    ConnectionStatus.ClientCert)) != 0)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessControllerConnectionTls;
                }
                else if ((connectionStatus & (
                    ConnectionStatus.BadStatus |
                    ConnectionStatus.BadContent)) != 0)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessControllerConnectionServer;
                }
                else if ((connectionStatus & (
                    ConnectionStatus.Unregistered |
                    ConnectionStatus.Outdated)) != 0)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessControllerConnectionApp;
                }
                else // All other errors.
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessControllerConnection;
                }
            }
            else if (channelStatus == ChannelStatus.InstallingPackages)
            {
                // Only a retried install turns this branch into Sadness. A first attempt shows
                // progress even if earlier packages failed.
                if (haveRetryingInstall)
                {
                    this.MajorStatus = MajorStatus.Sadness;
                    this.MinorStatus = MinorStatus.SadnessCurrentPackage;
                }
                else
                {
                    this.MajorStatus = MajorStatus.Progress;
                    this.MinorStatus = MinorStatus.ProgressHaveEligablePackages;
                }
            }
            else if (channelStatus == ChannelStatus.Ready)
            {
                // For a ready channel, failures with some installs give partial success, failures
                // alone give Sadness, installs alone give full success, and neither gives nothing
                // to do.
                if (haveFailed)
                {
                    if (haveInstalled)
                    {
                        this.MajorStatus = MajorStatus.Success;
                        this.MinorStatus = MinorStatus.SuccessSomeEligablePackages;
                    }
                    else
                    {
                        this.MajorStatus = MajorStatus.Sadness;
                        this.MinorStatus = MinorStatus.SadnessAllEligablePackages;
                    }
                }
                else
                {
                    if (haveInstalled)
                    {
                        this.MajorStatus = MajorStatus.Success;
                        this.MinorStatus = MinorStatus.SuccessAllEligablePackages;
                    }
                    else
                    {
                        this.MajorStatus = MajorStatus.Success;
                        this.MinorStatus = MinorStatus.SuccessNothingToDo;
                    }
                }
            }
        }
    }
}
