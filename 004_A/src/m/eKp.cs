/*
 * Internal contract of four void methods over Wv items and exT arrays.
 */
namespace m
{
   internal interface eKp
   {
      void dR(Wv item, Wv[] items);
      void dF(Wv[] items, Wv item);
      void gR(Wv item, exT[] first, exT[] second);
      void gF(Wv item, exT[] first, exT[] second);
   }
}
