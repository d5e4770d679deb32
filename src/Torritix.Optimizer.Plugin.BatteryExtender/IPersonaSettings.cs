/*
 * Defines the usage personas, with None as the no-selection value, and the contract that applies
 * power settings for one persona.
 */
namespace RalveZa.Plugin.BatteryExtender
{

    public enum Persona
    {
        DesktopReplacement,
        MarathonUser,
        HighPerformanceUser,
        CorridorWarrior,
        None
    }

    public interface IPersonaSettings
    {
        bool SetPersonaSettings(Persona persona);
        bool SetDesktopReplacement();
        bool SetCorridorWarrior();
        bool SetMarathonUser();
        bool SetHighPerformanceUser();
    }
}
