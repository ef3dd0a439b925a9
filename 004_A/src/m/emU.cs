/*
 * Three sbyte values: u is implicitly 0, then V = 3 and B = 4.
 */
namespace m
{
   public enum emU : sbyte
   {
      u,
      V = 3,
      B = 4,
   }
}
