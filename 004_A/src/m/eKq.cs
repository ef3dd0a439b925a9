/*
 * Internal contract extending eU with one method that takes a Wv array.
 */
namespace m
{
   internal interface eKq : eU
   {
      void tQ(Wv[] items);
   }
}
