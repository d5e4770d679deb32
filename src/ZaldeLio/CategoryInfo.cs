namespace ZaldeLio
{
    /// <summary>
    /// Class to hold the data about a category 
    /// </summary>
    /// <remarks>Use the class in rules</remarks>
    /// <remarks>Use the class in interface ICategoriesManager</remarks>
    internal class CategoryInfo : ICategoryInfo
    {
        /// <summary>
        /// The display name of the category
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Indicates if the category is hidden
        /// </summary>
        /// <remarks>Hidden categories are not displayed in services</remarks>
        public bool Hidden { get; set; }

        /// <summary>
        /// Indicates if the category is pinned
        /// </summary>
        /// <remarks>Pinned catagories are displayed at the top of the category list in services</remarks>
        public bool Pinned { get; set; }

        /// <summary>
        /// The priority of the category
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Constructs a CategoryInfo
        /// </summary>
        /// <param name="strName">The display name of the category</param>
        /// <param name="bHidden">Indicates if the category is hidden</param>
        /// <param name="bPinned">Indicates if the category is pinned</param>
        /// <param name="iPriority">The priority of the category</param>
        internal CategoryInfo(string strName, bool bHidden, bool bPinned, int iPriority)
        {
            // No validation is done: a null or empty name and any priority are stored as given.
            Name = strName;
            Hidden = bHidden;
            Pinned = bPinned;
            // Priority is -1 whenever one of the shorter constructors is used.
            Priority = iPriority;
        }

        /// <summary>
        /// Constructs a CategoryInfo
        /// </summary>
        /// <param name="strName">The display name of the category</param>
        /// <param name="bHidden">Indicates if the category is hidden</param>
        /// <param name="bPinned">Indicates if the category is pinned</param>
        internal CategoryInfo(string strName, bool bHidden, bool bPinned)
            : this(strName, bHidden, bPinned, -1)
        { }

        /// <summary>
        /// Constructs a CategoryInfo
        /// </summary>
        /// <param name="strName">The display name of the category</param>
        internal CategoryInfo(string strName)
            : this(strName, false, false)
        { }

        /// <summary>
        /// Constructs a CategoryInfo as a copy of another
        /// </summary>
        /// <param name="rhs">The CategoryInfo to copy</param>
        internal CategoryInfo(CategoryInfo rhs)
        {
            // Field-by-field copy. A null rhs throws NullReferenceException. Name shares the same
            // string reference, which is safe to share because strings are immutable.
            Name = rhs.Name;
            Hidden = rhs.Hidden;
            Pinned = rhs.Pinned;
            Priority = rhs.Priority;
        }
    }
}
