/*
 * Hands all three optional arguments unchanged to a new ExpressConnect and returns it as
 * IExpressConnect.
 */
using System;

namespace ExpressConnectApi
{
    public class ExpressConnectFactory
    {
        public static IExpressConnect CreateExpressConnect(string t = "", string t2 = "", Func<string, string> f = null)
        {
            return new ExpressConnect(t, t2, f);
        }
    }
}
