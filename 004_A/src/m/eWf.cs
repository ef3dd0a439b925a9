/*
 * Internal contract registering eeR, eWy and eWU items and a list, plus Fh.
 */
namespace m
{
   internal interface eWf
   {
      void IF(eeR item);
      void IB(eWy item);
      void Iy(WU list);
      void IJ(eWU item);
      void Fh();
   }
}
