/*
 * Three sbyte enumeration values implicitly numbered 0 to 2.
 */
namespace m
{
   public enum epL : sbyte
   {
      E,
      J,
      T,
   }
}
