using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

/// <summary>
/// Compares edges by the horizontal center of their target nodes.
/// </summary>
internal class EdgeTargetXComparer : IComparer<object>, Comparers.IOrderedComparer
{
  public virtual int Compare(object edge1, object edge2) {
    Node target1 = ((Edge) edge1).Target;
    Node target2 = ((Edge) edge2).Target;
    LayoutGraph graph = (LayoutGraph) target1.Graph;
    // The difference is scaled by 100 before truncation so that small center gaps still order
    // edges. For example, centers of 10.5 and 10.0 give 50, while 10.004 and 10.0 give 0.4, which
    // truncates to 0 (equal).
    return LangSupport.TruncateToInt(100d * (graph.GetCenterX(target1) - graph.GetCenterX(target2)));
  }
}
