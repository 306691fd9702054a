using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Registry
{
    /// <summary>
    /// Registry values read and written by the elevated process on the caller's behalf. A failure
    /// there throws <see cref="RegistryServiceException"/>.
    /// </summary>
    public interface IRegistryService
    {
        Task SetDWordAsync(KeyPath path, string valueName, uint value);

        Task<uint> GetDWordAsync(KeyPath path, string valueName);

        Task SetStringAsync(KeyPath path, string valueName, string value);

        Task<string?> GetStringAsync(KeyPath path, string valueName);
    }
}
