using System;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary>
    /// Public WMI queries run by the elevated process. A failure there throws
    /// <see cref="WmiServiceException"/>.
    /// </summary>
    public interface IPublicWmiService
    {
        Task<bool> IsPasswordSetAsync();

        Task<bool> ValidatePasswordAsync(string password);

        Task<DateTime> GetLastBoot();
    }

    public interface IPublicWmiServiceLocal
    {
    }
}
