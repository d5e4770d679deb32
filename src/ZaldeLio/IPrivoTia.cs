using System;
using Microsoft.Win32;

namespace ZaldeLio
{
   /// <summary>
   /// One accessor per manager, all get-only, so callers cannot replace a manager through this
   /// interface.
   /// </summary>
   public interface IPrivoTia
   {
      //connection
      bool Initialize();
      /// <summary>
      /// Returns void, unlike Initialize, so a failing shutdown cannot be reported through the
      /// result.
      /// </summary>
      void Shutdown();
      bool ServiceConnected();
      bool ServiceVersionMismatch();

      //manages categories
      ICategoriesManager CategoriesManager
      {
         get;
      }

      //manages custom rules(process,domain,category)
      IRulesManager RulesManager
      {
         get;
      }

      //manages network interfaces (ethernet devices, wifi cards, wwan modems, agps devices, etc)
      INetworkManager NetworkManager
      {
         get;
      }

      //manages windows services
      IServiceManager ServiceManager
      {
         get;
      }

      //manages configuration files
      IConfigurationFileManager ConfigurationFileManager
      {
         get;
      }

      //manages service settings mirrored to the registry, contains settings across logoff/restart too
      IConfigurationManager ConfigurationManager
      {
         get;
      }

      //manages the killer settings default mirrored to the registry
      ISettingsManager SettingsManager
      {
         get;
      }

      //manages the multi-interface default mirrored to the registry
      IMultiInterfaceManager MultiInterfaceManager
      {
         get;
      }

      //manages the activity default mirrored to the registry
      IActivityManager ActivityManager
      {
         get;
      }

      //manages the group boost default local variables
      IGroupBoostManager GroupBoostManager
      {
         get;
      }

      IGlobalManager GlobalManager
      {
         get;
      }

      //gets the version
      bool GetVersion(out int iVersionMajor, out int iVersionMinor);

      //Subscribe to the service because its linked to a process and needs to be cleaned up and keep process alive to service
      event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;
   };
}
