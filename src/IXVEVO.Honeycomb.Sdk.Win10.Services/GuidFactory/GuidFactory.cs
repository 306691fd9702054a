/*
 * Hands out Guid.NewGuid values through an injectable interface.
 */
namespace IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;

public interface IGuidFactory
{
    Guid CreateGuid();
}

public class GuidFactory : IGuidFactory
{
    public Guid CreateGuid() => Guid.NewGuid();
}
