// Part of the stand-in for Windows7.SensorAndLocation.dll (Microsoft's "Windows 7 Sensor and Location" interop library over the
// Windows Sensor API): the sensors of this machine are those of the sensor database, Sensors.xml beside this assembly
// (source: stubs/Windows7.SensorAndLocation/Sensors.xml), or the file that the environment variable SENSOR_DATABASE names.
// Sensor: one sensor, over its COM interface ISensor (which takes the event sink).
using System;

namespace Windows7.Sensors
{
    public class Sensor
    {
        private readonly ISensor _iSensor = new ISensor();

        internal Sensor(Guid sensorId, string friendlyName)
        {
            SensorID = sensorId;
            FriendlyName = friendlyName;
        }

        public Guid SensorID { get; }

        public string FriendlyName { get; }
    }
}
