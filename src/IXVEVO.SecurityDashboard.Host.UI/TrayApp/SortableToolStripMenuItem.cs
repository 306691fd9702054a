/*
 * A Windows Forms menu item that carries two unsigned order values alongside its normal menu
 * behavior.
 */
using IXVEVO.SecurityDashboard.Sdk.UI;
using System.Windows.Forms;

namespace IXVEVO.SecurityDashboard.Host.UI.TrayApp
{
    public sealed class SortableToolStripMenuItem : ToolStripMenuItem
    {
        public uint ModuleOrder { get; set; }

        public uint RelativeOrder { get; set; }
    }
}
