using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Places the children of a node with a group node placer, after grouped out-edges have been
	/// attached to temporarily inserted group nodes whose children are placed by a second node placer.
	/// </summary>
	public class GroupedNodePlacer:INodePlacer 
	{
		/// <summary>
		/// The node placer that is used for placing the grouping nodes.
		/// </summary>
		private readonly INodePlacer groupPlacer;

		/// <summary>
		/// The node placer that is used for placing the original children of the local root.
		/// </summary>
		private readonly INodePlacer childPlacer;

		/// <summary>
		/// Creates an instance of GroupedNodePlacer
		/// </summary>
		/// <param name="groupPlacer">The node placer to use for grouping node.</param>
		/// <param name="childPlacer">The node placer to use for the original children nodes.</param>
		public GroupedNodePlacer(INodePlacer groupPlacer, INodePlacer childPlacer)
		{
			this.groupPlacer = groupPlacer;
			this.childPlacer = childPlacer;
		}

		/// <summary>
		/// Delegates this call to the node placer for the grouping nodes.
		/// </summary>
		/// <param name="localRoot">The root of the tree which needs the determination.</param>
		/// <param name="connectorMap">The target map where results should be stored.</param>
		public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			groupPlacer.DetermineChildConnectors(localRoot, connectorMap);
		}

		/// <summary>
		/// Delegates this call to the node placer for the grouping nodes.
		/// </summary>
		/// <param name="nodeShapeProvider">The node shapes to use.</param>
		/// <param name="subtreeShapeProvider">The subtree shapes of the children of <c>localRoot</c>.</param>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="localRoot">The root of (sub)tree to layout.</param>
		/// <param name="parentConnectorDirection">The direction of entry of the connector from the parent's node border.</param>
		/// <returns>The shape of the subtree.</returns>
		public virtual TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider,IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			return groupPlacer.PlaceSubtree(nodeShapeProvider,subtreeShapeProvider,graph,localRoot,parentConnectorDirection);
		}

		/// <summary>
		/// Applies additional modifications to the graph that implement node group semantics.
		/// </summary>
		/// <param name="layouter">The layouter that calls this method.</param>
		/// <param name="graph">The graph to modify.</param>
		/// <param name="currentRoot">The node whose out-edges shall be restructured.</param>
		/// <returns>A processor that provides information about temporarily inserted nodes.</returns>
		public virtual IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			return new GroupProcessor(this, layouter, graph, currentRoot);
		}

		private class GroupProcessor : IProcessor
		{
			public GroupProcessor(GroupedNodePlacer enclosing, TreeLayout layouter, LayoutGraph graph, Node currentRoot) 
			{
				this.enclosing = enclosing;
				this.layouter = layouter;
				this.graph = graph;
				this.currentRoot = currentRoot;
			}

			/// <summary>
			/// Temporarily inserts nodes to represent groups of sibling out-edges.
			/// </summary>
			/// <param name="nodePlacerDataProvider">The node data map that is used for storing the node placer for 
			/// <code>currentRoot</code>'s children.</param>
			/// <param name="portAssignmentDataProvider">The node data map that is used for storing the port assignment for 
			/// <code>currentRoot</code>'s children.</param>
			/// <param name="childComparatorProvider">The node data map that is used for storing the comparator that is needed
			/// for ordering <code>currentRoot</code>'s children.</param>
			public virtual void PreProcess(IDataMap nodePlacerDataProvider,
				IDataMap portAssignmentDataProvider,
				IDataMap childComparatorProvider) 
			{
				// "Tree Unfolding" Operation
				if (currentRoot.OutDegree > 0) 
				{
					IDataProvider ide = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);

					EdgeList edges = DefaultPortAssignment.GetGroupedOutEdges(currentRoot, ide); 
					// determine group ids
					object currentGroupId = null;
					Node groupNode = null;
					//step 1, tree unfolding 
					for (IEdgeCursor ec1 = edges.Edges(); ec1.Ok; ec1.Next()) 
					{
						Edge edge = ec1.Edge;
						object id = DefaultPortAssignment.GetGroupId(edge, ide);

						// A null group id always starts a new group node, so ungrouped edges each
						// get their own helper node; consecutive equal ids share one.
						if (id == null || !id.Equals(currentGroupId)) 
						{
							currentGroupId = id;

							// create new dummy node
							groupNode = graph.CreateNode();  

							// tree unfolding
							Edge groupEdge = graph.CreateEdge(currentRoot, groupNode);

							// The group edge takes over the source point and port constraint of
							// the first edge in its group.
							graph.SetSourcePointRel(groupEdge, graph.GetSourcePointRel(edge));
							layouter.SourcePortConstraintDataAcceptor.Set(groupEdge, PortConstraint.GetSPC(graph, edge));
							// A tiny 1 by 1 size keeps the helper node from taking up noticeable
							// space in the layout.
							graph.SetSize(groupNode, new YDimension(1, 1));

							nodePlacerDataProvider.Set(groupNode, enclosing.GetChildPlacer());
							// The helper's port assignment is given no port mode, so its out-edges
							// all start from the same point, which is where the shared branch
							// begins.
							portAssignmentDataProvider.Set(groupNode, new DefaultPortAssignment(PortAssignmentMode.None, 0.5));
						}
						// change target
						graph.ChangeEdge(edge, groupNode, groupNode.LastOutEdge, GraphElementInsertion.After, edge.Target, edge.NextInEdge, GraphElementInsertion.Before);

						// change source port for edge; detach from tree root (edge is attached to group node instead)
						graph.SetSourcePointAbs(edge, YPoint.Origin);
					}
				}
			}

			/// <summary>
			/// Removes the grouping nodes that have been inserted for tree unfolding and reattaches their edges to the local root.
			/// </summary>
			public virtual void PostProcess() 
			{
				// clean up after "tree unfolding operation"
				Node rootNode = currentRoot;

				// The successors are copied first because moving edges back onto the root changes
				// its successor list while the loop runs.
				NodeList l = new NodeList(currentRoot.GetSuccessorCursor());

				for(INodeCursor nc = l.Nodes();nc.Ok;nc.Next())						
				{
					// After PreProcess every successor of the root is a group node, so each one is
					// expected to have exactly one in-edge.
					Node groupNode = nc.Node;

					// get connecting point at group node
					YPoint connector = graph.GetSourcePointRel(groupNode.FirstInEdge);
					// get bend locations at connecting edge
					YList bends = graph.GetPointList(groupNode.FirstInEdge);

					// add center of group node as additional bend at edge to prevent
					// a zigzagging appearance
					YPoint center = graph.GetCenter(groupNode);
					// The bends are shared by all edges of the group, and each edge receives its
					// own copy with its own bends appended.
					bends.Add(center);
					
					for (Edge edge = groupNode.FirstOutEdge; edge != null; ) 
					{
						Edge nextEdge = edge;
						// The next edge has to be taken before ChangeEdge moves the current edge
						// off the group node's out-edge list.
						edge = edge.NextOutEdge;

						// re-attach edge at original source node
						graph.ChangeEdge(nextEdge, rootNode, rootNode.LastOutEdge, GraphElementInsertion.After, nextEdge.Target, nextEdge.NextInEdge, GraphElementInsertion.Before);

						// set connecting point at group node's center
						graph.SetSourcePointRel(nextEdge, connector);
						// add bends from connecting edge
						YList newBends = new YList(bends);
						newBends.AddAll(graph.GetPointList(nextEdge).Cursor());
						graph.SetPoints(nextEdge, newBends);
					}
					// Each group node is removed only after all of its edges have been reattached
					// to the root.
					graph.RemoveNode(groupNode);

				}

			}

			private readonly GroupedNodePlacer enclosing;
			private readonly TreeLayout layouter;
			private readonly LayoutGraph graph;
			private readonly Node currentRoot;
		}

		internal INodePlacer GetChildPlacer() 
		{
			return childPlacer;
		}
	}
}
