/*
 * Internal contract over eLs values: two double readings and an ex per item, factories from two
 * doubles or from an ex, int and bool tests over three items, two eLa helpers, and four IComparer
 * providers.
 */
namespace m
{
   using IComparer = System.Collections.IComparer;

   internal interface eLC
   {
      double Qg(eLs item);

      double Qh(eLs item);

      ex Qd(eLs item);

      eLs dM(double x, double y);

      eLs QR(ex point);

      int ga(eLs first, eLs second, eLs third);

      int du(eLa item, eLs other);

      bool gI(eLs first, eLs second, eLs third);

      bool ge(eLs first, eLs second, eLs third);

      bool gt(eLs first, eLs second, eLs third);

      eLa dV(eLs first, eLs second);

      bool dW(eLs[] items, eLs item);

      IComparer av();

      IComparer au();

      IComparer at();

      IComparer @as();
   }
}
