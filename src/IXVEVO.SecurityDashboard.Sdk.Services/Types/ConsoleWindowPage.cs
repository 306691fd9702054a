namespace IXVEVO.SecurityDashboard.Sdk.Services.Types;

/// <summary>A page of the console window that can be navigated to.</summary>
public enum ConsoleWindowPage
{
    HomePage,
    AlertsPage,
}
