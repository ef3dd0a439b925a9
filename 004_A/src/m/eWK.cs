/*
 * Three sbyte enumeration values, w, l and p, implicitly numbered 0 to 2.
 */
namespace m
{
   public enum eWK : sbyte
   {
      w,
      l,
      p,
   }
}
