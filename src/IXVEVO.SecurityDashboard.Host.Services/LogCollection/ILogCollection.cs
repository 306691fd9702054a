using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.LogCollection
{
    /// <summary>
    /// Log bundles collected, deleted and cleared by the elevated process.
    /// </summary>
    public interface ILogCollection
    {
        Task<IList<string>> CollectLogBundles();

        Task DeleteLogBundles(IList<string> logBundles);

        Task ClearLogFiles();
    }
}
