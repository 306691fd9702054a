using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;

/// <summary>
/// Checks the Authenticode signature of a PE file and the certificate that signed it.
/// </summary>
public interface IDigitalSignatureService
{
    /// <summary>
    /// Verifies the file's embedded signature. The HRESULT is the verification's result code.
    /// </summary>
    (VerifyPeBinaryDigitalSignatureResult Result, int? HResult) VerifyPeBinaryDigitalSignature(
        string path,
        bool enableSignatureTimestampChecks,
        bool enableNetworkRevocationChecks,
        bool moduleAssemblyIsDownloadedFromInternet);

    /// <summary>
    /// True when the signer's organization is one of the service's supported organization names.
    /// </summary>
    VerifyPeBinaryIsSignedBySupportedOrganizationResult VerifyPeBinaryIsSignedBySupportedOrganization(string path);

    VerifyPeBinaryIsSignedByHpIncOrganizationResult VerifyPeBinaryIsSignedByHpIncOrganization(string path);

    /// <summary>
    /// Valid, with the matching certificate's thumbprint, when the signer's public key is that of
    /// one of the given certificates.
    /// </summary>
    (VerifyPeBinaryPublicKeyResult Result, string? Thumbprint) VerifyPeBinaryPublicKey(
        string path,
        IEnumerable<X509Certificate2> certificates);
}

/// <summary>
/// The call shape of the elevated process: revocation is checked over the network only when
/// revocationCheck is set and noRevocationCheckOnCachedCrlsOrRevocationFields is not.
/// </summary>
public static class DigitalSignatureServiceExtensions
{
    public static (VerifyPeBinaryDigitalSignatureResult Result, int? HResult) VerifyPeBinaryDigitalSignature(
        this IDigitalSignatureService digitalSignatureService,
        string path,
        bool isCatalogSigned,
        bool revocationCheck,
        bool noRevocationCheckOnCachedCrlsOrRevocationFields)
    {
        if (isCatalogSigned)
        {
            throw new NotSupportedException("Only embedded signatures are verified.");
        }

        return digitalSignatureService.VerifyPeBinaryDigitalSignature(
            path,
            enableSignatureTimestampChecks: true,
            enableNetworkRevocationChecks: revocationCheck && !noRevocationCheckOnCachedCrlsOrRevocationFields,
            moduleAssemblyIsDownloadedFromInternet: false);
    }
}

/// <summary>
/// Success is another name for Valid.
/// </summary>
public enum VerifyPeBinaryDigitalSignatureResult
{
    Valid,
    Success = Valid,
    NotSigned,
    Invalid,
}

public enum VerifyPeBinaryIsSignedBySupportedOrganizationResult
{
    Valid,
    Invalid,
}

public enum VerifyPeBinaryIsSignedByHpIncOrganizationResult
{
    Success,
    Invalid,
}

public enum VerifyPeBinaryPublicKeyResult
{
    Valid,
    Invalid,
}
