/*
 * Public contract that stores objects per node and reports a count, a node and a flag.
 */
namespace m
{
   public interface epK
   {
      void FS(WC node, object value);
      void Fz(WC node, object value);
      WC Bg();
      WC A{get;}
      void Bd();
      bool Ma(WC node);
      object MI(WC node);
      bool T{get;}
      int BF();
   }
}
