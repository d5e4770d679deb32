// Part of the stand-in for Windows7.SensorAndLocation.dll (Microsoft's "Windows 7 Sensor and Location" interop library over the
// Windows Sensor API): the sensors of this machine are those of the sensor database, Sensors.xml beside this assembly
// (source: stubs/Windows7.SensorAndLocation/Sensors.xml), or the file that the environment variable SENSOR_DATABASE names.
// ISensor: the sensor's COM interface; SetEventSink(null) stops the sensor's events to this client.
namespace Windows7.Sensors
{
    public class ISensor
    {
        public object EventSink { get; private set; } = new object();

        public void SetEventSink(object pEvents)
        {
            EventSink = pEvents;
        }
    }
}
