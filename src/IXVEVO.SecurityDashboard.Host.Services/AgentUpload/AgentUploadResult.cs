namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    /// <summary>
    /// Outcome of an upload; <see cref="Invalid"/> is what the screen uses for "no outcome".
    /// </summary>
    public enum AgentUploadResult
    {
        Success,
        PartiallyUploaded,
        Failed,
        TooBig,
        Invalid
    }
}
