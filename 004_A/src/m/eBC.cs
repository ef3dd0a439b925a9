/*
 * Two enumeration values stored as sbyte, numbered 2 and 3.
 */
namespace m
{
   public enum eBC : sbyte
   {
      w = 2,
      c = 3,
   }
}
