/*
 * Internal contract that registers eWi and eeR items, answers two bool queries, offers a Wv setter
 * and per-node setters taking doubles or an eea, and has two keyed lookups on an eeC returning its
 * nested RFN and RFp types.
 */
namespace m
{
   internal interface eWJ
   {
      void Ig(eWi item);

      void Ih(eeR item);

      bool FO();

      void Id(eeR item);

      bool FP();
      
      void RR(Wv item, double value);
      
      void RF(WC node, double value);
      
      void RB(WC node, double value);
      
      void Ry(WC node, double value);
      
      void RJ(WC node, double value);
      
      void RQ(WC node, double value);
      
      void Ra(WC node, double value);
      
      void RI(WC node, eea value);
      
      void gV(WC node, double first, double second);

      void IR(WC node);

      eeC.RFN Re(eeC item, object key);

      eeC.RFp Rt(eeC item, object key);
   }
}
