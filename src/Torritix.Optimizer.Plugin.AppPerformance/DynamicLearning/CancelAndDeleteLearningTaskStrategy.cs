/*
 * Deletes the learning stored for one application by handing the task's ApplicationName argument
 * to the wrapper's CancelAndDeleteLearning call. The wrapper's error code passes straight back to
 * the caller, and a nonzero code is also logged.
 */
namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    using Torritix.Obviria.Logger;

    /// <summary>
    /// CancelAndDeleteLearningTaskStrategy
    /// </summary>
    public class CancelAndDeleteLearningTaskStrategy : IDynamicLearningTaskStrategy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(CancelAndDeleteLearningTaskStrategy));

        /// <summary>
        /// CancelAndDeleteLearningTaskStrategy
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public CancelAndDeleteLearningTaskStrategy()
        {
        }

        /// <summary>
        /// DoLearningTask
        /// </summary>
        /// <param name="t">DynamicLearningTask</param>
        /// <param name="dynamicLearningWrapper">IDynamicLearning</param>
        /// <returns>errCode, 0 on success</returns>
        public int DoLearningTask(DynamicLearningTask t, IDynamicLearningWrapper dynamicLearningWrapper)
        {
            // The Dictionary indexer throws KeyNotFoundException when the task has no
            // ApplicationName argument, so the wrapper is never called in that case.
            var appName = t.Arguments[DynamicLearningArgumentType.ApplicationName];
            var errCode = dynamicLearningWrapper.CancelAndDeleteLearning(appName);
            if (errCode != 0)
            {
                _Logger.Error("{0}: Failed to delete learning {1} with errCode: {2}".FormatString(nameof(DoLearningTask), appName, errCode));
            }

            // A nonzero code is returned unchanged after logging; the caller decides whether to
            // retry.
            return errCode;
        }
    }
}
