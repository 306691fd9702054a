/*
 * Internal contract through which a setting page reports, via IsEmpty, whether it is empty.
 */
namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    internal interface INeoSettingPage
    {
        bool IsEmpty();
    }
}
