using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// 	<para>
	/// Layout stage for preferring polyline bends for connectors. Bends positions are
	/// preferred if they produce polylines with segments of similar lengths.
	/// </para>
	/// </summary>
	public class PolylineLayoutStage : LayoutStageBase
	{
        private const double Eps = 1.0E-6;

        private object affectedNodesDpKey;
	    private object affectedEdgesDpKey;
	    private sbyte scope;
	    private double minimumNodeToEdgeDistance = 10.0;
        /// <summary>
        /// The setter limits this to the range 0 to 0.5.
        /// </summary>
        private double maximumNonOrthogonalSegmentRatio = 0.50;
        private double preferredPolylineSegmentLength = 50.0;
        private IEdgeMap selectionMap0;
        private IEdgeMap edgeLayoutDescriptorMap0;
        internal HashMap edgeInfoByPathIndex;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="coreLayouter">if specified, this algorithm will be invoked on the graph before applying this layout stage.</param>
        public PolylineLayoutStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
        {
            affectedEdgesDpKey = LayoutKeys.AffectedEdgesDpKey;
            affectedNodesDpKey = LayoutKeys.AffectedNodesDpKey;
        }

        /// <summary>
        /// Creates the edge router specialized for this algorithm.
        /// </summary>
        /// <returns>the instance of the router to be used</returns>
        private static EdgeRouter ConfigureRouter()
        {
            return new PolylineEdgeRouter()
            {
                Scope = Scope.RouteAffectedEdges
            };
        }

		/// <summary>
		/// Configures the data key that will be used by the algorithm
		/// to locate the node selection information.
		/// <para>
		/// All nodes that are associated with the DataProvider 
		/// registered for this key will be considered as <b>affected nodes</b>.
		/// Note that a DataProvider associated with this key will never be exported
		/// to the LayoutGraph 
		/// </para>
		/// </summary>
		/// <value>
		/// The key that is used to obtain the information about which nodes are affected
		/// (i.e. need to be moved away/change size) by the re-layout.
		/// </value>
		/// <exception cref="ArgumentException">if the given key is null</exception>
		public virtual object AffectedNodesDpKey
		{
            get { return affectedNodesDpKey; }
			set
			{
				if (value == null)
				{
					// A null key is rejected because lookups by this key are made during layout.
					throw new ArgumentException("null");
				}
                affectedNodesDpKey = value;
			}
		}

		/// <summary>
		/// Configures the DataProvider key that will be used by the layout stage 
		/// to locate the edge selection information. 
		/// <para>
		/// All edges in graph that are associated with the <see cref="T:zaldaNia.Algorithms.IDataProvider"/>
		/// registered for this key will be considered as <b>affected edges</b>. 
		/// Note that a DataProvider associated with this key will never be exported
		/// to the LayoutGraph 
		/// </para>
		/// </summary>
		/// <value>
		/// The key that is used to obtain the information about which edges are affected
		/// (i.e. need to be rerouted) by the re-layout. 
		/// Note that this information may be null if
		/// the associated router does not support partial rerouting.
		/// </value>
		/// <exception cref="ArgumentException">if the given key is null</exception>
		public virtual object AffectedEdgesDpKey
		{
            get { return affectedEdgesDpKey; }
			set
			{
				if (value == null)
				{
					throw new ArgumentException("null");
				}
                affectedEdgesDpKey = value;
			}
		}


		/// <summary>
		/// Specifies the <see cref="T:zaldaNia.Layout.Router.Scope"/>.
		/// </summary>
		/// <remarks>
		/// By default this mode is set to <see cref="F:zaldaNia.Layout.Router.Scope.RouteAllEdges"/>.
		/// </remarks>
		/// <exception cref="ArgumentException">
		/// when the given mode is not a member of the <see cref="T:zaldaNia.Layout.Router.Scope"/> enum type 
		/// </exception>
		public virtual Scope Scope
        {
            get { return (Scope)scope; }
            set
            {
                switch (value)
                {
                    case Scope.RouteAllEdges:
                    case Scope.RouteAffectedEdges:
                    case Scope.RouteEdgesAtAffectedNodes:
                        break;
                    default:
                        // Values are stored as sbyte, so only the three listed scopes are
                        // accepted.
                        throw new ArgumentException("Not a valid scope: " + ((sbyte)value).ToString());
                }
                scope = (sbyte)value;
            }
        }

        
        /// <summary>
        /// The minimum distance that the polyline bends can be from nodes.
        /// </summary>
        public virtual double MinimumNodeToEdgeDistance
        {
            get { return minimumNodeToEdgeDistance; }
            set
            {
                if (value < 0.0)
                {
                    throw new ArgumentException("The distance must not be less than 0!");
                }
                minimumNodeToEdgeDistance = value;
            }
        }

        /// <summary>
        /// The maximum ratio of segment lengths so that adjacent segments are still preferring to be aligned.
        /// </summary>
        public virtual double MaximumNonOrthogonalSegmentRatio
        {
            get { return maximumNonOrthogonalSegmentRatio; }
            set
            {
                if (value < 0.0 || value > 0.50) 
                {
                    throw new ArgumentException("The ratio must be between 0 and 0.5!");
                }
                maximumNonOrthogonalSegmentRatio = value;
            }
        }

        /// <summary>
        /// The length of segments that the layout will try to achieve.
        /// </summary>
        public virtual double PreferredPolylineSegmentLength
        {
            get { return preferredPolylineSegmentLength; }
            set
            {
                if (value < 0.0)
                {
                    throw new ArgumentException("The length must not be less than 0!");
                }
                preferredPolylineSegmentLength = value;
            }
        }

        /// <summary>
        /// Sets the data map that contains selection state of the original data of the layout graph.
        /// </summary>
        internal virtual void SetOriginalEdgeSelectionMap(IEdgeMap selectionMap)
        {
            this.selectionMap0 = selectionMap;
        }

        /// <summary>
        /// Sets the data map used to access edge layout info of the original data
        /// </summary>
		/// <param name="originalEdgeLayoutDescriptorMap">the edge layout info of the original input graph</param>
		internal virtual void SetOriginalEdgeLayoutDescriptorMap(IEdgeMap originalEdgeLayoutDescriptorMap)
        {
            this.edgeLayoutDescriptorMap0 = originalEdgeLayoutDescriptorMap;
        }
        
        /// <see cref="LayoutStageBase.ApplyLayout(LayoutGraph)"/>
        public override void ApplyLayout(LayoutGraph graph)
        {
            // The core layout runs first, so the steps below see the final node positions and edge
            // paths.
            ApplyLayoutCore(graph);

            EdgeList routableEdges = new EdgeList();
            IEdgeMap affectedEdgeMap = graph.CreateEdgeMap();

	        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
            IEdgeCursor ec = graph.GetEdgeCursor();
            while (ec.Ok)
            {
                Edge edge = ec.Edge;
                // Non-orthogonal edges are hidden for the whole run and are only shown again by
                // UnhideAll at the end.
                if (!EdgeRouter.IsOrthogonalPath(edge, graph))
	            {
		            layoutGraphHider.Hide(edge);
	            }
	            else if (NeedsRouting(edge, graph))
                {
                    routableEdges.Add(edge);
                    // The affected map records which edges take part, and later decides which
                    // edges stay visible for the collinear-bend cleanup.
                    affectedEdgeMap.SetBool(edge, true);
                }

                ec.Next();
            }
            
            // configure router
            EdgeRouter router = ConfigureRouter();
            router.MinimumNodeToEdgeDistance = MinimumNodeToEdgeDistance;
            router.AffectedEdgesDpKey = AffectedEdgesDpKey;
            router.AffectedNodesDpKey = AffectedNodesDpKey;
            router.Scope = Scope;

	        // configure search configuration
	        GroupingSupport grouping = new GroupingSupport(graph);
	        PathSearchConfiguration configuration = new PathSearchConfiguration(graph, grouping, router);
            // An externally set selection map takes precedence over the edges chosen here.
            IEdgeMap selectionMap = selectionMap0 ?? affectedEdgeMap;
	        PolylineRoutingContext layoutDataProviderAdapter = new PolylineRoutingContext(
		        graph, router.DefaultEdgeLayoutDescriptor, selectionMap
	        );
            // Descriptors from the original graph are copied onto every edge, so descriptors set
            // per edge override the router default.
            if (edgeLayoutDescriptorMap0 != null)
	        {
		        IEdgeCursor edges = graph.GetEdgeCursor();
		        while (edges.Ok)
		        {
			        Edge edge = edges.Edge;
			        layoutDataProviderAdapter.SetEdgeLayoutDescriptor(edge, (EdgeLayoutDescriptor) edgeLayoutDescriptorMap0.Get(edge));
			        edges.Next();
		        }
	        }
            // The data provider must be set before the partition is initialised and before the
            // path search reads edge data through the configuration.
            router.SetLayoutDataProvider(layoutDataProviderAdapter);

	        // init partition
            router.Partition.Init(configuration);

	        // create path search
	        PathSearchResult pathSearchResult = CreatePathSearch(graph, configuration);

	        EdgeSpacingArranger segmentAligner = new EdgeSpacingArranger();
            segmentAligner.LengthRatio = MaximumNonOrthogonalSegmentRatio;
            segmentAligner.Spacing = PreferredPolylineSegmentLength;
            segmentAligner.ArrangeEdges(
                routableEdges, pathSearchResult, configuration, this.edgeInfoByPathIndex
            );

            // The partition is cleared only after the edges are arranged, because the arrangement
            // reads cells through the configuration.
            router.Partition.Clear();

            // remove all nonaffected edges again
	        IEdgeCursor edges2 = graph.GetEdgeCursor();
            while (edges2.Ok)
            {
                Edge edge = edges2.Edge;
                if (!affectedEdgeMap.GetBool(edge))
                {
		            layoutGraphHider.Hide(edge);
                }
                edges2.Next();
            }

            // Only affected edges are visible at this point, so only their bends are reduced.
            new RemoveCollinearBendsStage().ApplyLayout(graph);

            // The graph is restored before the hidden edges are shown again, and the temporary
            // maps are disposed of last.
            layoutDataProviderAdapter.RestoreGraph();

            graph.DisposeEdgeMap(affectedEdgeMap);
            grouping.Dispose();
            layoutGraphHider.UnhideAll();
        }

        private bool NeedsRouting(Edge edge, Graph graph)
        {
            if (Scope == Scope.RouteAllEdges)
            {
                return true;
            }
            else if (Scope == Scope.RouteAffectedEdges)
            {
                IDataProvider affectedEdgesDP = graph.GetDataProvider(AffectedEdgesDpKey);
                // A missing provider means that no edge counts as affected.
                return (affectedEdgesDP != null && affectedEdgesDP.GetBool(edge));
            }
            else if (Scope == Scope.RouteEdgesAtAffectedNodes)
            {
                IDataProvider affectedNodesDP = graph.GetDataProvider(AffectedNodesDpKey);
                return (affectedNodesDP != null
                    && (affectedNodesDP.GetBool(edge.Source)
                        || affectedNodesDP.GetBool(edge.Target)));
            }
            else
            {
                return false;
            }
        }

        private PathSearchResult CreatePathSearch(LayoutGraph graph, PathSearchConfiguration configuration)
        {
            PathSearchResult pathSearchResult = new PathSearchResult(configuration);
            IEdgeCursor ec = graph.GetEdgeCursor();
            while (ec.Ok)
            {
                Edge e = (Edge) ec.Current;
                // Only edges with orthogonal bends get an edge info; edges without segments are
                // skipped.
                if (EdgeRouter.HasOrthogonalBends(e, graph))
                {
                    EdgeInfo edgeInfo = new EdgeInfo(e, configuration);
                    if (edgeInfo.SegmentCount() > 0)
                    {
                        pathSearchResult.SetEdgeInfo(e, edgeInfo);
                    }
                }
                ec.Next();
            }

            CreateParallelAndCollinearSegmentGroups(graph, pathSearchResult);

            return pathSearchResult;
        }

        private void CreateParallelAndCollinearSegmentGroups(LayoutGraph graph, PathSearchResult result)
        {
            HashMap pointSegmentInfoMap = new HashMap();
			// Map<YPoint, SegmentInfo>
            // create tmp map to identify collinear segments

            IEdgeCursor ec = graph.GetEdgeCursor();
            while (ec.Ok)
            {
				// GetEdgeInfo returns the infos registered just before this call.
				EdgeInfo edgeInfo = result.GetEdgeInfo(ec.Edge);
                if (edgeInfo != null)
                {
                    // use their path points to avoid splitting edges for e.g. self-loops
                    IToggleable iterator0 = edgeInfo.CalculatePathPoints().GetIterator();
                    // The first path point is consumed, so the point read for segment i is the
                    // start of segment i, beginning at i = 1.
                    iterator0.GetValue();

                    for (int i = 1; i < edgeInfo.SegmentCount(); i++)
                    {
                        if (!iterator0.IsEnabled())
                        {
                            break;
                        }
                        YPoint previousNonTrivialPoint = (YPoint) iterator0.GetValue();
                        SegmentInfo segmentInfo = edgeInfo.GetSegmentInfo(i);

                        // identify collinear segments
                        if (pointSegmentInfoMap.ContainsKey(previousNonTrivialPoint))
                        {
                            SegmentInfo collinear
                                = (SegmentInfo) pointSegmentInfoMap[previousNonTrivialPoint];
                            SegmentGroup existingGroup
                                = collinear.SegmentGroup;
                            if (existingGroup == null)
                            {
                                ObjectArrayList newGroup = new ObjectArrayList(5);
                                newGroup.Add(collinear);
                                newGroup.Add(segmentInfo);
                                existingGroup = new SegmentGroup(collinear.LocationRange, newGroup);
                                collinear.SegmentGroup = existingGroup;
                                segmentInfo.SegmentGroup = existingGroup;
                            }
                            else
                            {
                                existingGroup.SegmentInfos.Add(segmentInfo);
                                segmentInfo.SegmentGroup = existingGroup;
                            }
                        }
                        else
                        {
                            pointSegmentInfoMap[previousNonTrivialPoint] = (segmentInfo);
                        }
                    }
                }
                ec.Next();
            }

            // Map keys are exact points. After sorting, keys that differ by less than Eps become
            // neighbours and their groups are merged below.
            ObjectArrayList pointsForSegmentationClique = new ObjectArrayList(pointSegmentInfoMap.Keys);
            ListUtilities.SortWithComparer(pointsForSegmentationClique, new PointComparer());
            YPoint previousPoint = null;
            SegmentGroup lastSegmentGroup = null;
            for (int i = 0; i < pointsForSegmentationClique.Count; i++)
            {
                YPoint point = (YPoint) pointsForSegmentationClique[i];
                if (previousPoint != null && Math.Abs(previousPoint.X - point.X) < Eps &&  Math.Abs(previousPoint.Y - point.Y) < Eps)
                {
                    // In a run of nearly equal points, every later point's segments, or its whole
                    // group, are moved into the run's group.
                    if (lastSegmentGroup != null)
                    {
                        SegmentInfo segmentInfo2 = (SegmentInfo) pointSegmentInfoMap[point];
                        if (segmentInfo2.SegmentGroup != null)
                        {
							IToggleable extensionIt = CollectionExtensions.AsIterator<object>(segmentInfo2.SegmentGroup.SegmentInfos);
                            while (extensionIt.IsEnabled())
                            {
                                SegmentInfo si = (SegmentInfo)extensionIt.GetValue();
                                si.SegmentGroup = lastSegmentGroup;
                                lastSegmentGroup.SegmentInfos.Add(si);
                            }
                        }
                        else
                        {
                            segmentInfo2.SegmentGroup = lastSegmentGroup;
                            lastSegmentGroup.SegmentInfos.Add(segmentInfo2);
                        }
                    }
                    else
                    {
                        SegmentInfo segmentInfo1 = (SegmentInfo) pointSegmentInfoMap[previousPoint];
                        SegmentInfo segmentInfo2 = (SegmentInfo) pointSegmentInfoMap[point];
                        if (segmentInfo2.SegmentGroup != null)
                        {
                            lastSegmentGroup = segmentInfo2.SegmentGroup;
                            lastSegmentGroup.SegmentInfos.Add(segmentInfo1);
                            segmentInfo1.SegmentGroup = lastSegmentGroup;
                        }
                        else
                        {
                            lastSegmentGroup = new SegmentGroup(segmentInfo1.LocationRange, new ObjectArrayList(5));
                            lastSegmentGroup.SegmentInfos.Add(segmentInfo1);
                            lastSegmentGroup.SegmentInfos.Add(segmentInfo2);
                            segmentInfo1.SegmentGroup = lastSegmentGroup;
                            segmentInfo2.SegmentGroup = lastSegmentGroup;
                        }
                    }
                }
                else
                {
                    // A point outside tolerance ends the current run.
                    lastSegmentGroup = null;
                }

                previousPoint = point;
            }
        }

	    /// <summary>
	    /// Custom edge router tailored for routing the edges created by <see cref="T:zaldaNia.Layout.Router.Polyline.PolylineLayoutStage" />
	    /// </summary>
	    private sealed class PolylineEdgeRouter : EdgeRouter
	    {
            private GraphPartition partition;

            public PolylineEdgeRouter() : base(null)
	        {
	        }

            /// <see cref="EdgeRouter.CreateGraphPartition(IObstaclePartition)" />
            protected internal override GraphPartition CreateGraphPartition(IObstaclePartition decomposition)
            {
	            // don't surround the graph as is needed by the generic partition for expanded nodes etc.
				// but insert an extra processor that covers the potential node label area below all inner nodes
				BoundsAwarePartition smallMargin = new BoundsAwarePartition(decomposition);
				// The two listeners are registered before the partition is handed to the router.
				smallMargin.AddDynamicDecompositionListener(new ObstacleChangeListener());
				smallMargin.AddDynamicDecompositionListener(new PartitionChangeListener());
                return smallMargin;
            }

            public override GraphPartition Partition
            {
                get
                {
                    if (partition == null)
                    {
                        // A partition created by the base router is preferred. Otherwise one is
                        // built once over a fresh dynamic decomposition and cached.
                        partition = base.Partition;
                    }
                    if (partition == null)
                    {
                        DynamicObstacleDecomposition decomposition = new DynamicObstacleDecomposition();
                        partition = CreateGraphPartition(decomposition);
                    }
                    return partition;
                }
            }
        }

	    /// <summary>
	    /// Special decomposition processor that avoids surrounding the graph!
	    /// </summary>
	    private class BoundsAwarePartition : GraphPartition
	    {
            public BoundsAwarePartition(IObstaclePartition obstaclePartition) : base(obstaclePartition)
            {
            }

            internal override YRectangle GetGraphBounds(LayoutGraph graph, IList<object> obstacles)
            {
                // The bounds are the graph's bounding box united with every obstacle, then padded
                // on all sides. For example, with padding 5 a box of 100 by 50 at (0, 0) becomes
                // 110 by 60 at (-5, -5).
                Rectangle2D r = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor());

                IToggleable iter = CollectionExtensions.AsIterator<object>(obstacles);
                while (iter.IsEnabled())
                {
                    YRectangle r2 = ((Obstacle) iter.GetValue()).Bounds;
                    Rectangle2D r2d = new Rectangle2D(r2.X, r2.Y, r2.Width, r2.Height);
                    Rectangle2D.Union(r, r2d, r);
                }

                double padding = GetPadding();
                return new YRectangle(
                        r.X - padding,
                        r.Y - padding,
                        r.Width + 2 * padding,
                        r.Height + 2 * padding);
            }
        }

	    private sealed class PointComparer : IComparer<object>
        {
            public int Compare(object edge1, object edge2)
            {
                YPoint p1 = (YPoint) edge1;
                YPoint p2 = (YPoint) edge2;

                // Coordinates are compared with tolerance Eps, first by X and then by Y, so points
                // within Eps sort next to each other.
                if (p1.X < p2.X - Eps)
                {
                    return -1;
                }

                if (p1.X > p2.X + Eps)
                {
                    return 1;
                }

                // p1 >= p2 - eps && p1 <= p2 + eps
                if (p1.Y < p2.Y - Eps)
                {
                    return -1;
                }
                
				if (p1.Y > p2.Y + Eps)
				{
					return 1;
				}

                // Points equal within Eps on both axes yield the truncated difference of
                // coordinate sums, which is 0 for differences smaller than 1.
                return LangSupport.TruncateToInt((p1.X + p1.Y) - (p2.X + p2.Y));
            }
	    }
	}
}
