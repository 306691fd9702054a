/*
 * Exposes the effective default culture and the effective localized culture.
 */
using System.Globalization;

namespace IXVEVO.SecurityDashboard.Sdk.Configuration;

public interface ILocalizationSettings
{
    CultureInfo EffectiveDefaultCulture { get; }
    CultureInfo EffectiveLocalizedCulture { get; }
}
