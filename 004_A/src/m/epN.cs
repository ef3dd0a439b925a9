/*
 * Eight sbyte enumeration values implicitly numbered 0 to 7.
 */
namespace m
{
   public enum epN : sbyte
   {
      x,
      l,
      i,
      P,
      h,
      j,
      k,
      t,
   }
}
