using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

namespace IXVEVO.SecurityDashboard.Host.Services.Alerts
{
    /// <summary>
    /// The view model registered for each alert type; a later registration for a type replaces
    /// the earlier one.
    /// </summary>
    public sealed class AlertViewModelManager : IAlertViewModelManager
    {
        public IDictionary<Type, Type> AlertViewModels { get; } = new Dictionary<Type, Type>();

        public void RegisterAlertViewModel<TAlert, TViewModel>()
            where TAlert : IAlert
        {
            AlertViewModels[typeof(TAlert)] = typeof(TViewModel);
        }
    }
}
