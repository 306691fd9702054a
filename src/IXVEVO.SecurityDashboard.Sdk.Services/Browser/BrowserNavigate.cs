using System.Diagnostics;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Browser;

/// <summary>Opens addresses with the user's default browser, through the shell.</summary>
public sealed class BrowserNavigate : IBrowserNavigate
{
    public void OpenUrl(Uri uri) => NavigateTo(uri);

    public static void NavigateTo(Uri uri)
    {
        using Process? process = Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
    }
}
