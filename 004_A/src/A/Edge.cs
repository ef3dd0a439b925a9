using System;

namespace A
{
  /**
  * Class representing an edge of a graph.
  */
  public class Edge : GraphItem
  {
    // The next edge in the list of outgoing edges of the source node.
    internal Edge nextOutEdge;
    // The next edge in the list of incoming edges of the target node.
    internal Edge nextInEdge;
    // The previous edge in the list of outgoing edges of the source node.
    internal Edge prevOutEdge;
    // The previous edge in the list of incoming edges of the target node.
    internal Edge prevInEdge;
    // The vertex this edge starts from.
    internal VAR source;
    // The vertex this edge ends at.
    internal VAR target;
    // The index of this edge in the graph.
    internal int index;
    // The graph containing this edge.
    internal zaldaNia.jalsaTro.Algorithms.Graph gr;

    protected internal Edge(zaldaNia.jalsaTro.Algorithms.Graph gr, VAR source, Edge prevOutEdge, VAR target, Edge prevInEdge, RRR sourceLoc, RRR targetLoc) 
    {
      // The graph links the edge into both adjacency lists and sets its fields; the constructor
      // assigns nothing itself.
      gr.TL(this, source, prevOutEdge, target, prevInEdge, (int) sourceLoc, (int) targetLoc);
    }

    /**
    * Creates a new edge in the given graph that connects nodes source and target.
    */
    public virtual Edge CreateEdge(zaldaNia.jalsaTro.Algorithms.Graph gr, VAR source, VAR target)
    {
      // Both lists use RRR.L for placement, since no neighbouring edge is given.
      return new Edge(gr, source, null, target, null, RRR.L, RRR.L);
    }


    public virtual zaldaNia.jalsaTro.Algorithms.Graph Owner
    {
      get
      {
        return gr;
      }
    }

    public virtual int Index
    {
      get
      {
        // Indices can be out of date after the graph changes; reading Index renumbers the edges
        // first when needed.
        if (gr.W)
        {
          gr.VL();
        }
        return index;
      }
    }

    public virtual VAR Source
    {
      get
      {
        return source;
      }
    }

    public virtual VAR Target
    {
      get
      {
        return target;
      }
    }

    public virtual VAR Opposite(VAR v)
    {
      // For a self-loop, or for a node that is not an end of this edge, the result is source or
      // target as the comparison yields, not an error.
      if (!object.ReferenceEquals(source, v))
      {
        return source;
      }
      else
      {
        return target;
      }
    }

    public virtual bool IsSelfLoop
    {
      get
      {
        return object.ReferenceEquals(target, source);
      }
    }

    public override string ToString()
    {
      return Source + " -> " + Target;
    }

    protected internal virtual void ClearLinks()
    {
      // Only the adjacency links are cleared; the end nodes and the owning graph stay set.
      nextInEdge = prevInEdge = prevOutEdge = (nextOutEdge = null);
    }

    public virtual Edge NextOutEdge
    {
      get
      {
        return nextOutEdge;
      }
    }

    public virtual Edge NextInEdge
    {
      get
      {
        return nextInEdge;
      }
    }

    public virtual Edge PrevOutEdge
    {
      get
      {
        return prevOutEdge;
      }
    }

    public virtual Edge PrevInEdge
    {
      get
      {
        return prevInEdge;
      }
    }

    // Sets the graph and the end nodes of this edge and creates its data array.
    internal virtual void Init(zaldaNia.jalsaTro.Algorithms.Graph gr, VAR source, VAR target, int dataSize)
    {
      // Re-creates the data array, so the old per-item data is lost.
      Init(dataSize);
      this.gr = gr;
      this.source = source;
      this.target = target;
    }

    // Sets the graph containing this edge.
    internal virtual void SetOwner(zaldaNia.jalsaTro.Algorithms.Graph gr)
    {
      this.gr = gr;
    }

    internal virtual bool HasSource(VAR vertex)
    {
      return object.ReferenceEquals(source, vertex);
    }

    internal virtual bool HasTarget(VAR vertex)
    {
      return object.ReferenceEquals(target, vertex);
    }

  }
}
