namespace IXVEVO.SecurityDashboard.Sdk.Services.Browser;

/// <summary>Opens an address in the user's browser.</summary>
public interface IBrowserNavigate
{
    void OpenUrl(Uri uri);
}
