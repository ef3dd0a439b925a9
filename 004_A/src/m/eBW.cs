/*
 * Four enumeration values with explicit consecutive numbers from 0 to 3.
 */
namespace m
{
   public enum eBW
   {
      y = 0,
      w = 1,
      H = 2,
      d = 3,
   }
}
