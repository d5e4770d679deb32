/*
 * Carries out queued start tasks. It reads the three string arguments the agent stored and calls
 * the wrapper's StartLearning; a non-zero result is logged and returned.
 */
using Torritix.Obviria.Logger;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    // Task Strategy for Start Learning
    public class StartLearningTaskStrategy : IDynamicLearningTaskStrategy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(StartLearningTaskStrategy));

        [ExcludeFromCodeCoverage]
        public StartLearningTaskStrategy()
        {
        }

        public int DoLearningTask(DynamicLearningTask t, IDynamicLearningWrapper dynamicLearningWrapper)
        {
            // An unparsable priority leaves 0, and Math.Max below raises it, so "0", "-3" or "abc"
            // all become 1 while "5" stays 5.
            int.TryParse(t.Arguments[DynamicLearningArgumentType.Priority], out int priority);
            var applicationName = t.Arguments[DynamicLearningArgumentType.ApplicationName];

            var hr = dynamicLearningWrapper.StartLearning(applicationName, t.Arguments[DynamicLearningArgumentType.ProcessName],
                Math.Max(priority, 1));
            if (hr != 0) // 0 is success
            {
                _Logger.Error($"{nameof(DoLearningTask)}: Failed to start learning {applicationName} with errCode: {hr}");
            }

            return hr;
        }
    }
}
