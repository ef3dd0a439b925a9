using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout
{
    /// <summary>
	/// This <see cref="ILayoutStage"/> arranges a given set of nodes at the barycenter of their
	/// adjacent nodes. This will be done <em>after</em> the core layouter has been run.
	///  </summary>
	/// <remarks>
	/// This is accomplished in two steps,
	/// <ul>
	/// <li> The nodes belonging to the set, identified by an <see cref="AffectedNodesDpKey"/> mapping to
	/// nodes of type <em>Boolean</em> with the value <c>true</c>, are removed from the graph. Furthermore,
	/// if data provider with the key <see cref="AffectedNodesSizeDpKey"/> is registered, its values will be
	/// used to reset the size of the nodes in the set. Finally, the core layout graph is executed
	/// and the barycenter of all affected nodes is calculated. Optionally, if
	/// the <see cref="GroupingSupport"/> is used, the barycenter of each group node
	/// in the set is calculated by considering all edges going in and out the group node
	/// and all edges going in and out the child nodes of the group node.
	/// 
	/// This step can be configured to be affected by the grouping or not, using
	/// {@link #considerGrouping(boolean) considerGrouping}. The grouping is considered by default.</li>
	/// <li> Afterwards, the nodes in the set are placed iteratively. A node N will be placed at the
	/// barycenter of all adjacent nodes, which are not part of the set. Before N is placed,
	/// we check if it has neighbor nodes with the same key, which are to be placed after the execution,
	/// and rank them according to the number of edges to nodes inside and outside the set.
	/// The nodes with the least number of edges to nodes in the set are placed first. If two
	/// nodes have the same number of edges to nodes inside and outside the set, they will be ranked
	/// randomly. If the option <em>consider_grouping</em> is set, a group node will be placed
	/// at the barycenter of all nodes outside the group including nodes that are nested deeper inside
	/// the group.</li>
	/// </ul>
	/// Finally, the edges going into each node in the set are also reset, in the sense that we remove
	/// all edge bends and if the data provider <em>PortConstraintKeys#TARGET_PORT_CONSTRAINT_DPKEY</em>
	/// is registered, we will reset all port constraints for those edges. The parameter <code>false</code>
	/// in {@link LayoutGraphUtilities#resetPath(LayoutGraph, Edge, boolean)}. If the option <em>consider_grouping</em> is set,
	/// edges connected to group nodes in the set are handled similarly.
	/// </remarks>
	/// <seealso cref="LayoutGraphHider"/>
	/// <seealso cref="GroupingSupport"/>
	/// <seealso cref="LayoutGraphUtilities"/>
    public class PlaceNodesAtBarycenterStage : LayoutStageBase
    {

	private bool removeBends = true;
	private bool resetPorts;
	private bool considerGrouping = true;
	/// <summary>
	/// The key to a data provider mapping nodes to Boolean values.
	/// If the value is <c>true</c>, the node will be considered part of a node set whose barycenter
	/// will be used to position of all nodes in the set. If the value is <c>false</c>, it will be
	/// considered as being normal node that is part of the graph without constraints.
	/// </summary>
	public static readonly NodeDpKey<bool> AffectedNodesDpKey = new NodeDpKey<bool>(typeof(PlaceNodesAtBarycenterStage), "AffectedNodesDpKey");

        /// <summary>
        /// The key to a data provider mapping nodes to {@link YDimension} objects.
        /// The width and height of the node will be set to the size specified by these objects,
        /// if a data provider is registered for this key.
        /// </summary>
        public static readonly NodeDpKey<YDimension> AffectedNodesSizeDpKey = new NodeDpKey<YDimension>(typeof(PlaceNodesAtBarycenterStage), "AffectedNodesSizeDpKey");
        
        public PlaceNodesAtBarycenterStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
        {
        }

        public virtual bool RemoveBends
	    {
	        set { this.removeBends = value; }
	        get { return removeBends; }
        }

	    
        public virtual bool ResetPorts
        {
            set { this.resetPorts = value; }
            get { return resetPorts; }
        }

	    public virtual bool ConsiderGrouping
        {
            set { this.considerGrouping = value; }
            get { return considerGrouping; }
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
			IDataProvider affectedNodesDP = graph.GetDataProvider(AffectedNodesDpKey);
			if (affectedNodesDP == null)
			{
				//The nodes are not marked, i.e. get placed normally
			    ApplyLayoutCore(graph);
			    return;
			}
			
			// Marked nodes are hidden during the core layout so it arranges only the unmarked
			// nodes; they are placed afterwards.
			LayoutGraphHider hider = new LayoutGraphHider(graph);
			NodeList affectedNodes = new NodeList();
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				if (affectedNodesDP.GetBool(node))
				{
					affectedNodes.Add(node);
					hider.Hide(node);
				}
				nc.Next();
			}

			//determine barycenter of unaffected nodes after core layout
			ApplyLayoutCore(graph);
			// The centre of the unmarked nodes' bounding box is the fallback position for any
			// marked node without unmarked or already placed neighbours.
			Rectangle2D bbox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
			YPoint barycenter = new YPoint(bbox.CenterX, bbox.CenterY);

			//unhide again
			hider.UnhideAll();
            
			// maybe we need to restore the original node sizes
			IDataProvider sizeProvider = graph.GetDataProvider(AffectedNodesSizeDpKey);
			if (sizeProvider != null)
			{
				INodeCursor it = affectedNodes.Nodes();
				while (it.Ok)
				{
					Node node = it.Node;
					YDimension size = (YDimension) sizeProvider.Get(node);					
					if (size != null)
					{
						graph.SetSize(node, size);
					}

					it.Next();
				}
			}

			// Ignore grouping if it's disabled or the (sub-)graph is flat (empty or doesn't contain any groups)
			GroupingSupport grouping = !considerGrouping || GroupingSupport.IsFlat(graph) ? null : new GroupingSupport(graph);
			if (grouping != null)
			{
				//determine center of group nodes
				CalcCenterOfGroupNode(grouping.Root, graph, grouping, affectedNodesDP, barycenter);

				// as the calculated position of a group node is beneath the child nodes,
				// nodes that have to be layouted might be initially layouted in a group node
				// although the position of a child node is outside the group bounding box.
				// Nodes will be moved to the nearest position in the group node's bounds.
				CenterGroupNodes(graph, grouping, affectedNodesDP);
			}

			//count the number of unaffected nodes for each node
			int affectedNodesSize = graph.NodeCount;
			IPlacementQueue sorter = new PlacementQueue(graph);
			INodeCursor cursor = affectedNodes.Nodes();
			while (cursor.Ok)
			{
				Node node = cursor.Node;
				// Group nodes are not queued; CalcCenterOfGroupNode has already positioned them.
				if (grouping == null || !grouping.IsGroupNode(node))
				{
					int unaffectedNodes = 0;
					INodeCursor adjacentNodes = node.GetNeighborCursor();
					while (adjacentNodes.Ok)
					{
						Node adjacent = adjacentNodes.Node;
						if (!affectedNodesDP.GetBool(adjacent))
						{
							unaffectedNodes++;
						}
						adjacentNodes.Next();
					}
					sorter.Assign(node, affectedNodesSize - unaffectedNodes);
				}
				cursor.Next();
			}

			// until all affected nodes are fixed
			while (!sorter.IsReady())
			{
				Node next = sorter.Pop();
				
				//place node at barycenter - if no unaffected predecessor nodes are present,
				//place at barycenter of graph (or group node)
				YPoint center = CalcBarycenter(next, graph, sorter, grouping);
				// Once a node is placed it is no longer in the queue, so it counts as fixed for
				// its neighbours. Each still-queued marked neighbour therefore has its value
				// lowered by one.
				graph.SetCenter(next, center == null ? barycenter : center);
				
				//count problem and fixed nodes for all affected nodes connected to this node
				INodeCursor neighbors = next.GetNeighborCursor();
				while (neighbors.Ok)
				{
					Node neighbor = neighbors.Node;
					if (sorter.Contains(neighbor))
					{
						if (affectedNodesDP.GetBool(neighbor))
						{
							sorter.Push(neighbor,
								sorter.IndexOf(neighbor) - 1);
						}
					}
					neighbors.Next();
				}
			}
			
			//reset edges to affected nodes by deleting edge bend points and
			//reset port constraints
			if (removeBends)
			{
				IEdgeCursor ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					Edge next = ec.Edge;
					if (affectedNodesDP.GetBool(next.Source)
						|| affectedNodesDP.GetBool(next.Target))
					{
						LayoutGraphUtilities.ResetPath(graph, next, this.resetPorts);
					}
					ec.Next();
				}
			}
			if (grouping != null)
			{
				grouping.Dispose();
			}
		}

        /// <summary>
        /// Determines the point at with the specified node should be placed. This point is
        /// the the barycenter of all adjacent unaffected nodes.
        /// </summary>
        /// <param name="node">The node that should be placed.</param>
        /// <param name="layoutGraph">The graph containing the node layout information.</param>
        /// <param name="fixedAdjacentNodesSorter">The queue holding the nodes that are not placed yet.</param>
        /// <param name="groupingSupport">The grouping information of the graph, or <c>null</c> if grouping is ignored.</param>
        /// <returns>The center point of the node.</returns>
        private static YPoint CalcBarycenter(Node node, LayoutGraph layoutGraph, IPlacementQueue fixedAdjacentNodesSorter, GroupingSupport groupingSupport)
        {
            double xSum = 0.0;
            double ySum = 0.0;
            int count = 0;

            INodeCursor adjacentNodes = node.GetNeighborCursor();
            while (adjacentNodes.Ok)
            {
                Node adjacent = adjacentNodes.Node;

                // find unaffected adjacent nodes
                if (!fixedAdjacentNodesSorter.Contains(adjacent))
                {
                    count++;
                    xSum += layoutGraph.GetCenterX(adjacent);
                    ySum += layoutGraph.GetCenterY(adjacent);
                }
                adjacentNodes.Next();
            }
            YPoint barycenter = count == 0 ? null : new YPoint(xSum/count, ySum/count);

            // if we have a parent in the group hierarchy, we have to restrict
            // the position to the bounds of the group
            Node parent = groupingSupport == null ? null : groupingSupport.GetParent(node);
            if (parent != null)
            {
                YDimension nodeSize = layoutGraph.GetSize(node);
                YRectangle parentGroupBounds = layoutGraph.GetBoundingBox(parent);
                YRectangle bounds = CenterBounds(parentGroupBounds, nodeSize);
                return CenterInBounds(barycenter, bounds);
            }
            return barycenter;
        }

        /// <summary>
        /// Returns an {@link YRectangle} with the same center as the parent bounds with smaller width and height.
        /// </summary>
        /// <remarks>
        /// The result bounds are smaller than the original bounds by the delta of the
        /// given node size and the original bound size, if positive; otherwise the original
        /// bound width and height is used.
        /// </remarks>
        /// <param name="parentBounds">The original parent bounds.</param>
        /// <param name="nodeSize">The size of the node that will be centered in the result.</param>
        /// <returns>The {@link YRectangle} with the same center as the parent bounds with smaller width
        /// and height
        ///.</returns>
        private static YRectangle CenterBounds(YRectangle parentBounds, YDimension nodeSize)
        {
            double parentBoundsWidth = System.Math.Max(0, parentBounds.Width - nodeSize.Width);
            double parentBoundsHeight = System.Math.Max(0, parentBounds.Height - nodeSize.Height);
            double centerX = parentBounds.X + parentBounds.Width*0.5;
            double centerY = parentBounds.Y+ parentBounds.Height*0.5;
            return new YRectangle(
                centerX - parentBoundsWidth*0.5, centerY - parentBoundsHeight*0.5,
                parentBoundsWidth, parentBoundsHeight
                );
        }

        /// <summary>
        /// Calculates the center of a group node regarding the given node as another child node.
        /// The result is the arithmetical mean of the centers of all nodes that are connected to this group node (including children connections).
        /// </summary>
        /// <param name="node">The node, which is about to be processed.</param>
        /// <param name="layoutGraph">The current layout graph.</param>
        /// <param name="groupingSupport">The graph's grouping strategy.</param>
        /// <param name="affectedNodesDP">The data provider which marks the affected nodes.</param>
        /// <param name="graphBarycenter">The graph's barycenter.</param>
        /// <returns>The count of adjacent nodes, which has been used.</returns>
        private static int CalcCenterOfGroupNode(Node node, LayoutGraph layoutGraph, GroupingSupport groupingSupport, IDataProvider affectedNodesDP, YPoint graphBarycenter)
        {
            double xSum = 0.0;
            double ySum = 0.0;
            int count = 0;
            bool affected = node != null && affectedNodesDP.GetBool(node);
            if (affected)
            {
                IEdgeCursor inCursor = groupingSupport.GetEdgesGoingIn(node).Edges();
                while (inCursor.Ok)
                {
                    Edge edge = inCursor.Edge;
                    if (!affectedNodesDP.GetBool(edge.Source))
                    {
                        count++;
                        xSum += layoutGraph.GetCenterX(edge.Source);
                        ySum += layoutGraph.GetCenterY(edge.Source);
                    }
                    inCursor.Next();
                }
                IEdgeCursor outCursor = groupingSupport.GetEdgesGoingOut(node).Edges();
                while (outCursor.Ok)
                {
                    Edge edge = outCursor.Edge;
                    if (!affectedNodesDP.GetBool(edge.Target))
                    {
                        count++;
                        xSum += layoutGraph.GetCenterX(edge.Target);
                        ySum += layoutGraph.GetCenterY(edge.Target);
                    }
                    outCursor.Next();
                }
                // Direct edges to the group's own children and self-loops are skipped here; only
                // edges to unmarked nodes outside the group add to the average.
                IEdgeCursor edgeCursor = node.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    Node opposite = edge.Opposite(node);
                    if (!edge.SelfLoop && !affectedNodesDP.GetBool(opposite) && groupingSupport.GetParent(opposite) != node)
                    {
                        count++;
                        xSum += layoutGraph.GetCenterX(opposite);
                        ySum += layoutGraph.GetCenterY(opposite);
                    }
                    edgeCursor.Next();
                }
            }
            INodeCursor nodeCursor = groupingSupport.GetChildren(node).Nodes();
            while (nodeCursor.Ok)
            {
                Node child = nodeCursor.Node;
                if (!groupingSupport.IsGroupNode(child))
                {
                    if (!affectedNodesDP.GetBool(child))
                    {
                        count++;
                        xSum += layoutGraph.GetCenterX(child);
                        ySum += layoutGraph.GetCenterY(child);
                    }
                }
                else
                {
                    int childCount = CalcCenterOfGroupNode(child, layoutGraph, groupingSupport, affectedNodesDP, graphBarycenter);
                    count += childCount;
                    xSum += layoutGraph.GetCenterX(child)*childCount;
                    ySum += layoutGraph.GetCenterY(child)*childCount;
                }
                nodeCursor.Next();
            }
            if (affected)
            {
                layoutGraph.SetCenter(node, (count == 0) ? graphBarycenter : new YPoint(xSum/count, ySum/count));
            }
            return count;
        }

        /// <summary>
        /// Moves affected group nodes into the bounds of their parent group nodes.
        /// </summary>
        /// <param name="layoutGraph">The current layout graph.</param>
        /// <param name="groupingSupport">The object that handles grouping information of the graph.</param>
        /// <param name="affectedNodesDP">The data provider which marks the affected nodes.</param>
        private static void CenterGroupNodes(LayoutGraph layoutGraph, GroupingSupport groupingSupport, IDataProvider affectedNodesDP)
        {
            // Walks the hierarchy from the top down, so a parent group is clamped before its
            // children are clamped into it.
            NodeList nodeList = new NodeList(groupingSupport.GetChildren(groupingSupport.Root));
            while (!nodeList.IsEmpty())
            {
                Node item = nodeList.PopNode();
                if (groupingSupport.IsGroupNode(item))
                {
                    Node parent = groupingSupport.GetParent(item);
                    if (affectedNodesDP.GetBool(item) && parent != null)
                    {
                        YDimension size = layoutGraph.GetSize(item);
                        YRectangle boundingBox = layoutGraph.GetBoundingBox(parent);
                        layoutGraph.SetCenter(item, CenterInBounds(layoutGraph.GetCenter(item), CenterBounds(boundingBox, size)));
                    }
                    nodeList.AddAll(groupingSupport.GetChildren(item));
                }
            }
        }
        
        /// <summary>
        /// Delivers the nearest point to the given center, which lies inside the specified bounds.
        /// </summary>
        /// <param name="center">The center calculated, before pulling in.</param>
        /// <param name="bounds">The bounds, to which the resulting point is considered.</param>
        /// <returns>The nearest center in the specified bounds.</returns>
        private static YPoint CenterInBounds(YPoint center, YRectangle bounds)
        {
            if (bounds == null)
            {
                return center;
            }
            if (center == null)
            {
                return new YPoint(bounds.X + bounds.Width*0.5, bounds.Y + bounds.Height*0.5);
            }
            double y;
            if (center.Y < bounds.Y)
            {
                y = bounds.Y;
            }
            else if (center.Y > bounds.Y + bounds.Height)
            {
                y = bounds.Y + bounds.Height;
            }
            else
            {
                y = center.Y;
            }
	        double x;
	        if (center.X < bounds.X)
            {
                x = bounds.X;
            }
            else if (center.X > bounds.X + bounds.Width)
            {
                x = bounds.X + bounds.Width;
            }
            else
            {
                x = center.X;
            }
	        return new YPoint(x, y);
        }
    }
}
