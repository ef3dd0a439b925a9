/*
 * Internal contract extending eU with one method that returns an exT.
 */
namespace m
{
   internal interface exW : eU
   {
      exT hd();
   }
}
