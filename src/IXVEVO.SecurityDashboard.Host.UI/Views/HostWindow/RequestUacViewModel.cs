/*
 * Holds a bindable elevation-request flag; each RequestElevation call toggles it rather than
 * setting it, so every request raises a change notification.
 */
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class RequestUacViewModel : PropertyChangedBase
    {
        private bool _elevationRequested;

        public bool ElevationRequested
        {
            get => _elevationRequested;
            set => SetAndNotify(ref _elevationRequested, value);
        }

        public void RequestElevation()
        {
            ElevationRequested = !ElevationRequested;
        }
    }
}
