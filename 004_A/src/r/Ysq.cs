/*
 * Stores per-item values of type object, bool, double or int in one EL map keyed by the item and
 * reads them back by key. A missing key reads as null, false, 0.0 or 0 respectively, and t()
 * empties the map.
 */
namespace r
{
   using zaldaNia.jalsaTro.Algorithms;

   internal sealed class Ysq : YKU
   {
      private EL map = new EL();

      public void hS(YKo a, object b)
      {
         this.map.A(a, b);
      }

      public object g(object a)
      {
         return this.map.kP(a);
      }

      public void hM(YKo a, bool b)
      {
         this.map.A(a, b);
      }

      public bool w(object a)
      {
         object obj = this.map.kP(a);
         if (obj == null)
         {
            return false;
         }
         // Every setter writes to the same key, so a later hg or hb call on this item replaces the
         // bool stored by hM.
         return tP.q((System.IConvertible) (bool?) obj);
      }

      public void hg(YKo a, double b)
      {
         this.map.A(a, b);
      }

      public double V(object a)
      {
         object obj = this.map.kP(a);
         if (obj == null)
         {
            return 0;
         }
         return tP.l((System.IConvertible) (double?) obj);
      }

      public void hb(YKo a, int b)
      {
         this.map.A(a, b);
      }

      public int K(object a)
      {
         object obj = this.map.kP(a);
         if (obj == null)
         {
            return 0;
         }
         return tP.s((System.IConvertible) (int?) obj);
      }

      public void t()
      {
         this.map.kQ();
      }
   }
}
