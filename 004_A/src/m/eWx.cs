/*
 * Two sbyte enumeration values with explicit numbers 0 and 1.
 */
namespace m
{
   public enum eWx : sbyte
   {
      x = 0,
      s = 1,
   }
}
