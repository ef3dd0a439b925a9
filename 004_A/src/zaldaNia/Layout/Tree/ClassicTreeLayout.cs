using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Tree
{
	using Node = zaldaNia.Algorithms.Node;
	using Edge = zaldaNia.Algorithms.Edge;
	using INodeMap = zaldaNia.Algorithms.INodeMap;
	using IDataProvider = zaldaNia.Algorithms.IDataProvider;
	using INodeCursor = zaldaNia.Algorithms.INodeCursor;
	using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;

	/// <summary>
	/// A configurable hierarchic layout algorithm for rooted tree structures.
	/// </summary>
	/// <remarks>
	/// <para>This algorithm requires a rooted tree structure.</para>
	/// <para>The distance between two successive levels can
	/// be adapted by setting <see cref="MinimumLayerDistance"/>, the distance between
	/// nodes of the same level by <see cref="MinimumNodeDistance"/>.  The placement of the
	/// edge ports is determined by the <see cref="PortStyle"/> property, the
	/// edge routing is controlled by the <see cref="EdgeRoutingStyle"/> setting.
	/// </para>
	/// <para>
	/// If <see cref="ParallelEdgeRouterEnabled"/>, <see cref="SelfLoopRouterEnabled"/> or
	/// <see cref="ComponentLayoutEnabled"/> are set to <code>true</code> the respective layout stage
	/// will be inserted into the layout process.
	/// </para>
	/// </remarks>
	public class ClassicTreeLayout : MultiStageLayout
	{
		/// <summary>
		/// This key is shared with TreeLayout, so a root flagged for either layout is read here.
		/// </summary>
		public static readonly zaldaNia.Algorithms.NodeDpKey<bool> SelectedRootDpKey = TreeLayout.SelectedRootDpKey;

		/// <summary>
		/// This provider returns the same descriptor for every data holder, so all nodes share one
		/// multi-parent setting.
		/// </summary>
		private sealed class ConstantDescriptorProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
		{
			private readonly zaldaNia.Layout.Tree.MultiParentDescriptor descriptor;

			public ConstantDescriptorProvider(zaldaNia.Layout.Tree.MultiParentDescriptor descriptor)
			{
				this.descriptor = descriptor;
			}

			public override object Get(object dataHolder)
			{
				// Every data holder gets this one shared descriptor.
				return this.descriptor;
			}
		}

		private class EdgeLabelAwareTreeLayout : TreeLayout
		{
			private readonly zaldaNia.Layout.Tree.ClassicTreeLayout owner;

			protected internal override TreeLayout.SubtreeShape CreateNodeShape(Node node)
			{
				TreeLayout.SubtreeShape subtreeShape = base.CreateNodeShape(node);
				if (this.owner.integratedEdgeLabeling)
				{
					(new ParentEdgeLabelPlacer(node, this.graph)).PlaceEdgeLabels(subtreeShape, 0, this.labelSpacing, this.labelMargin, this.GetEdgeLabelOrientationSupport(), this.GetEdgeLabelDP(), this.GetEdgeReversedMap());
				}
				return subtreeShape;
			}

			protected override TreeLayout.SubtreeShape LayoutRoot(Node localRoot)
			{
				if (this.owner.integratedEdgeLabeling)
				{
					// Integrated labeling is switched off only for the base root layout and then
					// switched back on. The labels of this subtree are already placed by
					// CreateNodeShape.
					this.IntegratedEdgeLabeling = false;
					TreeLayout.SubtreeShape subtreeShape = base.LayoutRoot(localRoot);
					this.IntegratedEdgeLabeling = true;
					return subtreeShape;
				}
				return base.LayoutRoot(localRoot);
			}

			internal EdgeLabelAwareTreeLayout(zaldaNia.Layout.Tree.ClassicTreeLayout owner)
			{
				this.owner = owner;
			}

			private double labelSpacing = 2.0;

			private double labelMargin = 5.0;
		}

		private class PortOffsetAssignment : IPortAssignment
		{
			internal PortOffsetAssignment(sbyte inEdgeMode, sbyte outEdgeMode)
			{
				this.inEdgeMode = inEdgeMode;
				this.outEdgeMode = outEdgeMode;
			}

			public virtual void AssignPorts(LayoutGraph graph, Node node)
			{
				INodePlacer nodePlacer = (INodePlacer)graph.GetDataProvider(TreeLayout.NodePlacerDpKey).Get(node);
				RotatableNodePlacerBase.Matrix matrix = RotatableNodePlacerBase.Matrix.Default;
				if (nodePlacer is RotatableNodePlacerBase)
				{
					matrix = ((RotatableNodePlacerBase)nodePlacer).ModificationMatrix;
				}
				// The box uses the inverse of the placer's matrix, so width and height are
				// measured in the placer's unrotated frame. The same offsets then work for every
				// rotation.
				NodeLayoutBox box = new NodeLayoutBox(matrix.Inverse(), graph.GetNodeLayout(node));
				if (node.InDegree > 0)
				{
					this.AssignTargetPorts(node, graph, box);
				}
				if (node.OutDegree > 0)
				{
					this.AssignSourcePorts(node, graph, box);
				}
			}

			protected virtual void AssignTargetPorts(Node node, LayoutGraph graph, NodeLayoutBox box)
			{
				Edge firstInEdge = node.FirstInEdge;

				sbyte mode = this.inEdgeMode;
				// In fork mode the side is taken from this node's position among its parent's
				// out-edges. Even positions go to side mode and odd positions go to opposite mode,
				// which alternates children left and right.
				if (3 == mode)
				{
					Node source = firstInEdge.Source;
					bool evenPosition = true;
					IEdgeCursor outEdgeCursor = source.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						// The cursor stops at the first edge that reaches this node. A node with
						// no edge from firstInEdge.Source never hits the break, so it keeps the
						// parity after a full pass.
						if (outEdgeCursor.Edge.Target == node)
						{
							break;
						}
						evenPosition = !evenPosition;
						outEdgeCursor.Next();
					}
					if (evenPosition)
					{
						mode = 1;
					}
					else
					{
						mode = 2;
					}
				}
				switch (mode)
				{
					case 2:
					{
						graph.SetTargetPointRel(firstInEdge, new YPoint(-box.GetWidth() * 0.5, 0.0));
						break;
					}
					case 1:
					{
						graph.SetTargetPointRel(firstInEdge, new YPoint(box.GetWidth() * 0.5, 0.0));
						break;
					}
					default:
					{
						graph.SetTargetPointRel(firstInEdge, new YPoint(0.0, -box.GetHeight() * 0.5));
						break;
					}
				}
			}

			protected virtual void AssignSourcePorts(Node node, LayoutGraph graph, NodeLayoutBox box)
			{
				if (this.outEdgeMode == 0)
				{
					YPoint sourcePoint = new YPoint(0.0, box.GetHeight() * 0.5);
					IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						graph.SetSourcePointRel(outEdgeCursor.Edge, sourcePoint);
						outEdgeCursor.Next();
					}
				}
				else if (3 == this.outEdgeMode)
				{
					int outDegree = node.OutDegree;
					double width = box.GetWidth();
					double left = -width * 0.5;
					double right = width * 0.5;
					// Dividing by outDegree + 1 keeps every port strictly inside the box. With 3
					// out-edges and width 40, step is 10 and the ports sit at -10, 0, 10.
					double step = width / (double)(outDegree + 1);
					double y = box.GetHeight() * 0.5;
					int index = 0;
					IEdgeCursor outEdgeCursor2 = node.GetOutEdgeCursor(null);
					while (outEdgeCursor2.Ok)
					{
						// Even indices count inward from the left edge and odd ones from the
						// right, so ports alternate sides. With 4 out-edges and width 50, step is
						// 10 and the x offsets are -15, 15, -5, 5.
						if (index % 2 == 0)
						{
							int fromLeft = index / 2 + 1;
							graph.SetSourcePointRel(outEdgeCursor2.Edge, new YPoint(left + (double)fromLeft * step, y));
						}
						else
						{
							int fromRight = (index + 1) / 2;
							graph.SetSourcePointRel(outEdgeCursor2.Edge, new YPoint(right - (double)fromRight * step, y));
						}
						index++;
						outEdgeCursor2.Next();
					}
				}
				else
				{
					int outDegree = node.OutDegree;
					double width = box.GetWidth();
					double start = -width * 0.5;
					double step = width / (double)(outDegree + 1);
					if (2 == this.outEdgeMode)
					{
						// In the opposite mode both start and step flip sign, so ports run from
						// right to left in cursor order.
						start *= -1.0;
						step *= -1.0;
					}
					double y2 = box.GetHeight() * 0.5;
					int position = 1;
					IEdgeCursor outEdgeCursor3 = node.GetOutEdgeCursor(null);
					while (outEdgeCursor3.Ok)
					{
						graph.SetSourcePointRel(outEdgeCursor3.Edge, new YPoint(start + (double)position * step, y2));
						position++;
						outEdgeCursor3.Next();
					}
				}
			}

			internal const sbyte InEdgeCenter = 0;

			internal const sbyte InEdgeSide = 1;

			internal const sbyte InEdgeOpposite = 2;

			internal const sbyte InEdgeFork = 3;

			internal const sbyte OutEdgeCenter = 0;

			internal const sbyte OutEdgeSide = 1;

			internal const sbyte OutEdgeOpposite = 2;

			internal const sbyte OutEdgeFork = 3;

			private readonly sbyte inEdgeMode;
			private readonly sbyte outEdgeMode;
		}

		internal const double DefaultBusAlignment = 0.3;

		internal const double DefaultVerticalAlignment = 0.5;

		private System.Collections.Generic.IComparer<object> comparer;

		private int portStyle;

		private int edgeRoutingStyle;

		private double minimumBusSegmentDistance;

		private bool considerNodeLabels;

		private bool integratedEdgeLabeling;

		private RotatableNodePlacerBase.Matrix modificationMatrix;

		private sbyte leafPlacement = 5;

		private bool groupingSupported = true;

		private bool enforceGlobalLayering = true;

		private double minimumNodeDistance = 20.0;

		private double minimumLayerDistance = 40.0;

		private double busAlignment = 0.3;

		private double verticalAlignment = 0.5;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClassicTreeLayout"/> class.
		/// </summary>
		public ClassicTreeLayout()
		{
			this.comparer = new EdgeTargetXComparer();
			this.modificationMatrix = RotatableNodePlacerBase.Matrix.Default;
			// The hide-groups stage is on exactly when grouping is unsupported. The
			// GroupingSupported setter keeps this pairing.
			this.HideGroupsStageEnabled = !this.groupingSupported;
			ILayoutStage iLayoutStage = this.HideGroupsStage;
			if (iLayoutStage is zaldaNia.Layout.Grouping.HideGroupsStage)
			{
				((zaldaNia.Layout.Grouping.HideGroupsStage)iLayoutStage).HidingEmptyGroupNodes = false;
			}
			OrientationLayout orientationLayout = new OrientationLayout();
			// Edge labels are not considered by the orientation stage.
			orientationLayout.ConsiderEdgeLabels = false;
			this.OrientationLayout = orientationLayout;
		}

		/// <summary>
		/// Determines whether classic tree layout is suited.
		/// </summary>
		private bool IsSuitable(LayoutGraph graph)
		{
			return TreeLayout.CheckIsTree(graph, this.GroupingSupported, false) || this.IsMultiParentTree(graph);
		}

		/// <summary>
		/// Gets or sets a minimum distance for uniform bus container segments.
		/// </summary>
		/// <value>The minimum channel segment distance.</value>
		/// <exception cref="ArgumentException"> when setting with a negative
		/// distance value.</exception>
		/// <remarks> This value determines a desired minimum distance
		/// between uniform bus container segments. 
		/// If any <see cref="EdgeRoutingStyle"/> other than <see cref="EdgeRoutingStyle.Orthogonal"/>
		/// is chosen then this option is ignored internally. </remarks>
		public virtual double MinimumBusSegmentDistance
		{
			get
			{
				return this.minimumBusSegmentDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Minimum bus segment distance must not be negative.");
				}
				this.minimumBusSegmentDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether global layering ought to be enforced.
		/// </summary>
		/// <value><c>true</c> if global layering ought to be enforced; <c>false</c> otherwise.</value>
		/// <remarks>
		/// <para>Enforcing global layering places the nodes with a layered node placer
		/// so that nodes of the same depth share a layer.</para>
		/// </remarks>
		public virtual bool EnforceGlobalLayering
		{
			get
			{
				return this.enforceGlobalLayering;
			}
			set
			{
				this.enforceGlobalLayering = value;
			}
		}

		/// <summary>
		/// Gets or sets the leaf placement policy.
		/// </summary>
		/// <exception cref="ArgumentException">when setting with an unknown policy.</exception>
		/// <remarks>
		/// <para>The leaf placement policy dictates the placement of the leaf nodes
		/// of the tree, e.g. stacked to the left, to the right, on both sides, or
		/// on the same layer as their siblings.</para>
		/// </remarks>
		public virtual LeafPlacement LeafPlacement
		{
			get
			{
				return (LeafPlacement)this.leafPlacement;
			}
			set
			{
				sbyte policy = (sbyte)value;
				// The cast to uint turns negative values into large numbers, so one comparison
				// rejects anything outside 0 to 5.
				if ((uint)policy > 5u)
				{
					throw new ArgumentException("Invalid policy: " + ((sbyte)value).ToString());
				}
				this.leafPlacement = (sbyte)value;
			}
		}

		/// <summary>
		/// Determines the routing style used by the default node placer.
		/// </summary>
		/// <returns>Routing style for hierarchic node placing.</returns>
		private sbyte GetRoutingStyle()
		{
			// Polyline routing maps to placer style 3 and every other style maps to 1. The
			// multi-parent descriptor relies on this split.
			if (this.EdgeRoutingStyle == EdgeRoutingStyle.Plain)
			{
				return 3;
			}
			return 1;
		}

		/// <summary>
		/// Gets or sets a value indicating whether grouping is supported.
		/// </summary>
		/// <value><c>true</c> if grouping is supported; <c>false</c> otherwise.</value>
		/// <remarks>
		/// <para>If grouping is not supported, group nodes are hidden during layout.</para>
		/// </remarks>
		public virtual bool GroupingSupported
		{
			get
			{
				return this.groupingSupported;
			}
			set
			{
				this.groupingSupported = value;
				this.HideGroupsStageEnabled = !value;
			}
		}

		/// <summary>
		/// Lays out the specified graph.
		/// </summary>
		/// <param name="graph">The graph to be laid out</param>
		/// <exception cref="T:zaldaNia.Algorithms.InvalidGraphStructureException">when the 
		/// graph is not a tree.</exception>
		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			if (this.IsSuitable(graph))
			{
				if (this.RequiresTreeLayout(graph))
				{
					this.LayoutWithTreeLayout(graph);
				}
				else
				{
					this.LayoutFast(graph);
					// Collinear bends are removed only after the fast layout. The tree layout path
					// skips this step.
					new RemoveCollinearBendsStage().ApplyLayout(graph);
				}
				return;
			}
			// A graph that is neither a tree nor a multi-parent tree under the current settings is
			// rejected before any layout data is added.
			throw new zaldaNia.Algorithms.InvalidGraphStructureException("Graph is not a tree");
		}

		/// <summary>
		/// Decides whether the configurable tree layout has to be used instead of the fast implementation.
		/// </summary>
		/// <param name="graph">layout graph</param>
		/// <returns><c>true</c> if the configurable tree layout is needed;
		/// <c>false</c> otherwise.</returns>
		private bool RequiresTreeLayout(LayoutGraph graph)
		{
			// Any setting that the fast stage cannot express sends the graph to the configurable
			// tree layout. The fast path is taken only when the matrix is the Default instance,
			// compared by reference, and every other option is at its default value.
			if (object.ReferenceEquals(this.modificationMatrix, RotatableNodePlacerBase.Matrix.Default) && !this.IsMultiParentTree(graph) && !this.considerNodeLabels && !this.integratedEdgeLabeling && !this.HasNestedGroups(graph) && this.verticalAlignment == 0.5)
			{
				// The bus alignment and minimum bus segment distance are checked only when
				// edgeRoutingStyle is 1. With the other style they do not force the configurable
				// layout.
				if (this.edgeRoutingStyle != (int) EdgeRoutingStyle.Orthogonal || (this.busAlignment == DefaultBusAlignment && !(this.MinimumBusSegmentDistance > 0.0)))
				{
					if (this.leafPlacement != (sbyte) LeafPlacement.LeavesStackedLeftAndRight && this.leafPlacement != (sbyte) LeafPlacement.LeavesStackedLeft && this.leafPlacement != (sbyte) LeafPlacement.LeavesStackedRight && this.leafPlacement != (sbyte) LeafPlacement.LeavesStacked)
					{
						if (this.leafPlacement != (sbyte) LeafPlacement.SiblingsOnSameLayer || this.enforceGlobalLayering)
						{
							if (this.leafPlacement != (sbyte) LeafPlacement.AllLeavesOnSameLayer)
							{
								// Even with default settings, node halos still force the
								// configurable layout.
								return zaldaNia.Layout.NodeHalo.HasHalos(graph);
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Decides whether the graph is a tree only if nodes may have multiple parents.
		/// </summary>
		private bool IsMultiParentTree(LayoutGraph graph)
		{
			// This holds only when the graph fails the strict tree check but passes the
			// multi-parent check. It also requires global layering to be off and leaf placement
			// other than 4.
			return !this.enforceGlobalLayering && this.leafPlacement != (sbyte) LeafPlacement.AllLeavesOnSameLayer && !TreeLayout.CheckIsTree(graph, this.GroupingSupported, false) && TreeLayout.CheckIsTree(graph, this.GroupingSupported, true);
		}

		private bool HasNestedGroups(LayoutGraph graph)
		{
			return this.GroupingSupported && GroupingSupport.IsGrouped(graph) && !GroupingSupport.IsFlat(graph);
		}

		/// <summary>
		/// Lays out the given graph with the fast tree layout implementation.
		/// </summary>
		/// <param name="graph">graph to be laid out</param>
		private void LayoutFast(LayoutGraph graph)
		{
			TreeLayoutStage stage = new TreeLayoutStage();
			stage.SetComparer(this.Comparer);
			stage.SetEdgeRoutingStyle((int)this.EdgeRoutingStyle);
			stage.SetMinimumLayerDistance(this.MinimumLayerDistance);
			stage.SetMinimumNodeDistance(this.MinimumNodeDistance);
			stage.SetPortStyle((int)this.PortStyle);
			stage.ApplyLayoutCore(graph);
		}

		/// <summary>
		/// Lays out a tree using <see cref="TreeLayout"/> with node placers
		/// and port assignments chosen according to the current settings.
		/// </summary>
		/// <param name="graph">graph to be laid out</param>
		private void LayoutWithTreeLayout(LayoutGraph graph)
		{
			zaldaNia.Algorithms.INodeMap nodePlacerMap = graph.CreateNodeMap();
			graph.AddDataProvider(TreeLayout.NodePlacerDpKey, nodePlacerMap);
			zaldaNia.Algorithms.INodeMap comparerMap = graph.CreateNodeMap();
			graph.AddDataProvider(TreeLayout.OutEdgeComparerDpKey, comparerMap);
			zaldaNia.Algorithms.INodeMap portAssignmentMap = graph.CreateNodeMap();
			graph.AddDataProvider(TreeLayout.PortAssignmentDpKey, portAssignmentMap);
			LayeredNodePlacer layeredNodePlacer = new LayeredNodePlacer(this.modificationMatrix, this.modificationMatrix);
			layeredNodePlacer.LayerSpacing = this.minimumLayerDistance;
			layeredNodePlacer.Spacing = this.minimumNodeDistance;
			layeredNodePlacer.RoutingStyle = (LayeredRoutingStyle)this.edgeRoutingStyle;
			layeredNodePlacer.BusAlignment = this.busAlignment;
			layeredNodePlacer.VerticalAlignment = this.verticalAlignment;
			layeredNodePlacer.PolylineLabeling = (this.integratedEdgeLabeling || this.considerNodeLabels);
			DefaultNodePlacer defaultNodePlacer = new DefaultNodePlacer();
			defaultNodePlacer.ChildPlacement = ChildPlacement.HorizontalDownward;
			defaultNodePlacer.RootAlignment = RootAlignment.Median;
			defaultNodePlacer.VerticalDistance = this.minimumLayerDistance;
			defaultNodePlacer.HorizontalDistance = this.minimumNodeDistance;
			defaultNodePlacer.RoutingStyle = (RoutingStyle)this.GetRoutingStyle();
			defaultNodePlacer.VerticalAlignment = this.verticalAlignment;
			defaultNodePlacer.MinimumChannelSegmentDistance = this.MinimumBusSegmentDistance;
			DefaultNodePlacer leftStackedPlacer = new DefaultNodePlacer(ChildPlacement.VerticalToLeft, RootAlignment.LeadingOnBus, RoutingStyle.Fork, 20.0, 80.0);
			leftStackedPlacer.ChildPlacement = ChildPlacement.VerticalToLeft;
			leftStackedPlacer.RootAlignment = RootAlignment.LeadingOnBus;
			leftStackedPlacer.RoutingStyle = RoutingStyle.ForkAtRoot;
			leftStackedPlacer.VerticalDistance = this.minimumLayerDistance;
			// Stacked placers use the layer distance as their horizontal spacing, not the node
			// distance.
			leftStackedPlacer.HorizontalDistance = this.minimumLayerDistance;
			leftStackedPlacer.VerticalAlignment = this.verticalAlignment;
			DefaultNodePlacer rightStackedPlacer = new DefaultNodePlacer(ChildPlacement.VerticalToLeft, RootAlignment.LeadingOnBus, RoutingStyle.Fork, 20.0, 80.0);
			rightStackedPlacer.ChildPlacement = ChildPlacement.VerticalToRight;
			rightStackedPlacer.RootAlignment = RootAlignment.LeadingOnBus;
			rightStackedPlacer.RoutingStyle = RoutingStyle.ForkAtRoot;
			rightStackedPlacer.VerticalDistance = this.minimumLayerDistance;
			rightStackedPlacer.HorizontalDistance = this.minimumLayerDistance;
			rightStackedPlacer.VerticalAlignment = this.verticalAlignment;
			LeftRightNodePlacer leftRightNodePlacer = new LeftRightNodePlacer();
			leftRightNodePlacer.PlaceLastOnBottom = false;
			// The left/right placer puts half the layer distance between its two columns. A layer
			// distance of 40 gives 20.
			leftRightNodePlacer.HorizontalDistance = this.minimumLayerDistance * 0.5;
			leftRightNodePlacer.VerticalDistance = this.minimumLayerDistance;
			LayeredNodePlacer dendrogramPlacer = new LayeredNodePlacer(this.modificationMatrix, this.modificationMatrix);
			dendrogramPlacer.LayerSpacing = this.minimumLayerDistance;
			dendrogramPlacer.Spacing = this.minimumNodeDistance;
			dendrogramPlacer.RoutingStyle = (LayeredRoutingStyle)this.edgeRoutingStyle;
			dendrogramPlacer.BusAlignment = this.busAlignment;
			dendrogramPlacer.VerticalAlignment = this.verticalAlignment;
			dendrogramPlacer.PolylineLabeling = (this.integratedEdgeLabeling || this.considerNodeLabels);
			dendrogramPlacer.DendrogramStyle = true;
			IPortAssignment portAssignment = null;
			int portStyleValue = (int)this.PortStyle;
			switch (portStyleValue)
			{
				case (int) PortStyle.BorderCenter:
				{
					portAssignment = new ClassicTreeLayout.PortOffsetAssignment(0, 0);
					break;
				}
				case (int) PortStyle.BorderDistributed:
				{
					portAssignment = new ClassicTreeLayout.PortOffsetAssignment(0, 1);
					break;
				}
				case (int) PortStyle.PortConstraintsAware:
				{
					// Port style 3 uses the bus-of-leaves assignment. Any style other than 1, 2 or
					// 3 leaves the port assignment null.
					portAssignment = new DefaultPortAssignment(PortAssignmentMode.PortConstraint, 0.5);
					break;
				}
			}
			INodePlacer basePlacer;
			if (!this.EnforceGlobalLayering)
			{
				basePlacer = defaultNodePlacer;
			}
			else
			{
				basePlacer = layeredNodePlacer;
			}
			bool multiParent;
			zaldaNia.Algorithms.EdgeList reversedEdges;
			// A multi-parent graph is directed from its root by the tree helper. The edges it
			// reports are reversed right away and reversed back after the placers and port
			// assignments are set.
			if (multiParent = this.IsMultiParentTree(graph))
			{
				reversedEdges = TreeLayout.DirectTreeFromRoot(graph, true);
				IEdgeCursor edgeCursor = reversedEdges.Edges();
				while (edgeCursor.Ok)
				{
					graph.ReverseEdge(edgeCursor.Edge);
					edgeCursor.Next();
				}
			}
			else
			{
				Node root = null;
				// The first node flagged by SelectedRootDpKey becomes the root. If no node is
				// flagged, or the provider is absent, the root falls back to Trees.GetRoot.
				IDataProvider selectedRoots = graph.GetDataProvider(ClassicTreeLayout.SelectedRootDpKey);
				if (selectedRoots != null)
				{
					INodeCursor nodeCursor = graph.GetNodeCursor();
					while (nodeCursor.Ok)
					{
						Node candidate = nodeCursor.Node;
						if (selectedRoots.GetBool(candidate))
						{
							root = candidate;
							break;
						}
						nodeCursor.Next();
					}
				}
				if (root == null)
				{
					root = Trees.GetRoot(graph);
				}
				reversedEdges = Trees.DirectTree(graph, root);
			}
			HashMap maxDegreeCache = new HashMap();
			sbyte placement = (sbyte)this.LeafPlacement;
			INodeCursor nodeCursor2 = graph.GetNodeCursor();
			while (nodeCursor2.Ok)
			{
				Node node = nodeCursor2.Node;

				switch (placement)
				{
					case (sbyte) LeafPlacement.SiblingsOnSameLayer:
					{
						nodePlacerMap.Set(node, basePlacer);
						comparerMap.Set(node, this.comparer);
						break;
					}
					default:
					{
						if (placement == (sbyte) LeafPlacement.LeavesStackedLeft || placement == (sbyte) LeafPlacement.LeavesStackedRight || placement == (sbyte) LeafPlacement.LeavesStackedLeftAndRight || placement == (sbyte) LeafPlacement.LeavesStacked)
						{
							// Stacked placers are used only when every child is a leaf and there
							// are at least two of them. A count of -1 means a child is not a leaf,
							// and 0 or 1 keep the base placer.
							if (this.CountLeafChildren(node) <= 1)
							{
								nodePlacerMap.Set(node, basePlacer);
								comparerMap.Set(node, this.comparer);
							}
							else
							{
								if (placement == (sbyte) LeafPlacement.LeavesStackedLeft)
								{
									nodePlacerMap.Set(node, leftStackedPlacer);
								}
								else if (placement == (sbyte) LeafPlacement.LeavesStackedRight)
								{
									nodePlacerMap.Set(node, rightStackedPlacer);
								}
								else if (placement == (sbyte) LeafPlacement.LeavesStackedLeftAndRight)
								{
									// With exactly two leaves the left/right placer is skipped and
									// the right-stacked placer is used.
									if (this.CountLeafChildren(node) > 2)
									{
										nodePlacerMap.Set(node, leftRightNodePlacer);
									}
									else
									{
										nodePlacerMap.Set(node, rightStackedPlacer);
									}
								}
								else if (placement == (sbyte) LeafPlacement.LeavesStacked)
								{
									if (this.CountLeafChildren(node) > 2 && this.IsDominantSibling(node, maxDegreeCache))
									{
										nodePlacerMap.Set(node, leftRightNodePlacer);
									}
									else
									{
										nodePlacerMap.Set(node, rightStackedPlacer);
									}
								}
								// A stacked parent gets a null comparer, so its leaves stay in
								// edge order instead of being sorted.
								comparerMap.Set(node, null);
							}
						}
						else if (placement == (sbyte) LeafPlacement.AllLeavesOnSameLayer)
						{
							nodePlacerMap.Set(node, dendrogramPlacer);
							comparerMap.Set(node, this.comparer);
						}
						else
						{
							nodePlacerMap.Set(node, basePlacer);
							comparerMap.Set(node, this.comparer);
						}
						break;
					}
				}
				portAssignmentMap.Set(node, portAssignment);
				nodeCursor2.Next();
			}
			// The placer map is compared by reference to choose port offsets. This pass must
			// therefore run after every node has its placer and before the placers are replaced.
			if ((int) PortStyle.BorderDistributed == portStyleValue || (int) PortStyle.BorderCenter == portStyleValue)
			{
				IPortAssignment oppositeInAssignment = new ClassicTreeLayout.PortOffsetAssignment(2, 0);
				IPortAssignment sideInAssignment = new ClassicTreeLayout.PortOffsetAssignment(1, 0);
				IPortAssignment forkInAssignment = new ClassicTreeLayout.PortOffsetAssignment(3, 0);
				IPortAssignment oppositeOutAssignment = new ClassicTreeLayout.PortOffsetAssignment(0, 2);
				IPortAssignment forkOutAssignment = new ClassicTreeLayout.PortOffsetAssignment(0, 3);
				bool distributeOutPorts = (int) PortStyle.BorderDistributed == portStyleValue;
				INodeCursor nodeCursor3 = graph.GetNodeCursor();
				while (nodeCursor3.Ok)
				{
					Node child = nodeCursor3.Node;
					if (child.InDegree > 0)
					{
						Edge firstInEdge = child.FirstInEdge;
						Node source = firstInEdge.Source;
						// A child whose in-edge carries an integrated label keeps its default
						// in-port, so the label placement is not moved.
						bool hasLabel = this.HasIntegratedEdgeLabel(firstInEdge, graph);
						object parentPlacer = nodePlacerMap.Get(source);
						if (parentPlacer == rightStackedPlacer)
						{
							if (!hasLabel)
							{
								portAssignmentMap.Set(child, oppositeInAssignment);
							}
							if (distributeOutPorts)
							{
								portAssignmentMap.Set(source, oppositeOutAssignment);
							}
						}
						else if (parentPlacer == leftStackedPlacer)
						{
							if (!hasLabel)
							{
								portAssignmentMap.Set(child, sideInAssignment);
							}
						}
						else if (parentPlacer == leftRightNodePlacer)
						{
							if (!hasLabel)
							{
								portAssignmentMap.Set(child, forkInAssignment);
							}
							if (distributeOutPorts)
							{
								portAssignmentMap.Set(source, forkOutAssignment);
							}
						}
					}
					nodeCursor3.Next();
				}
			}
			// The edges reversed while directing the tree are flipped back before the actual
			// layout, so the tree layout sees the graph in its input direction.
			IEdgeCursor edgeCursor2 = reversedEdges.Edges();
			while (edgeCursor2.Ok)
			{
				graph.ReverseEdge(edgeCursor2.Edge);
				edgeCursor2.Next();
			}
			bool descriptorAdded = false;
			// A constant descriptor is added only when the caller supplied none. It is removed
			// after layout only in that case, so a provider set by the caller is left in place.
			if (multiParent && graph.GetDataProvider(TreeLayout.MultiParentDescriptorDpKey) == null)
			{
				MultiParentDescriptor multiParentDescriptor = new MultiParentDescriptor();
				sbyte edgeStyle = (this.GetRoutingStyle() == 1) ? ((sbyte)1) : ((sbyte)0);
				multiParentDescriptor.EdgeStyle = (MultiParentRoutingStyle)edgeStyle;
				multiParentDescriptor.VerticalAlignment = this.verticalAlignment;
				multiParentDescriptor.MinimumNodeDistance = this.minimumNodeDistance;
				// The bus distance is half the layer distance. A layer distance of 40 gives 20.
				multiParentDescriptor.MinimumBusDistance = this.minimumLayerDistance / 2.0;
				graph.AddDataProvider(TreeLayout.MultiParentDescriptorDpKey, new ClassicTreeLayout.ConstantDescriptorProvider(multiParentDescriptor));
				descriptorAdded = true;
			}
			// Multi-parent graphs use the plain TreeLayout. Other graphs use the label-aware
			// subclass, which places parent-edge labels per subtree.
			TreeLayout treeLayout = multiParent ? new TreeLayout() : new ClassicTreeLayout.EdgeLabelAwareTreeLayout(this);
			treeLayout.MultiParentAllowed = multiParent;
			treeLayout.IntegratedEdgeLabeling = this.integratedEdgeLabeling;
			treeLayout.ConsiderNodeLabels = this.considerNodeLabels;
			treeLayout.GroupingSupported = this.GroupingSupported;
			treeLayout.HideGroupsStage = this.HideGroupsStage;
			treeLayout.OrientationLayoutEnabled = false;
			treeLayout.ApplyLayoutCore(graph);
			if (descriptorAdded)
			{
				graph.RemoveDataProvider(TreeLayout.MultiParentDescriptorDpKey);
			}
			// The three maps are disposed and their providers removed, so the graph does not keep
			// keys that would affect later layouts.
			graph.DisposeNodeMap(nodePlacerMap);
			graph.DisposeNodeMap(comparerMap);
			graph.DisposeNodeMap(portAssignmentMap);
			graph.RemoveDataProvider(TreeLayout.NodePlacerDpKey);
			graph.RemoveDataProvider(TreeLayout.OutEdgeComparerDpKey);
			graph.RemoveDataProvider(TreeLayout.PortAssignmentDpKey);
		}

		/// <summary>
		/// Determines if the given edge has an integrated edge label or not.
		/// </summary>
		private bool HasIntegratedEdgeLabel(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.Graph graph)
		{
			zaldaNia.Algorithms.IDataProvider dataProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			if (this.IntegratedEdgeLabeling && dataProvider != null)
			{
				LabelLayoutData[] array = (LabelLayoutData[])dataProvider.Get(edge);
				return array != null && array.Length != 0;
			}
			return false;
		}

		/// <summary>
		/// Decides whether the given node has many children compared to its siblings.
		/// </summary>
		private bool IsDominantSibling(zaldaNia.Algorithms.Node node, System.Collections.Generic.IDictionary<object, object> maxDegreeCache)
		{
			// A node with several parents never dominates. A root always does.
			if (node.InDegree > 1)
			{
				return false;
			}
			if (node.InDegree == 0)
			{
				return true;
			}
			zaldaNia.Algorithms.Node source = node.FirstInEdge.Source;
			int maxDegree = 0;
			// The per-parent maximum is cached so that siblings sharing a parent do not rescan the
			// parent's children.
			if (maxDegreeCache.ContainsKey(source))
			{
				maxDegree = LangSupport.ConvertToInt32((IConvertible)maxDegreeCache[source]);
			}
			else
			{
				zaldaNia.Algorithms.INodeCursor successorCursor = source.GetSuccessorCursor();
				while (successorCursor.Ok)
				{
					zaldaNia.Algorithms.Node sibling = successorCursor.Node;
					// The candidate is compared by its leaf-child count but stored by its
					// OutDegree. The two agree whenever the count is not -1.
					if (this.CountLeafChildren(sibling) > maxDegree)
					{
						maxDegree = sibling.OutDegree;
					}
					successorCursor.Next();
				}
				maxDegreeCache[source] = maxDegree;
			}
			// A node dominates when its out-degree is more than half the largest sibling value.
			// With a maximum of 7, 7 / 2 is 3 in integer division, so out-degree 4 or more
			// qualifies.
			if (node.OutDegree > maxDegree / 2)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Computes the number of successors if all of them are leaves, otherwise -1.
		/// </summary>
		private int CountLeafChildren(zaldaNia.Algorithms.Node node)
		{
			int count = 0;
			zaldaNia.Algorithms.INodeCursor successorCursor = node.GetSuccessorCursor();
			while (successorCursor.Ok)
			{
				count++;
				zaldaNia.Algorithms.Node child = successorCursor.Node;
				// A child with its own children, or with more than one parent, is not a leaf, so
				// the whole node returns -1.
				if (child.OutDegree > 0 || child.InDegree > 1)
				{
					return -1;
				}
				successorCursor.Next();
			}
			return count;
		}

		/// <summary>
		/// Gets or sets the comparer which is used to sort the outgoing edges of a node.
		/// </summary>
		/// <value>The out edge comparer.</value>
		/// <remarks>
		/// This is accomplished by any
		/// <see cref="T:System.Collections.Generic.IComparer`1"/>
		/// implementation.
		/// </remarks>
		public virtual System.Collections.Generic.IComparer<object> Comparer
		{
			get
			{
				return this.comparer;
			}
			set
			{
				this.comparer = value;
			}
		}

		/// <summary>
		/// Gets or sets the port style of the tree algorithm.
		/// </summary>
		/// <value>Node port configuration.</value>
		/// <remarks>
		/// The port style determines the port locations of the edges at each node,
		/// and thereby the way edges are routed.
		/// </remarks>
		public virtual PortStyle PortStyle
		{
			get
			{
				return (PortStyle)this.portStyle;
			}
			set
			{
				this.portStyle = (int)value;
			}
		}

		/// <summary>
		/// Gets or sets the edge routing style of the tree algorithm.
		/// </summary>
		/// <value>Edge routing style for hierarchic node placing.</value>
		/// <exception cref="ArgumentException">when setting with an unknown edge routing style.</exception>
		/// <remarks>
		/// Possible values are restricted to <see cref="EdgeRoutingStyle.Orthogonal"/> or <see cref="EdgeRoutingStyle.Plain"/>.
		/// <see cref="EdgeRoutingStyle.Orthogonal"/> produces a drawing with bus structures,
		/// <see cref="EdgeRoutingStyle.Plain"/> uses no bus structures.
		/// </remarks>
		public virtual EdgeRoutingStyle EdgeRoutingStyle
		{
			get
			{
				return (EdgeRoutingStyle)this.edgeRoutingStyle;
			}
			set
			{
				if (value != EdgeRoutingStyle.Plain && value != EdgeRoutingStyle.Orthogonal)
				{
					throw new ArgumentException("Invalid layout style: " + ((int)value).ToString());
				}
				this.edgeRoutingStyle = (int)value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum distance between nodes on the same layer.
		/// </summary>
		/// <value>Minimum distance between two nodes.</value>
		/// <exception cref="ArgumentException">when setting to a negative number.</exception>
		public virtual double MinimumNodeDistance
		{
			get
			{
				return this.minimumNodeDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum distance between nodes: " + value.ToString());
				}
				this.minimumNodeDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum distance between two successive layers.
		/// </summary>
		/// <value>Minimum vertical distance between two layers.</value>
		/// <exception cref="ArgumentException">when setting to a negative number.</exception>
		public virtual double MinimumLayerDistance
		{
			get
			{
				return this.minimumLayerDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum layer distance: " + value.ToString());
				}
				this.minimumLayerDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether node labels are to be
		/// considered.
		/// </summary>
		/// <value>Specifies node label handling.</value>
		/// <remarks>Labeling is enabled if node labels or integrated edge labels
		/// are considered.</remarks>
		public virtual bool ConsiderNodeLabels
		{
			get
			{
				return this.considerNodeLabels;
			}
			set
			{
				this.considerNodeLabels = value;
				this.UpdateLabeling();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether integrated edge labels
		/// ought to be considered.
		/// </summary>
		/// <value>Specifies edge label handling.</value>
		/// <remarks>Labeling is enabled if node labels or integrated edge labels
		/// are considered.</remarks>
		public virtual bool IntegratedEdgeLabeling
		{
			get
			{
				return this.integratedEdgeLabeling;
			}
			set
			{
				this.integratedEdgeLabeling = value;
				this.UpdateLabeling();
			}
		}

		/// <summary>
		/// Configures the labeling stage according to the label settings.
		/// </summary>
		private void UpdateLabeling()
		{
			// With both label options off the labeling stage is disabled, and no translator is
			// created.
			if (!this.integratedEdgeLabeling && !this.considerNodeLabels)
			{
				this.LabelingEnabled = false;
				return;
			}
			// A new translator replaces any earlier one each time either label flag changes.
			LabelLayoutTranslator labelLayoutTranslator = new LabelLayoutTranslator();
			this.Labeling = labelLayoutTranslator;
			labelLayoutTranslator.TranslateEdgeLabels = this.integratedEdgeLabeling;
			labelLayoutTranslator.WriteBackEdgeLabels = this.integratedEdgeLabeling;
			labelLayoutTranslator.TranslateNodeLabels = this.considerNodeLabels;
			this.LabelingEnabled = true;
		}

		/// <summary>
		/// Gets or sets the bus alignment style
		/// </summary>
		/// <value>Vertical alignment of the bus in node's side.</value>
		/// <exception cref="ArgumentException">when setting outside
		/// of [0,1].</exception>
		/// <remarks> This value determines the bus alignment to the subtree root.
		/// Possible values are between <code>[0,1]</code>.  A value of zero
		/// instructs layout to align at the root port on its node side.
		/// Whereas a value of one means that, if the tree grows exponentially,
		/// then the bus structures are all in the same
		/// horizontal (or respective vertical ) line. Finally a value of 0.5
		/// denotes the position half way in between the root and
		/// subdrawing.
		/// 
		/// If any <see cref="EdgeRoutingStyle"/> other than <see cref="EdgeRoutingStyle.Orthogonal"/>
		/// is chosen then this option is ignored internally. </remarks>
		public virtual double BusAlignment
		{
			get
			{
				return this.busAlignment;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new ArgumentException("Vertical bus alignment value should lie within [0,1]: " + value.ToString());
				}
				this.busAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment.
		/// </summary>
		/// <value>Node placer dependent style for vertical alignment.</value>
		/// <exception cref="ArgumentException">when setting outside
		/// of [0,1].</exception>
		/// <remarks> Possible values are between <code>[0,1]</code>.  A value of
		/// zero means to align children at the top, a value of one means to
		/// align at the bottom.</remarks>
		public virtual double VerticalAlignment
		{
			get
			{
				return this.verticalAlignment;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new ArgumentException("Vertical alignment value should lie within [0,1]: " + value.ToString());
				}
				this.verticalAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the matrix by which the layout ought to be modified.
		/// </summary>
		/// <value>The matrix for transforming the resulting layout.</value>
		public virtual RotatableNodePlacerBase.Matrix ModificationMatrix
		{
			get
			{
				return this.modificationMatrix;
			}
			set
			{
				this.modificationMatrix = value;
			}
		}

		public override bool ComponentLayoutEnabled
		{
			set
			{
				base.ComponentLayoutEnabled = value;
			}
		}

		public override bool ParallelEdgeRouterEnabled
		{
			set
			{
				base.ParallelEdgeRouterEnabled = value;
			}
		}

		public override bool SelfLoopRouterEnabled
		{
			set
			{
				base.SelfLoopRouterEnabled = value;
			}
		}
	}
}
