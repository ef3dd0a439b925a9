using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// A stage that will subdivide edges before a certain <see cref="CoreLayout">core layout</see> is called and remove the additional structures afterwards.
    /// <para>
    /// The
    /// <see cref="SplitSegmentLength">split segment length</see> is used to calculate a number of new dummy nodes that will be inserted along each graph
    /// edge
    /// <see cref="AffectedEdgesDpKey">elements</see>. The resulting layout sees a
    /// different structure that should cause the algorithm to create larger gaps between actual nodes to make more space for
    /// these additional dummy elements. Afterwards these dummy elements are removed, realizing the increased edge lengths.
    /// </para>
    /// <para>
    /// Furthermore, a
    /// <see cref="SplitNodesDpKey">data provider</see> is registered for the <see cref="ILayoutAlgorithm.ApplyLayout"/> call of the core layouter that marks
    /// these dummy nodes.
    /// </para>
    /// </summary>
    public class SplitEdgeStage : ILayoutAlgorithm, ILayoutStage
    {
        internal double splitNodeSizeValue = 1.0;
        internal double splitSegmentLengthValue = 100.0;
        internal object splitNodesKey;
        internal object affectedEdgesKey;
        internal ILayoutAlgorithm coreAlgorithm;

        /// <summary>
        /// Instantiates this stage with the following defaults:
        /// <ul>
        /// <li><see cref="SplitSegmentLength"/> = 100</li>
        /// <li><see cref="SplitNodeSize"/> = 1</li>
        /// <li><see cref="CoreLayout"/> = <c>null</c></li>
        /// <li><see cref="AffectedEdgesDpKey"/> = <see cref="LayoutKeys.AffectedEdgesDpKey"/></li>
        /// <li><see cref="SplitNodesDpKey"/> = <see cref="LayoutKeys.AffectedNodesDpKey"/></li>
        /// </ul>
        /// </summary>
        public SplitEdgeStage()
        {
            splitNodesKey = LayoutKeys.AffectedNodesDpKey;
            affectedEdgesKey = LayoutKeys.AffectedEdgesDpKey;
        }

        /// <summary>
        /// Returns the currently set data provider key.
        /// </summary>
        /// <see cref="AffectedEdgesDpKey"/>
        public virtual Object AffectedEdgesDpKey
        {
            get { return affectedEdgesKey; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("null");
                }
                affectedEdgesKey = value;
            }

        }

        /// <summary>
        /// Returns the currently set data provider key.
        /// </summary>
        /// <see cref="SplitNodesDpKey"/>
        public virtual Object SplitNodesDpKey
        {
            get { return splitNodesKey; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("null");
                }
                splitNodesKey = value;
            }

        }

        /// <summary>
        /// Sets the length of the segments into which the edges should be subdivided.
        /// </summary>
        /// <remarks>
        /// The given length will not be respected at a higher granularity.
        /// More precisely: if the edge length L is shorter than two times the split segment length, the edge
        /// will not be split at all.
        /// </remarks>
        public virtual double SplitSegmentLength
        {
            get { return splitSegmentLengthValue; }
            set
            {
                // Zero is rejected as well, since the segment count is computed by dividing by
                // this length.
                if (value <= 0)
                {
                    throw new ArgumentException("Split segment length must be positive");
                }
                splitSegmentLengthValue = value;
            }

        }

        /// <summary>
        /// Sets the size of the inserted dummy nodes in [xy]-direction
        /// </summary>
        public virtual double SplitNodeSize
        {
            get { return splitNodeSizeValue; }
            set
            {
                // Zero is allowed, giving dummy nodes with no extent.
                if (value < 0)
                {
                    throw new ArgumentException("Negative node size: " + value);
                }
                splitNodeSizeValue = value;
            }

        }

        /// <summary>
        /// Runs only when a core layout is set. Otherwise it returns without splitting anything and
        /// without running any layout at all.
        /// </summary>
        public virtual void ApplyLayout(LayoutGraph graph)
        {
            if (coreAlgorithm != null)
            {
                INodeMap nodeSplitsMap = graph.CreateNodeMap();
                IEdgeMap splitNodemap = graph.CreateEdgeMap();
                // Splitting has to come first, so the core layout sees the dummy nodes and the
                // shorter sub-edges in place of the hidden originals.
                SplitEdges(graph, nodeSplitsMap, splitNodemap, SplitSegmentLength);

                Object nodeMapKey = SplitNodesDpKey;
                // Keep whatever provider was registered under the same key, so it can be put back
                // after the core run.
                IDataProvider oldMarkProvider = graph.GetDataProvider(nodeMapKey);

                IDataProvider newMarkProvider2 = new EdgeExistenceProvider(nodeSplitsMap);

                // While the core layout runs, this key answers true only for dummy nodes created
                // by the split. That lets the core layout tell them apart from real nodes.
                graph.AddDataProvider(nodeMapKey, newMarkProvider2);
                coreAlgorithm.ApplyLayout(graph);
                // The temporary provider is removed before the old one is re-added, so the
                // caller's provider is back in place once this call returns.
                graph.RemoveDataProvider(nodeMapKey);

                if (oldMarkProvider != null)
                {
                    graph.AddDataProvider(nodeMapKey, oldMarkProvider);
                }

                // Routes are rebuilt from the dummy positions the core layout produced. This must
                // happen before the node map is disposed, because undoing relies on it to
                // recognise dummy nodes.
                UndoEdgeSplits(graph, nodeSplitsMap);
                graph.DisposeNodeMap(nodeSplitsMap);
                graph.DisposeEdgeMap(splitNodemap);
            }
        }

        /// <summary>
        /// Subdivides the specified edges
        /// </summary>
        private void SplitEdges(LayoutGraph graph, INodeMap splitNodeOrigins, IEdgeMap segmentOrigins, double splitLength)
        {
            IDataProvider affectedEdgesProvider = graph.GetDataProvider(AffectedEdgesDpKey);

            // The edge array is a snapshot taken before any splitting, so sub-edges created in the
            // loop are never split again during the same pass.
            foreach (Edge edge in graph.GetEdgeArray())
            {
                // With no provider registered under the affected-edges key, every edge is split.
                if (affectedEdgesProvider == null || affectedEdgesProvider.GetBool(edge))
                {
                    SplitEdge(graph, edge, splitNodeOrigins, segmentOrigins, splitLength);
                }
            }
        }

        /// <summary>
        /// Subdivides the specified edge into the desired number of segments of equal length.
        /// </summary>
        private void SplitEdge(LayoutGraph graph, Edge edge, INodeMap splitNodeOrigins, IEdgeMap segmentOrigins, double splitLength)
        {
            double totalLength = LayoutGraphUtilities.GetPathLength(graph, edge);

            // The edge is cut into numSegments pieces of equal length. If it holds fewer than two
            // split lengths, it is left untouched.
            int numSegments = MathHelper.ToInt(totalLength / splitLength);

            if (numSegments <= 1)
            {
                return;
            }

            // The step is stretched so the pieces fill the whole path exactly. Example: path 430,
            // split length 100 gives 4 segments of 107.5 each, so dummies sit at 107.5, 215 and
            // 322.5 along the path.
            splitLength = totalLength / numSegments;

            YList pathlist = graph.GetPathList(edge);
            // The path list starts at the source point, so popping one point first gives the start
            // of the first path segment.
            YPoint point1 = (YPoint)pathlist.Pop();
            YPoint previousPoint = null;
            Node previousSegment = edge.Source;
            // A sub-edge being split again still maps to its original edge, so every dummy refers
            // to an edge that exists before splitting.
            Edge origEdge = (segmentOrigins.Get(edge) == null) ? edge : (Edge)segmentOrigins.Get(edge);
            // segmentLength is the distance already covered along the path since the last dummy
            // node, or since the source if none exists yet.
            double segmentLength = 0;
            while (!pathlist.IsEmpty())
            {
                previousPoint = point1;
                point1 = (YPoint)pathlist.Pop();
                double length = YPoint.Distance(previousPoint, point1);
                double cos = (point1.X - previousPoint.X) / length;
                double sinus = (point1.Y - previousPoint.Y) / length;
                // vermessLength is the distance from previousPoint to the next split position on
                // this straight piece of the path.
                double vermessLength = splitLength - segmentLength;

                if (vermessLength < length)
                {
                    // One piece of the path can hold several split positions. Each new dummy is
                    // chained to the previous one, so the sub-edges run source to target in order.
                    for (; (vermessLength < length); vermessLength += splitLength)
                    {
                        double x = previousPoint.X + (vermessLength * cos);
                        double y = previousPoint.Y + (vermessLength * sinus);
                        Node subdividingNode = graph.CreateNode();
                        graph.SetSize(subdividingNode, splitNodeSizeValue, splitNodeSizeValue);
                        graph.SetCenter(subdividingNode, x, y);
                        splitNodeOrigins.Set(subdividingNode, origEdge);
                        Edge subSegment = graph.CreateEdge(previousSegment, subdividingNode);
                        segmentOrigins.Set(subSegment, origEdge);
                        previousSegment = subdividingNode;
                    }
                    // After the loop, vermessLength has gone one step past the end of the piece.
                    // This line leaves the distance from the last dummy to the end of the piece,
                    // which carries over to the next piece.
                    segmentLength = length - (vermessLength - splitLength);
                }
                else
                {
                    segmentLength += length;
                }
            }
            // The last sub-edge closes the chain at the real target. Without it the chain would
            // end at a dummy node.
            Edge lastSubSegment = graph.CreateEdge(previousSegment, edge.Target);
            segmentOrigins.Set(lastSubSegment, origEdge);
            // The original edge is hidden, not removed. Undoing the split can then unhide it with
            // its identity intact, and graph.Contains tells whether it has been restored yet.
            graph.Hide(edge);
        }

        /// <summary>
        /// Undoes the subdivision of edges during the layout by removing new nodes and restoring the edges as before.
        /// </summary>
        private void UndoEdgeSplits(LayoutGraph graph, INodeMap splitNodeOrigins)
        {
            // The first pass rebuilds each original edge's route. The second pass deletes the
            // dummies afterwards. Deleting during the first pass would break the chains that later
            // nodes of the same edge still walk.
            INodeCursor cursor = graph.GetNodeCursor();
            while (cursor.Ok)
            {
                Node node = cursor.Node;
                Edge origEdge = (Edge)splitNodeOrigins.Get(node);
                if (origEdge != null)
                {
                    // Only the first dummy met for a given edge rebuilds it. Unhiding makes
                    // Contains true, so later dummies of the same chain are skipped.
                    if (!graph.Contains(origEdge))
                    {
                        // Dummy nodes have exactly one in-edge, so following in-edges backwards
                        // reaches the first dummy of the chain. The loop stops at the real source.
                        Node headNode = node.GetInEdgeCursor(null).Edge.Source;
                        while (splitNodeOrigins.Get(headNode) != null)
                        {
                            node = headNode;
                            headNode = node.GetInEdgeCursor(null).Edge.Source;
                        }

                        graph.Unhide(origEdge);
                        // Start from the sub-edge that leaves the real source and follow out-edges
                        // until a sub-edge ends at a node that is not a dummy, which is the real
                        // target.
                        Edge currentEdge = node.FirstInEdge;
                        YList path = new YList();
                        YPoint lastPoint = null;
                        while ((splitNodeOrigins.Get(currentEdge.Target) != null))
                        {
                            YPoint p1 = graph.GetSourcePointAbs(currentEdge);
                            // A point equal to the previous one is skipped, so joined sub-edges
                            // add no repeated bend where they meet.
                            if (!p1.Equals(lastPoint))
                            {
                                path.Add(p1);
                            }
                            path.Splice(graph.GetPointList(currentEdge));
                            lastPoint = graph.GetTargetPointAbs(currentEdge);
                            if (!lastPoint.Equals(p1))
                            {
                                path.Add(lastPoint);
                            }
                            currentEdge = currentEdge.Target.FirstOutEdge;
                        }
                        // The last sub-edge, which ends at the real target, is added after the
                        // loop because the loop condition stops before it.
                        YPoint point1 = graph.GetSourcePointAbs(currentEdge);
                        if (!point1.Equals(lastPoint))
                        {
                            path.Add(point1);
                        }
                        path.Splice(graph.GetPointList(currentEdge));
                        lastPoint = graph.GetTargetPointAbs(currentEdge);
                        if (!lastPoint.Equals(point1))
                        {
                            path.Add(lastPoint);
                        }
                        // The rebuilt path runs from source point to target point through every
                        // point of the sub-edges, so the restored edge follows the route the core
                        // layout gave the chain.
                        graph.SetPath(origEdge, path);
                    }
                }
                cursor.Next();
            }

            INodeCursor cursor2 = graph.GetNodeCursor();
            while (cursor2.Ok)
            {
                if (splitNodeOrigins.Get(cursor2.Node) != null)
                {
                    // Removing a dummy node also removes its attached sub-edges, so no separate
                    // edge cleanup is needed.
                    graph.RemoveNode(cursor2.Node);
                }
                cursor2.Next();
            }
        }

        /// <summary>
        /// Returns the length of the average edge of the specified graph.
        /// </summary>
        internal virtual double GetAverageEdgeLength(LayoutGraph graph)
        {
            double totalLength = 0;
            IEdgeCursor cursor = graph.GetEdgeCursor();
            while (cursor.Ok)
            {
                totalLength += GetEdgeLength(graph, cursor.Edge);
                cursor.Next();
            }
            // A graph without edges gives 0 / 0, which for double is NaN, not an exception.
            return totalLength / graph.E;
        }

        /// <summary>
        /// Returns the length of the specified edge;
        /// </summary>
        internal virtual double GetEdgeLength(LayoutGraph graph, Edge edge)
        {
            // Measures the distance between the endpoint nodes only, not the length of the bend
            // path.
            return LayoutGraphUtilities.GetNodeDistance(graph, edge.Source, edge.Target);
        }
        /// <summary>
        /// The wrapped core layout algorithm.
        /// This layout will be run after all required preparations in <see cref="ApplyLayout"/> have
        /// been done.
        /// </summary>
        public virtual ILayoutAlgorithm CoreLayout
        {
            get { return coreAlgorithm; }
            set { coreAlgorithm = value; }
        }


        /// <summary>
        /// Marks nodes that carry an origin edge in the split map, which holds only for dummy nodes
        /// created by this stage.
        /// </summary>
        private sealed class EdgeExistenceProvider : DataProviderAdapter
        {
            private readonly INodeMap splitNodeOrigins;

            public EdgeExistenceProvider(INodeMap splitNodeOrigins)
            {
                this.splitNodeOrigins = splitNodeOrigins;
            }

            public override bool GetBool(Object dataHolder)
            {
                return (splitNodeOrigins.Get(dataHolder) != null);
            }
        }
    }
}
