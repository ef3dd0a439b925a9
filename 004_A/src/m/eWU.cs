/*
 * Internal contract with one method yielding a double from an eeJ and an eeR.
 */
namespace m
{
   internal interface eWU
   {
      double RL(eeJ first, eeR second);
   }
}
