/*
 * Forwards category listing, updating and clearing to the matching static methods on
 * BWCServiceController, passing true as the last argument and returning their results; it keeps no
 * state.
 */
namespace ZaldeLio
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    internal class CategoriesManager : ICategoriesManager
    {
        public bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo)
        {
            return BWCServiceController.GetCategoryList(out listCategoryInfo, true);
        }
        public bool UpdateCategory(ICategoryInfo categoryInfo)
        {
            return BWCServiceController.UpdateCategory(categoryInfo, true);
        }
        public bool ClearCategories()
        {
            return BWCServiceController.ClearCategories(true);
        }
    }
}
