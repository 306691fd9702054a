/*
 * A menu item that runs its action through OptionsCommand and blocks the inherited Command.
 */
namespace IXVEVO.SecurityDashboard.Host.UI;

using System;
using System.Windows.Input;
using MahApps.Metro.Controls;

public sealed class OptionsMenuItem : MenuItem
{
    public ICommand? OptionsCommand
    {
        get;
        set;
    }


    /// <summary>
    /// Hiding with new applies only through this type, so access via a base type still reaches the
    /// inherited Command.
    /// </summary>
    [Obsolete("Use OptionsCommand for OptionsMenuListboxItem Only")]
    public new ICommand? Command
    {
        get =>
            throw new InvalidOperationException("Use OptionsCommand for OptionsMenuListboxItem Only");
        set =>
            throw new InvalidOperationException("Use OptionsCommand for OptionsMenuListboxItem Only");
    }
}
