/*
 * Internal contract with one void method over an eeC.RFp, an eeR and an eei.
 */
namespace m
{
   internal interface eWy
   {
      void gW(eeC.RFp item, eeR second, eei third);
   }
}
