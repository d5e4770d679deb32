/*
 * Reads and writes multi-interface settings through BWCServiceController and hands out a
 * routing-manager object that matches the routing type the service reports. The enabled and smart
 * redirection flags are plain forwards. RoutingType and MultiInterfaceRoutingObject query the
 * service every time they run and map its integer 1 or 2 onto Type1 or Type2. Nothing is cached
 * here, so the object a caller gets depends on the service state at the moment of the call.
 */
namespace ZaldeLio
{
    using MibeNo;
    using System;

    class MultiInterfaceManager : IMultiInterfaceManager
    {
        //--------------------------------------------------------------------------------
        public bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled)
        {
            bool bResult = BWCServiceController.GetMultiInterfaceEnabled(out bMultiInterfaceEnabled, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled)
        {
            bool bResult = BWCServiceController.SetMultiInterfaceEnabled(bMultiInterfaceEnabled, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled)
        {
            bool bResult = BWCServiceController.GetMultiInterfaceSmartRedirectionEnabled(out bMultiInterfaceSmartRedirectionEnabled, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled)
        {
            bool bResult = BWCServiceController.SetMultiInterfaceSmartRedirectionEnabled(bMultiInterfaceSmartRedirectionEnabled, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public MultiInterfaceRoutingManagerType RoutingType
        {
            get
            {
                // Type1 is the fallback. It is returned when the query fails and when the service
                // reports a value other than 1 or 2, for example 0 or 3.
                MultiInterfaceRoutingManagerType eMultiInterfaceRoutingManagerType = MultiInterfaceRoutingManagerType.Type1;

                int iMultiInterfaceRoutingManagerType = 0;
                if (BWCServiceController.GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType, true))
                {
                    switch(iMultiInterfaceRoutingManagerType)
                    {
                    case 1:
                        eMultiInterfaceRoutingManagerType = MultiInterfaceRoutingManagerType.Type1;
                        break;
                    case 2:
                        eMultiInterfaceRoutingManagerType = MultiInterfaceRoutingManagerType.Type2;
                        break;
                    }
                }

                return eMultiInterfaceRoutingManagerType;
            }
        }
        //--------------------------------------------------------------------------------
        public T MultiInterfaceRoutingObject<T>()
        {
            // default(T) is null for the interface types this method accepts. It is returned when
            // the routing type query fails or yields a value other than 1 or 2.
            T returnT = default(T);

            int iMultiInterfaceRoutingManagerType = 0;
            if (BWCServiceController.GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType, true))
            {
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case 1:
                        // The requested type must be exactly the interface for the reported
                        // routing type. Asking for the other interface, the concrete class or
                        // object throws ArgumentException. For example, if the service reports 2,
                        // MultiInterfaceRoutingObject<IMultiInterfaceRoutingManagerType1>()
                        // throws.
                        if (typeof(T) == typeof(IMultiInterfaceRoutingManagerType1))
                        {
                            // The cast goes through object because C# allows no direct conversion
                            // from a concrete class to an unconstrained type parameter.
                            returnT = (T)(object)new MultiInterfaceRoutingManagerType1();
                        }
                        else
                        {
                            throw new ArgumentException();
                        }
                        break;
                    case 2:
                        if (typeof(T) == typeof(IMultiInterfaceRoutingManagerType2))
                        {
                            // A new instance is created on every call. The class holds no fields,
                            // so separate instances behave the same.
                            returnT = (T)(object)new MultiInterfaceRoutingManagerType2();
                        }
                        else
                        {
                            throw new ArgumentException();
                        }
                        break;
                }
            }

            return returnT;
        }
        //--------------------------------------------------------------------------------
    }
}
