/*
 * Exposes an alert's detail key/value pairs as Items for an alert details view.
 */
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public class AlertDetailsBasicContentViewModel
    {
        public Dictionary<string, string> Items { get; set; } = new Dictionary<string, string>();

        public AlertDetailsBasicContentViewModel(AlertBasic alertBasic)
        {
            // Items shares the alert's own Details dictionary instead of copying it; a null
            // alertBasic throws here.
            Items = alertBasic.Details;
        }
    }
}
