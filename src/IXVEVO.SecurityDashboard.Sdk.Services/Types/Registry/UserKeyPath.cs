namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

/// <summary>A registry key under the current user that the host reads and writes locally.</summary>
public enum UserKeyPath
{
    CurrentUser,
}
