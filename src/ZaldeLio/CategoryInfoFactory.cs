namespace ZaldeLio
{
    /// <summary>
    /// Factory to create ICategoryInfo instances
    /// </summary>
    public class CategoryInfoFactory
    {
        /// <summary>
        /// Creates an ICategoryInfo
        /// </summary>
        /// <param name="strName">Name of the category</param>
        /// <returns>returns the created ICategoryInfo</returns>
        /// <remarks>Use the created ICategoryInfo when adding a new category</remarks>
        public static ICategoryInfo CreateCategoryInfo(string strName)
        {
            // The public way to build a category, since the constructors are internal. The result
            // is not hidden, not pinned, and has Priority -1.
            return new CategoryInfo(strName);
        }
    }
}
