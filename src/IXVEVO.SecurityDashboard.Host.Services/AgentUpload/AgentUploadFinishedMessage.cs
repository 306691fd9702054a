/*
 * An in-process message that reports how an agent upload ended; every instance carries the same
 * fixed type identifier so that receivers can recognize it.
 */
using System;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    
    public class AgentUploadFinishedMessage : IMessage
    {
        public Guid TypeId { get; } = MessageTypeId;
        /// <summary>
        /// Stays Default until a sender assigns a result.
        /// </summary>
        public UploadOutcome Outcome { get; set; }
        public static readonly Guid MessageTypeId = Guid.Parse("519A0D17-ED45-4E36-A8EF-0EBF8B2E1573");
    }

    /// <summary>
    /// Upload outcome enumeration
    /// </summary>
    public enum UploadOutcome { Default, Success, PartialSuccess, Failure }
}
