/*
 * Builds bulleted text that names each unsupported assembly, with ".honeycomb" removed from the
 * name. Below each name is an indented line that gives the localized reason from Strings. The
 * parameterless constructor supplies fixed sample text for the designer and throws when Stylet
 * does not report design mode.
 */
using System;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using Stylet;
using static System.Environment;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;

public sealed class ModulesUnsupportedDetailsViewModel
{
    private static readonly string _honeycombSuffix = ".honeycomb";

    public string Body { get; } = string.Empty;

    public ModulesUnsupportedDetailsViewModel()
    {
        if (!Execute.InDesignMode)
        {
            throw new InvalidOperationException(
                "This constructor must only be called while in design mode.");
        }

        Body = "● Module 1" +
               NewLine +
               "● Module 2" +
               NewLine +
               "● Module 3";
    }

    public ModulesUnsupportedDetailsViewModel(IUnsupportedAssemblies unsupportedAssemblies)
    {
        foreach (UnsupportedAssemblyInfo unsupportedAssembly in unsupportedAssemblies.UnsupportedAssemblies)
        {
            Body += $"● {unsupportedAssembly.Assembly.GetName().Name.Replace(_honeycombSuffix, string.Empty)}{NewLine}";

            // If the switch does not match the reason, this stays empty, and the entry still gets
            // a "  - " line with no text after it.
            var reasonText = string.Empty;
            switch (unsupportedAssembly.Reason)
            {
                case UnsupportedAssemblyInfo.UnsupportedReason.UnsupportedSDKVersion:
                    reasonText = Strings.UnsupportedReasonSDKVersion;
                    break;
                case UnsupportedAssemblyInfo.UnsupportedReason.UnprotectedModulePath:
                    reasonText = Strings.UnsupportedReasonUnprotected;
                    break;
            }

            // For example, "Bar.honeycomb" with the SDK-version reason gives "● Bar", a newline,
            // then "  - " followed by the SDK-version string and a newline.
            Body += $"  - {reasonText}{NewLine}";
        }

        // Removes the newline left after the last reason line. An empty list leaves Body empty.
        Body = Body.TrimEnd();
    }
}
