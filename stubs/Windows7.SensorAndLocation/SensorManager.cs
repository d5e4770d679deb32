// Part of the stand-in for Windows7.SensorAndLocation.dll (Microsoft's "Windows 7 Sensor and Location" interop library over the
// Windows Sensor API): the sensors of this machine are those of the sensor database, Sensors.xml beside this assembly
// (source: stubs/Windows7.SensorAndLocation/Sensors.xml), or the file that the environment variable SENSOR_DATABASE names.
// SensorManager: finds a sensor by its sensor ID; throws as the Sensor API does when there is none.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Windows7.Sensors
{
    public static class SensorManager
    {
        public static Sensor GetSensorByID(Guid sensorId)
        {
            string database = Environment.GetEnvironmentVariable("SENSOR_DATABASE");
            if (string.IsNullOrEmpty(database))
            {
                database = Path.Combine(Path.GetDirectoryName(typeof(SensorManager).Assembly.Location), "Sensors.xml");
            }

            XElement sensor = XDocument.Load(database).Root.Elements("Sensor").FirstOrDefault(element => Guid.Parse((string)element.Attribute("Id")) == sensorId);
            if (sensor == null)
            {
                throw new SensorPlatformException("Element not found. (HRESULT 0x80070490)");
            }

            return new Sensor(sensorId, (string)sensor.Attribute("FriendlyName"));
        }
    }
}
