/*
 * Turns an identifier's system and description into lowercase strings for use as path components.
 */
using EnumsNET;

namespace IXVEVO.Honeycomb.Sdk.Win10.Identifiers
{
    public static class SdkIdentifierExtensions
    {
        #region SystemAsPathComponent
        public static string SystemAsPathComponent(this SdkIdentifier sdkIdentifier) => sdkIdentifier.System.AsString().ToLowerInvariant();
        #endregion

        #region DescriptionAsPathComponent
        /// <summary>
        /// Only spaces become hyphens: "Main Host" yields "main-host", while underscores pass
        /// through unchanged.
        /// </summary>
        public static string DescriptionAsPathComponent(this SdkIdentifier sdkIdentifier) => sdkIdentifier.Description.Replace(' ', '-').ToLowerInvariant();
        #endregion
    }
}
