/*
 * Describes a menu with upper MenuItem entries and lower OptionsMenuItem entries.
 */
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.UI
{
    public interface IMenu
    {
        IList<MenuItem> UpperItems { get; }

        IList<OptionsMenuItem> LowerItems { get; }
    }
}
