/*
 * Settable settings for one category: name, hidden, pinned and priority.
 */
namespace ZaldeLio
{
   public interface ICategoryInfo
   {
      string Name { get; set; } 
      bool Hidden { get; set; }
      bool Pinned { get; set; }
      int Priority { get; set; }
   }
}
