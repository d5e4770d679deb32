/*
 * Extension methods on IAgent. The first resolves a contract name to a type through
 * ContractManager, then asks the agent for the plugin that implements it. The others store and
 * fetch the agent's EventManager and IScheduler through AgentEx. A getter returns null until the
 * matching setter has run on the same agent.
 */
using System;
using Torritix.Obviria.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Enterprise.Client.Framework.Notification;
using RalveZa.Contract;

namespace Torritix.Enterprise.Client.Framework.Extension
{
    public static class Torritix_Client_Framework_Agent_IAgent
    {
        /// <exception cref="ContractNotFoundException">Thrown when a Contract Not Found error condition occurs.</exception>
        /// <exception cref="InvalidContractNameException">Thrown when an Invalid Contract Name error condition occurs.</exception>
        public static IFrameworkPlugin FindPluginByContractName(this IAgent agent, string contractName, bool throwException)
        {
            // A null type means the name is not a known contract, which throws
            // InvalidContractNameException when throwException is set.
            Type contractType = ContractManager.GetContract(contractName);
            if (contractType != null)
            {
                IFrameworkPlugin plugin = agent.FindPluginByType(contractType);
                if (plugin != null)
                {
                    return plugin;
                }
                // The name is valid but no plugin implements it; with throwException false the
                // method falls through to return null.
                if (throwException)
                {
                    throw new ContractNotFoundException("\"" + contractName + "\" contract name is not found");
                }
            }
            else if (throwException)
            {
                throw new InvalidContractNameException("\"" + contractName + "\" contract name is not valid");
            }
            // Reached only when throwException is false and one of the two lookups failed.
            return null;
        }

        internal static void SetEventManager(this IAgent agent, EventManager eventManager)
        {
            new AgentEx(agent).SetProperty(AgentProperty.EventManager, eventManager);
        }

        internal static void SetScheduler(this IAgent agent, IScheduler scheduler)
        {
            new AgentEx(agent).SetProperty(AgentProperty.Scheduler, scheduler);
        }

        internal static EventManager GetEventManager(this IAgent agent)
        {
            return new AgentEx(agent).GetProperty<EventManager>(AgentProperty.EventManager);
        }

        internal static IScheduler GetScheduler(this IAgent agent)
        {
            return new AgentEx(agent).GetProperty<IScheduler>(AgentProperty.Scheduler);
        }
    }
}
