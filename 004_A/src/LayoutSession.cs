/*
 * Hides every self-loop of the embedding's graph while a layout session runs and puts each one
 * back afterward. Begin collects and hides the loops, and End reinserts them one by one, so Begin
 * must run first and the kept list links the two calls. A loop on a node with no other edges gets
 * a mirror edge, fresh face tracing and a new outer face; any other loop is attached as a bridge
 * next to a chosen out edge, and the embedding is then triangulated again.
 */
using zaldaNia.Algorithms;
internal class LayoutSession
{
  private EdgeList selfLoops;
  private PlanarizedEmbedding embedding;

  public LayoutSession(PlanarizedEmbedding embedding)
  {
    this.selfLoops = new EdgeList();
    this.embedding = embedding;
  }

  public virtual void CollectSelfLoops()
  {
    for (IEdgeCursor edgeCursor = this.embedding.Graph().GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
    {
      if (edgeCursor.Edge.SelfLoop)
      {
        this.selfLoops.Push(edgeCursor.Edge);
        this.embedding.Graph().Hide(edgeCursor.Edge);
      }
    }
  }

  /// <summary>The solvers open a session with Begin, which hides the self-loops.</summary>
  public virtual void Begin() => this.CollectSelfLoops();

  /// <summary>End puts the hidden self-loops back into the embedding.</summary>
  public virtual void End() => this.ReinsertSelfLoops();

  public virtual void ReinsertSelfLoops()
  {
    zaldaNia.Algorithms.Graph graph = this.embedding.Graph();
    for (IEdgeCursor edgeCursor1 = this.selfLoops.Edges(); edgeCursor1.Ok; edgeCursor1.Next())
    {
      Edge edge = edgeCursor1.Edge;
      // Degree is read while the loop is still hidden, so it only counts the node's other edges.
      if (edge.Source.Degree == 0)
      {
        graph.Unhide(edge);
        this.embedding.CreateMirrorEdge(edge);
        this.embedding.TraceFaces();
        this.embedding.OuterFace(this.embedding.GetFaceCursor().Face());
      }
      else
      {
        // Starts from the first out edge, but any out edge whose face holds exactly one edge
        // replaces it, and the last such edge is used.
        Edge anchor = null;
        for (IEdgeCursor outEdgeCursor = edge.Source.GetOutEdgeCursor(null); outEdgeCursor.Ok; outEdgeCursor.Next())
        {
          if (anchor == null)
            anchor = outEdgeCursor.Edge;
          if (this.embedding.GetFace(outEdgeCursor.Edge).GetEdgeCursor().Size == 1)
            anchor = outEdgeCursor.Edge;
        }
        graph.Unhide(edge);
        this.embedding.AddBridge(anchor, edge);
        this.embedding.Triangulate();
      }
    }
  }
}
