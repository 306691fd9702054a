/*
 * Checks Windows code signatures through the WinTrust and catalog-admin APIs, either reporting the
 * signer's common name or testing it against a regular expression. The signature entry points
 * funnel into Validate. Validate first verifies the file's embedded Authenticode signatures one at
 * a time and reads each signer's certificate through GetSignerCertificate. Only when that first
 * check fails does it look the file's hash up in a system catalog, and it then validates the
 * catalog file by calling itself in lookup mode. ValidateOriginalFileName instead compares a
 * file's version-resource OriginalFilename with an expected name and checks no signature. All
 * unmanaged buffers and handles live in Validate's locals, and the shared Instance holds only
 * constants and two GUID fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace IXVEVO.SureRun.Ready.Helper
{
    /// <summary>
    /// Signature results come back as booleans or strings: Validate and ValidateOriginalFileName
    /// catch and log their exceptions and report them as false.
    /// </summary>
    internal class AssemblySignatureAuthentication
    {
        // wintrust options
        private const Int32 WTD_UI_NONE = 2;
        /// <summary>
        /// These values are copied straight into native WinTrust, CreateFile and signature-settings
        /// structures, so they must equal the Windows SDK definitions of the same names.
        /// </summary>
        private const Int32 WTD_CHOICE_FILE = 1;
        private const Int32 WTD_REVOKE_NONE = 0;
        private const Int32 WTD_STATEACTION_IGNORE = 0;
        private const Int32 WTD_STATEACTION_VERIFY = 1;
        private const Int32 WTD_STATEACTION_CLOSE = 2;
        /// <summary>
        /// Used as dwProvFlags of the embedded-signature request, next to fdwRevocationChecks set
        /// to WTD_REVOKE_NONE, so that request does not check certificate revocation; the catalog
        /// request sets dwProvFlags to 0 instead.
        /// </summary>
        private const Int32 WTD_REVOCATION_CHECK_NONE = 0x00000010;
        public const Int32 WTD_UICONTEXT_EXECUTE = 0;
        private const Int32 WTD_CHOICE_CATALOG = 2;
        private const UInt32 FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// A window handle of -1 tells WinVerifyTrust there is no interactive user; the
        /// embedded-signature calls pass it, and the catalog call passes IntPtr.Zero.
        /// </summary>
        private readonly IntPtr hWnd = new IntPtr(-1);
        /// <summary>
        /// Action GUID for every WinVerifyTrust call here, both embedded and catalog; Validate
        /// copies its bytes into unmanaged memory because the call takes it by pointer.
        /// </summary>
        private readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
        /// <summary>
        /// Not readonly because CryptCATAdminAcquireContext receives it as an out argument, which
        /// C# forbids for a readonly field outside a constructor.
        /// </summary>
        private Guid DRIVER_ACTION_VERIFY = new Guid("{F750E6C3-38EE-11D1-85E5-00C04FC295EE}");

        // singleton design pattern
        public static readonly AssemblySignatureAuthentication Instance = new AssemblySignatureAuthentication();
        /// <summary>
        /// Values for WINTRUST_SIGNATURE_SETTINGS.dwFlags: the count flag goes on the first call so
        /// WinVerifyTrust reports how many secondary signatures the file has, and the specific flag
        /// goes on each later pass so only the signature at dwIndex is checked.
        /// </summary>
        private const Int32 WSS_VERIFY_SPECIFIC = 0x00000001;
        private const Int32 WSS_GET_SECONDARY_SIG_COUNT = 0x00000002;

        // disable creating AssemblySignatureAuthentication object
        private AssemblySignatureAuthentication()
        { }

        /// <summary>
        /// Copies the path into unmanaged memory for WINTRUST_FILE_INFO.pcwszFilePath; the block
        /// must be released with Marshal.FreeHGlobal, which Validate does in its outermost finally.
        /// </summary>
        private IntPtr PtrFilePath(string filename)
        {
            return Marshal.StringToHGlobalAuto(filename);
        }

        /// <summary>
        /// Builds a file-based request with hFile left zero, so WinVerifyTrust opens the file
        /// itself from the path pointer, which must stay allocated until every call using this
        /// structure has returned.
        /// </summary>
        private CAPI.WINTRUST_FILE_INFO WinTrustFileInfo(IntPtr ptrFilePath)
        {
            CAPI.WINTRUST_FILE_INFO fileInfo = new CAPI.WINTRUST_FILE_INFO();
            // cbStruct tells WinTrust which layout it receives, so it must be the marshalled size
            // of the structure rather than a fixed number.
            fileInfo.cbStruct = Marshal.SizeOf(typeof(CAPI.WINTRUST_FILE_INFO));
            fileInfo.pcwszFilePath = ptrFilePath;
            fileInfo.hFile = IntPtr.Zero;
            fileInfo.pgKnownSubject = IntPtr.Zero;
            return fileInfo;
        }

        /// <summary>
        /// Fills a silent embedded-signature request for the WINTRUST_FILE_INFO copy at ptrFile,
        /// with state action IGNORE so the first call keeps no state; Validate later switches
        /// dwStateAction to VERIFY or CLOSE and copies the structure to unmanaged memory again
        /// before each call.
        /// </summary>
        private CAPI.WINTRUST_DATA WinTrustData(IntPtr ptrFile)
        {
            CAPI.WINTRUST_DATA data = new CAPI.WINTRUST_DATA();
            data.cbStruct = Marshal.SizeOf(typeof(CAPI.WINTRUST_DATA));
            data.pPolicyCallbackData = IntPtr.Zero;
            data.pSIPClientData = IntPtr.Zero;
            data.dwUIChoice = WTD_UI_NONE;
            data.fdwRevocationChecks = WTD_REVOKE_NONE;
            data.dwUnionChoice = WTD_CHOICE_FILE;
            data.pFile = ptrFile;
            data.dwStateAction = WTD_STATEACTION_IGNORE;
            data.hWVTStateData = IntPtr.Zero;
            data.pwszURLReference = IntPtr.Zero;
            data.dwProvFlags = WTD_REVOCATION_CHECK_NONE;
            data.dwUIContext = WTD_UICONTEXT_EXECUTE;
            data.pSignatureSettings = IntPtr.Zero;
            return data;
        }


        private IntPtr PtrSignatureSettings(ref CAPI.WINTRUST_SIGNATURE_SETTINGS signatureSettings)
        {
            signatureSettings = new CAPI.WINTRUST_SIGNATURE_SETTINGS();
            bool bHasSignatureSettings = Environment.OSVersion.Version > new System.Version(6, 2, 0, 0);
            IntPtr signatureSettingsPtr = IntPtr.Zero;
            if (bHasSignatureSettings)
            {
                signatureSettings.cbStruct = Marshal.SizeOf(typeof(CAPI.WINTRUST_SIGNATURE_SETTINGS));
                signatureSettings.dwIndex = 0;
                signatureSettings.dwFlags = WSS_GET_SECONDARY_SIG_COUNT;
                signatureSettings.cSecondarySigs = 0;
                signatureSettings.dwVerifiedSigIndex = 0;
                signatureSettings.pCryptoPolicy = IntPtr.Zero;
                signatureSettingsPtr = Marshal.AllocHGlobal(signatureSettings.cbStruct);
            }

            return signatureSettingsPtr;
        }

        /// <summary>
        /// Returns the certificate of signer idxSigner from the provider data of an open verify
        /// state, and writes the friendly name of that signer's hash algorithm into algorithm when
        /// its OID resolves. It returns null when the signer info has no hash algorithm OID or the
        /// provider holds no certificate for the signer. ptrProvData belongs to the WinVerifyTrust
        /// state, so this must run before that state is closed.
        /// </summary>
        private X509Certificate2 GetSignerCertificate(IntPtr ptrProvData, Int32 idxSigner, ref string algorithm)
        {
            X509Certificate2 certificate = null;

            // The false argument asks for the signer itself rather than a countersigner, so the
            // trailing countersigner index of 0 plays no part.
            var chainPtr = CAPI.WTHelperGetProvSignerFromChain(ptrProvData, idxSigner, false, 0);
            var provSigner = (CAPI.CRYPT_PROVIDER_SGNR)Marshal.PtrToStructure(chainPtr, typeof(CAPI.CRYPT_PROVIDER_SGNR));
            // psSigner points at the decoded CMSG_SIGNER_INFO, which carries the OID of the
            // signer's hash algorithm.
            var signerInfo = (CAPI.CMSG_SIGNER_INFO)Marshal.PtrToStructure(provSigner.psSigner, typeof(CAPI.CMSG_SIGNER_INFO));
            // Without a hash algorithm OID the certificate is never read and null is returned.
            if (signerInfo.HashAlgorithm.pszObjId != IntPtr.Zero)
            {
                var algorithmOid = Marshal.PtrToStringAnsi(signerInfo.HashAlgorithm.pszObjId);
                if (algorithmOid != null)
                {
                    // OidGroup.All searches every OID group; algorithm is changed only when a
                    // match is found, otherwise the caller's value stays.
                    Oid oid = Oid.FromOidValue(algorithmOid, OidGroup.All);
                    if (oid != null)
                    {
                        algorithm = oid.FriendlyName;
                    }
                }
                // Index 0 of the signer's chain is the signer's own certificate. A zero cbStruct
                // means the provider holds no certificate for this signer, and null is returned.
                CAPI.CRYPT_PROVIDER_CERT providerCert = (CAPI.CRYPT_PROVIDER_CERT)Marshal.PtrToStructure(CAPI.WTHelperGetProvCertFromChain(chainPtr, 0), typeof(CAPI.CRYPT_PROVIDER_CERT));
                if (providerCert.cbStruct > 0)
                {
                    // The certificate object is built from the native CERT_CONTEXT pointer;
                    // Validate disposes it through its using block.
                    certificate = new X509Certificate2(providerCert.pCert);
                }
            }
            return certificate;
        }

        /// <summary>
        /// Treats publisherPattern as a regular expression anchored to the whole name, so partial
        /// matches fail: the pattern Signer A|Signer B matches Signer B but not Signer BX.
        /// Metacharacters such as a dot keep their regex meaning, matching is case-sensitive, and
        /// an empty pattern matches only an empty name.
        /// </summary>
        private static bool PublisherMatches(string publisherName, string publisherPattern)
        {
            return Regex.IsMatch(publisherName, @"\A(?:" + publisherPattern + @")\z");
        }

        /// <summary>
        /// Pattern-mode entry point: returns true when an embedded signer, or failing that the
        /// signer of the file's catalog, matches the regex in publisher. With an empty publisher
        /// the catalog branch needs no name and a valid catalog entry returns true, while an
        /// embedded signer passes only with an empty name.
        /// </summary>
        public bool ValidateSignaturesFromAssembly(string fileName, string publisher)
        {
            // Trimming works only at both ends: a quoted "C:\Tools\app.exe" loses its quotes, and
            // a trailing backslash or space is removed as well.
            var trimChars = new[] { '\"', ' ', '\'', '\\' };
            string path = fileName.Trim(trimChars);
            // The out argument reuses the publisher parameter, which only overwrites this method's
            // local copy; the pattern itself travels separately as expectedPublisher.
            return Validate(path, out publisher,false, publisher);
        }

        /// <summary>
        /// Use this function to get the full path of Windows sys32 files.
        /// It provides absolute path of the file.
        /// </summary>
        public String WinSys32FullPath(String fileName)
        {
            // Path.Combine returns fileName unchanged when it is already rooted, so an absolute
            // path is not moved into the system folder.
            return Path.Combine(Environment.SystemDirectory, fileName);
        }
        /// <summary>
        /// Validate System file which doesn't have any digital sign
        /// Only for System files, this check only available
        /// </summary>
        public bool ValidateSystemFileWithNoSig(string originalFileName)
        {
            // The same name serves both as the file to open under the system folder and as the
            // expected OriginalFilename; no signature is checked.
            return ValidateOriginalFileName(WinSys32FullPath(originalFileName), originalFileName);
        }

        /// <summary>
        /// Validate original filename
        /// </summary>
        public bool ValidateOriginalFileName(string filePath, string originalFileName)
        {
            // Decision order: a missing file gives false; an OriginalFilename ending in .mui is
            // compared, without that last extension, to the file's own name, and originalFileName
            // is ignored; an empty originalFileName compares OriginalFilename to the file's own
            // name; otherwise originalFileName is compared to OriginalFilename. Every comparison
            // ignores case.
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                if (versionInfo != null && versionInfo.OriginalFilename != null)
                {
                    if (versionInfo.OriginalFilename.EndsWith(".mui", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Example: OriginalFilename foo.dll.mui loses only its last extension to
                        // give foo.dll, which matches a path ending in FOO.DLL.
                        String withoutExtMUIFileName = Path.GetFileNameWithoutExtension(versionInfo.OriginalFilename);
                        return Path.GetFileName(filePath).Equals(withoutExtMUIFileName, StringComparison.InvariantCultureIgnoreCase);
                    }
                    if (originalFileName == String.Empty)
                    {
                        return Path.GetFileName(filePath).Equals(versionInfo.OriginalFilename, StringComparison.InvariantCultureIgnoreCase);
                    }
                    return originalFileName.Equals(versionInfo.OriginalFilename, StringComparison.InvariantCultureIgnoreCase);
                }
                // A version resource with no OriginalFilename passes only when no name was
                // expected.
                return originalFileName == String.Empty;

            }
            catch (Exception ex)
            {
                // A failure while reading the version resource is logged and counted as a
                // mismatch.
                Logging.HpLogger.Log.Exception(ex, "HEP Exception");
                return false;
            }
        }

        ///  <summary>
        ///  Use this function to get the publisher of the file's signature
        ///  </summary>
        public string GetPublisher(string fileName)
        {
            // Lookup mode with no pattern: returns the signer's common name, or the empty string
            // when neither the embedded nor the catalog check yields one. Validate's boolean
            // result is discarded, so callers cannot tell an empty name from a failed check.
            string publisher = string.Empty;
            Validate(fileName, out publisher, true, string.Empty);
            return publisher;
        }

        /// <summary>
        /// Tries the embedded Authenticode signature first and falls back to a system catalog only
        /// when that check fails. In lookup mode it returns true once any signer name is read, and
        /// publisher holds that name. Otherwise expectedPublisher is a pattern, and the result is
        /// true when a signer matches it. Any exception yields false.
        /// </summary>
        private bool Validate(string fileName, out string publisher, bool getPublisher, string expectedPublisher)
        {
            Logging.HpLogger.Log.TraceIn();
            bool returnValue = false;

            byte[] rgbAction = WINTRUST_ACTION_GENERIC_VERIFY_V2.ToByteArray();
            CAPI.WINTRUST_SIGNATURE_SETTINGS signatureSettings = new CAPI.WINTRUST_SIGNATURE_SETTINGS();
            CAPI.WINTRUST_DATA data = new CAPI.WINTRUST_DATA();
            // In pattern mode publisher keeps the pattern for the whole call and is what
            // PublisherMatches tests against; in lookup mode it starts as expectedPublisher and is
            // replaced by each signer name read.
            publisher = expectedPublisher;

            // Allocated before the try and freed only in the outermost finally, since no inner
            // block releases it.
            IntPtr ptrFile = PtrFilePath(fileName);
            IntPtr ptrFileInfo = IntPtr.Zero;
            IntPtr ptrSignatureSettings = IntPtr.Zero;
            IntPtr ptrGuidAction = IntPtr.Zero;
            IntPtr ptrFileHandle = IntPtr.Zero;
            IntPtr ptrCatalogContext = IntPtr.Zero;
            IntPtr ptrCatalogInfoContext = IntPtr.Zero;
            IntPtr ptrByteHash = IntPtr.Zero;
            IntPtr ptrCatalogInfo = IntPtr.Zero;
            IntPtr ptrData = IntPtr.Zero;
            IntPtr ptrCatalogData = IntPtr.Zero;
            try
            {
                CAPI.WINTRUST_FILE_INFO fileInfo = WinTrustFileInfo(ptrFile);

                // Each unmanaged block is freed in the finally of its own nested try and then
                // zeroed, so the outermost finally only frees what an exception left behind.
                ptrFileInfo = Marshal.AllocHGlobal(fileInfo.cbStruct);
                try
                {
                    // The structure is copied, so later changes to fileInfo would not reach
                    // WinVerifyTrust; data.pFile points at this copy.
                    Marshal.StructureToPtr(fileInfo, ptrFileInfo, true);
                    data = WinTrustData(ptrFileInfo);

                    signatureSettings = new CAPI.WINTRUST_SIGNATURE_SETTINGS();
                    // ptrSignatureSettings is zero where signature settings are unsupported, and
                    // each later use checks for that.
                    ptrSignatureSettings = PtrSignatureSettings(ref signatureSettings);
                    try
                    {
                        //Get signature settings and set the parameter value for WINTRUST_SIGNATURE_SETTINGS
                        if (ptrSignatureSettings != IntPtr.Zero)
                        {
                            Marshal.StructureToPtr(signatureSettings, ptrSignatureSettings, true);
                            data.pSignatureSettings = ptrSignatureSettings;
                        }

                        // WinVerifyTrust takes the action GUID by pointer, so its 16 bytes are
                        // copied into unmanaged memory that lives until the end of the signature
                        // checks.
                        ptrGuidAction = Marshal.AllocHGlobal(rgbAction.Length);
                        try
                        {
                            Marshal.Copy(rgbAction, 0, ptrGuidAction, rgbAction.Length);
                            ptrData = Marshal.AllocHGlobal(data.cbStruct);
                            try
                            {
                                Marshal.StructureToPtr(data, ptrData, true);

                                // First call, with state action IGNORE: its status decides between
                                // the embedded and catalog branches, and when settings are
                                // attached it also fills in cSecondarySigs; 0 means the embedded
                                // signature verified.
                                Int32 lStatus = CAPI.WinVerifyTrust(hWnd, ptrGuidAction, ptrData);

                                // CRYPT_PROVIDER_DATA structure has been created, but we must close it.
                                data.dwStateAction = WTD_STATEACTION_CLOSE;

                                // close the CRYPT_PROVIDER_DATA structure that was
                                // created by the WinVerifyTrust call.
                                Marshal.StructureToPtr(data, ptrData, true);
                                CAPI.WinVerifyTrust(hWnd, ptrGuidAction, ptrData);

                                if (lStatus == 0)
                                {
                                    //Get the signature settings 
                                    if (ptrSignatureSettings != IntPtr.Zero)
                                    {
                                        // Reads back the settings WinVerifyTrust wrote, so
                                        // cSecondarySigs reflects this file rather than the 0 set
                                        // before the call.
                                        signatureSettings = (CAPI.WINTRUST_SIGNATURE_SETTINGS)Marshal.PtrToStructure(ptrSignatureSettings, typeof(CAPI.WINTRUST_SIGNATURE_SETTINGS));
                                    }
                                    // Example: a file with a primary signature and one secondary
                                    // signature reports cSecondarySigs 1, giving two passes with
                                    // dwIndex 0 and 1; without signature settings the count stays
                                    // 0 and one pass checks the primary signature only.
                                    Int32 signatureCount = signatureSettings.cSecondarySigs + 1;
                                    for (Int32 idxSignature = 0; idxSignature < signatureCount; idxSignature++)
                                    {
                                        if (ptrSignatureSettings != IntPtr.Zero)
                                        {
                                            // Switches from counting to verifying only the
                                            // signature at dwIndex; the unmanaged block is
                                            // rewritten because data.pSignatureSettings points at
                                            // it.
                                            signatureSettings.dwIndex = idxSignature;
                                            signatureSettings.dwFlags = WSS_VERIFY_SPECIFIC;
                                            Marshal.StructureToPtr(signatureSettings, ptrSignatureSettings, true);
                                        }
                                        // VERIFY keeps the state open so its provider data can be
                                        // read; clearing hWVTStateData before the copy keeps the
                                        // handle closed by an earlier pass from being passed in.
                                        data.dwStateAction = WTD_STATEACTION_VERIFY;
                                        data.hWVTStateData = IntPtr.Zero;
                                        Marshal.StructureToPtr(data, ptrData, true);
                                        lStatus = CAPI.WinVerifyTrust(hWnd, ptrGuidAction, ptrData);
                                        try
                                        {
                                            // A failing pass adds nothing but does not stop later
                                            // passes; there is no early exit, so every signature
                                            // and signer is visited and returnValue, once true,
                                            // stays true.
                                            if (lStatus == 0)
                                            {
                                                // WinVerifyTrust writes the new state handle into
                                                // the unmanaged copy, so the structure must be read
                                                // back before that handle can be used.
                                                data = (CAPI.WINTRUST_DATA)Marshal.PtrToStructure(ptrData, typeof(CAPI.WINTRUST_DATA));
                                                IntPtr ptrProvData = CAPI.WTHelperProvDataFromStateData(data.hWVTStateData);
                                                CAPI.CRYPT_PROVIDER_DATA provData = (CAPI.CRYPT_PROVIDER_DATA)Marshal.PtrToStructure(ptrProvData, typeof(CAPI.CRYPT_PROVIDER_DATA));

                                                // csSigners counts the signers in this pass's
                                                // provider data, and each certificate is read while
                                                // the state is still open.
                                                for (Int32 idxSigner = 0; idxSigner < provData.csSigners; idxSigner++)
                                                {
                                                    string algo = "";
                                                    using (X509Certificate2 certificate = GetSignerCertificate(ptrProvData, idxSigner, ref algo))
                                                    {
                                                        // SimpleName with false takes the name from the
                                                        // certificate's subject rather than its issuer.
                                                        string publisherName = certificate.GetNameInfo(X509NameType.SimpleName, false);
                                                        // In lookup mode every signer read overwrites
                                                        // publisher, so with several signers or signatures
                                                        // the last one wins, and the call succeeds once any
                                                        // name has been read.
                                                        if (getPublisher)
                                                        {
                                                            publisher = publisherName;
                                                            returnValue = true;
                                                        }
                                                        else if (PublisherMatches(publisherName, publisher))
                                                        {
                                                            Logging.HpLogger.Log.Verbose("Certificate common name matched with " + publisherName);
                                                            returnValue = true;
                                                        }
                                                        else
                                                        {
                                                            Logging.HpLogger.Log.Verbose($"Certificate common name is {publisherName}. And it has not any match with {publisher}");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // Closes the state created by this pass's verify call,
                                            // even when the pass failed, so its handle is read back
                                            // here as well.
                                            data = (CAPI.WINTRUST_DATA)Marshal.PtrToStructure(ptrData, typeof(CAPI.WINTRUST_DATA));
                                            data.dwStateAction = WTD_STATEACTION_CLOSE;
                                            Marshal.StructureToPtr(data, ptrData, true);
                                            CAPI.WinVerifyTrust(hWnd, ptrGuidAction, ptrData);
                                        }
                                    }
                                }
                                else
                                {
                                    // The file was not signed with Authenticode signature or the signature was invalid. 
                                    // Get the file handle with read permission 
                                    ptrFileHandle = CAPI.CreateFile(fileName, CAPI.GENERIC_READ, CAPI.FILE_SHARE_READ, IntPtr.Zero, CAPI.OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);

                                    // dwCount first receives the required hash size from a call
                                    // with no buffer, then the second call fills a buffer of
                                    // exactly that size.
                                    UInt32 dwCount = 0;

                                    // Calculate the size of the byte array needed to hold the file hash. 
                                    if (CAPI.CryptCATAdminCalcHashFromFileHandle(ptrFileHandle, out dwCount, null, 0))
                                    {
                                        Byte[] rgbHash = new Byte[dwCount];

                                        // Calculate the hash of the file. 
                                        if (CAPI.CryptCATAdminCalcHashFromFileHandle(ptrFileHandle, out dwCount, rgbHash, 0))
                                        {
                                            // Get a pointer to additional catalog information
                                            if (CAPI.CryptCATAdminAcquireContext(out ptrCatalogContext, out DRIVER_ACTION_VERIFY, 0))
                                            {
                                                // Compare the file's hash with the hash in the catalog file.
                                                ptrCatalogInfoContext = CAPI.CryptCATAdminEnumCatalogFromHash(ptrCatalogContext, rgbHash, dwCount, 0, IntPtr.Zero);

                                                // If CatAdminEnumCatalogFromHash returns non-NULL, the file's hash was found in a catalog.
                                                // Validate the the file using its hash.
                                                if (ptrCatalogInfoContext != IntPtr.Zero)
                                                {
                                                    // Only the first catalog found for the hash is
                                                    // checked, because the enumeration starts with no
                                                    // previous catalog and is never continued.
                                                    CAPI.CATALOG_INFO catalogInfo = new CAPI.CATALOG_INFO();

                                                    // Retrieve the file name of the catalog that 
                                                    // the caller-specified file hash is a member of.
                                                    if (CAPI.CryptCATCatalogInfoFromContext(ptrCatalogInfoContext, out catalogInfo, 0))
                                                    {
                                                        // The member tag is the file hash turned into text
                                                        // by ByteHelper.ByteArrayToString and names the
                                                        // file's entry within the catalog.
                                                        string memberTag = ByteHelper.ByteArrayToString(rgbHash);
                                                        // The hash bytes are copied to unmanaged memory for
                                                        // pbCalculatedFileHash, with cbCalculatedFileHash
                                                        // taken from dwCount, so WinVerifyTrust can reuse
                                                        // the hash already computed.
                                                        ptrByteHash = Marshal.AllocHGlobal(rgbHash.Length);
                                                        Marshal.Copy(rgbHash, 0, ptrByteHash, rgbHash.Length);

                                                        CAPI.WINTRUST_CATALOG_INFO catInfo = new CAPI.WINTRUST_CATALOG_INFO();
                                                        catInfo.cbStruct = Marshal.SizeOf(typeof(CAPI.WINTRUST_CATALOG_INFO));
                                                        catInfo.dwCatalogVersion = 0;
                                                        // These three strings are separate unmanaged blocks
                                                        // that only the catalog finally below frees; the
                                                        // outermost finally does not track them.
                                                        catInfo.pcwszCatalogFilePath = Marshal.StringToHGlobalAuto(catalogInfo.wszCatalogFile);
                                                        catInfo.pcwszMemberFilePath = Marshal.StringToHGlobalAuto(fileName);
                                                        catInfo.pcwszMemberTag = Marshal.StringToHGlobalAuto(memberTag);
                                                        catInfo.hMemberFile = IntPtr.Zero;
                                                        catInfo.cbCalculatedFileHash = dwCount;
                                                        catInfo.pbCalculatedFileHash = ptrByteHash;

                                                        ptrCatalogInfo = Marshal.AllocHGlobal(catInfo.cbStruct);
                                                        Marshal.StructureToPtr(catInfo, ptrCatalogInfo, true);

                                                        //Use VerifyTrust to validate the cert in a catalog
                                                        CAPI.WINTRUST_DATA catalogData = new CAPI.WINTRUST_DATA();
                                                        catalogData.cbStruct = Marshal.SizeOf(typeof(CAPI.WINTRUST_DATA));
                                                        catalogData.pPolicyCallbackData = IntPtr.Zero;
                                                        catalogData.pSIPClientData = IntPtr.Zero;
                                                        catalogData.dwUIChoice = WTD_UI_NONE;
                                                        catalogData.fdwRevocationChecks = WTD_REVOKE_NONE;
                                                        // The CATALOG choice makes pFile point at the
                                                        // WINTRUST_CATALOG_INFO instead of a file info, and
                                                        // VERIFY keeps state so the finally below can close
                                                        // it.
                                                        catalogData.dwUnionChoice = WTD_CHOICE_CATALOG;
                                                        catalogData.pFile = ptrCatalogInfo;
                                                        catalogData.dwStateAction = WTD_STATEACTION_VERIFY;
                                                        catalogData.hWVTStateData = IntPtr.Zero;
                                                        catalogData.pwszURLReference = IntPtr.Zero;
                                                        // Unlike the embedded request, no provider flags and
                                                        // no signature settings are set here.
                                                        catalogData.dwProvFlags = 0;
                                                        catalogData.dwUIContext = 0;

                                                        ptrCatalogData = Marshal.AllocHGlobal(catalogData.cbStruct);
                                                        Marshal.StructureToPtr(catalogData, ptrCatalogData, true);
                                                        // A null window handle is used here instead of the
                                                        // hWnd field; dwUIChoice still disables any UI.
                                                        lStatus = CAPI.WinVerifyTrust(IntPtr.Zero, ptrGuidAction, ptrCatalogData);
                                                        try
                                                        {
                                                            if (lStatus == 0)
                                                            {
                                                                // When a pattern was given, the catalog file's own
                                                                // signature is read through a recursive call in
                                                                // lookup mode, and its signer is matched against the
                                                                // pattern. The recursive call overwrites expectedPublisher
                                                                // with that signer's name.
                                                                if (expectedPublisher != String.Empty)
                                                                {
                                                                    // Example: with pattern Signer A and a catalog file
                                                                    // signed by Signer A, this returns true, and the log
                                                                    // line shows the catalog signer's name now held in
                                                                    // expectedPublisher.
                                                                    if (Validate(catalogInfo.wszCatalogFile, out expectedPublisher, true, publisher) && PublisherMatches(expectedPublisher, publisher))
                                                                    {
                                                                        Logging.HpLogger.Log.Verbose("The file is signed by the catalog and the publisher matched with " + expectedPublisher);
                                                                        returnValue = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Also reached when the recursive call cannot read
                                                                        // the catalog file's signer at all.
                                                                        Logging.HpLogger.Log.Verbose("The file is signed by the catalog, but the expected signature has a publisher definition");
                                                                        returnValue = false;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // In lookup mode the publisher is the catalog
                                                                    // file's own signer, read the same way.
                                                                    Logging.HpLogger.Log.Verbose("The file is signed by the catalog");
                                                                    // Outside lookup mode with an empty pattern, a valid
                                                                    // catalog entry alone gives true with no signer
                                                                    // check; in lookup mode the result is that of the
                                                                    // recursive call.
                                                                    returnValue = !getPublisher || Validate(catalogInfo.wszCatalogFile, out publisher, true, expectedPublisher);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The file was not signed or had a signature that was not valid. 
                                                                Logging.HpLogger.Log.Verbose("The assembly does not exist or it does not has signature");
                                                                returnValue = false;
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            // Call WinVerifyTrust to close and free the state data
                                                            // that the catalog verify call stored.
                                                            catalogData = (CAPI.WINTRUST_DATA)Marshal.PtrToStructure(ptrCatalogData, typeof(CAPI.WINTRUST_DATA));
                                                            catalogData.dwStateAction = WTD_STATEACTION_CLOSE;
                                                            Marshal.StructureToPtr(catalogData, ptrCatalogData, true);
                                                            lStatus = CAPI.WinVerifyTrust(IntPtr.Zero, ptrGuidAction, ptrCatalogData);

                                                            // Each string, buffer and context is released here
                                                            // and its pointer zeroed, so the outermost finally,
                                                            // which checks for non-zero, skips them.
                                                            Marshal.FreeHGlobal(catInfo.pcwszCatalogFilePath);
                                                            Marshal.FreeHGlobal(catInfo.pcwszMemberFilePath);
                                                            Marshal.FreeHGlobal(catInfo.pcwszMemberTag);

                                                            Marshal.FreeHGlobal(ptrCatalogData);
                                                            ptrCatalogData = IntPtr.Zero;

                                                            // Free allocated memory before exiting the routine
                                                            Marshal.FreeHGlobal(ptrCatalogInfo);
                                                            ptrCatalogInfo = IntPtr.Zero;

                                                            Marshal.FreeHGlobal(ptrByteHash);
                                                            ptrByteHash = IntPtr.Zero;

                                                            // Free the catalog information
                                                            CAPI.CryptCATAdminReleaseCatalogContext(ptrCatalogContext, ptrCatalogInfoContext, 0);
                                                            ptrCatalogInfoContext = IntPtr.Zero;


                                                            // The catalog info context has already been released
                                                            // above, because it was obtained through this admin
                                                            // context.
                                                            CAPI.CryptCATAdminReleaseContext(ptrCatalogContext, 0);
                                                            ptrCatalogContext = IntPtr.Zero;

                                                            CAPI.CloseHandle(ptrFileHandle);
                                                            ptrFileHandle = IntPtr.Zero;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The catalog info context is still released on this
                                                        // branch, together with the admin context; the
                                                        // release results are only logged.
                                                        Logging.HpLogger.Log.Verbose("Could not retrieve CATALOG_INFO structure");
                                                        returnValue = false;

                                                        CAPI.CloseHandle(ptrFileHandle);
                                                        ptrFileHandle = IntPtr.Zero;

                                                        bool handleClosed = CAPI.CryptCATAdminReleaseCatalogContext(ptrCatalogContext, ptrCatalogInfoContext, 0);
                                                        ptrCatalogInfoContext = IntPtr.Zero;
                                                        Logging.HpLogger.Log.Verbose($"Catalog context handle closed={handleClosed}");

                                                        handleClosed = CAPI.CryptCATAdminReleaseContext(ptrCatalogContext, 0);
                                                        ptrCatalogContext = IntPtr.Zero;
                                                        Logging.HpLogger.Log.Verbose($"Catalog handle closed={handleClosed}");
                                                    }
                                                }

                                                else
                                                {
                                                    // No catalog holds this hash; only the file handle
                                                    // is closed here, and the outermost finally releases
                                                    // the admin context because ptrCatalogContext is
                                                    // still non-zero.
                                                    Logging.HpLogger.Log.Verbose("Could not find the file's catalog");
                                                    returnValue = false;

                                                    CAPI.CloseHandle(ptrFileHandle);
                                                    ptrFileHandle = IntPtr.Zero;
                                                }
                                            }
                                            else
                                            {
                                                // The admin context could not be acquired, so the
                                                // file handle is the only thing to close.
                                                Logging.HpLogger.Log.Verbose("Could not load catalog handle of the file");
                                                returnValue = false;

                                                CAPI.CloseHandle(ptrFileHandle);
                                                ptrFileHandle = IntPtr.Zero;
                                            }
                                        }
                                        else
                                        {
                                            Logging.HpLogger.Log.Verbose("Could not calculate the hash");
                                            returnValue = false;

                                            CAPI.CloseHandle(ptrFileHandle);
                                            ptrFileHandle = IntPtr.Zero;
                                        }
                                    }
                                    else
                                    {
                                        Logging.HpLogger.Log.Verbose("Could not calculate the size of the hash");
                                        returnValue = false;

                                        CAPI.CloseHandle(ptrFileHandle);
                                        ptrFileHandle = IntPtr.Zero;
                                    }
                                }
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(ptrData);
                                ptrData = IntPtr.Zero;
                            }
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(ptrGuidAction);
                            ptrGuidAction = IntPtr.Zero;
                        }
                    }
                    finally
                    {
                        if (ptrSignatureSettings != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(ptrSignatureSettings);
                            ptrSignatureSettings = IntPtr.Zero;
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(ptrFileInfo);
                    ptrFileInfo = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                // Any exception in marshalling or in a native call is logged and reported as
                // false; in lookup mode publisher keeps whatever value it had reached.
                returnValue = false;
                Logging.HpLogger.Log.Exception(ex, "HEP Exception");
            }
            finally
            {
                // Releases whatever an exception left allocated; every resource is tested for
                // non-zero because the normal paths zero their pointers after releasing them.
                if (ptrFile != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrFile);
                }
                if (ptrFileInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrFileInfo);
                }
                if (ptrSignatureSettings != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrSignatureSettings);
                }
                if (ptrGuidAction != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrGuidAction);
                }
                if (ptrFileHandle != IntPtr.Zero)
                {
                    CAPI.CloseHandle(ptrFileHandle);
                }
                // The catalog info context is released before the admin context it came from.
                if (ptrCatalogInfoContext != IntPtr.Zero)
                {
                    CAPI.CryptCATAdminReleaseCatalogContext(ptrCatalogContext, ptrCatalogInfoContext, 0);
                }
                if (ptrCatalogContext != IntPtr.Zero)
                {
                    CAPI.CryptCATAdminReleaseContext(ptrCatalogContext, 0);
                }
                if (ptrCatalogData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrCatalogData);
                }
                if (ptrCatalogInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrCatalogInfo);
                }
                if (ptrByteHash != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrByteHash);
                }
                if (ptrFileHandle != IntPtr.Zero)
                {
                    CAPI.CloseHandle(ptrFileHandle);
                }
                if (ptrData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrData);
                }
            }
            // The result comes from the embedded-signature passes when the first check succeeded,
            // and from the catalog branch otherwise.
            Logging.HpLogger.Log.TraceOut();
            return returnValue;
        }
    }
}
