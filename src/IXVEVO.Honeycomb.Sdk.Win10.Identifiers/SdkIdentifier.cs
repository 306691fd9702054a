/*
 * Holds an immutable identifier made of a Guid, an SdkSystem and a readable description. The
 * constructor trims the description, then checks it against a maximum length and an
 * allowed-character pattern, both looked up by system in two static tables.
 */
using System.Text.RegularExpressions;

using IXVEVO.Honeycomb.Sdk.Win10.Common;

namespace IXVEVO.Honeycomb.Sdk.Win10.Identifiers
{
    public class SdkIdentifier
    {
        #region Public Constructors
        #region SdkIdentifier(Id, System, Description)
        public SdkIdentifier(Guid id, SdkSystem system, string description)
        {
            // Trimming comes before both checks, so outer whitespace neither counts toward the
            // limit nor is stored; "  Main Host  " becomes "Main Host" (9 characters) and passes.
            description = description.Trim();
            // A blank or whitespace-only description trims to empty and fails the pattern, which
            // needs at least one character.
            if (description.Length > MaximumDescriptionLengthsBySdkSystem[system] || !DescriptionRegexesBySdkSystem[system].IsMatch(description))
            {
                ExceptionHelper.ThrowArgumentException("Invalid description.", nameof(description));
            }

            Id = id;
            System = system;
            Description = description;
        }
        #endregion
        #endregion

        #region Private Static Fields
        /// <summary>
        /// Both tables have an entry for every SdkSystem member; any other value makes the
        /// constructor's lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<SdkSystem, int> MaximumDescriptionLengthsBySdkSystem = new()
        {
            { SdkSystem.Host, 100 },
            { SdkSystem.Module, 100 },
            { SdkSystem.Presentation, 100 },
            { SdkSystem.ClientSecurityManager, 100 },
        };

        private static readonly Dictionary<SdkSystem, Regex> DescriptionRegexesBySdkSystem = new()
        {
            { SdkSystem.Host, new(@"^([\p{L}\d_\- ])+$", RegexOptions.Compiled | RegexOptions.IgnoreCase) },
            { SdkSystem.Module, new(@"^([\p{L}\d_\- ])+$", RegexOptions.Compiled | RegexOptions.IgnoreCase) },
            { SdkSystem.Presentation, new(@"^([\p{L}\d_\- ])+$", RegexOptions.Compiled | RegexOptions.IgnoreCase) },
            { SdkSystem.ClientSecurityManager, new(@"^([\p{L}\d_\- ])+$", RegexOptions.Compiled | RegexOptions.IgnoreCase) },
        };
        #endregion

        #region Public Properties
        #region Id
        public Guid Id { get; }
        #endregion

        #region System
        public SdkSystem System { get; }
        #endregion

        #region Description
        public string Description { get; }
        #endregion
        #endregion
    }
}
