using zaldaNia.Algorithms;

namespace zaldaNia.Layout {
	 public  class  BufferedLayout : LayoutStageBase {
		  /// <summary>
		  /// Initializes a new <see cref="BufferedLayout"/> instance. The core layout
		  /// algorithm may be passed as an argument. If no core layout is passed, the buffered
		  /// layout stage does nothing. 
		  /// </summary>
		  public BufferedLayout(ILayoutAlgorithm coreLayouter = null) : base(null) {
			  // A null core layout makes ApplyLayout do nothing at all. No copy is made.
			  CoreLayout = coreLayouter;
		  }

		 /// <summary>
		 /// Applies this stage to the specified layout graph.
		 /// </summary>
		 /// <param name="graph">The graph on which to apply the layout.</param>
		 /// <remarks>
		 /// This stage wraps the passed layout graph into a <see cref="zaldaNia.Layout.CopiedLayoutGraph"/>.
		 /// The core layout is applied to this copied graph and the result is written back to the original graph.
		 /// </remarks>
		 public override void ApplyLayout (LayoutGraph graph) {
			 ApplyLayout(graph, graph);
		 }
		  internal virtual void ApplyLayout (IGraphAdapter graph, ILayoutProvider layout) {
			  if( CoreLayout != null ) {
				  // The core layout works on a copy, so the original graph is not touched until
				  // the layout has finished.
				  CopiedLayoutGraph copyGraph = new CopiedLayoutGraph( graph, layout );
				  ApplyLayoutCore( copyGraph );
				  // The computed coordinates reach the original graph only through this commit,
				  // after the core layout has completed.
				  copyGraph.CommitLayoutToOriginalGraph();
			  }
		  }
	  }
}
