/*
 * Request message: a Guid API identifier and a string payload that defaults to empty, not null.
 */
using System;


namespace IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi
{
    public sealed class DataIn
    {
        public Guid ApiId { get; set; }
        public string Data { get; set; } = "";
    }
}
