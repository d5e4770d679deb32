/*
 * Exposes one lazily created instance of IDdvComWrapper. Each method builds a fresh
 * DDVComInterface2 object, casts it to the interface that carries the requested call, and forwards
 * to it, so no COM object is kept between calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Torritix.DataVault.CollectorAPI;

namespace RalveZa.Plugin.Analytics
{
    [ExcludeFromCodeCoverage]
    internal class DdvComWrapper : IDdvComWrapper
    {
        public static IDdvComWrapper Instance { get { return _Instance.Value; } }

        private DdvComWrapper()
        {
        }

        public string GetInstallationFolder()
        {
            var ddvCom = new DDVComInterface2();
            return ddvCom.GetInstallationFolder();
        }

        public IDDVPeriodic2 GetPeriodicInstance()
        {
            var ddvCom = (IDDVRawPeriodicInterface2)new DDVComInterface2();
            return ddvCom.GetPeriodicInstance();
        }

        public void TurnOnPerformanceMode(string clientName)
        {
            var ddvCom = (IDDVConfig2)new DDVComInterface2();
            ddvCom.TurnOnPerformanceMode(clientName);
        }

        public void TurnOffPerformanceMode(string clientName)
        {
            var ddvCom = (IDDVConfig2)new DDVComInterface2();
            ddvCom.TurnOffPerformanceMode(clientName);
        }

        #region "Private Member Variables"
        /// <summary>
        /// Lazy in its default mode builds the instance once, thread-safely, on the first read of
        /// Instance, and the private constructor stops other code from creating more.
        /// </summary>
        private static readonly Lazy<IDdvComWrapper> _Instance = new Lazy<IDdvComWrapper>(() => new DdvComWrapper());
        #endregion
    }
}
