/*
 * Two enumeration values, y and w, implicitly numbered 0 and 1.
 */
namespace m
{
   public enum eBT
   {
      y,
      w,
   }
}
