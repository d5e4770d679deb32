using System;

namespace RalveZa.Contract.PowerManager
{
    /// <summary>
    /// IPowerManager contract interface
    /// </summary>
    public interface IPowerManager : IContract
    {
        /// <summary>
        /// Gives you the Id of given Power plan
        /// Name of the plan.
        /// </summary>
        /// <param name="powerPlanName">The name of the Power Plan (e.g. High performance, Balanced).</param>
        /// <returns>The id of the given power plan. If power plan with the given name doesn't exists, then Guid.Empty.</returns>
        Guid GetPowerPlanGuidByName(string powerPlanName);
    }
}
