namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    /// <summary>
    /// A collected log bundle on disk and the user's message that goes with it.
    /// </summary>
    public sealed class LogBundle
    {
        public LogBundle(string id, string path, string message)
        {
            Id = id;
            Path = path;
            Message = message;
        }

        public string Id { get; }

        public string Path { get; }

        public string Message { get; }
    }
}
