/*
 * Two enumeration values, J and I, implicitly numbered 0 and 1.
 */
namespace m
{
   public enum eBx
   {
      J,
      I,
   }
}
