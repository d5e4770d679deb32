/*
 * Reads, updates and clears ICategoryInfo entries, reporting success as a bool.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
   public interface ICategoriesManager
   {
      bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo);
      bool UpdateCategory(ICategoryInfo categoryInfo);
      bool ClearCategories();
   }
}
