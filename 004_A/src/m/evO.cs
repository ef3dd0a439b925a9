/*
 * Internal contract extending eKC with Ws, cursor and node accessors and two setters.
 */
namespace m
{
   internal interface evO : eKC
   {
      Ws d2();

      Wm d5();

      void d6(eve item);

      void d7(WO map);

      WC d4();

      WC d3();
   }
}
