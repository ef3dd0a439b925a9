/*
 * Internal contract giving an eeJ per node, an eTe per Wv, eight doubles, two ints, an eea and a
 * TK.
 */
namespace m
{
   internal interface eWz
   {
      eeJ ag(WC node);
      
      eTe ah(Wv item);
      
      int RV();

      double dk();

      double dl();

      double dm();

      double dg();

      double dh();

      double di();

      double dp();

      double df();

      eea dj();

      int de();

      TK @do();
   }
}
