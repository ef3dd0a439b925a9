/*
 * Four sbyte values numbered 1 to 4, declared out of numeric order.
 */
namespace m
{
   public enum epB : sbyte
   {
      l = 1,
      H = 4,
      X = 3,
      C = 2,
   }
}
