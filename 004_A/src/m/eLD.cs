/*
 * Six sbyte values declared out of numeric order, including -1 and skipping 4.
 */
namespace m
{
   public enum eLD : sbyte
   {
      M = 0,
      l = 2,
      P = 1,
      A = 3,
      F = 5,
      e = -1,
   }
}
