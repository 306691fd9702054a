/*
 * Builds bulleted text that names each assembly reported as unloaded, with ".honeycomb" removed
 * from each name. The parameterless constructor gives fixed sample lines and throws unless Stylet
 * reports design mode.
 */
using System;
using IXVEVO.SecurityDashboard.Host.Services;
using Stylet;
using static System.Environment;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;

public sealed class ModulesUnloadedDetailsViewModel
{
    private static readonly string _honeycombSuffix = ".honeycomb";

    public string Body { get; } = string.Empty;

    public ModulesUnloadedDetailsViewModel()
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

    public ModulesUnloadedDetailsViewModel(IUnloadedAssemblies unloadedAssemblies)
    {
        foreach (var assembly in unloadedAssemblies.UnloadedAssemblies)
        {
            // Each pass appends one bullet and a newline; for example, "Foo.honeycomb" gives "●
            // Foo" and then a line break.
            Body += $"● {assembly.Assembly.GetName().Name.Replace(_honeycombSuffix, string.Empty)}{NewLine}";
        }

        // Removes the newline left after the last entry. With no assemblies, Body stays empty.
        Body = Body.TrimEnd();
    }
}
