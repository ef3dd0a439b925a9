/*
 * Four sbyte enumeration values numbered consecutively from 0 to 3.
 */
namespace m
{
   public enum eLW : sbyte
   {
      a = 0,
      S = 1,
      d = 2,
      O = 3,
   }
}
