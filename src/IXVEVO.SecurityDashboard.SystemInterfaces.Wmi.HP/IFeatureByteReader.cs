/*
 * Contract for reading the feature byte setting as text.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

public interface IFeatureByteReader
{
    string GetFeatureByte();
}
