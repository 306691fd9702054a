/*
 * Declares PublicWmiServiceLocal, the sealed IPublicWmiServiceLocal implementation, with no own
 * members.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi
{
    public sealed class PublicWmiServiceLocal : IPublicWmiServiceLocal
    {
    }
}
