/*
 * Internal contract bundling a setter for an eDp, flag and numeric queries, and six per-node
 * queries that return bool or int.
 */
namespace m
{
   internal interface eHi
   {
      void a8(eDp value);
      
      bool a9();
      
      double bg();
      
      int bh();
      
      bool Ft();
      
      void FL();
      
      bool tM(WC node);
      
      bool tu(WC node);
      
      int tV(WC node);
      
      int tW(WC node);
      
      int tK(WC node);
      
      int tn(WC node);
   }
}
