using RalveZa.Plugin.AppPerformance.ProfileManagement;

namespace RalveZa.Plugin.AppPerformance.PerformanceScore
{
    /// <summary>
    /// Score calculating interface
    /// </summary>
    public interface IScoreCalculator
    {
        /// <summary>
        /// Performs the dummy workload calculations to produce performance scores.  
        /// Times how long it takes to perform many computationally intensive tasks while priority is State.HIGH
        /// This logic is based on "BenchMark.exe test tags and test logic definition_v5.xlsx"
        /// Calculation: (Benchmark 1 time / 1100)*1000 + Benchmark2 time
        /// </summary>
        /// <param name="metadata">Profile metadata for the profile being tested and the timestamp</param>
        /// <param name="isBeforeScore">Flag indicating BeforeScore or AfterScore</param>
        /// <returns>Boolean result as to whether score calculation succeeded</returns>
        bool Calculate(ProfileMetadata metadata, bool isBeforeScore);

        /// <summary>
        /// Calculates the percent scores for the benchmarks
        /// </summary>
        /// <param name="beforeScore">The before score for a benchmark</param>
        /// <param name="afterScore">The after score for a benchmark</param>
        /// <returns>The percentage difference between the before and after score.  This is returned as a 
        /// double for better precision</returns>
        double CalculatePercentScore(int beforeScore, int afterScore);

        /// <summary>
        /// Whether we are calculating the score
        /// </summary>
        /// <returns>Whether we are calculating</returns>
        bool IsScoreCalculating();
    }
}
