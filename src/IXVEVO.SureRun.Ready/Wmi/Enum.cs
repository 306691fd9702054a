namespace IXVEVO.SureRun.Ready.Wmi
{
    /// <summary>
    /// These codes are returned by the GetAgentData command. The shared values 0, 4, 28, 4096 and
    /// 39321 mean the same thing in every return-code enum below.
    /// </summary>
    internal enum GetAgentDataReturnCode : uint
    {
        Success = 0, // No error
        /// <summary>
        /// The same value 3 is named differently here than in GetHepManifestReturnCode, where it is
        /// plain InvalidCommand.
        /// </summary>
        InvalidCommandFeatureNotSupported = 3, // Invalid command – this feature is not supported
        InvalidCommand = 4, // Invalid command
        GeneralFailure = 28, // General Failure
        P21NotProvisioned = 4096, // P21 not provisioned
        HEPNotActivated = 4100, // HEP not activated
        /// <summary>
        /// This value is not one of the firmware's command results. It stands for the management
        /// interface itself being unavailable.
        /// </summary>
        WmiNotOperational = 39321 // WMI is not operational
    }

    internal enum GetHepManifestReturnCode : uint
    {
        Success = 0, //	No error
        InvalidCommand = 3, //	Invalid command
        InvalidCommandType = 4, //	Invalid Command Type
        GeneralFailure = 28, //	General Failure
        P21NotProvisioned = 4096, //	P21 not provisioned
        WmiNotOperational = 39321 //	WMI is not operational
    }

    internal enum GetHepStateReturnCode : uint
    {
        Success = 0, // No error
        InvalidCommand = 3, // Invalid command
        InvalidCommandType = 4, // Invalid Command Type
        GeneralFailure = 28, // General Failure
        WmiNotOperational = 39321 // WMI is not operational
    }

    /// <summary>
    ///     Values returned in the HepState field from the HP_SureRun_HEP_State class.
    /// </summary>
    internal enum HepActivationState : uint
    {
        /// <summary>
        ///     HEP is deactivated
        /// </summary>
        Deactivated = 0,

        /// <summary>
        ///     HEP is activated
        /// </summary>
        Activated = 1,

        /// <summary>
        ///     HEP in permanently disabled state
        /// </summary>
        PermanentlyDisabled = 2,

        /// <summary>
        ///     HEP is suspended
        /// </summary>
        Suspended = 3,

        /// <summary>
        ///     HEP is Activated but no manifest received yet
        /// </summary>
        ActivatedButNoManifest = 4,

        /// <summary>
        ///     P21 is not provisioned yet
        /// </summary>
        P21NotProvisioned = 5,

        /// <summary>
        ///     HEP activation is in progress
        /// </summary>
        ActivationInProgress = 6,

        /// <summary>
        ///     HEP is in recovery mode
        /// </summary>
        RecoveryMode = 7
    }

    /// <summary>
    /// These values are sent as the command type. They have gaps, so only the listed numbers are
    /// valid, and they must not be renumbered.
    /// </summary>
    internal enum HepCommandType : uint
    {
        GetState = 0,
        GetManifest = 1,
        SendTransportKey = 2,
        SendHeartBeat = 6,
        SetAgentData = 9,
        GetAgentData = 10
    }

    /// <summary>
    /// This enum is a separate numbering from HepActivationState. Here Activated is 2, while in
    /// HepActivationState 2 means PermanentlyDisabled, so the two must not be cast into each other.
    /// </summary>
    internal enum HepStateStatus : uint
    {
        Disabled = 0,
        Suspended = 1,
        Activated = 2
    }

    internal enum SendHeartBeatReturnCode : uint
    {
        Success = 0, // No error
        InvalidCommand = 4, // Invalid command
        InvalidDataSize = 5, // Invalid data size
        GeneralFailure = 28, // General Failure
        P21NotProvisioned = 4096, // P21 not provisioned
        HEPNotActivated = 4100, // HEP not activated
        HEPInternalFailure = 4369, // HEP Internal Failure
        WmiNotOperational = 39321 // WMI is not operational
    }

    internal enum SendHeartbeatTransportKeyReturnCode : uint
    {
        Success = 0, // No error
        InvalidCommandFeatureNotSupported = 3, // Invalid command – this feature is not supported
        InvalidCommand = 4, // Invalid command
        InvalidDataSize = 5, // Invalid data size
        GeneralFailure = 28, // General Failure
        P21NotProvisioned = 4096, // P21 not provisioned
        HEPNotActivated = 4100, // HEP not activated
        /// <summary>
        /// Only the transport-key command returns this code, which means the key was set earlier.
        /// </summary>
        HEPTransportKeyAlreadySet = 4102, // HEP Transport Key already set
        WmiNotOperational = 39321 // WMI is not operational
    }

    internal enum SetAgentDataReturnCode : uint
    {
        Success = 0, // No error
        InvalidCommandFeatureNotSupported = 3, // Invalid command – this feature is not supported
        InvalidCommand = 4, // Invalid command
        GeneralFailure = 28, // General Failure
        P21NotProvisioned = 4096, // P21 not provisioned
        HEPNotActivated = 4100, // HEP not activated
        WmiNotOperational = 39321 // WMI is not operational
    }
}
