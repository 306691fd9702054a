namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    public interface IModuleUpdateHealth
    {
    }
}
