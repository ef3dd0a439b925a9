/*
 * Internal contract that returns a node and a flag, and sets int values per node.
 */
namespace m
{
   internal interface eLO
   {
      WC Rd();
      
      bool RR();
      
      void RF();
      
      void dt(WC node, int value);
      
      void dL(WC node, int value);
   }
}
