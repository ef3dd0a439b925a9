/*
 * Internal contract with one void method that receives an eDW.RGB item.
 */
namespace m
{
   internal interface eDe
   {
      void y(eDW.RGB item);
   }
}
