// Declares the namespace that 012 ContainerBuilderExtensions imports; no type of it is used yet.
namespace IXVEVO.SecurityDashboard.Sdk.Services.Resources
{
}
