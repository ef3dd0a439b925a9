/*
 * Internal contract with one method producing an eea from three inputs.
 */
namespace m
{
   internal interface eWL
   {
      eea gg(eeJ first, eeR second, eei third);
   }
}
