using System;
using System.Diagnostics;
using System.IO;

namespace IXVEVO.SecurityDashboard.Utilities.ProcessManagement
{
    /// <summary>
    /// The elevated helper process: started elevated (UAC "runas") from the host's own folder, and
    /// killed when the host shuts down.
    /// </summary>
    public sealed class SystemInterfaceProcess : IProcessManager
    {
        public const string ExecutableName = "IXVEVO.SecurityDashboard.ElevatedProcess.exe";

        private Process? _process;

        public void Start()
        {
            var path = Path.Combine(AppContext.BaseDirectory, ExecutableName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The elevated process executable was not found.", path);
            }

            _process = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true, Verb = "runas" });
        }

        public void Kill()
        {
            if (_process is { HasExited: false })
            {
                _process.Kill();
            }
        }
    }
}
