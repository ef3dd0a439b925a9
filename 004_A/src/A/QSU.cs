/*
 * Delegates work on a graph to the first non-null EM found through the graph's IO-keyed provider,
 * or else to SS.
 */
namespace A {
  public class QSU : ZF {

    public QSU() {}

    public static readonly object IO = "y.layout.LayoutMultiplexer.LAYOUTER_DPKEY";

    public override bool CK(NCU graph) {
      return !(graph == null);
    }

    public override void WK(NCU graph) {
      EM layouter = this.GL(graph);
      if (layouter != null) {
        layouter.WK(graph);
      }
    }

    protected virtual EM GL(NCU graph) {
      EM result = null;
      OB provider = graph.JU(IO);
      if (provider != null) {
        GB cursor = graph.VE();
        while (cursor.M) {
          result = (EM)provider.R(cursor.JU);
          if (result != null) {
            return result;
          }
          cursor.L();
        }
      }
      // Used when there is no provider or every cursor entry gave null; a null SS makes WK do
      // nothing.
      return this.SS;
    }
  }
}
