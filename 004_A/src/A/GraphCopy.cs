// Type: A.GraphCopy
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  /// <summary>
  /// Builds one copy per node and edge of the original and keeps two maps between copies and
  /// originals; nodes and edges share each map.
  /// </summary>
  internal class GraphCopy : Graph
  {
    internal VGM copyByOriginal;
    internal VGM originalByCopy;

    public GraphCopy(Graph original)
    {
      this.originalByCopy = new CEM();
      this.copyByOriginal = new CEM();
      LQQ lqq = original.OD();
      while (lqq.V)
      {
        ADQ copyNode = this.PQ();
        this.originalByCopy.Z((object) copyNode, lqq.SQ);
        this.copyByOriginal.Z(lqq.SQ, (object) copyNode);
        lqq.J();
      }
      // Edges are copied after all nodes, so both endpoint lookups in copyByOriginal already find
      // their copies.
      DQQ dqq = original.LD();
      while (dqq.V)
      {
        WIQ edge = dqq.BQ;
        WIQ copyEdge = this.OQ((ADQ) this.copyByOriginal.L((object) edge.V), (ADQ) this.copyByOriginal.L((object) edge.J));
        this.originalByCopy.Z((object) copyEdge, (object) edge);
        this.copyByOriginal.Z((object) edge, (object) copyEdge);
        dqq.J();
      }
    }

    public virtual ADQ I(ADQ copyNode)
    {
      return (ADQ) this.originalByCopy.L((object) copyNode);
    }

    public virtual ADQ Q(ADQ originalNode)
    {
      return (ADQ) this.copyByOriginal.L((object) originalNode);
    }

    public virtual WIQ I(WIQ copyEdge)
    {
      return (WIQ) this.originalByCopy.L((object) copyEdge);
    }

    public virtual WIQ Q(WIQ originalEdge)
    {
      return (WIQ) this.copyByOriginal.L((object) originalEdge);
    }

    /// <summary>
    /// For each element the cursor yields, reads source at that element's original and writes the
    /// value to target under the element; the cursor must yield copies.
    /// </summary>
    public virtual void I(HC cursor, MQQ source, BQQ target)
    {
      while (cursor.V)
      {
        object element = cursor.DQ;
        target.J(element, source.U(this.originalByCopy.L(element)));
        cursor.J();
      }
    }

    public virtual void Q(HC cursor, MQQ source, BQQ target)
    {
      while (cursor.V)
      {
        object element = cursor.DQ;
        // Same copy-to-original transfer as the method above, but through source.Z and target.V.
        target.V(element, source.Z(this.originalByCopy.L(element)));
        cursor.J();
      }
    }

    /// <summary>
    /// The cursor here yields originals, and source is read at their copies.
    /// </summary>
    public virtual void D(HC cursor, MQQ source, BQQ target)
    {
      while (cursor.V)
      {
        object element = cursor.DQ;
        target.J(element, source.U(this.copyByOriginal.L(element)));
        cursor.J();
      }
    }

    /// <summary>
    /// Returns the originals of the given copy edges, in the same order.
    /// </summary>
    public virtual QQQ I(QQQ copyEdges)
    {
      QQQ originalEdges = new QQQ();
      DQQ dqq = copyEdges.UD();
      while (dqq.V)
      {
        WIQ edge = dqq.BQ;
        originalEdges.L((object) this.I(edge));
        dqq.J();
      }
      return originalEdges;
    }
  }
}
