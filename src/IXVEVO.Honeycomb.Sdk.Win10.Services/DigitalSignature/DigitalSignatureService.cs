/*
 * Checks PE files in two separate ways. VerifyPeBinaryDigitalSignature runs WinVerifyTrust's
 * generic verify action on the file's embedded signature. The other methods read the signer
 * certificate straight from the file and compare its subject organization or its public key. Those
 * certificate reads check no trust of their own; trust comes only from the WinVerifyTrust call.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;

/// <summary>
/// Verifies signatures with WinVerifyTrust (wintrust.dll) and reads the signer certificate from
/// the file's signature.
/// </summary>
public class DigitalSignatureService(IEnumerable<string> supportedOrganizationNames) : IDigitalSignatureService
{
    /// <summary>
    /// Copied once, so later changes to the passed sequence do not affect checks; Contains then
    /// compares names ordinally and case-sensitively.
    /// </summary>
    private readonly IReadOnlyList<string> _supportedOrganizationNames = supportedOrganizationNames.ToArray();

    public (VerifyPeBinaryDigitalSignatureResult Result, int? HResult) VerifyPeBinaryDigitalSignature(
        string path,
        bool enableSignatureTimestampChecks,
        bool enableNetworkRevocationChecks,
        bool moduleAssemblyIsDownloadedFromInternet)
    {
        // Example: revocation off, timestamps on, downloaded file gives 0x1000 | 0 | 0x4000 =
        // 0x5000.
        uint provFlags = (enableNetworkRevocationChecks ? 0 : WTD_CACHE_ONLY_URL_RETRIEVAL)
            // Without timestamp checks the signing certificate must be valid now, whatever the
            // signature's timestamp says.
            | (enableSignatureTimestampChecks ? 0 : WTD_LIFETIME_SIGNING_FLAG)
            | (moduleAssemblyIsDownloadedFromInternet ? WTD_MOTW : 0);

        // The native string must outlive both WinVerifyTrust calls, which reach it through
        // fileInfo; the finally frees it on every path, including exceptions.
        IntPtr filePath = Marshal.StringToHGlobalUni(path);
        try
        {
            var fileInfo = new WINTRUST_FILE_INFO
            {
                cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(),
                pcwszFilePath = filePath
            };
            unsafe
            {
                // fileInfo is a stack local, so the address stored in pFile stays fixed for both
                // calls without pinning.
                var data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = enableNetworkRevocationChecks ? WTD_REVOKE_WHOLECHAIN : WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = (IntPtr)(&fileInfo),
                    dwStateAction = WTD_STATEACTION_VERIFY,
                    dwProvFlags = provFlags
                };
                Guid action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                // The return value is an HRESULT: zero when the signature and its chain verify,
                // otherwise a failure code that is passed back to the caller unchanged.
                int hresult = WinVerifyTrust(new IntPtr(-1), &action, &data);

                // Releases the state that the verify action kept.
                data.dwStateAction = WTD_STATEACTION_CLOSE;
                // Its return value is ignored; only the verify call's code is reported.
                WinVerifyTrust(new IntPtr(-1), &action, &data);

                // Only zero counts as valid and only TRUST_E_NOSIGNATURE as unsigned; every other
                // code, such as an untrusted or revoked chain, maps to Invalid.
                VerifyPeBinaryDigitalSignatureResult result = hresult switch
                {
                    0 => VerifyPeBinaryDigitalSignatureResult.Valid,
                    TRUST_E_NOSIGNATURE => VerifyPeBinaryDigitalSignatureResult.NotSigned,
                    _ => VerifyPeBinaryDigitalSignatureResult.Invalid
                };
                return (result, hresult);
            }
        }
        finally
        {
            Marshal.FreeHGlobal(filePath);
        }
    }

    /// <summary>
    /// A subject without an O element yields null, which no list entry matches, so the result is
    /// Invalid; a file with no signature makes the certificate read throw instead.
    /// </summary>
    public VerifyPeBinaryIsSignedBySupportedOrganizationResult VerifyPeBinaryIsSignedBySupportedOrganization(string path) =>
        _supportedOrganizationNames.Contains(GetSignerOrganization(path))
            ? VerifyPeBinaryIsSignedBySupportedOrganizationResult.Valid
            : VerifyPeBinaryIsSignedBySupportedOrganizationResult.Invalid;

    /// <summary>
    /// Same organization lookup as above, but compared with the single constant instead of the
    /// configured list.
    /// </summary>
    public VerifyPeBinaryIsSignedByHpIncOrganizationResult VerifyPeBinaryIsSignedByHpIncOrganization(string path) =>
        GetSignerOrganization(path) == CertificateSupportedOrganizationNames.HpInc
            ? VerifyPeBinaryIsSignedByHpIncOrganizationResult.Success
            : VerifyPeBinaryIsSignedByHpIncOrganizationResult.Invalid;

    public (VerifyPeBinaryPublicKeyResult Result, string? Thumbprint) VerifyPeBinaryPublicKey(
        string path,
        IEnumerable<X509Certificate2> certificates)
    {
        byte[] publicKey = GetSignerCertificate(path).GetPublicKey();
        // Keys are compared byte for byte, so any certificate with the same public key matches;
        // the thumbprint of the first match in the given order is returned.
        X509Certificate2? match = certificates.FirstOrDefault(a => a.GetPublicKey().AsSpan().SequenceEqual(publicKey));

        return match is null
            ? (VerifyPeBinaryPublicKeyResult.Invalid, null)
            : (VerifyPeBinaryPublicKeyResult.Valid, match.Thumbprint);
    }

    /// <summary>
    /// Takes the first O element of the subject; a relative name holding several elements makes
    /// GetSingleElementType throw.
    /// </summary>
    private static string? GetSignerOrganization(string path) =>
        GetSignerCertificate(path).SubjectName
            .EnumerateRelativeDistinguishedNames()
            .FirstOrDefault(a => a.GetSingleElementType().FriendlyName == "O")
            ?.GetSingleElementValue();

#pragma warning disable SYSLIB0057 // Reads the certificate from a signed file, which the newer loader does not do.
    /// <summary>
    /// Wraps the certificate taken from the file's signature in an X509Certificate2, from which
    /// SubjectName and GetPublicKey are read.
    /// </summary>
    private static X509Certificate2 GetSignerCertificate(string path) =>
        new(X509Certificate.CreateFromSignedFile(path));
#pragma warning restore SYSLIB0057

    private const uint WTD_UI_NONE = 2;
    private const uint WTD_REVOKE_NONE = 0;
    private const uint WTD_REVOKE_WHOLECHAIN = 1;
    private const uint WTD_CHOICE_FILE = 1;
    private const uint WTD_STATEACTION_VERIFY = 1;
    private const uint WTD_STATEACTION_CLOSE = 2;
    private const uint WTD_CACHE_ONLY_URL_RETRIEVAL = 0x1000;
    private const uint WTD_LIFETIME_SIGNING_FLAG = 0x800;
    private const uint WTD_MOTW = 0x4000;
    private const int TRUST_E_NOSIGNATURE = unchecked((int)0x800B0100);

    private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

    /// <summary>
    /// Both pointers must refer to memory that stays fixed during the call, which the stack locals
    /// above provide.
    /// </summary>
    [DllImport("wintrust", ExactSpelling = true)]
    private static extern unsafe int WinVerifyTrust(IntPtr hwnd, Guid* pgActionID, WINTRUST_DATA* pWVTData);

    /// <summary>
    /// Field order and types follow the native structure, because the default sequential layout is
    /// what the native side reads; cbStruct gives it the size.
    /// </summary>
    private struct WINTRUST_FILE_INFO
    {
        public uint cbStruct;
        public IntPtr pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }

    /// <summary>
    /// Same layout rule: the fields appear in native order, and cbStruct is set from Marshal.SizeOf
    /// before the call.
    /// </summary>
    private struct WINTRUST_DATA
    {
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;
    }
}
