namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

/// <summary>Maps each alert type to the view model that shows its details.</summary>
public interface IAlertViewModelManager
{
    /// <summary>Alert type to view model type; matched on the exact alert type.</summary>
    IDictionary<Type, Type> AlertViewModels { get; }

    void RegisterAlertViewModel<TAlert, TViewModel>()
        where TAlert : IAlert;
}
