namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>Turns a host service failure into a user-facing message.</summary>
public interface IServiceErrorParser
{
    string GetErrorString(HostServiceException exception);
}
