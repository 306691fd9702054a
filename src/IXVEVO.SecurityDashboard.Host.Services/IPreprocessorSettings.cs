
namespace IXVEVO.SecurityDashboard.Host.Services;

/// <summary>Settings fixed when the program is built.</summary>
public interface IPreprocessorSettings
{
    BuildType BuildType { get; }
}
