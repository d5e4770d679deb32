/*
 * Carries out queued pause tasks. It sends the application name argument, which the agent filled
 * with the library's own spelling, to the wrapper's PauseLearning. A non-zero result is logged and
 * returned, but the agent's worker loop does not use it.
 */
using Torritix.Obviria.Logger;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    // Task Strategy for Pause Learning
    public class PauseLearningTaskStrategy : IDynamicLearningTaskStrategy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PauseLearningTaskStrategy));

        [ExcludeFromCodeCoverage]
        public PauseLearningTaskStrategy()
        {
        }

        public int DoLearningTask(DynamicLearningTask t, IDynamicLearningWrapper dynamicLearningWrapper)
        {
            var applicationName = t.Arguments[DynamicLearningArgumentType.ApplicationName];

            var hr = dynamicLearningWrapper.PauseLearning(applicationName);
            if (hr != 0) // 0 is success
            {
                _Logger.Error($"{nameof(DoLearningTask)}: Failed to pause learning {applicationName} with errCode: {hr}");
            }

            return hr;
        }
    }
}
