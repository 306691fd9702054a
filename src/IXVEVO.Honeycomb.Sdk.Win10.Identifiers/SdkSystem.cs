/*
 * Lists the systems an identifier can belong to; each has its own description rules.
 */
namespace IXVEVO.Honeycomb.Sdk.Win10.Identifiers
{
    public enum SdkSystem
    {
        Host,
        Module,
        Presentation,
        ClientSecurityManager,
    }
}
