/*
 * Four sbyte values, each a distinct single bit, so combinations stay distinguishable.
 */
namespace m
{
   public enum eBe : sbyte
   {
      y = 1,
      w = 2,
      H = 4,
      d = 8,
   }
}
