namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;

/// <summary>
/// Tells the handlers that serve module APIs when the elevated modules have been loaded.
/// </summary>
public interface ICompleteModuleLoader
{
    void SignalModulesLoaded();

    /// <summary>
    /// Blocks until <see cref="SignalModulesLoaded"/> has been called.
    /// </summary>
    void WaitForModulesLoaded();
}

public sealed class CompleteModuleLoader : ICompleteModuleLoader
{
    private readonly TaskCompletionSource _modulesLoaded = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void SignalModulesLoaded() => _modulesLoaded.TrySetResult();

    public void WaitForModulesLoaded() => _modulesLoaded.Task.GetAwaiter().GetResult();
}
