// Declares the namespace that the host services' ContainerBuilderExtensions imports; no type of it is used.
namespace IXVEVO.SecurityDashboard.Sdk.Services.Resources
{
}
