using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Sdk.UI.ErrorMessages;

/// <summary>
/// Turns a host service error into a text for the user.
/// </summary>
public interface IServiceErrorParser
{
    string GetErrorString(HostServiceException exception);
}
