/*
 * Internal contract with a single method that returns an object.
 */
namespace m
{
   internal interface eKO
   {
      object gx();
   }
}
