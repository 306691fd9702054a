/*
 * Limits BIOS password checks done through WMI by keeping a retry counter and the time of the last
 * try as registry values. Before each check the counter is read; if the stored last-try time is
 * missing, unparseable or older than the last boot, the counter is first reset to 3, so a reboot
 * restores attempts. A correct password resets the counter, while a wrong one stamps the time and
 * lowers the counter toward zero. At zero, ValidatePasswordAsync asks the exception helper for a
 * BiosPasswordServiceException with code 100 instead of checking. The boot time is fetched once
 * per instance and cached.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;


namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack
{
	/// <inheritdoc cref="IBiosPasswordService" />
	public sealed class BiosPasswordService : IBiosPasswordService
	{
		private const string LastTryKeyName = "BiosPassword_LastTry";
		private const string AttemptsRemainingKeyName = "BiosPassword_AttemptsRemaining";
		/// <summary>
		/// Written on every success and on every reset after a reboot.
		/// </summary>
		private const uint DefaultAttemptsRemaining = 3;

		private readonly IPublicWmiService _publicWmiService;
		private readonly IRegistryService _registryService;
		/// <summary>
		/// MinValue means the boot time has not been fetched yet.
		/// </summary>
		private DateTime _lastBoot = DateTime.MinValue;


		/// <summary>
		/// Creates a new instance of the BiosPasswordService.
		/// </summary>
		public BiosPasswordService(IPublicWmiService publicWmiService, IRegistryService registryService)
		{
			_publicWmiService = publicWmiService;
			_registryService = registryService;
		}


		/// <inheritdoc />
		public async Task<bool> IsPasswordSetAsync()
		{
			return await _publicWmiService.IsPasswordSetAsync().ConfigureAwait(false);
		}

		/// <inheritdoc />
		public async Task<bool> ValidatePasswordAsync(string password)
		{
			var attemptsRemaining = await GetRemainingValidateAttemptsAsync().ConfigureAwait(false);
			// Zero is reached after three wrong tries with no success or reboot in between.
			if (attemptsRemaining == 0)
				HostServiceExceptionHelper.ThrowHostServiceException<BiosPasswordServiceException>("Unable to Validate Password - No Attempts Remaining", 100u);

			var validPassword = await _publicWmiService.ValidatePasswordAsync(password).ConfigureAwait(false);
			if (validPassword)
				await AttemptSucceeded().ConfigureAwait(false);
			else
				await AttemptFailed().ConfigureAwait(false);

			return validPassword;
		}

		/// <inheritdoc />
		public async Task<uint> GetRemainingValidateAttemptsAsync()
		{
			var lastBoot = await GetLastBoot().ConfigureAwait(false);
			// Example: a last try stored at 09:00 and a boot at 10:00 gives lastBoot > lastTry, so
			// the counter returns to 3 even from 0. The reset also stamps the current time as the
			// last try, so later calls in the same boot do not reset again.
			if (!DateTime.TryParseExact(
					await _registryService.GetStringAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, LastTryKeyName).ConfigureAwait(false),
					"O",
					System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.RoundtripKind,
					out var lastTry) || lastBoot > lastTry)
				await AttemptSucceeded().ConfigureAwait(false);

			// Read after any reset, so the value just written is returned.
			return await _registryService.GetDWordAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, AttemptsRemainingKeyName).ConfigureAwait(false);
		}


		private async Task<DateTime> GetLastBoot()
		{
			if (_lastBoot != DateTime.MinValue)
				return _lastBoot;

			try
			{
				_lastBoot = await _publicWmiService.GetLastBoot().ConfigureAwait(false);
			}
			catch (WmiServiceException)
			{
				// The current time is later than any stored try, so the first check resets the
				// counter once; later stamps come after it, so no further reset happens this run.
				_lastBoot = DateTime.UtcNow;
			}

			return _lastBoot;
		}

		private async Task AttemptFailed()
		{
			// The "O" round-trip format matches the one parsed in
			// GetRemainingValidateAttemptsAsync.
			var utcNow = DateTime.UtcNow.ToString("O");
			await _registryService.SetStringAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, LastTryKeyName, utcNow).ConfigureAwait(false);

			var attemptsRemaining = await _registryService.GetDWordAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, AttemptsRemainingKeyName).ConfigureAwait(false);
			// The guard keeps the unsigned counter from wrapping, since 0 minus 1 would become
			// uint.MaxValue.
			if (attemptsRemaining > 0)
			{
				attemptsRemaining--;
				await _registryService.SetDWordAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, AttemptsRemainingKeyName, attemptsRemaining).ConfigureAwait(false);
			}
		}

		private async Task AttemptSucceeded()
		{
			var utcNow = DateTime.UtcNow.ToString("O");
			await _registryService.SetStringAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, LastTryKeyName, utcNow).ConfigureAwait(false);
			await _registryService.SetDWordAsync(KeyPath.HkeyLocalMachineHpWolfConfiguration, AttemptsRemainingKeyName, DefaultAttemptsRemaining).ConfigureAwait(false);
		}
	}
}
