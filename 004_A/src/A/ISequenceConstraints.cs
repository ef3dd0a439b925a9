/*
 * Computes an inclusive index range for an element from constraint data looked up through a
 * source, falling back to the whole span when no entries apply. It also declares a shared key
 * object and a subclass of KJ holding one double.
 */
namespace A {

  internal static class MSS {
    public static readonly object W =
        "y.layout.hierarchic.incremental.SequenceConstraintFactory.SEQUENCE_CONSTRAINTS_MEMENTO_DPKEY";
  }

  internal class LSS : KJ {

    internal double W;
  }

  internal class XSS {

    private readonly int minimum;

    private readonly int maximum;

    internal XSS(int min, int max) {
      minimum = min;
      maximum = max;
    }

    public virtual int S() {
      return maximum;
    }

    public virtual int W() {
      return minimum;
    }

    /// <summary>
    /// Returns (0, 0) when the source yields no WQ info.
    /// </summary>
    public static XSS W(VI element, WEN source) {
      WQ info = WQ.HN(source);
      if (info == null)
        return new XSS(0, 0);
      else {
        ZJ map = source.EN(WQ.S);
        QY constraint = (QY) map.L(element);
        // With no usable entries, the range spans every position, so four items give 0 to 3.
        if (constraint == null || constraint.H.V)
          return new XSS(0, info.I.Count - 1);
        int min = int.MaxValue;
        int max = int.MinValue;
        // The bounds shrink to the smallest and largest R among the entries, so R values 2 and 5
        // give 2 to 5.
        EP cursor = constraint.H.AN();
        while (cursor.Z) {
          QY.YY entry = (QY.YY) cursor.M();
          int index = entry.H.R;
          min = System.Math.Min(min, index);
          max = System.Math.Max(max, index);
        }

        return new XSS(min, max);
      }
    }
  }
}
