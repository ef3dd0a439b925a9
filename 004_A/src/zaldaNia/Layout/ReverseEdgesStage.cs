namespace zaldaNia.Layout
{
	using System;
	using System.Collections.Generic;
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Geometry;
	using zaldaNia.Algorithms.Util;

	/// <summary>
	/// This stage decorator reverses all edges in the graph or, if <see cref="ReverseEdgesStage.AffectedEdgesDpKey"/>
	/// is registered, only the edges for which that data is set to <see langword="true"/>.
	/// </summary>
	public class ReverseEdgesStage : LayoutStageBase
	{
		/// <summary>
		/// Specifies what edges should be reversed.  If this key is not provided with a non-<code>null</code> data
		/// provider, all edges are reversed.  Otherwise, only edges for which
		/// <see cref="IDataProvider.GetBool"/> returns <see langword="true"/> will be reversed.
		/// </summary>
		public static readonly EdgeDpKey<bool> AffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(ReverseEdgesStage), "AffectedEdgesDpKey");

		/// <summary>
		/// Initializes a new instance of the <see cref="ReverseEdgesStage"/> class with the
		/// possibility to specify the core layouter responsible for layouting the reversed edges.
		/// </summary>
		/// <param name="coreLayouter">The core layouter to use for this stage.</param>
		public ReverseEdgesStage(ILayoutAlgorithm coreLayouter = null)
			: base(coreLayouter)
		{
		}

		/// <summary>
		///  ApplyLayout for the given graph.
		/// </summary>
		/// <param name="graph">The graph.</param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			// store original features
			IDataProvider sourcePortConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider targetPortConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			IDataProvider sourceGroupIds = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			IDataProvider targetGroupIds = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);

			// Temporarily remove port constraints
			graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);

			// swap port constraints and group IDs for reversed edges in temporary maps
			IDataProvider affectedEdges = graph.GetDataProvider(AffectedEdgesDpKey);
			if (affectedEdges != null)
			{
				HashMap newTargetPortConstraints = new HashMap();
				HashMap newSourcePortConstraints = new HashMap();
				HashMap newTargetGroupIds = new HashMap();
				HashMap newSourceGroupIds = new HashMap();
				IEdgeCursor ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					Edge edge = ec.Edge;
					// Reversed edges keep their constraint under its own side's map. That map is
					// registered under the opposite key, so the old source constraint ends up on
					// the new source side.
					if (affectedEdges.GetBool(edge))
					{
						SwapPortConstraints(edge, 
                            sourcePortConstraints, newSourcePortConstraints);
						SwapPortConstraints(edge, 
                            targetPortConstraints, newTargetPortConstraints);
						SwapPortConstraints(edge, 
                            sourceGroupIds, newSourceGroupIds);
						SwapPortConstraints(edge, 
                            targetGroupIds, newTargetGroupIds);
					}
					else
					{
						SwapPortConstraints(edge,
                            sourcePortConstraints, newTargetPortConstraints);
						SwapPortConstraints(edge,
                            targetPortConstraints, newSourcePortConstraints);
						SwapPortConstraints(edge,
                            sourceGroupIds, newTargetGroupIds);
						SwapPortConstraints(edge,
                            targetGroupIds, newSourceGroupIds);
					}
					ec.Next();
				}

				// An empty map is not registered, so the key stays absent when no edge has data.
				if (!newTargetPortConstraints.IsEmpty())
				{
					graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, 
                        Maps.CreateEdgeMap(newTargetPortConstraints));
				}
				if (!newSourcePortConstraints.IsEmpty())
				{
					graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, 
                        Maps.CreateEdgeMap(newSourcePortConstraints));
				}
				if (!newTargetGroupIds.IsEmpty())
				{
					graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, 
                        Maps.CreateEdgeMap(newTargetGroupIds));
				}
				if (!newSourceGroupIds.IsEmpty())
				{
					graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, 
                        Maps.CreateEdgeMap(newSourceGroupIds));
				}
			}
			else
			{
				// if all edges are reversed, simply swap source and target specific data
				if (sourcePortConstraints != null)
				{
					graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, sourcePortConstraints);
				}
				if (targetPortConstraints != null)
				{
					graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, targetPortConstraints);
				}
				if (sourceGroupIds != null)
				{
					graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, sourceGroupIds);
				}
				if (targetGroupIds != null)
				{
					graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, targetGroupIds);
				}
			}

			// Reverse all edges that have to be reversed
			ReverseEdges(graph);

			// Here the core layout sees only the reversed edges and the swapped constraints.
			ApplyLayoutCore(graph);

			// Revert all changes
			ReverseEdges(graph);

			// The swapped providers are removed before the originals go back under their own keys.
			graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);

			// restore original port constraints and group IDs
			if (sourcePortConstraints != null)
			{
				graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			}
			if (targetPortConstraints != null)
			{
				graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			}
			if (sourceGroupIds != null)
			{
				graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
			}
			if (targetGroupIds != null)
			{
				graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
			}
		}

		private static void SwapPortConstraints(Edge edge, IDataProvider dp, IDictionary<object, object> constraints)
		{
			if (dp != null)
			{
				object oldConstraint = dp.Get(edge);
				// Null entries are skipped, so the map holds only edges that have data.
				if (oldConstraint != null)
				{
					constraints[edge] = oldConstraint;
				}
			}
		}

		/// <summary>
		/// reverses the edges to reverse using special edge and label layout
		/// functions.
		/// </summary>
		/// <param name="graph">The graph.</param>
		public virtual void ReverseEdges(LayoutGraph graph)
		{
			IDataProvider affectedEdges = graph.GetDataProvider(AffectedEdgesDpKey);
			if (affectedEdges == null)
			{
				IEdgeCursor ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					ReverseEdge(graph, ec.Edge);
					ec.Next();
				}
			}
			else
			{
				IEdgeCursor ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					if (affectedEdges.GetBool(ec.Edge))
					{
						ReverseEdge(graph, ec.Edge);
					}
					ec.Next();
				}
			}
		}

		/// <summary>
		/// reverses the given edge
		/// </summary>
		/// <param name="graph">The graph.</param>
		/// <param name="edge">The edge that should be reversed.</param>
		public virtual void ReverseEdge(LayoutGraph graph, Edge edge)
		{
			// save edge label geometry
			IEdgeLabelLayout[] elLayouts = graph.GetEdgeLabelLayout(edge);
			// Label boxes are saved before the reversal, so the same geometry can be re-encoded
			// against the reversed edge.
			YOrientedRectangle[] elRects = new YOrientedRectangle[elLayouts.Length];
			for (int i = 0; i < elLayouts.Length; i++)
			{
				elRects[i] = elLayouts[i].OrientedBox;
			}

			// reverse edge and edge layout
			graph.ReverseEdge(edge);
			LayoutGraphUtilities.ReverseEdgeLayout(graph.GetLayout(edge));

			// update edge label model parameters
			for (int i = 0; i < elLayouts.Length; i++)
			{
				// New parameters are built from the saved boxes and the new source and target, so
				// the labels stay where they were.
				elLayouts[i].ModelParameter = elLayouts[i].LabelModel.CreateModelParameter(
					elRects[i],
					graph.GetEdgeLayout(edge),
					graph.GetNodeLayout(edge.Source),
					graph.GetNodeLayout(edge.Target));
			}
		}

		/// <summary>
		/// Marks the edges of the given graph whose source lies farther away from the root than their target,
		/// ignoring the edge direction.
		/// </summary>
		/// <param name="graph">The graph.</param>
		/// <param name="root">The root node of the graph.</param>
		/// <param name="reversedEdges">The edges that are reversed get true.</param>
		/// 
		/// <exception cref="ArgumentException">  if root is not a node of graph. </exception>
		/// 
		/// <seealso cref="zaldaNia.Algorithms.Dfs"/>
		/// 
		public static void FindReversedTreeEdges(LayoutGraph graph, Node root, IDataAcceptor reversedEdges)
		{
			if (root == null || !Equals(root.Graph, graph))
			{
				throw new ArgumentException("Root node does not belong to graph");
			}
			// BFS layers come from the root with undirected traversal (false), and are stored per
			// node index.
			INodeMap bfsNums = Maps.CreateIndexNodeMap(new int[graph.NodeCount]);
			Bfs.GetLayers(graph, new NodeList(root), false, bfsNums, 0);

			ReversedEdgeFinder dfs = new ReversedEdgeFinder(bfsNums, reversedEdges);

			// The DFS is undirected and stops at nodes it has already visited. Only edges
			// reachable from the root are checked.
			dfs.DirectedMode = false;
			dfs.LookFurtherMode = false;
			dfs.Start(graph, root);
		}
		/// <summary>
		/// A <see cref="Dfs"/> that marks the edges whose source has a higher BFS layer than their target.
		/// </summary>
		private sealed class ReversedEdgeFinder : Algorithms.Dfs
		{
			private readonly INodeMap bfsNums;
			private readonly IDataAcceptor reversedEdges;
			public ReversedEdgeFinder(INodeMap bfsNums, IDataAcceptor reversedEdges)
			{
				this.bfsNums = bfsNums;
				this.reversedEdges = reversedEdges;
			}
			protected override void PreTraverse(Edge edge, Node node, bool treeEdge)
			{
				// An edge is marked when its source is in a deeper BFS layer than its target.
				// Edges within the same layer are never marked.
				if (bfsNums.GetInt(edge.Source) > bfsNums.GetInt(edge.Target))
				{
					reversedEdges.SetBool(edge, true);
				}
			}
		}
	}
}
