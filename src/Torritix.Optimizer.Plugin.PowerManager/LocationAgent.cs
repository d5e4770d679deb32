using System;

namespace RalveZa.Plugin.PowerManager
{
    /// <summary>
    /// The Location setting: "Enabled" while apps may use the location, else "Disabled".
    /// </summary>
    internal sealed class LocationAgent
    {
        private readonly Power.Location _Location = new Power.Location();

        public object GetState()
        {
            if (!_Location.GetCurrentState(out bool enabled))
            {
                throw new InvalidOperationException("Unable to read the location access state");
            }

            return enabled ? "Enabled" : "Disabled";
        }

        public void SetState(bool enabled)
        {
            if (!(enabled ? _Location.Enable() : _Location.Disable()))
            {
                throw new InvalidOperationException("Unable to change the location access state");
            }
        }
    }
}
