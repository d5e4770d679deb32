/*
 * Builds a Unity container in Configure and picks the FeatureListener to register from the
 * persisted ICSS setting. It then publishes the resolved HumanPresenceClient and
 * WindowsServiceManager as static properties. Configure must run before either property is read,
 * or they are null.
 */
using RalveZa.Plugin.ProximitySensor.Library;
using RalveZa.Plugin.ProximitySensor.Library.ICSSLibrary;
using RalveZa.Plugin.ProximitySensor.Library.IUASLibrary;
using RalveZa.Plugin.ProximitySensor.Settings;
using RalveZa.Plugin.ProximitySensor.ServiceManager;
using Unity;

namespace RalveZa.Plugin.ProximitySensor.Container
{
    public static class ProximitySensorConfiguration
    {
        public static dynamic HumanPresenceClient
        {
            get;
            private set;
        }

        public static WindowsServiceManager WindowsServiceManager
        {
            get;
            private set;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "<No valid fix>")]
        public static void Configure()
        {
            var unityContainer = new UnityContainer();

            if ((bool)PersistentSettings.IsICSSLibrary)
            {
                // The listener is registered under object, so Unity supplies it for any
                // constructor parameter typed object when it resolves the types below; only one of
                // the two listeners is registered per run.
                unityContainer.RegisterInstance<object>(new Library.ICSSLibrary.FeatureListener());
            }
            else
            {
                unityContainer.RegisterInstance<object>(new Library.IUASLibrary.FeatureListener());
            }
            // This manager is bound to the IntelContextService service whichever library was
            // chosen above.
            unityContainer.RegisterInstance<Torritix.Client.Framework.Helper.IWindowsServiceManager>(new Torritix.Client.Framework.Helper.WindowsServiceManager("IntelContextService"));
            // Resolution comes after the registrations so Unity can fill these types' constructor
            // parameters from them.
            HumanPresenceClient = unityContainer.Resolve<HumanPresenceClient>();
            WindowsServiceManager = unityContainer.Resolve<WindowsServiceManager>();
        }
    }
}
