/*
 * A card exposes an SdkIdentifier and a title string.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public interface ICard
    {
        SdkIdentifier SdkIdentifier { get; }

        string Title { get; }
    }
}
