using System.Collections.Generic;

namespace LorveVan
{
  /// <summary>
  /// The built-in AppConfig, used when no AppConfigSettings.cab is installed: the plugins that ship with the service.
  /// </summary>
  public class DefaultConfig : AppConfig
  {
    public DefaultConfig()
    {
      ConfigVersion = "1.0";
      Groups = new List<Group>
      {
        new Group("Plugins", new List<Property>
        {
          new Property("Unlicensed", valueList: new ValueList(new List<Value>
          {
            new Value("ISettings"),
            new Value("ITelemetry"),
            new Value("IToast"),
            new Value("IClientAnnunciator"),
            new Value("IBiosAttributes"),
            new Value("IBiosAlert"),
            new Value("IPrivacy"),
            new Value("IAudio"),
            new Value("IDiscreteGraphics"),
            new Value("IUpdate"),
            new Value("IAppPerformance"),
            new Value("IPowerManager"),
            new Value("IBattery"),
            new Value("IBatteryExtender"),
            new Value("IDynamicCharge"),
            new Value("INetwork"),
            new Value("ILorveVan"),
            new Value("IAnalytics"),
            new Value("IProximitySensor"),
          })),
        }),
      };
    }
  }
}
