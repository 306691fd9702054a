/*
 * Holds an alert's detail entries as string key/value pairs in Items, taken from the AlertBasic
 * passed to the constructor.
 */
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
	public class AlertDetailsViewModel
	{
        public Dictionary<string, string> Items { get; set; } = new Dictionary<string, string>();

		public AlertDetailsViewModel(AlertBasic alertBasic)
		{
            // The empty dictionary from the initializer is discarded, so Items holds whatever
            // Details holds, null included.
            Items = alertBasic.Details;
		}
	}

} // End of namespace
