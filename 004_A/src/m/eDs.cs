/*
 * Internal contract whose one method takes an eDp and two eHe values.
 */
namespace m
{
   internal interface eDs
   {
      void gK(eDp item, eHe first, eHe second);
   }
}
