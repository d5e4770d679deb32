/*
 * Pairs a category name with an integer priority; both stay settable after construction.
 */
namespace NetworkPlugin.External
{
    internal class BWCCategory
    {
        public BWCCategory(string cat, int pri)
        {
            Category = cat;
            Priority = pri;
        }

        public string Category { get; set; }
        public int Priority { get; set; }
    }
}
