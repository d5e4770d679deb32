/*
 * Implements ILB without fields: getters read state from REGISTRY and setters send each change
 * through PIPE_HELPER, turning a false result into an exception.
 */
using System;
using System.Net.NetworkInformation;

namespace ExpressConnectApi
{
    class LB : ILB
    {
        public LB()
        {
        }

        /// <summary>
        /// Unlike the other getters, it doesn't check MAIN.UnauthorizedPipeAccess first.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return REGISTRY.IsLBAvailable();
            }
        }
        public bool LBEnabled
        {
            get
            {
                // Checked before any registry read; the setters make no such check.
                if (MAIN.UnauthorizedPipeAccess)
                {
                    throw new Exception("Unauthorized");
                }

                return REGISTRY.IsLBEnabled();
            }
            set
            {
                // A false return is turned into an exception, so a failed write never passes
                // silently.
                if (!PIPE_HELPER.SetLBEnable(value))
                {
                    throw new Exception("E/S Service Failure");
                }
            }
        }

        public ulong LBWeightMode
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess)
                {
                    throw new Exception("Unauthorized");
                }

                return REGISTRY.GetLBWeightMode();
            }
            set
            {
                // The ulong goes to PIPE_HELPER unchanged; this setter applies no range check of
                // its own.
                if (!PIPE_HELPER.SetLBWeightMode(value))
                {
                    throw new Exception("E/S Service Failure");
                }
            }
        }
        public bool LBPaused
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess)
                {
                    throw new Exception("Unauthorized");
                }

                return REGISTRY.IsLBPaused();
            }
            set
            {
                if (!PIPE_HELPER.SetLBPaused(value))
                {
                    throw new Exception("E/S Service Failure");
                }
            }        
        }
    }
}
