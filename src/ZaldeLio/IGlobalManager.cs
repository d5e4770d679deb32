/*
 * Holds one readable and writable flag, RivetOnly, for the whole service.
 */
namespace ZaldeLio
{
   public interface IGlobalManager
   {
      bool RivetOnly { get; set; }
   }
}
