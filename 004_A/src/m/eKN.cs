/*
 * Internal contract with one method mapping a Wv item to a Wv.
 */
namespace m
{
   internal interface eKN
   {
      Wv QI(Wv item);
   }
}
