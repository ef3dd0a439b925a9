/*
 * Five sbyte enumeration values numbered consecutively from 0 to 4.
 */
namespace m
{
   public enum eLT : sbyte
   {
      i = 0,
      g = 1,
      N = 2,
      o = 3,
      h = 4,
   }
}
