namespace W
{
	/// <summary>
	/// Utility class for multi partition layout.
	/// </summary>
  public class KpM
  {
    public KpM() {
    }

    /// <summary>
    /// Determines on which side of its source or target node an edge leaves that node.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="edge">the edge</param>
    /// <param name="atSource">whether the source end (<code>true</code>) or the target end (<code>false</code>) is looked at</param>
    /// <param name="delay">additional delay to add in the respective direction</param>
    /// <returns>the port constraint for the respective side</returns>
    public virtual Hv J(sv graph, Kz edge, bool atSource, bool delay) {
      sH node = null;
      if (atSource) {
        node = edge.F;
      } else {
        node = edge.j;
			}
      // The node box is widened by 2 on each side so segment ends lying exactly on the outline
      // still cross it.
      double left = graph.J(node) - 2;
      double top = graph.q(node) - 2;
      double right = left + graph.r(node) + 4;
      double bottom = top + graph.c(node) + 4;
		
      sn path = graph.y(edge);
      Kr segment = null;
      if (atSource) {
        segment = path.J(0);
      } else {
        // For the target end the last segment of the path is taken, at index count minus two.
        segment = path.J(path.y() - 2);
      }
      Ki start = segment.y;
      Ki end = segment.a;
      // The sides are tested in the order left, top, bottom, right, so a segment crossing a corner
      // gets the first match; with no crossing, the Hg.G constraint is returned.
      if (Kf.j(left, top, left, bottom, start.L, start.t, end.L, end.t)) {
        return Hv.P(Hg.b, delay);
      }
      if (Kf.j(left, top, right, top, start.L, start.t, end.L, end.t)) {
        return Hv.P(Hg.h, delay);
      }
      if (Kf.j(right, bottom, left, bottom, start.L, start.t, end.L, end.t)) {
        return Hv.P(Hg.U, delay);
      }
      if (Kf.j(right, bottom, right, top, start.L, start.t, end.L, end.t)) {
        return Hv.P(Hg.F, delay);
      }
      return Hv.P(Hg.G, delay);
    }
	    
    /// <summary>
    /// Stores location information for each edge in <code>graph</code> that
    /// determines on which side of the source and target node the edge's endpoints are drawn.
    /// </summary>
    /// <param name="graph">the graph to lay out</param>
    /// <param name="sourcePortDP">the DataProvider for storing the node locations for the edge's sources</param>
    /// <param name="targetPortDP">the DataProvider for storing the node locations for the edge's targets</param>
    public virtual void y(sv graph, sp sourcePortDP, sp targetPortDP) {
      this.F(graph, graph.A(), sourcePortDP, false, targetPortDP, false);
    }

    /// <summary>
    /// Stores location information for each specified edge that
    /// determines on which side of the source and target node the edge's endpoints are drawn.
    /// </summary>
    /// <param name="graph">the graph to lay out</param>
    /// <param name="edges">the edges to look at</param>
    /// <param name="sourcePortDP">the DataProvider for storing the node locations for the edge's sources</param>
    /// <param name="delaySource">indicates whether you want to have additional delay at the source end</param>
    /// <param name="targetPortDP">the DataProvider for storing the node locations for the edge's targets</param>
    /// <param name="delayTarget">indicates whether you want to have additional delay at the target end</param>
    public virtual void F(sv graph, sK edges, sp sourcePortDP, bool delaySource, sp targetPortDP, bool delayTarget) {
      while (edges.W) {
        Kz edge = edges.D;
        sourcePortDP.V(edge, J(graph, edge, true, delaySource));
        targetPortDP.V(edge, J(graph, edge, false, delayTarget));
        edges.V();
      }
    }
    	  
  }
}
