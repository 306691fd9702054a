/*
 * At container start, looks up the console-launch scheduled task. If its first logon trigger has a
 * nonzero delay, sets that delay to zero and registers the task definition again. Any failure is
 * logged as a warning instead of being thrown.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using Microsoft.Win32.TaskScheduler;

namespace IXVEVO.SecurityDashboard.ElevatedProcess;

internal sealed class UpdateScheduledTaskIfNecessary : IStartable
{
    private const string LaunchConsoleTaskPath = "HP\\HP Wolf Security\\Launch Console";
    private readonly ILogger _logger;

    public UpdateScheduledTaskIfNecessary(ILogger logger)
    {
        _logger = logger;
    }

    public void Start()
    {
        try
        {
            using var ts = new TaskService();
            var task = ts.GetTask(LaunchConsoleTaskPath);
            // A missing task leaves trigger null, so nothing changes. Only the first logon trigger
            // is checked.
            var trigger = task?.Definition.Triggers.FirstOrDefault(t => t is LogonTrigger) as LogonTrigger;
            if (trigger is not null && trigger.Delay != TimeSpan.Zero)
            {
                trigger.Delay = TimeSpan.Zero;
                // The delay is changed on the loaded definition, and registering it again under
                // the same path writes the change back.
                ts.RootFolder.RegisterTaskDefinition(LaunchConsoleTaskPath, task!.Definition);
            }
        }
        catch (Exception e)
        {
            _logger.Warning(e, "Unable to Start() {@Name}", nameof(UpdateScheduledTaskIfNecessary));
        }
    }
}
