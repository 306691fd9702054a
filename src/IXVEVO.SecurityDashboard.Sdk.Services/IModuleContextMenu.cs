using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>Lets a module add, change and remove its items in the tray icon's menu.</summary>
public interface IModuleContextMenu
{
    /// <summary>
    /// Adds the item, or replaces the module's item with the same id. Without a click handler the
    /// item opens the module's settings.
    /// </summary>
    void AddOrUpdateItem(SdkIdentifier sdkIdentifier, string itemId, string label, EventHandler? onClicked = null, bool requiresUac = false, uint relativeOrder = 0);

    void RemoveItem(SdkIdentifier sdkIdentifier, string itemId);
}
