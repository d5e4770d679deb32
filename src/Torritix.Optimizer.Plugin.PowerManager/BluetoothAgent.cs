using Torritix.Obviria.Logger;
using System;

namespace RalveZa.Plugin.PowerManager
{
    /// <summary>
    /// The Bluetooth setting: on while an adapter is enabled and its radio on.
    /// </summary>
    internal sealed class BluetoothAgent
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BluetoothAgent));

        private readonly Power.Bluetooth _Bluetooth;

        public BluetoothAgent() : this(new Power.Bluetooth())
        {
        }

        public BluetoothAgent(Power.Bluetooth bluetooth)
        {
            _Bluetooth = bluetooth;
        }

        public object GetState()
        {
            if (!_Bluetooth.GetState(out bool adapterEnabled, out bool radioOn))
            {
                throw new InvalidOperationException("Unable to read the Bluetooth state");
            }

            return adapterEnabled && radioOn;
        }

        /// <summary>
        /// Turning on enables the adapter (when disabled) and its radio; turning off switches the radio off and
        /// disables the adapter.
        /// </summary>
        public void SetState(bool on)
        {
            bool done;
            if (on)
            {
                done = (_Bluetooth.GetState(out bool adapterEnabled, out _) && adapterEnabled || _Bluetooth.Enable())
                    && _Bluetooth.SetState(true);
            }
            else
            {
                done = _Bluetooth.SetState(false) && _Bluetooth.Disable();
            }

            if (!done)
            {
                _Logger.Error("SetState: Unable to turn Bluetooth " + (on ? "on" : "off"));
                throw new InvalidOperationException("Unable to turn Bluetooth " + (on ? "on" : "off"));
            }
        }
    }
}
