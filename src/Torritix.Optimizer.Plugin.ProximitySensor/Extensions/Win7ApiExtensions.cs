/*
 * Reaches by reflection into the private _iSensor field of the Windows7.Sensors Sensor wrapper and
 * calls SetEventSink on it. This lets DisableEvents detach the event sink from the underlying
 * sensor interface.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Windows7.Sensors;

namespace RalveZa.Plugin.ProximitySensor.Extensions
{
    [ExcludeFromCodeCoverage]
    internal static class Win7ApiExtensions
    {
        private static readonly FieldInfo   _ISensorFieldInfo;
        private static readonly MethodInfo  _SetEventSinkMethodInfo;

        /// <summary>
        /// The reflection lookups run once, on first use of the class.
        /// </summary>
        static Win7ApiExtensions()
        {
            _ISensorFieldInfo = typeof(Sensor)
                                        .GetField("_iSensor", BindingFlags.Instance | BindingFlags.NonPublic);

            _SetEventSinkMethodInfo = _ISensorFieldInfo.FieldType
                                                       .GetMethod("SetEventSink");
        }

        /// <summary>
        /// Disable SYSTEM_STATE events
        /// </summary>
        /// <param name="sensor"></param>
        public static void DisableEvents(this Sensor sensor)
        {
            object o = _ISensorFieldInfo.GetValue(sensor);

            // A sensor whose interface field is null is skipped.
            if (o != null)
            {
                // new object[1] passes one null argument, which is the sink being set.
                _SetEventSinkMethodInfo.Invoke(o, new object[1]);
            }
        }
    }
}
