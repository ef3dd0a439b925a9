/*
 * Three sbyte values numbered 0 to 2; W = 1 is declared after e = 2.
 */
namespace m
{
   public enum epW : sbyte
   {
      L = 0,
      e = 2,
      W = 1,
   }
}
