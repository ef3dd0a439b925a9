using System.Collections;
using System.Collections.Generic;
using zaldaNia.Layout;

namespace zaldaNia.Algorithms.Util {
  public static partial class Comparers  {
    /// <summary>
    /// Compares edges by a coordinate of their targets' centers in the layout graph, as tree
    /// placers order the children of a node from the sketch: by x, or by y when created with
    /// <c>true</c>. A sign of -1 reverses the order.
    /// </summary>
    public sealed class CoordinateComparer : IComparer, IComparer<object>, IOrderedComparer {
      private readonly bool compareY;
      private int sign = 1;

      public CoordinateComparer(bool compareY) {
        this.compareY = compareY;
      }

      /// <summary>
      /// Sets the factor of every result: 1 for ascending order, -1 for descending.
      /// </summary>
      public void SetSign(int sign) {
        this.sign = sign;
      }

      /// <summary>
      /// The same as <see cref="SetSign"/>.
      /// </summary>
      public void SetFactor(int factor) {
        SetSign(factor);
      }

      public int Compare(object edge1, object edge2) {
        Node target1 = ((Edge) edge1).Target;
        Node target2 = ((Edge) edge2).Target;
        LayoutGraph graph = (LayoutGraph) target1.Graph;
        double value1 = compareY ? graph.GetCenterY(target1) : graph.GetCenterX(target1);
        double value2 = compareY ? graph.GetCenterY(target2) : graph.GetCenterX(target2);
        return sign * Comparers.Compare(value1, value2);
      }
    }
  }
}
