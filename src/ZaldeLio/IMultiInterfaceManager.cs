namespace ZaldeLio
{
   /// <summary>
   /// Type1 is member zero and therefore the enum's default value.
   /// </summary>
   public enum MultiInterfaceRoutingManagerType
   {
      Type1,
      Type2
   }

   public interface IMultiInterfaceManager
   {
      //gets the enabled state
      bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled);
      //sets the enabled state
      bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled);
      //gets the enabled state
      bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled);
      //sets the enabled state
      bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled);

      MultiInterfaceRoutingManagerType RoutingType { get; }

      /// <summary>
      /// T is chosen by the caller alone; nothing in the signature ties it to RoutingType.
      /// </summary>
      T MultiInterfaceRoutingObject<T>();
   }
}
