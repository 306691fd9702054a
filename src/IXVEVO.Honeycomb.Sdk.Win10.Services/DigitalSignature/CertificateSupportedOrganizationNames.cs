namespace IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;

/// <summary>
/// The organizations (the O field of the signing certificate's subject) whose signatures modules
/// and servers may carry.
/// </summary>
public static class CertificateSupportedOrganizationNames
{
    public const string HpInc = "IXVEVO Inc.";

    public static IReadOnlyList<string> GetList() => [HpInc];
}
