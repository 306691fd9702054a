namespace IXVEVO.SecurityDashboard.Host.Services.AgentState
{
    /// <summary>
    /// The prompt to register this device with the cloud console, as the registration
    /// notification uses it. Nothing in the program implements or registers it.
    /// </summary>
    public interface ICloudRegistration
    {
        /// <summary>
        /// The registration page, or null when none is known.
        /// </summary>
        Uri? GetURL();

        /// <summary>
        /// Asks again later.
        /// </summary>
        void Postpone();

        /// <summary>
        /// Dismisses the prompt.
        /// </summary>
        void Close();
    }
}
