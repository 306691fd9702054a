/*
 * Declares the status vocabulary used by the model: a major status with minor reasons grouped
 * under it, and enums for package eligibility and progress, activation, channel, uninstallation
 * and connection results. It also declares an interface for items that can be matched by identity
 * and updated in place.
 */
using System;

namespace SecurityUpdateStatus
{
	public enum MajorStatus
	{
		Progress = 0,
		Success,
		Sadness,
	}

	/// <summary>
	/// Members are grouped by the MajorStatus they belong to, but the numbering runs on across
	/// groups, so inserting one member shifts every later value.
	/// </summary>
	public enum MinorStatus
	{
		// Progress.
		ProgressUnknown = 0,
		ProgressWaitingForActivation,
		ProgressActivationAppDelayed,
		ProgressWaitingForPolicy,
		ProgressWaitingForChannel,
		ProgressHaveEligablePackages,

		// Success.
		SuccessDisabled,
		SuccessNothingToDo,
		SuccessAllEligablePackages,
		SuccessSomeEligablePackages,

		// Sadness.
		SadnessActivationConnection,
		SadnessActivationConnectionDns,
		SadnessActivationConnectionTls,
		SadnessActivationConnectionServer,
		SadnessActivationApp,
		SadnessActivationAppUnavailable,
		SadnessActivationAppUnrecognised,
		SadnessActivationAppExhausted,
		SadnessActivationAppBlocked,
		SadnessActivationToken,
		SadnessActivationTokenUntrusted,
		SadnessActivationTokenInauthentic,
		SadnessControllerConnection,
		SadnessControllerConnectionDns,
		SadnessControllerConnectionTls,
		SadnessControllerConnectionServer,
		SadnessControllerConnectionApp,
		SadnessControllerPolicy,
		SadnessControllerChannel,
		SadnessCurrentPackage,
		SadnessAllEligablePackages,
	}

	public enum PackageEligibility
	{
		Unknown = 0,
		Eligible,
		PlatformMismatch,
		AlreadyAcceptable,
		NotPreferred,
		MissingDependency,
		AwaitingReboot,
		AwaitingFullRetry,
		TerminallyFailed,
		FutureLevel,
		MissingFeature,
	}

	public enum ActivationStatus
	{
		Unknown = 0,
		Disabled,
		Success,

		/// <summary>
		/// Each error family starts on its own multiple of ten; for example, ConnectionTls is 12
		/// and TokenExpired is 33.
		/// </summary>
		ConnectionError = 10,
		ConnectionDns,
		ConnectionTls,
		ConnectionServer,

		AppError = 20,
		AppUnavailable,
		AppUnrecognised,
		AppExhausted,
		AppBlocked,
		AppDelayed,
		AppUnlicensed,

		TokenError = 30,
		TokenUntrusted,
		TokenInauthentic,
		TokenExpired,
		TokenExpiring,
	}

	public enum InstallStage
	{
		None = 0,
		/// <summary>
		/// The values are distinct powers of two, so the numeric order (Downloaded 1, Executed 2,
		/// Verified 4, SpaceChecked 8) differs from the declaration order.
		/// </summary>
		SpaceChecked = 8,
		Downloaded = 1,
		Verified = 4,
		Executed = 2,
	}

	public enum ChannelStatus
	{
		Unknown = 0,
		Disabled,
		FetchFailure,
		NoController,
		AwaitingController,
		AwaitingPolicy,
		InstallingPackages,
		Ready,
	}

	public enum UninstallationEligibility
	{
		Unknown = 0,
		Eligible,
		/// <summary>
		/// The explicit 5 skips 2 to 4, which makes AwaitingReboot 6.
		/// </summary>
		HasDependent = 5,
		AwaitingReboot,
	}

	public enum UninstallationStatus
	{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 has no named member.
		/// </summary>
		Pending = 1,
		Uninstalling,
		Uninstalled,
		Failed,
	}

	public enum PackageStatus
	{
		Available = 1,
		Installing,
		Installed,
		Failed,
	}

	public enum PackageError
	{
		Success = 0,
		Timeout = 19,
		AccessDenied = 24,
		FileNotFound = 26,
		ObjectNotFound = 27,

		ProductNotRecognised = 4866,
		FileInaccessible = 4870,
		InstallerFailure = 4871,
		DiskSpace = 4872,
		ShareMachineDenied = 4874,
		HostNotKnown = 4875,
		HostNotResponding = 4876,
		HashCheckFailed = 4877,
		VersionBlocked = 4879,
		RepairBlocked = 4880,
	}

	/// <summary>
	/// Each member is a separate bit so results can combine; for example, Success | DnsError is 1 |
	/// 512 = 513, and Unknown means no bits are set.
	/// </summary>
	[Flags]
	public enum ConnectionStatus
	{
		Unknown = 0,
		Success = 1,
		CertRevFailed = 1 << 1,
		CertRevoked = 1 << 2,
		InvalidCertCA = 1 << 3,
		InvalidCertCN = 1 << 4,
		InvalidCertDate = 1 << 5,
		WrongCertUsage = 1 << 6,
		ChannelErr = 1 << 7,
		Aborted = 1 << 8,
		DnsError = 1 << 9,
		InvalidCert = 1 << 10,
		BadStatus = 1 << 11,
		BadContent = 1 << 12,
		Unregistered = 1 << 13,
		Outdated = 1 << 14,
		ClientCert = 1 << 15,
	}

	public interface SyncableItem
	{
		object GetIdentity();
		void UpdateFrom(SyncableItem other);
	}
}
