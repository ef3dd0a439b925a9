/*
 * Internal contract that accepts exp edges through tB and returns a Ws from g2.
 */
namespace m
{
   internal interface eKW
   {
      void tB(exp edge);
      Ws g2();
   }
}
