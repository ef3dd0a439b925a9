/*
 * Internal contract with one method that returns an exO.
 */
namespace m
{
   internal interface exC
   {
      exO gy();
   }
}
