/*
 * Carries out queued resume tasks. It sends the stored application name, in the library's
 * spelling, to the wrapper's ResumeLearning. A non-zero result code is logged and returned, though
 * the agent's worker loop ignores the return value.
 */
using Torritix.Obviria.Logger;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    // Task Strategy for Resume Learning
    public class ResumeLearningTaskStrategy : IDynamicLearningTaskStrategy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ResumeLearningTaskStrategy));

        [ExcludeFromCodeCoverage]
        public ResumeLearningTaskStrategy()
        {
        }

        public int DoLearningTask(DynamicLearningTask t, IDynamicLearningWrapper dynamicLearningWrapper)
        {
            var applicationName = t.Arguments[DynamicLearningArgumentType.ApplicationName];

            var hr = dynamicLearningWrapper.ResumeLearning(applicationName);
            if (hr != 0) // 0 is success
            {
                _Logger.Error($"{nameof(DoLearningTask)}: Failed to resume learning {applicationName} with errCode: {hr}");
            }

            return hr;
        }

    }
}
