/*
 * Three enumeration values, H, R and e, numbered 0 to 2.
 */
namespace m
{
   public enum eBD
   {
      H,
      R,
      e,
   }
}
