using System;
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.SeriesParallel 
{

	/// <summary>
	/// This algorithm is intended for hierarchically arranging series-parallel graphs.
	/// <para>
	/// Non-series-parallel components and scattered node hierarchies can additionally be handled
	/// via <see cref="SeriesParallelLayout.GeneralGraphHandling"/>.
	/// </para>
	/// <para>
	/// In general, this algorithm discards all existing bend information and
	/// assigns specific ports and edge paths to the edges.
	/// In <see cref="FromSketchMode"/> the existing layout is kept as a starting point.
	/// </para>
	/// <para>
	/// Furthermore this algorithm allows to manipulate the aesthetics of the layout via
	/// options that control the lengths of polylines and octilinear segments and the slope
	/// of slanted segments.
	/// </para>
	/// </summary>
	public class SeriesParallelLayout : MultiStageLayout 
	{
		private const double Epsilon = 0.00001d;

		/// <summary>
		/// Identifies a data provider that can be used to obtain an <see cref="EdgeLayoutDescriptor"/>
		/// for edges.
		/// <b>Note:</b> If this data provider is not present, the descriptor configured via
		/// <see cref="DefaultEdgeLayoutDescriptor"/> is used.
		/// </summary>
		public static readonly EdgeDpKey<EdgeLayoutDescriptor> EdgeLayoutDescriptorDpKey = new EdgeDpKey<EdgeLayoutDescriptor>(
			typeof(SeriesParallelLayout), "EdgeLayoutDescriptorDpKey");

		/// <summary>
		/// Specifies the data provider key to find a custom out edge comparator for node objects.
		/// </summary>
		public static readonly NodeDpKey<IComparer<object>> OutEdgeComparerDpKey = new NodeDpKey<IComparer<object>>(
			typeof(SeriesParallelLayout), "OutEdgeComparerDpKey");

		/// <summary>
		/// Specifies the data provider key to find a custom port assignment for node objects.
		/// </summary>
		public static readonly NodeDpKey<IPortAssignment> PortAssignmentDpKey = new NodeDpKey<IPortAssignment>(
			typeof(SeriesParallelLayout), "PortAssignmentDpKey");

		/// <summary>
		/// Specifies the data provider key to find out which edge labels belong to non-series-parallel edges.
		/// </summary>
		/// <seealso cref="NonSeriesParallelEdgeLabelingAlgorithm"/>
		public static readonly IEdgeLabelLayoutDpKey<bool> NonSeriesParallelEdgeLabelsDpKey 
			= new IEdgeLabelLayoutDpKey<bool>(typeof(SeriesParallelLayout), "NonSeriesParallelEdgeLabelsDpKey");

		private readonly FeedbackEdgeLayoutStage feedbackEdgeStage;

		private readonly NonSeriesParallelLabelStage nonSeriesParallelLabelStage;
		private INodeMap nodeLocators;

		private IPortAssignment defaultPortAssignment;
		private IComparer<object> defaultOutEdgeComparer;
		private sbyte routingStyle = 0;
		private double minimumPolylineSegmentLength = 30.0d;
		private double minimumSlope = 0.25d;
		private double preferredOctilinearSegmentLength = 10.0d;
		private double minimumNodeToNodeDistance = 10.0d;
		private double minimumNodeToEdgeDistance = 10.0d;
		private double minimumEdgeToEdgeDistance = 5.0d;
		private bool considerNodeLabels = false;
		private bool integratedEdgeLabeling = false;
		private AbortHandler abortHandler;
		private double verticalAlignment = 0.5d;
		private EdgeLayoutDescriptor defaultEdgeLayoutDescriptor;
		private bool handleGroupsInternally = true;
		private bool generalGraphHandling = false;
		private bool fromSketchMode = false;

		public SeriesParallelLayout()
		{
			defaultPortAssignment = new DefaultPortAssignment(PortAssignmentMode.Distributed, 0.5);
			defaultOutEdgeComparer = new DefaultOutEdgeComparer();
			routingStyle = 0;
			// Groups are handled by the layout itself, so the generic hide-groups stage stays off.
			HideGroupsStageEnabled = !handleGroupsInternally;
			OrientationLayout orientationLayout = new OrientationLayout();
			// The orientation layout must ignore edge labels, because this layout positions them
			// itself.
			orientationLayout.ConsiderEdgeLabels = false;
			OrientationLayout = orientationLayout;
			defaultEdgeLayoutDescriptor = new EdgeLayoutDescriptor();
			feedbackEdgeStage = new FeedbackEdgeLayoutStage();
			nonSeriesParallelLabelStage = new NonSeriesParallelLabelStage();
		}

		internal virtual bool CanLayoutCoreImpl(LayoutGraph graph)
		{
			SeriesParallelContext context = new SeriesParallelContext(graph, this);
			GroupNodeExpander expander = new GroupNodeExpander(graph, context);
			bool result = TryDecompose(graph, null, expander);
			expander.Revert(graph);
			expander.Reset();
			context.Cleanup();
			return result;
		}

		private bool TryDecompose(LayoutGraph graph, LayoutGraph decomposition, GroupNodeExpander expander)
		{
			if (graph != null && !graph.Empty)
			{
				if (!GroupingSupport.IsFlat(graph))
				{
					GroupingSupport grouping = new GroupingSupport(graph);
					for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
					{
						Node node = nodeCursor.Node;
						if (grouping.HasChildren(node) && node.Degree > 0)
						{
							return false;
						}
					}
					grouping.Dispose();
				}
				return SeriesParallelDecomposer.DecomposeInto(graph, decomposition, expander);
			}
			return false;
		}

		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			// With fewer than two nodes nothing is arranged. Coordinates and paths are left
			// untouched.
			if (graph.NodeCount < 2)
			{
				return;
			}
			// Outside FromSketchMode all nodes start at the origin and all paths are cleared. In
			// FromSketchMode the existing coordinates feed the sketch comparer.
			if (!FromSketchMode)
			{
				for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
				{
					graph.SetCenter(nodeCursor.Node, 0.0d, 0.0d);
				}
				LayoutGraphUtilities.ResetPaths(graph, true);
			}
			nodeLocators = Maps.CreateHashedNodeMap();
			IDataProvider oldOutEdgeComparers = graph.GetDataProvider(SeriesParallelLayout.OutEdgeComparerDpKey);
			NodeList dummyNodes = new NodeList();
			IDataProvider oldNodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			// A graph with no edges, or with a single edge, is padded with dummy nodes so that it
			// decomposes. All dummy nodes are removed again in the finally block.
			if (graph.EdgeCount <= 1)
			{
				if (graph.EdgeCount == 0)
				{
					IDataProvider groupNodes = graph.GetDataProvider(GroupingKeys.GroupDpKey);
					Node[] nodes = graph.GetNodeArray();
					Node source = graph.CreateNode();
					dummyNodes.Add(source);
					Node sink = graph.CreateNode();
					dummyNodes.Add(sink);
					for (int i = 0; i < nodes.Length; i++)
					{
						// Group nodes get no dummy edges, so they stay out of the series-parallel
						// structure.
						if (groupNodes == null || !groupNodes.GetBool(nodes[i]))
						{
							graph.CreateEdge(source, nodes[i]);
							graph.CreateEdge(nodes[i], sink);
						}
					}
				}
				else
				{
					Edge firstEdge = graph.FirstEdge;
					Node sink = graph.CreateNode();
					dummyNodes.Add(sink);
					// With one edge, a dummy sink after its target gives a chain of two edges.
					graph.CreateEdge(firstEdge.Target, sink);
				}
				if (oldNodeIds != null)
				{
					// Dummy nodes have no ID in the original provider. The wrapper then returns
					// the node itself as its ID. The original provider is put back in the finally
					// block.
					graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new SeriesParallelLayout.FallbackDataProvider(oldNodeIds));
				}
			}
			SeriesParallelContext context = new SeriesParallelContext(graph, this);
			feedbackEdgeStage.SetPostProcessor(context);
			nonSeriesParallelLabelStage.SetLayoutContext(context);
			GroupNodeExpander expander = context.RoutingContext();
			DefaultLayoutGraph decomposition = new DefaultLayoutGraph();
			if (!TryDecompose(graph, decomposition, expander))
			{
				// The group expansion is undone before throwing, so the caller's graph is not left
				// modified.
				expander.Revert(graph);
				context.Cleanup();
				nodeLocators = null;
				if (!dummyNodes.IsEmpty())
				{
					for (INodeCursor dummyCursor = dummyNodes.Nodes(); dummyCursor.Ok; dummyCursor.Next())
					{
						graph.RemoveNode(dummyCursor.Node);
					}
					if (oldNodeIds != null)
					{
						graph.AddDataProvider(GroupingKeys.NodeIdDpKey, oldNodeIds);
					}
				}
				throw new InvalidGraphStructureException("Graph is not series-parallel");
			}
			abortHandler = AbortHandler.GetFromGraph(graph);
			if (FromSketchMode)
			{
				IComparer<object> sketchComparer = new SeriesParallelLayout.LeafEdgeComparer(graph, decomposition);
				// The sketch comparer temporarily replaces any user comparer for all nodes. It
				// must be set up before the group nodes are hidden, because it reads the current
				// paths.
				graph.AddDataProvider(OutEdgeComparerDpKey, DataProviders.CreateConstantDataProvider(sketchComparer));
			}
			expander.HideGroupNodes();
			// If hiding group nodes removes every node, nothing is left to arrange.
			if (graph.Empty)
			{
				expander.Reset();
				return;
			}
			try
			{
				Node root = Trees.GetRoot(decomposition);
				expander.CollectGroupRepresentatives(decomposition, root);
				ArrangeNodes(root, context);
				MoveLabels(graph, context);
				expander.UnhideGroupNodes();
				expander.ApplyGroupLayout(graph, context);
				expander.Revert(graph);
				SeriesParallelLayout.RemoveEdgeMarkerNodes(graph, context);
				new RemoveCollinearBendsStage().ApplyLayout(graph);
			}
			finally
			{
				graph.RemoveDataProvider(SeriesParallelLayout.OutEdgeComparerDpKey);
				if (oldOutEdgeComparers != null)
				{
					graph.AddDataProvider(OutEdgeComparerDpKey, oldOutEdgeComparers);
				}
				context.Cleanup();
				nodeLocators = null;
				if (!dummyNodes.IsEmpty())
				{
					for (INodeCursor dummyCursor = dummyNodes.Nodes(); dummyCursor.Ok; dummyCursor.Next())
					{
						graph.RemoveNode(dummyCursor.Node);
					}
					if (oldNodeIds != null)
					{
						graph.AddDataProvider(GroupingKeys.NodeIdDpKey, oldNodeIds);
					}
				}
			}
		}

		private static void RemoveEdgeMarkerNodes(LayoutGraph graph, SeriesParallelContext context)
		{
			INodeMap nodeInfos = context.NodeInfoMap();
			NodeList markerNodes = new NodeList();
			for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
			{
				Node node = nodeCursor.Node;
				if (nodeInfos.Get(node) is SeriesParallelLayout.EdgeMarker)
				{
					markerNodes.Add(node);
				}
			}
			// Marker nodes are collected first and removed afterwards, so the graph is not changed
			// while its node cursor is being walked.
			for (INodeCursor markerCursor = markerNodes.Nodes(); markerCursor.Ok; markerCursor.Next())
			{
				Node markerNode = markerCursor.Node;
				graph.RemoveNode(markerNode);
			}
		}

		private void ArrangeNodes(Node root, SeriesParallelContext context)
		{
			// In this order each child comes before its parent. The first loop therefore lays out
			// children before the parent that arranges them.
			Node[] nodes = GetBottomUpOrder(root);
			GroupNodeExpander expander = context.RoutingContext();
			// Group edges are shown only while the out-edges are sorted, so their order is also
			// determined.
			expander.UnhideGroupEdges();
			SeriesParallelLayout.SortOutEdges(context);
			expander.HideGroupEdges();
			LayoutGraphUtilities.ResetPaths(context.Graph(), false);
			for (int i = 0; i < nodes.Length; i++)
			{
				Node node = nodes[i];
				// Before the parent is laid out, each child's current Left and Top are saved in
				// Weight and Spacing. Weight and Spacing serve here only as scratch storage for
				// the offsets.
				PrepareChildOffsets(node, context);
				EdgeGroupBounds bounds = LayoutNode(node, context);
				context.SetNodeLayout(node, bounds);
				// After the parent's layout, Weight and Spacing hold how far the parent moved each
				// child. For example, a child at Left 10 that ends at Left 35 stores 25.
				StoreChildOffsets(node, context);
			}
			// This pass walks top-down, so every parent already holds its absolute offset. That
			// offset is added to the child's relative one, and the child's nodes are then
			// translated by the sum.
			for (int i = nodes.Length - 1; i >= 0; i--)
			{
				double offsetX = 0.0d;
				double offsetY = 0.0d;
				Node node = nodes[i];
				if (node != root)
				{
					Node parent = node.FirstInEdge.Source;
					EdgeGroupBounds parentBounds = context.GetNodeLayout(parent);
					offsetX = parentBounds.Weight();
					offsetY = parentBounds.Spacing();
				}
				EdgeGroupBounds bounds = context.GetNodeLayout(node);
				bounds.SetWeight(bounds.Weight() + offsetX);
				bounds.SetSpacing(bounds.Spacing() + offsetY);
				ApplyOffsets(node, offsetX, offsetY, context);
			}
		}

		private static void SortOutEdges(SeriesParallelContext context)
		{
			for (INodeCursor nodeCursor = context.Graph().GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
			{
				Node node = nodeCursor.Node;
				IComparer<object> comparer = context.GetOutEdgeComparer(node);
				if (comparer != null)
				{
					// The comparer receives the routed edges rather than the edges in the working
					// graph.
					node.SortOutEdges(new SeriesParallelLayout.MappedEdgeComparer(context, comparer));
				}
			}
		}

		private void MoveLabels(LayoutGraph graph, SeriesParallelContext context)
		{
			MoveNodeLabels(graph, graph.GetNodeCursor());
			MoveEdgeLabels(graph, context);
		}

		private void MoveNodeLabels(LayoutGraph graph, INodeCursor nodeCursor)
		{
			IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
			if (labelProvider != null)
			{
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					INodeLayout nodeLayout = graph.GetNodeLayout(node);
					LabelLayoutData[] labels = (LabelLayoutData[]) labelProvider.Get(node);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							LabelLayoutData label = labels[i];
							// Node label locations are stored relative to the node center and
							// become absolute here.
							double centerX = nodeLayout.X + nodeLayout.Width * 0.5d;
							double centerY = nodeLayout.Y + nodeLayout.Height * 0.5d;
							label.SetLocation(label.X + centerX, label.Y + centerY);
						}
					}
					nodeCursor.Next();
				}
			}
		}

		private void MoveEdgeLabels(LayoutGraph graph, SeriesParallelContext context)
		{
			IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			if (labelProvider != null)
			{
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					INodeLayout targetLayout = graph.GetNodeLayout(edge.Target);
					INodeLayout sourceLayout = graph.GetNodeLayout(edge.Source);
					LabelLayoutData[] labels = (LabelLayoutData[]) labelProvider.Get(edge);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							LabelLayoutData label = labels[i];
							double x = label.X;
							double y = label.Y;
							PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
							// Labels placed at the target are relative to the target's corner.
							// Labels placed at the source or the center are relative to the
							// source's corner.
							if (!descriptor.IsAtSource && !descriptor.IsAtCenter)
							{
								label.SetLocation(x + targetLayout.X, y + targetLayout.Y);
							}
							else
							{
								label.SetLocation(x + sourceLayout.X, y + sourceLayout.Y);
							}
							context.LabelOrientationSupport().PostProcessLabel(graph, label);
						}
					}
					edgeCursor.Next();
				}
			}
		}

		private void PrepareChildOffsets(Node node, SeriesParallelContext context)
		{
			for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				Node child = edge.Target;
				EdgeGroupBounds bounds = context.GetNodeLayout(child);
				if (bounds != null)
				{
					bounds.SetWeight(bounds.Left());
					bounds.SetSpacing(bounds.Top());
				}
			}
		}

		private void StoreChildOffsets(Node node, SeriesParallelContext context)
		{
			for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				Node child = edge.Target;
				EdgeGroupBounds bounds = context.GetNodeLayout(child);
				if (bounds != null)
				{
					bounds.SetWeight(bounds.Left() - bounds.Weight());
					bounds.SetSpacing(bounds.Top() - bounds.Spacing());
				}
			}
		}

		private void ApplyOffsets(Node node, double offsetX, double offsetY, SeriesParallelContext context)
		{
			EdgeGroupBounds bounds = context.GetNodeLayout(node);
			bounds.Translate(offsetX, offsetY);
			LayoutGraph graph = context.Graph();
			IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			// Each marker node stands in for an original edge. Its in-path and out-path are joined
			// into that edge's path.
			INodeCursor nodeCursor = bounds.GetNodes();
			while (nodeCursor.Ok)
			{
				Node markerNode = nodeCursor.Node;
				object info = context.NodeInfoMap().Get(markerNode);
				if (info is SeriesParallelLayout.EdgeMarker)
				{
					Edge originalEdge = ((SeriesParallelLayout.EdgeMarker) info).GetEdge();
					IEdgeLayout originalLayout = graph.GetEdgeLayout(originalEdge);
					IEdgeLayout inLayout = graph.GetEdgeLayout(markerNode.FirstInEdge);
					originalLayout.SourcePoint = inLayout.SourcePoint;
					YPoint lastPoint = inLayout.SourcePoint;
					for (int i = 0; i < inLayout.PointCount(); i++)
					{
						YPoint point = inLayout.GetPoint(i);
						originalLayout.AddPoint(point.X, point.Y);
						lastPoint = point;
					}
					// The marker's center is added as a bend only if it lies more than Epsilon off
					// the last point horizontally. This avoids a redundant bend.
					if (lastPoint != null && Math.Abs(lastPoint.X - graph.GetCenterX(markerNode)) > Epsilon)
					{
						originalLayout.AddPoint(graph.GetCenterX(markerNode), graph.GetCenterY(markerNode));
					}
					IEdgeLayout outLayout = graph.GetEdgeLayout(markerNode.FirstOutEdge);
					for (int i = 0; i < outLayout.PointCount(); i++)
					{
						YPoint point = outLayout.GetPoint(i);
						originalLayout.AddPoint(point.X, point.Y);
					}
					originalLayout.TargetPoint = outLayout.TargetPoint;
					if (IntegratedEdgeLabeling && labelProvider.Get(originalEdge) != null)
					{
						foreach (LabelLayoutData label in (LabelLayoutData[]) labelProvider.Get(originalEdge))
						{
							if (label.PreferredPlacementDescriptor.IsAtCenter)
							{
								Node source = originalEdge.Source;
								// Center labels were placed relative to the marker node, but
								// MoveEdgeLabels later adds the source's location. That offset is
								// applied here in advance.
								label.SetLocation(label.X + graph.GetX(markerNode) - graph.GetX(source), label.Y + graph.GetY(markerNode) - graph.GetY(source));
							}
						}
					}
				}
				nodeCursor.Next();
			}
		}

		private EdgeGroupBounds LayoutNode(Node node, SeriesParallelContext context)
		{
			abortHandler.Check();
			return GetNodeLocator(node, context.RoutingContext()).LocateNode(node, context);
		}

		private INodeLocator GetNodeLocator(Node node, GroupNodeExpander expander)
		{
			// Each locator is created once per decomposition node and cached until nodeLocators is
			// reset in the finally block.
			INodeLocator locator = (INodeLocator) nodeLocators.Get(node);
			if (locator != null)
			{
				return locator;
			}
			INodeLocator newLocator = CreateNodeLocator(node, expander);
			nodeLocators.Set(node, newLocator);
			return newLocator;
		}

		private INodeLocator CreateNodeLocator(Node node, GroupNodeExpander expander)
		{
			INodeLocator locator;
			NodeRelation relation = (NodeRelation) node.Graph.GetDataProvider(SeriesParallelDecomposer.DecompositionNodesKey).Get(node);
			// Relation kind 2 is laid out by SeriesParallelLayouter, kind 1 by ChainLayouter, and
			// every other kind by the default provider.
			if (2 == relation.Kind())
			{
				locator = new SeriesParallelLayouter();
			}
			else if (1 == relation.Kind())
			{
				locator = new ChainLayouter();
			}
			else
			{
				locator = new DefaultNodeLayoutProvider();
			}
			return expander.WrapComparers(locator, node);
		}

		/// <summary>
		/// The result lists the decomposition tree bottom-up. A node is pushed only when its last
		/// child has been emitted. The array returned by GetNodeArray is reused for the result.
		/// </summary>
		private Node[] GetBottomUpOrder(Node root)
		{
			Graph graph = root.Graph;
			ObjectArrayList stack = new ObjectArrayList(graph.N);
			int[] remainingChildren = new int[graph.N];
			Node[] nodes = graph.GetNodeArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				int outDegree = nodes[i].OutDegree;
				remainingChildren[i] = outDegree;
				if (outDegree == 0)
				{
					stack.Add(nodes[i]);
				}
			}
			int count = 0;
			while (!stack.IsEmpty())
			{
				Node node = (Node) stack.RemoveAt(stack.Count - 1);
				if (node != root)
				{
					// In the decomposition tree every node except the root has exactly one
					// in-edge, which leads to its parent.
					Node parent = node.FirstInEdge.Source;
					remainingChildren[parent.Index]--;
					if (remainingChildren[parent.Index] == 0)
					{
						stack.Add(parent);
					}
				}
				nodes[count++] = node;
			}
			// If any node is unreachable from the leaves, or the structure is not a tree, this
			// count falls short and an exception is thrown.
			if (count != graph.N)
			{
				throw new Exception("Not all nodes found!");
			}
			return nodes;
		}

		/// <summary>
		/// Returns true iff the graph is series-parallel.
		/// </summary>
		public static bool IsSeriesParallelGraph(Graph graph)
		{
			return SeriesParallelDecomposer.Decompose(graph);
		}

		/// <summary>
		/// Specifies whether node labels are taken into account by the layout.
		/// </summary>
		public virtual bool ConsiderNodeLabels
		{
			set
			{
				considerNodeLabels = value;
				ConfigureLabeling();
			}
			get
			{
				return considerNodeLabels;
			}
		}

		/// <summary>
		/// Specifies whether or not the edge labels of series parallel edges are placed
		/// when the layout step processes its input graph.
		/// If this mode is disabled, then edge labeling has to be done
		/// by an external <see cref="zaldaNia.Layout.AbstractLayoutStage.Core"/>.
		/// <para>
		/// By default, this property is set to false.
		/// </para>
		/// </summary>
		public virtual bool IntegratedEdgeLabeling
		{
			set
			{
				integratedEdgeLabeling = value;
				ConfigureLabeling();
			}
			get
			{
				return integratedEdgeLabeling;
			}
		}

		/// <summary>
		/// Determines how much space is available above and below
		/// an edge when it is placed. The value is clamped to the range from 0 to 1.
		/// <para>
		/// The default value is 0.5
		/// </para>
		/// </summary>
		public virtual double VerticalAlignment
		{
			set
			{
				// The value is clamped to the range 0 to 1, so 1.7 becomes 1.0 and -0.2 becomes
				// 0.0.
				verticalAlignment = Math.Max(0.0d, Math.Min(1.0d, value));
			}
			get
			{
				return verticalAlignment;
			}
		}

		/// <summary>
		/// Specifies whether or not the generalized graph handling should be enabled.
		/// <para>
		/// This stage allows to handle scattered node hierarchies and non-series-parallel graphs.
		/// If this mode is disabled, only pure series-parallel graphs are handled.
		/// </para>
		/// <para>
		/// By default, this property is set to false.
		/// </para>
		/// </summary>
		public virtual bool GeneralGraphHandling
		{
			set
			{
				generalGraphHandling = value;
				// Both stages are removed first, so setting the property repeatedly never adds
				// them twice.
				RemoveStage(feedbackEdgeStage);
				RemoveStage(nonSeriesParallelLabelStage);
				if (value)
				{
					// The label stage runs before the core layout and the feedback edge stage
					// after it.
					PrependStage(nonSeriesParallelLabelStage);
					AppendStage(feedbackEdgeStage);
				}
			}
			get
			{
				return generalGraphHandling;
			}
		}

		/// <summary>
		/// Allows to specify another algorithm that is used for routing the edges
		/// that don't meet the conditions of a series-parallel graph.
		/// </summary>
		public virtual ILayoutAlgorithm NonSeriesParallelEdgeRouter
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				feedbackEdgeStage.SetAlgorithm(value);
			}
			get
			{
				return feedbackEdgeStage.GetAlgorithm();
			}
		}

		/// <summary>
		/// Gets or sets the data provider key that marks for each edge whether it is a non series parallel edge. 
		/// </summary>
		public virtual object NonSeriesParallelEdgesDpKey
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				feedbackEdgeStage.SetAffectedEdgesKey(value);
			}
			get
			{
				return feedbackEdgeStage.GetAffectedEdgesKey();
			}
		}

		/// <summary>
		/// Allows to specify another layout algorithm that is used for placing the edge labels of non-series-parallel edges.
		/// </summary>
		public virtual ILayoutAlgorithm NonSeriesParallelEdgeLabelingAlgorithm
		{
			set
			{
				nonSeriesParallelLabelStage.SetLabelingAlgorithm(value);
			}
			get
			{
				return nonSeriesParallelLabelStage.GetLabelingAlgorithm();
			}
		}

		/// <summary>
		/// Gets or sets the data provider key that specifies for each edge whether its labels should be 
		/// placed via the <see cref="NonSeriesParallelEdgeLabelingAlgorithm"/>.
		/// </summary>
		/// <seealso cref="NonSeriesParallelEdgesDpKey"/>
		public virtual object NonSeriesParallelEdgeLabelSelectionKey
		{
			set
			{
				nonSeriesParallelLabelStage.SetAffectedLabelsKey(value);
			}
			get
			{
				return nonSeriesParallelLabelStage.GetAffectedLabelsKey();
			}
		}

		private void ConfigureLabeling()
		{
			// The label translator is installed only when at least one label kind is considered.
			// Otherwise labeling is turned off completely.
			if (!integratedEdgeLabeling && !considerNodeLabels)
			{
				LabelingEnabled = false;
			}
			else
			{
				LabelLayoutTranslator translator = new LabelLayoutTranslator();
				Labeling = translator;
				translator.TranslateEdgeLabels = integratedEdgeLabeling;
				translator.WriteBackEdgeLabels = integratedEdgeLabeling;
				translator.TranslateNodeLabels = considerNodeLabels;
				LabelingEnabled = true;
			}
		}

		/// <summary> 
		/// Gets or sets the node port assignment
		/// that is used for nodes without own port assignment information.
		/// </summary>
		public virtual IPortAssignment DefaultPortAssignment
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				defaultPortAssignment = value;
			}
			get
			{
				return defaultPortAssignment;
			}
		}

		/// <summary>
		/// Gets or sets the comparison strategy used for sorting the output edges of a node
		/// that does not have its own output comparison strategy defined in terms of an <see cref="OutEdgeComparerDpKey"/>.
		/// </summary>
		public virtual IComparer<object> DefaultOutEdgeComparer
		{
			set
			{
				defaultOutEdgeComparer = value;
			}
			get
			{
				return defaultOutEdgeComparer;
			}
		}

		/// <summary>
		/// The style of edges that are routed by the algorithm.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.SeriesParallel.RoutingStyle"/>
		public virtual RoutingStyle RoutingStyle
		{
			set
			{
				routingStyle = (sbyte) value;
			}
			get
			{
				return (RoutingStyle) routingStyle;
			}
		}

		/// <summary>
		/// The minimum length of the single polyline segments in edge paths.
		/// </summary>
		public virtual double MinimumPolylineSegmentLength
		{
			set
			{
				if (value < 0.0d)
				{
					throw new ArgumentException();
				}
				minimumPolylineSegmentLength = value;
			}
			get
			{
				return minimumPolylineSegmentLength;
			}
		}

		/// <summary>
		/// The maximum absolute slope of polyline segments that are not either perpendicular or parallel
		/// to their underlying layout orientation.
		/// This value must not be negative.
		/// </summary>
		public virtual double MinimumSlope
		{
			set
			{
				if (value < 0.0d)
				{
					throw new ArgumentException();
				}
				minimumSlope = value;
			}
			get
			{
				return minimumSlope;
			}
		}

		/// <summary>
		/// The preferred length of octilinear edge segments of 45-degrees.
		/// </summary>
		public virtual double PreferredOctilinearSegmentLength
		{
			set
			{
				if (value < 0.0d)
				{
					throw new ArgumentException();
				}
				preferredOctilinearSegmentLength = value;
			}
			get
			{
				return preferredOctilinearSegmentLength;
			}
		}

		/// <summary>
		/// Gets or sets the edge layout descriptor strategy used for describing
		/// single edges that don't have a edge layout descriptor that is stored in a data provider 
		/// with a key value of <see cref="EdgeLayoutDescriptorDpKey"/>.
		/// </summary>
		public virtual EdgeLayoutDescriptor DefaultEdgeLayoutDescriptor
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				defaultEdgeLayoutDescriptor = value;
			}
			get
			{
				return defaultEdgeLayoutDescriptor;
			}
		}

		/// <summary>
		/// The minimum distance that will be preserved for node bounding box distances.
		/// </summary>		
		/// <exception cref="ArgumentException">if value is negative.</exception>
		public virtual double MinimumNodeToNodeDistance
		{
			set
			{
				if (value < 0.0d)
				{
					throw new ArgumentException();
				}
				minimumNodeToNodeDistance = value;
			}
			get
			{
				return minimumNodeToNodeDistance;
			}
		}

		/// <summary>
		/// The minimum distance that will be preserved for node bounding box to edge distances.
		/// </summary>
		public virtual double MinimumNodeToEdgeDistance
		{
			set
			{
				if (value < 0.0d)
				{
					throw new ArgumentException();
				}
				minimumNodeToEdgeDistance = value;
			}
			get
			{
				return minimumNodeToEdgeDistance;
			}
		}

		/// <summary>
		/// The minimum distance that will be preserved for edge to edge distances.
		/// </summary>
		public virtual double MinimumEdgeToEdgeDistance
		{
			set
			{
				if (value < 0.0d)
				{
					throw new ArgumentException();
				}
				minimumEdgeToEdgeDistance = value;
			}
			get
			{
				return minimumEdgeToEdgeDistance;
			}
		}

		/// <summary>
		/// Specifies whether or not the FromSketchMode mode should be enabled.
		/// <para>
		/// In this mode, the existing coordinates are kept as a starting point and the outgoing
		/// edges of each node are ordered according to the existing layout.
		/// </para>
		/// </summary>
		public virtual bool FromSketchMode
		{
			set
			{
				fromSketchMode = value;
			}
			get
			{
				return fromSketchMode;
			}
		}

		public override bool ComponentLayoutEnabled
		{
			set
			{
				base.ComponentLayoutEnabled = value;
			}
		}

		public override bool SelfLoopRouterEnabled
		{
			set
			{
				base.SelfLoopRouterEnabled = value;
			}
		}

		private sealed class FallbackDataProvider : DataProviderAdapter
		{
			private readonly IDataProvider inner;

			public FallbackDataProvider(IDataProvider inner)
			{
				this.inner = inner;
			}

			/// <summary>
			/// When the inner provider returns null, the data holder itself serves as the value.
			/// </summary>
			public override object Get(object dataHolder)
			{
				object value = inner.Get(dataHolder);
				if (value != null)
				{
					return value;
				}
				return dataHolder;
			}
		}

		private sealed class MappedEdgeComparer : IComparer<object>
		{
			private readonly SeriesParallelContext context;
			private readonly IComparer<object> comparer;

			public MappedEdgeComparer(SeriesParallelContext context, IComparer<object> comparer)
			{
				this.context = context;
				this.comparer = comparer;
			}

			public int Compare(object edge1, object edge2)
			{
				Edge routedEdge1 = context.GetRoutedEdge((Edge) edge1);
				Edge routedEdge2 = context.GetRoutedEdge((Edge) edge2);
				return comparer.Compare(routedEdge1, routedEdge2);
			}
		}

		internal class EdgeMarker
		{
			private readonly Edge edge;

			public EdgeMarker(Edge edge)
			{
				this.edge = edge;
			}

			public virtual Edge GetEdge()
			{
				return edge;
			}
		}

		internal class EdgePair
		{
			private readonly bool forward;
			private readonly Edge forwardEdge;
			private readonly Edge backwardEdge;

			public EdgePair(bool forward, Edge forwardEdge, Edge backwardEdge)
			{
				this.forward = forward;
				this.forwardEdge = forwardEdge;
				this.backwardEdge = backwardEdge;
			}

			public virtual bool IsForward()
			{
				return forward;
			}

			/// <summary>
			/// This returns the backward edge when forward is false and the forward edge otherwise.
			/// </summary>
			public virtual Edge SelectEdge(bool forward)
			{
				if (!forward)
				{
					return backwardEdge;
				}
				return forwardEdge;
			}
		}

		/// <summary>
		/// This comparer is installed only in FromSketchMode. It orders out-edges by their
		/// horizontal position in the existing drawing.
		/// </summary>
		private class LeafEdgeComparer : IComparer<object>
		{
			private readonly LayoutGraph graph;
			private readonly INodeMap crossingCoordinates;
			private readonly IEdgeMap parallelEdges;

			public LeafEdgeComparer(LayoutGraph graph, Graph decomposition)
			{
				this.graph = graph;
				parallelEdges = Maps.CreateHashedEdgeMap();
				crossingCoordinates = Maps.CreateHashedNodeMap();
				ComputeCrossings(graph, decomposition);
			}

			public virtual int Compare(object edge1, object edge2)
			{
				Edge first = (Edge) edge1;
				Edge second = (Edge) edge2;
				return Comparers.Compare(GetSortKey(first), GetSortKey(second));
			}

			private double GetSortKey(Edge edge)
			{
				// Edges that are not parallel leaves sort by their target's current center X.
				if (!parallelEdges.GetBool(edge))
				{
					return graph.GetCenterX(edge.Target);
				}
				return crossingCoordinates.GetDouble(edge);
			}

			/// <summary>
			/// Parallel leaf edges are ordered by where their existing path crosses the height of
			/// the nearest other child. This keeps the sketch's left-to-right order even when their
			/// targets are stacked.
			/// </summary>
			private void ComputeCrossings(LayoutGraph graph, Graph decomposition)
			{
				IDataProvider relations = decomposition.GetDataProvider(SeriesParallelDecomposer.DecompositionNodesKey);
				NodeList parallelSources = new NodeList();
				HashSet visited = new HashSet();
				for (INodeCursor leafCursor = Trees.GetLeafNodes(decomposition, true).Nodes(); leafCursor.Ok; leafCursor.Next())
				{
					Node parent = leafCursor.Node.FirstInEdge.Source;
					NodeRelation relation = (NodeRelation) relations.Get(parent);
					// Only leaves whose parent relation is of kind 2 are marked. The visited set
					// stores each source once, even if it has several such leaves.
					if (relation.Kind() == 2)
					{
						Edge edge = relation.Source().GetEdge(relation.Target());
						parallelEdges.SetBool(edge, true);
						if (visited.TryAdd(relation.Source()))
						{
							parallelSources.Add(relation.Source());
						}
					}
				}
				for (INodeCursor sourceCursor = parallelSources.Nodes(); sourceCursor.Ok; sourceCursor.Next())
				{
					Node source = sourceCursor.Node;
					// minY is the smallest center Y among targets of out-edges that are not
					// parallel leaves. If every out-edge is a parallel leaf it stays
					// double.MaxValue, and such edges keep their target's center X as crossing.
					double minY = double.MaxValue;
					for (IEdgeCursor edgeCursor = source.GetOutEdgeCursor(null); edgeCursor.Ok; edgeCursor.Next())
					{
						Edge edge = edgeCursor.Edge;
						if (!parallelEdges.GetBool(edge))
						{
							minY = Math.Min(minY, graph.GetCenterY(edge.Target));
						}
					}
					for (IEdgeCursor edgeCursor = source.GetOutEdgeCursor(null); edgeCursor.Ok; edgeCursor.Next())
					{
						Edge edge = edgeCursor.Edge;
						YPointPath path = graph.GetPath(edge);
						// This fallback crossing is used when no point or segment of the path
						// reaches minY.
						double crossingX = graph.GetCenterX(edge.Target);
						YPoint previous = null;
						for (IPointCursor pointCursor = path.Points(); pointCursor.Ok; pointCursor.Next())
						{
							YPoint point = pointCursor.Point;
							// A bend lying exactly on minY gives the crossing directly. A later
							// segment can still overwrite it before the break.
							if (point.Y == minY)
							{
								crossingX = point.X;
							}
							if (previous != null)
							{
								YPoint upper = previous.Y < point.Y ? previous : point;
								YPoint lower = previous.Y > point.Y ? previous : point;
								// The segment must start strictly above minY and end at or below
								// it. This picks the first segment that crosses the horizontal
								// line at minY, and the loop stops there.
								if (upper.Y < minY && !(lower.Y <= minY))
								{
									// A vertical segment has no finite slope, so its crossing is
									// simply its X coordinate.
									if (lower.X != upper.X)
									{
										double slope = (lower.Y - upper.Y) / (lower.X - upper.X);
										crossingX = upper.X + (minY - upper.Y) / slope;
									}
									else
									{
										crossingX = upper.X;
									}
									break;
								}
							}
							previous = point;
						}
						crossingCoordinates.SetDouble(edge, crossingX);
					}
				}
			}
		}
	}
}
