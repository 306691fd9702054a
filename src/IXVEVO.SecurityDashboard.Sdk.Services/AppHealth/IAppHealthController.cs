using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;

/// <summary>Gives the health of the whole application.</summary>
public interface IAppHealthController
{
    ApplicationHealth GetCurrentAppHealth();
}
