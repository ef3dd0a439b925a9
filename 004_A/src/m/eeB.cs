/*
 * Internal contract with one void method taking an eeR and an eeC.
 */
namespace m
{
   internal interface eeB
   {
      void dg(eeR first, eeC second);
   }
}
