/*
 * Named settings values that a configuration can enable or disable.
 */
namespace LorveVan
{
  public enum ConfigPolicy
  {
    HeadlessMode,
    SkipProximity,
    TelemetryConsent,
    Voice,
    VoiceFast
  };
}
