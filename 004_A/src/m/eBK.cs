/*
 * Six sbyte enumeration values with explicit numbers from 0 to 5.
 */
namespace m
{
   public enum eBK : sbyte
   {
      u = 0,
      V = 1,
      B = 2,
      E = 3,
      i = 4,
      m = 5,
   }
}
