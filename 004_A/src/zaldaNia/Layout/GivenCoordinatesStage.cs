using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
    /// <summary>
    /// This is a special layout stage that handles nodes and edges of a graph whose coordinates
    /// are given beforehand. 
    /// <para>
    /// Clients may specify mappings as data providers in the graph for keys <seealso cref="NodeLocationDpKey"/>, 
    /// <seealso cref="NodeSizeDpKey"/> and <seealso cref="EdgePathDpKey"/>. Data from these providers will then automatically 
    /// be applied to the graph's nodes and edges as location, size and path, respectively. 
    /// </para>
    /// </summary>
    public class GivenCoordinatesStage : LayoutStageBase
	{
		/// <summary>
		/// Node DP key for the desired location of a node.
		/// </summary>
		public static readonly NodeDpKey<YPoint> NodeLocationDpKey = 
			new NodeDpKey<YPoint>(typeof(GivenCoordinatesStage), "NodeLocationDpKey");
		
		/// <summary>
		/// Node DP key for the desired size of a node.
		/// </summary>
		public static readonly NodeDpKey<YDimension> NodeSizeDpKey = 
			new NodeDpKey<YDimension>(typeof(GivenCoordinatesStage), "NodeSizeDpKey");
		
		/// <summary>
		/// Edge DP key for the desired control points of an edge.
		/// </summary>
		public static readonly EdgeDpKey<YPointPath> EdgePathDpKey = 
			new EdgeDpKey<YPointPath>(typeof(GivenCoordinatesStage), "EdgePathDpKey");

		/// <summary>
		/// Creates a layout stage.
		/// </summary>
		public GivenCoordinatesStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter) { }

		/// <summary>
		/// First applies the given coordinates to the graph, then invokes the <seealso cref="CoreLayouter"/>.
		/// </summary>
		/// <seealso cref="NodeLocationDpKey"/>
		/// <seealso cref="NodeSizeDpKey"/>
		/// <seealso cref="EdgePathDpKey"/>
		public override void ApplyLayout(LayoutGraph graph)
		{
			IDataProvider nlocCoord = graph.GetDataProvider(NodeLocationDpKey);
			IDataProvider nsizeCoord = graph.GetDataProvider(NodeSizeDpKey);
			// Providers are looked up once, and the node pass is skipped when neither one exists.
			if (nlocCoord != null || nsizeCoord != null)
			{
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					zaldaNia.Algorithms.Node node = nc.Node;
					YDimension size = nsizeCoord == null ? null : (YDimension)nsizeCoord.Get(node);
					// Nodes for which a provider returns null keep their current size or location.
					if (size != null)
					{
						// Size is applied before location; setting a node's location does not
						// depend on its size, so the preset location stays at its given corner.
						graph.SetSize(node, size);
					}
					YPoint loc = nlocCoord == null ? null : (YPoint)nlocCoord.Get(node);
					if (loc != null)
					{
						graph.SetLocation(node, loc);
					}
					nc.Next();
				}
			}

			IDataProvider ecpa = graph.GetDataProvider(EdgePathDpKey);
			if (ecpa != null)
			{
				IEdgeCursor ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					zaldaNia.Algorithms.Edge edge = ec.Edge;
					YPointPath ecp = (YPointPath)ecpa.Get(edge);
                    if (ecp != null)
                    {
                        // An empty path clears all bends, and the edge becomes a straight segment.
                        if (ecp.Length() == 0)
                        {
                            // The false argument is passed to ResetPath as it stands; what it
                            // selects is defined there.
                            LayoutGraphUtilities.ResetPath(graph, edge, false);
                        }
                        else
                        {
                            graph.SetPath(edge, ecp);
                        }
					}
					ec.Next();
				}
			}
			
			// The core layouter runs last, so it sees the preset coordinates and may still move
			// them.
			ApplyLayoutCore(graph);
		}
	}
}
