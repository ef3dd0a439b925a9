namespace W
{
	/// <summary>
	/// A layout stage that enlarges all nodes that are smaller than a minimum width or height
	/// while the core layout runs, and restores their original size afterwards.
	/// </summary>
  public class KpY : iY
  {
	  private double minimumWidth;

	  private double minimumHeight;

    /// <summary>
    /// Creates a new instance with the specified core stage and minimum node size.
    /// </summary>
	  public KpY(Hc coreStage, double minimumWidth, double minimumHeight) {
      this.minimumHeight = minimumHeight;
      this.minimumWidth = minimumWidth;
      M = coreStage;
	  }

    /// <summary>
    /// Creates a new instance with the specified core stage and a minimum node size of 1 x 1.
    /// </summary>
    public KpY(Hc coreStage) : this(coreStage, 1, 1) {}

    /// <summary>
    /// Specifies whether or not this instance can be applied to the given graph.
    /// </summary>
    /// <param name="graph">The graph for which applicability is tested.</param>
    public override bool HU(sv graph) {
      return d(graph);
    }

    /// <summary>
    /// Enlarges the small nodes, runs the core layout and restores the node sizes.
    /// </summary>
    /// <param name="graph">The graph to be laid out.</param>
    public override void Hf(sv graph) {
      si originalSizes = graph.Jh();
      ss enlargedNodes = new ss();
      sc nodes = graph.S();
      while (nodes.W) {
        sH node = nodes.I;
        KQ size = graph.w(node);
        // A node is enlarged when either dimension is too small; the other dimension is passed
        // through the same call with its own minimum.
        if (size.J < minimumWidth || size.R < minimumHeight) {
          // Only enlarged nodes get an entry, so restoring touches nothing else.
          originalSizes.V(node, size);
          graph.A(node,
            Qf.aI.m(minimumWidth, size.J, 'ɬ', 514), Qf.aI.m(minimumHeight, size.R, 'h', 6));
          enlargedNodes.Add(node);
        }
        nodes.V();
      }
      this.pX(graph);
      sc enlarged = enlargedNodes.F();
      while (enlarged.W) {
        sH node = enlarged.I;
        KQ originalSize = (KQ)originalSizes.D(node);
        // The location is read before the size is restored and written back afterwards, so the
        // restore does not shift the node.
        Ki location = graph.L(node);
        graph.c(node, originalSize);
        graph.x(node, location);
        enlarged.V();
      }
      // The map is released only after every node has been restored from it.
      graph.OJ(originalSizes);
    }
  }
}
