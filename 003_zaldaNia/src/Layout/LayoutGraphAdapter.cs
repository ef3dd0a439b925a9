using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Annotations;
using zaldaNia.Controls;
using zaldaNia.Controls.Input;
using zaldaNia.Layout.Grouping;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.Styles;
using zaldaNia.Utils;
using zaldaNia.braraRex.Adapter;

namespace zaldaNia.Layout
{
	/// <summary>
	/// adapts a <see cref="IGraph">graph</see> to a <see cref="ILayoutProvider">layout graph adapter</see>
	/// </summary>
	public partial class LayoutGraphAdapter : ILayoutProvider, IGraphAdapter
	{
		private IGraph adaptedGraph;
		private readonly IMapper<IModelItem, object> nodeLayouts;
		private readonly IMapper<IModelItem, INodeLabelLayout[]> nodeLabelLayouts;
		private readonly IMapper<IEdge, IEdgeLabelLayout[]> edgeLabelLayouts;
		private readonly IMapper<ILabel, INodeLabelLayout> nodeLabelLayoutCache;
		private readonly IMapper<ILabel, IEdgeLabelLayout> edgeLabelLayoutCache;
		private readonly HashSet<ILabel> visitedPortLabels;
		private ISelectionModel<IModelItem> selectionModel;
		private ILabelCandidateDescriptorProvider ilabelCandidateDescriptorProvider;
		private IMapper<object, object> edgePreferredPlacementDescriptorMapper;
		private bool isInitialized;
		private object lastNullStyle;
		private bool lastNullStyleIsCached;
		private ItemMapping<ILabel, PortLabelPolicy> portLabelPolicies;
		private SizeD edgePortNodeSize;
		private bool hideEdgesAtEdges;
		private bool automaticEdgeGrouping;
		private bool fixPorts;
		private PortAdjustmentPolicy portAdjustmentPolicy;
		private bool copyStyles;
		private readonly Dictionary<object, IDataProvider> dataProviders = new Dictionary<object, IDataProvider>();
		private readonly Dictionary<object, object> styleCache = new Dictionary<object, object>(new IdentityComparer());

		/// <summary>
		/// Create a LayoutGraphAdapter instance with default settings.
		/// </summary>
		public LayoutGraphAdapter()
		{
			// The default edge port square is 3 x 3. Its center is the port location, as
			// EdgePortLayout computes it.
			EdgePortNodeSize = new SizeD(3, 3);
			PortLabelPolicies = new ItemMapping<ILabel, PortLabelPolicy>
			                      	{
				Constant = PortLabelPolicy.NodeLabel
			                      	};
			HideEdgesAtEdges = false;
			nodeLayouts = new DictionaryMapper<IModelItem, object>();
			nodeLabelLayouts = new DictionaryMapper<IModelItem, INodeLabelLayout[]>();
			edgeLabelLayouts = new DictionaryMapper<IEdge, IEdgeLabelLayout[]>();
			nodeLabelLayoutCache = new DictionaryMapper<ILabel, INodeLabelLayout>();
			edgeLabelLayoutCache = new DictionaryMapper<ILabel, IEdgeLabelLayout>();
			visitedPortLabels = new HashSet<ILabel>();
			FixPorts = false;
			AutomaticEdgeGrouping = true;
			this.PortAdjustmentPolicy = PortAdjustmentPolicy.Never;
		}


		/// <summary>
		/// Create a LayoutGraphAdapter instance with given graph, selection model and default settings.
		/// </summary>
		/// <param name="graph">The graph to be adapted.</param>
		/// <param name="selectionModel">The selection model of the graph.</param>
		public LayoutGraphAdapter([NotNull] IGraph graph, [CanBeNull] ISelectionModel<IModelItem> selectionModel = null)
			: this()
		{
			// The check repeats the one in the AdaptedGraph setter, so the exception names the
			// constructor parameter.
			if (graph == null)
			{
				throw new ArgumentNullException("graph");
			}
			SelectionModel = selectionModel;
			// AdaptedGraph can be set only once. Passing the graph here rules out later
			// assignment.
			AdaptedGraph = graph;
		}

		/// <summary>
		/// Initializes the cached values of the graph.
		/// </summary>
		/// <param name="graphCopy">The graph to initialize the cache for.</param>
		void InitLayout(IGraph graphCopy)
		{
			// This is resolved once per initialization and reused for every label candidate.
			ilabelCandidateDescriptorProvider = GetLabelCandidateDescriptorProvider(graphCopy);

			edgePreferredPlacementDescriptorMapper = graphCopy.MapperRegistry.GetObjectObjectMapper(EdgeLabelLayoutPreferredPlacementDescriptorDpKey);

			// These keys let code running on the copy map copied items back to the original nodes,
			// edges, labels and ports.
			dataProviders.Add(OriginalNodeDpKey, new YIdentityDataProvider());
			dataProviders.Add(OriginalEdgeDpKey, new YIdentityDataProvider());
			dataProviders.Add(OriginalNodeLabelDpKey, new OriginalNodeLabelLayoutDataProvider());
			dataProviders.Add(OriginalEdgeLabelDpKey, new OriginalEdgeLabelLayoutDataProvider());
			dataProviders.Add(OriginalSourcePortDpKey, new OriginalPortDataProvider(true));
			dataProviders.Add(OriginalTargetPortDpKey, new OriginalPortDataProvider(false));
			dataProviders.Add(UnconnectedPortsDpKey, new UnconnectedPortsDataProvider(this));

			// Nodes are processed before edges, so a port label that counts as a node label is
			// entered into visitedPortLabels first. The edge pass below then skips it, and no
			// label is laid out twice.
			foreach (INode node in graphCopy.Nodes)
			{
				object nodeLayout = CreateNodeLayout(node);
				nodeLayouts[node] = nodeLayout;
				INodeLabelLayout[] label = CreateNodeLabelLayout(node);
				nodeLabelLayouts[node] = label;
			}

			foreach (IEdge edge in graphCopy.Edges)
			{
				foreach (IPort port in edge.Ports)
				{
					// A port of an edge becomes a dummy node only when edges are attached to it.
					// This is the same filter NodeObjectsEnumerator applies, so the layouts match
					// the enumerated nodes.
					if (graphCopy.EdgesAt(port, AdjacencyTypes.All).Count > 0)
					{
						object edgePortLayout = CreateEdgePortLayout(port);
						nodeLayouts[port] = edgePortLayout;
						// Edge ports never carry labels of their own for the layout.
						nodeLabelLayouts[port] = NO_LABELS;
					}
				}
				object edgeLayout = CreateEdgeLayout(edge);
				nodeLayouts[edge] = edgeLayout;
				IEdgeLabelLayout[] edgeLabelLayout = CreateEdgeLabelLayout(edge);
				edgeLabelLayouts[edge] = edgeLabelLayout;
			}

			IDataProvider selectedItemsDataProvider = new SelectedItemsDataProvider(this);

			// The same provider answers for nodes and edges. An item is affected exactly when the
			// selection model reports it as selected.
			dataProviders.Add(LayoutKeys.AffectedNodesDpKey, selectedItemsDataProvider);
			dataProviders.Add(LayoutKeys.AffectedEdgesDpKey, selectedItemsDataProvider);

			dataProviders.Add(IntersectionCalculatorKeys.SourceIntersectionCalculatorDpKey, new IntersectionCalculatorProvider(true, this));
			dataProviders.Add(IntersectionCalculatorKeys.TargetIntersectionCalculatorDpKey, new IntersectionCalculatorProvider(false, this));

			// The grouping keys are only registered when the graph supports grouping, so
			// algorithms treat a flat graph as ungrouped.
			if (graphCopy.GetGroupingSupport().IsGroupingSupported())
			{
				dataProviders.Add(GroupingKeys.GroupDpKey, new IsGroupNodeDataProvider(graphCopy));
				dataProviders.Add(GroupingKeys.ParentNodeIdDpKey, new GroupIdDataProvider(graphCopy));
				dataProviders.Add(GroupingKeys.NodeIdDpKey, new YIdentityDataProvider());
				dataProviders.Add(GroupingKeys.GroupNodeInsetsDpKey, new GroupingInsetsProvider());
			}

			dataProviders.Add(PortDummyNodeDpKey, new PortDummyNodeDataProvider());
			dataProviders.Add(GroupingKeys.MinimumNodeSizeDpKey, new MinimumNodeSizeProvider());

			if (AutomaticEdgeGrouping)
			{
				// The target group id key is registered only if some port has more than one
				// incoming edge. Without such a port, the key stays absent and the algorithm sees
				// no edge groups.
				if (graphCopy.Ports.Any(port => graphCopy.InDegree(port) > 1))
				{
					dataProviders.Add(PortConstraintKeys.TargetGroupIdDpKey, new GroupIdsDataProvider(this, false));
				}

				// The same check applies to outgoing edges for the source group id key.
				if (graphCopy.Ports.Any(port => graphCopy.OutDegree(port) > 1))
				{
					dataProviders.Add(PortConstraintKeys.SourceGroupIdDpKey, new GroupIdsDataProvider(this, true));
				}
			}

			if (FixPorts)
			{
				// The strong constraint with PortSide.Any tells the algorithm to keep each edge
				// end at its current port position.
				dataProviders.Add(PortConstraintKeys.SourcePortConstraintDpKey, DataProviders.CreateConstantDataProvider(PortConstraint.Create(PortSide.Any, true)));
				dataProviders.Add(PortConstraintKeys.TargetPortConstraintDpKey, DataProviders.CreateConstantDataProvider(PortConstraint.Create(PortSide.Any, true)));
			}

			IMapperRegistry mapperRegistry = graphCopy.MapperRegistry;
			// A mapper registered in the graph takes precedence over a built-in provider with the
			// same tag. The built-in entry is removed, and GetDataProvider then adds an adapter
			// over the registry mapper.
			foreach (object tag in mapperRegistry.RegisteredTags)
			{
				if (dataProviders.ContainsKey(tag))
				{
					dataProviders.Remove(tag);
				}
				GetDataProvider(tag);
			}
			// Each initialization starts with an empty style cache, so copies made for an earlier
			// graph are never reused.
			ClearCopyStylesCache();
			// Dictionary.Add throws on keys that already exist, so InitLayout must run only once
			// per instance. This flag makes NodeObjects and EdgeObjects skip it on later calls.
			isInitialized = true;
		}

		/// <summary>
		/// Retrieves the <see cref="ILabelCandidateDescriptorProvider"/> for the given graph.
		/// </summary>
		[CanBeNull]
		protected virtual ILabelCandidateDescriptorProvider GetLabelCandidateDescriptorProvider([NotNull]IGraph graph)
		{
			return graph.Lookup<ILabelCandidateDescriptorProvider>();
		}

		/// <summary>
		/// Gets/sets the graph which is adapted for layout.
		/// </summary>
		/// <remarks>
		/// This property can be set only once.
		/// </remarks>
		/// <exception cref="ArgumentNullException">if <code>value</code> is <code>null</code></exception>
		/// <exception cref="ArgumentException">when this property is set more than once</exception> 
		[NotNull]
		public IGraph AdaptedGraph
		{
			get { return adaptedGraph; }
			set
			{
				// Reassigning the graph would leave every cached layout bound to the old graph, so
				// a second assignment throws even with the same value.
				if (adaptedGraph != null)
				{
					throw new ArgumentException("Cannot reset the AdaptedGraph if it has been set before");
				}

				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				adaptedGraph = value;
			}
		}

		/// <summary>
		/// Creates the layouts for all node labels of the given node
		/// </summary>
		private INodeLabelLayout[] CreateNodeLabelLayout(INode inode)
		{
			IMapper<ILabel, PortLabelPolicy> policies = PortLabelPolicies.BaseProvideMapper();
			// The node's own labels come first, followed by those port labels whose policy makes
			// them node labels.
			IEnumerable<ILabel> labels = inode.Labels.Concat(inode.Ports.SelectMany(port => port.Labels).Where(ilabel => IsNodePortLabel(policies, ilabel)));
			List<INodeLabelLayout> layouts = new List<INodeLabelLayout>();
			foreach (ILabel label in labels)
			{
				// Labels owned by ports are tracked so each port label ends up in exactly one
				// label list. Labels owned by the node itself are never tracked.
				if (!(label.Owner is IPort) || !visitedPortLabels.Contains(label))
				{
					NodeLabelLayout nodeLabelLayout = new NodeLabelLayout(this, label);
					nodeLabelLayoutCache[label] = nodeLabelLayout;
					if (label.Owner is IPort)
					{
						visitedPortLabels.Add(label);
					}
					layouts.Add(nodeLabelLayout);
				}
			}
			return layouts.ToArray();
		}

		/// <summary>
		/// Determines whether the given port label is treated as a label of the port's node.
		/// </summary>
		private bool IsNodePortLabel(IMapper<ILabel, PortLabelPolicy> policies, ILabel label)
		{
			// For Auto, a port with zero or several edges keeps its labels with the node, while a
			// port with exactly one edge hands them to that edge. IsEdgePortLabel uses the
			// complementary test, so each Auto label has exactly one owner.
			switch (policies[label])
			{
				case PortLabelPolicy.NodeLabel:
					return true;
				case PortLabelPolicy.Auto:
					// The cast assumes the label is owned by a port. Only port labels are passed
					// in here.
					return AdaptedGraph.EdgesAt((IPort)label.Owner, AdjacencyTypes.All).Count != 1;
				default:
					return false;
			}
		}

		/// <summary>
		/// Determines whether the given port label is treated as a label of the edges at the port.
		/// </summary>
		private bool IsEdgePortLabel(IMapper<ILabel, PortLabelPolicy> policies, ILabel label)
		{
			switch (policies[label])
			{
				case PortLabelPolicy.EdgeLabel:
					return true;
				case PortLabelPolicy.Auto:
					return AdaptedGraph.EdgesAt((IPort)label.Owner, AdjacencyTypes.All).Count == 1;
				default:
					return false;
			}
		}

		/// <summary>
		/// Creates the layouts for all edge labels of the given edge.
		/// </summary>
		private IEdgeLabelLayout[] CreateEdgeLabelLayout(IEdge iedge)
		{
			IMapper<ILabel, PortLabelPolicy> policies = PortLabelPolicies.BaseProvideMapper();
			// The edge's own labels come first, followed by labels of both end ports that the
			// policy assigns to edges.
			IEnumerable<ILabel> labels = iedge.Labels.Concat(iedge.SourcePort.Labels.Concat(iedge.TargetPort.Labels).Where(
																				ilabel => IsEdgePortLabel(policies, ilabel)));
			List<IEdgeLabelLayout> layouts = new List<IEdgeLabelLayout>();
			// An end that is attached to an edge has no node style and gets VoidNodeStyle instead.
			INodeStyle sourceStyle = iedge.SourcePort.Owner is INode ? GetCopiedStyle(iedge.GetSourceNode().Style) : VoidNodeStyle.Instance;
			INodeStyle targetStyle = iedge.TargetPort.Owner is INode ? GetCopiedStyle(iedge.GetTargetNode().Style) : VoidNodeStyle.Instance;
			IEdgeStyle edgeStyle = GetCopiedStyle(iedge.Style);

			foreach (ILabel label in labels)
			{
				// Labels already claimed by a node, or by an earlier edge at the same port, are
				// skipped.
				if (!visitedPortLabels.Contains(label))
				{
					EdgeLabelLayout edgeLabelLayout = null;
					if (label.Owner is IEdge)
					{
						edgeLabelLayout = new EdgeLabelLayout(this, label, edgeStyle, sourceStyle, targetStyle);
					}
					else if (label.Owner is IPort)
					{
						IPort port = (IPort)label.Owner;
						IPortStyle portStyle = port.Style;
						// The port identity decides which end the label belongs to. When the
						// source and target port are the same, the source check runs first and
						// wins.
						if (port == iedge.SourcePort)
						{
							edgeLabelLayout = new EdgeLabelLayout(this, label, edgeStyle, sourceStyle, targetStyle, iedge, portStyle, true);
							visitedPortLabels.Add(label);
						}
						else if (port == iedge.TargetPort)
						{
							edgeLabelLayout = new EdgeLabelLayout(this, label, edgeStyle, sourceStyle, targetStyle, iedge, portStyle, false);
							visitedPortLabels.Add(label);
						}
					}
					if (edgeLabelLayout != null)
					{
						// A preferred placement comes only from the registry mapper, and only when
						// the value is a PreferredPlacementDescriptor. Any other value is ignored.
						if (edgePreferredPlacementDescriptorMapper != null)
						{
							PreferredPlacementDescriptor descriptor = edgePreferredPlacementDescriptorMapper[label] as PreferredPlacementDescriptor;
							if (descriptor != null)
							{
								edgeLabelLayout.SetPreferredPlacementDescriptor(descriptor);
							}
						}
						edgeLabelLayoutCache[label] = edgeLabelLayout;
						layouts.Add(edgeLabelLayout);
					}
				}
			}
			return layouts.ToArray();
		}

		/// <summary>
		/// Gets/sets the selection model that is used to determine if an item is selected.
		/// </summary>
		[CanBeNull]
		public ISelectionModel<IModelItem> SelectionModel
		{
			get { return selectionModel; }
			set { selectionModel = value; }
		}

		/// <summary>
		/// Provide a node layout model for a given node.
		/// </summary>
		/// <param name="node">The node the node layout is provided for.</param>
		/// <returns>Node layout object for the node.</returns>
		/// <remarks>
		/// Override this method to customize the default behavior.
		/// </remarks>
		[NotNull]
		protected virtual INodeLayout CreateNodeLayout([NotNull]INode node)
		{
			return new NodeLayout((IMutableRectangle)node.Layout);
		}

		/// <summary>
		/// Determines for each port label whether it is treated as a node label or as an edge label.
		/// By default, port labels are treated as node labels.
		/// </summary>
		[NotNull]
		public ItemMapping<ILabel, PortLabelPolicy> PortLabelPolicies
		{
			get { return portLabelPolicies; }
			set { portLabelPolicies = value; }
		}

		/// <summary>
		/// Gets/sets the size of a node that models an edge port in this graph.
		/// The default is a three by three pixel square.
		/// </summary>
		public SizeD EdgePortNodeSize
		{
			get { return edgePortNodeSize; }
			set { edgePortNodeSize = value; }
		}

		/// <summary>
		/// Specifies whether edges that connect to other edges are hidden from the layout.
		/// </summary>
		public bool HideEdgesAtEdges
		{
			get { return hideEdgesAtEdges; }
			set { hideEdgesAtEdges = value; }
		}

		/// <summary>
		/// Specifies whether this instance automatically calculates a grouping of edges.
		/// If a layout algorithm supports grouping, edges that start/end at the same port will be routed as a bundle.
		/// </summary>
		public bool AutomaticEdgeGrouping
		{
			get { return automaticEdgeGrouping; }
			set { automaticEdgeGrouping = value; }
		}

		/// <summary>
		/// Gets/sets whether this adapter registers strong port constraints for the source and target ports of all edges.
		/// </summary>
		public bool FixPorts
		{
			get { return fixPorts; }
			set { fixPorts = value; }
		}

		/// <summary>
		/// Gets/sets the policy determining if port should be moved towards node borders.
		/// </summary>
		public PortAdjustmentPolicy PortAdjustmentPolicy
		{
			get { return portAdjustmentPolicy; }
			set { portAdjustmentPolicy = value; }
		}

		/// <summary>
		/// Provide a node layout model for a given edge port.
		/// </summary>
		/// <param name="port">The port the node layout is provided for.</param>
		/// <returns>Node layout object for the edge port.</returns>
		/// <remarks>
		/// Override this method to customize the default behavior.
		/// </remarks>
		[NotNull]
		protected virtual INodeLayout CreateEdgePortLayout([NotNull]IPort port)
		{
			SizeD size = EdgePortNodeSize;
			return new EdgePortLayout(this, port, size.Width, size.Height);
		}

		/// <summary>
		/// Sets a new location for an edge port.
		/// </summary>
		/// <param name="port">The edge port that needs to be moved.</param>
		/// <param name="newLocation">The new desired location of the edge port.</param>
		/// <remarks>
		/// Override this method to customize the default behavior.
		/// </remarks>
		protected virtual void SetEdgePortLocation([NotNull]IPort port, PointD newLocation)
		{
			AdaptedGraph.SetPortLocationParameter(port, port.LocationParameter.Model.CreateParameter(port.Owner, newLocation));
		}

		/// <summary>
		/// Sets a new relative location for a port.
		/// </summary>
		/// <param name="port">The port that needs to be moved.</param>
		/// <param name="newRelativeLocation">the new desired relative location of the edge port.</param>
		/// <remarks>
		/// Override this method to customize the default behavior.
		/// </remarks>
		protected virtual void SetRelativePortLocation([NotNull]IPort port, PointD newRelativeLocation)
		{
			AdaptedGraph.SetRelativePortLocation(port, newRelativeLocation);
		}

		/// <summary>
		/// Provide an edge layout model for a given edge.
		/// </summary>
		/// <param name="edge">The edge the edge layout is provided for.</param>
		/// <returns>Edge layout object for the edge.</returns>
		/// <remarks>
		/// Override this method to customize the default behavior.
		/// </remarks>
		[NotNull]
		protected virtual IEdgeLayout CreateEdgeLayout([NotNull]IEdge edge)
		{
			IPortOwner sourceAnchor = edge.SourcePort.Owner;
			IPortOwner targetAnchor = edge.TargetPort.Owner;
			// Only edges whose ends are both nodes get a physical layout. An edge with any end on
			// another edge gets the virtual layout.
			if (!(sourceAnchor is IEdge || targetAnchor is IEdge))
			{
				INode sourceNode = sourceAnchor as INode;
				INode targetNode = targetAnchor as INode;
				if (sourceNode != null && targetNode != null)
				{
					return new PhysicalIEdgeLayout(this, adaptedGraph, sourceNode.Layout, edge, targetNode.Layout);
				}
				// An end owned by something other than a node or an edge is rejected.
				throw new ArgumentException("Edge does not connect two nodes!");
			}
			return new VirtualIEdgeLayout(this, adaptedGraph, edge);
		}

		/// <summary>
		/// Provides the node layout for a node or an edge port.
		/// </summary>
		/// <param name="node">The model node or edge port.</param>
		/// <returns>The node layout.</returns>
		INodeLayout ILayoutProvider.GetNodeLayout(object node)
		{
			return GetNodeLayout(node);
		}

		/// <summary>
		/// Provides the node layout for a node or an edge port.
		/// </summary>
		/// <param name="node">The model node or edge port.</param>
		/// <returns>The node layout.</returns>
		[NotNull]
		public INodeLayout GetNodeLayout([NotNull]object node)
		{
			INode inode = node as INode;
			if (inode != null)
			{
				// Layouts are created lazily when InitLayout has not produced one, and cached on
				// first use.
				INodeLayout layout = (INodeLayout)nodeLayouts[inode];
				if (layout == null)
				{
					nodeLayouts[inode] = layout = CreateNodeLayout(inode);
				}
				return layout;
			}
			IPort port = node as IPort;
			// Only ports owned by edges act as nodes. A port owned by a node falls through to the
			// exception.
			if (port != null && port.Owner is IEdge)
			{
				return (INodeLayout)nodeLayouts[port] ?? (INodeLayout)(nodeLayouts[port] = CreateEdgePortLayout(port));
			}
			throw new ArgumentException("node is not a node or edge port in this graph");
		}

		/// <summary>
		/// Provides the edge layout for an edge.
		/// </summary>
		/// <param name="edge">The model edge.</param>
		/// <returns>The edge layout.</returns>
		IEdgeLayout ILayoutProvider.GetEdgeLayout(object edge)
		{
			return GetEdgeLayout(edge);
		}

		/// <summary>
		/// Provides the edge layout for an edge.
		/// </summary>
		/// <param name="edge">The model edge.</param>
		/// <returns>The edge layout.</returns>
		[NotNull]
		public IEdgeLayout GetEdgeLayout([NotNull]object edge)
		{
			IEdge iedge = edge as IEdge;
			if (iedge != null)
			{
				IEdgeLayout layout = (IEdgeLayout)nodeLayouts[iedge];
				if (layout == null)
				{
					nodeLayouts[iedge] = layout = CreateEdgeLayout(iedge);
				}
				return layout;
			}
			throw new ArgumentException("edge is not an edge in this graph");
		}

		/// <summary>
		/// Provides the labels for a model node or an edge port.
		/// </summary>
		/// <param name="node">The model node or edge port.</param>
		/// <returns>The labels of the node.</returns>
		INodeLabelLayout[] ILayoutProvider.GetNodeLabelLayout(object node)
		{
			return GetNodeLabelLayout(node);
		}

		/// <summary>
		/// Provides the labels for a model model node or an edge port.
		/// </summary>
		/// <param name="node">The model node or edge port.</param>
		/// <returns>The labels of the node.</returns>
		[NotNull]
		public INodeLabelLayout[] GetNodeLabelLayout([NotNull]object node)
		{
			INode inode = node as INode;
			if (inode != null)
			{
				INodeLabelLayout[] layouts = nodeLabelLayouts[inode];
				if (layouts == null)
				{
					nodeLabelLayouts[inode] = layouts = CreateNodeLabelLayout(inode);
				}
				return layouts;
			}
			// Every port, whether owned by a node or an edge, reports no labels here.
			if (node is IPort)
			{
				return NO_LABELS;
			}
			throw new ArgumentException("node is not a node in this graph");
		}

		private static readonly INodeLabelLayout[] NO_LABELS = new INodeLabelLayout[0];

		/// <summary>
		/// Provides the labels for a model edge.
		/// </summary>
		/// <param name="edge">The model edge.</param>
		/// <returns>The labels of the edge.</returns>
		IEdgeLabelLayout[] ILayoutProvider.GetEdgeLabelLayout(object edge)
		{
			return GetEdgeLabelLayout(edge);
		}

		/// <summary>
		/// Provides the labels for a model edge.
		/// </summary>
		/// <param name="edge">The model edge.</param>
		/// <returns>The labels of the edge.</returns>
		[NotNull]
		public IEdgeLabelLayout[] GetEdgeLabelLayout([NotNull]object edge)
		{
			IEdge iedge = edge as IEdge;
			if (iedge != null)
			{
				IEdgeLabelLayout[] layouts = edgeLabelLayouts[iedge];
				if (layouts == null)
				{
					edgeLabelLayouts[iedge] = layouts = CreateEdgeLabelLayout(iedge);
				}
				return layouts;
			}
			throw new ArgumentException("edge is not an edge in this graph");
		}

		/// <summary>
		/// Provides the bounding rectangle for the graph.
		/// </summary>
		/// <remarks>
		/// The bounding rectangle is defined as the bounding rectangle
		/// of all nodes, bends, and edge ports. Other elements (e.g. edge labels)
		/// of a graph are NOT considered to define this rectangle.
		/// </remarks>
		internal Rectangle2D GetBoundingBox()
		{
			MutableRectangle rect = new MutableRectangle();
			foreach (INode n in adaptedGraph.Nodes)
			{
				rect.Add(n.Layout);
			}
			foreach (IEdge edge in adaptedGraph.Edges)
			{
				rect.Add(edge.SourcePort.GetLocation());
				foreach (IBend bend in edge.Bends)
				{
					rect.Add(bend.Location);
				}
				rect.Add(edge.TargetPort.GetLocation());
			}
			// The coordinates are truncated to integers. For x = 10.7 and width = 5.9, the result
			// is x = 10 and width = 5.
			return new Rectangle2D((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
		}

		Rectangle2D ILayoutProvider.GetBounds()
		{
			return GetBoundingBox();
		}

		/// <summary>
		/// Provides all model nodes of the graph.
		/// </summary>
		/// <returns>A complete list of all current nodes of the model.</returns>
		/// <remarks>
		/// Unless <see cref="HideEdgesAtEdges"/> is set, the ports of edges that have edges attached
		/// are returned as well.
		/// </remarks>
		[NotNull]
		public IEnumerable<object> NodeObjects()
		{
			if (!isInitialized)
			{
				InitLayout(adaptedGraph);
			}
			// With HideEdgesAtEdges set, only real nodes are returned. Otherwise real nodes come
			// first, followed by the edge ports that have edges attached.
			return HideEdgesAtEdges ? (IEnumerable<object>)adaptedGraph.Nodes : new NodeObjectsEnumerable<object>(adaptedGraph, adaptedGraph.Nodes, adaptedGraph.Edges);
		}

		IEnumerable IGraphAdapter.NodeObjects()
		{
			return NodeObjects();
		}

		private sealed class NodeObjectsEnumerable<T> : IEnumerable<T>
		{
			private readonly IGraph adaptedGraph;
			private readonly IEnumerable<INode> nodes;
			private readonly IEnumerable<IEdge> edges;

			public NodeObjectsEnumerable(IGraph adaptedGraph, IEnumerable<INode> nodes, IEnumerable<IEdge> edges)
			{
				this.adaptedGraph = adaptedGraph;
				this.nodes = nodes;
				this.edges = edges;
			}

			public IEnumerator<T> GetEnumerator()
			{
				return new NodeObjectsEnumerator<T>(adaptedGraph, nodes.GetEnumerator(), edges.GetEnumerator());
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// This enumerates the nodes first, then for each edge in order its ports that have at
		/// least one edge attached.
		/// </summary>
		private sealed class NodeObjectsEnumerator<T> : IEnumerator<T>
		{
			private readonly IGraph adaptedGraph;
			private IEnumerator<INode> nodeEnumerator;
			private readonly IEnumerator<IEdge> edgeEnumerator;
			private IEnumerator<IPort> portEnumerator;
			private bool fetchingNodes;
			private object result;
			private bool resetOccured;

			public NodeObjectsEnumerator(IGraph adaptedGraph, IEnumerator<INode> nodeEnumerator, IEnumerator<IEdge> edgeEnumerator)
			{
				this.adaptedGraph = adaptedGraph;
				this.nodeEnumerator = nodeEnumerator;
				this.edgeEnumerator = edgeEnumerator;
				this.fetchingNodes = true;
			}

			public void Dispose()
			{
				nodeEnumerator.Dispose();
				nodeEnumerator = null;
			}

			public bool MoveNext()
			{
				resetOccured = false;

				// Once the nodes are exhausted, this branch is never entered again until Reset.
				if (fetchingNodes)
				{
					if (nodeEnumerator.MoveNext())
					{
						result = nodeEnumerator.Current;
						return true;
					}
					fetchingNodes = false;
				}
				while (true)
				{
					// get next edge that owns ports
					while (portEnumerator == null && edgeEnumerator.MoveNext())
					{
						IListEnumerable<IPort> edgePorts = edgeEnumerator.Current.Ports;
						if (edgePorts.Count > 0)
						{
							portEnumerator = edgePorts.GetEnumerator();
						}
					}
					if (portEnumerator == null)
					{
						// Flagging the end makes Current throw once the sequence is exhausted,
						// instead of repeating the last item.
						resetOccured = true;
						return false;
					}
					// get next port with edges
					while (portEnumerator.MoveNext())
					{
						IPort current = portEnumerator.Current;
						if (adaptedGraph.EdgesAt(current, AdjacencyTypes.All).Count > 0)
						{
							result = current;
							return true;
						}
					}
					// The ports of this edge are used up, so the outer loop moves on to the next
					// edge.
					portEnumerator = null;
					// no further port with edges -> next edge
				}
			}

			public void Reset()
			{
				nodeEnumerator.Reset();
				edgeEnumerator.Reset();
				fetchingNodes = true;
				resetOccured = true;
			}

			public T Current
			{
				get
				{
					if (resetOccured)
					{
						throw new InvalidOperationException("Enumerator is in an invalid state.");
					}
					return (T)result;
				}
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}
		}

		/// <summary>
		/// Provides all edge objects of the graph.
		/// </summary>
		/// <returns>A complete list of all current edges of the model.</returns>
		[NotNull]
		public IEnumerable<object> EdgeObjects()
		{
			if (!isInitialized)
			{
				InitLayout(adaptedGraph);
			}
			// With HideEdgesAtEdges set, edges with an end on another edge are filtered out. Those
			// ends would be dummy port nodes that NodeObjects does not list in that mode.
			return HideEdgesAtEdges ? (IEnumerable<object>)new EdgeObjectsEnumerable<object>(adaptedGraph.Edges) : adaptedGraph.Edges;
		}

		IEnumerable IGraphAdapter.EdgeObjects()
		{
			return EdgeObjects();
		}

		/// <summary>
		/// An enumerable that allows to filter edges that are connected to an edge.
		/// </summary>
		private class EdgeObjectsEnumerable<T> : IEnumerable<T>
		{
			private readonly IEnumerable<IEdge> edges;

			public EdgeObjectsEnumerable(IEnumerable<IEdge> edges)
			{
				this.edges = edges;
			}

			public IEnumerator<T> GetEnumerator()
			{
				return new EdgeObjectsEnumerator<T>(edges.GetEnumerator());
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// An enumerator that allows to filter edges that are connected to an edge.
		/// </summary>
		private class EdgeObjectsEnumerator<T> : IEnumerator<T>
		{
			private IEnumerator<IEdge> enumerator;

			public EdgeObjectsEnumerator(IEnumerator<IEdge> enumerator)
			{
				this.enumerator = enumerator;
			}

			public void Dispose()
			{
				enumerator.Dispose();
				enumerator = null;
			}

			public bool MoveNext()
			{
				bool more = enumerator.MoveNext();
				while (more)
				{
					// Only edges whose source and target are both owned by something other than an
					// edge are yielded.
					if (!(enumerator.Current.SourcePort.Owner is IEdge) && !(enumerator.Current.TargetPort.Owner is IEdge))
					{
						break;
					}
					more = enumerator.MoveNext();
				}
				return more;
			}

			public void Reset()
			{
				enumerator.Reset();
			}

			public T Current
			{
				get
				{
					return (T)(object)enumerator.Current;
				}
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}
		}

		/// <summary>
		/// Provides the source object for a model edge.
		/// </summary>
		/// <param name="edgeObject">A model edge.</param>
		/// <returns>The source object for <paramref name="edgeObject"/>.</returns>
		/// <remarks>
		/// This is the source node of the edge, or the source port if the port is not owned by a node.
		/// </remarks>
		[NotNull]
		public object GetSource([NotNull]object edgeObject)
		{
			IPort sp = ((IEdge)edgeObject).SourcePort;
			IPortOwner anchor = sp.Owner;
			// A node end is reported as the node. An end on an edge is reported as the port
			// itself, which NodeObjects lists as a dummy node.
			if (anchor is INode)
			{
				return anchor;
			}
			return sp;
		}

		object IGraphAdapter.GetSource(object edgeObject)
		{
			return GetSource(edgeObject);
		}

		/// <summary>
		/// Provides the target object for a model edge.
		/// </summary>
		/// <param name="edgeObject">A model edge.</param>
		/// <returns>The target object for <paramref name="edgeObject"/>.</returns>
		/// <remarks>
		/// This is the target node of the edge, or the target port if the port is not owned by a node.
		/// </remarks>
		[NotNull]
		public object GetTarget([NotNull]object edgeObject)
		{
			IPort tp = ((IEdge)edgeObject).TargetPort;
			IPortOwner anchor = tp.Owner;
			if (anchor is INode)
			{
				return anchor;
			}
			return tp;
		}

		object IGraphAdapter.GetTarget(object edgeObject)
		{
			return GetTarget(edgeObject);
		}

		/// <summary>
		/// Retrieves the data provider for the given <paramref name="dataKey"/>.
		/// </summary>
		/// <param name="dataKey">The key identifying the associated data.</param>
		/// <returns>The data provider for the <paramref name="dataKey"/>.</returns>
		[CanBeNull]
		public IDataProvider GetDataProvider([NotNull]object dataKey)
		{
			//is this a mandatory data map?
			IDataProvider map;
			// Explicitly registered providers win over registry mappers.
			if (dataProviders.TryGetValue(dataKey, out map))
			{
				return map;
			}

			IMapperRegistry mapperRegistry = adaptedGraph.Lookup(typeof(IMapperRegistry)) as IMapperRegistry;
			if (mapperRegistry != null)
			{
				//do we have an appropriate mapper?
				IMapper<object, object> objectObjectMapper = mapperRegistry.GetObjectObjectMapper(dataKey);
				if (objectObjectMapper != null)
				{
					//create and register an appropriate data map adapter
					return AddDataProvider(dataKey, objectObjectMapper);
				}
			}
			//none of the above, there is no data map with the given key
			return null;
		}

		IDataProvider IGraphAdapter.GetDataProvider(object dataKey)
		{
			return GetDataProvider(dataKey);
		}

		/// <summary>
		/// Associates the given data provider with the given key.
		/// </summary>
		/// <typeparam name="K">The key type</typeparam>
		/// <typeparam name="V">The value type</typeparam>
		/// <param name="dataKey">The key identifying the data.</param>
		/// <param name="mapper">The mapper containing the data.</param>
		[NotNull]
		public virtual IDataProvider AddDataProvider<K, V>([NotNull]object dataKey, [NotNull]IMapper<K, V> mapper) where K : class
		{
			DataMapAdapter<K, V> dataProvider = new DataMapAdapter<K, V>(mapper);
			// The indexer replaces any provider already stored under the key.
			dataProviders[dataKey] = dataProvider;
			return dataProvider;
		}

		/// <summary>
		/// Provides all currently available and registered <see cref="IDataProvider">data maps</see>.
		/// </summary>
		/// <value>
		/// This array contains at least all mandatory data maps and all data maps that
		/// were obtained with the help of <see cref="GetDataProvider"/>
		/// or registered with <see cref="AddDataProvider{K,V}"/>
		/// </value>
		/// <remarks>
		/// This method actually polls all registered data maps and adds the responding ones 
		/// to the list of available data maps for future references.
		/// </remarks>
		[NotNull]
		public object[] DataProviderKeys
		{
			//poll all registered data maps for availability,
			//all responding maps become our dataProviders. 
			get 
			{
				IMapperRegistry mapperRegistry = adaptedGraph.Lookup(typeof(IMapperRegistry)) as IMapperRegistry;
				if (mapperRegistry != null)
				{
					// Reading this property registers adapters for every registry tag as a side
					// effect.
					foreach (object tag in mapperRegistry.RegisteredTags)
					{
						GetDataProvider(tag);
					}
				}
				object[] keys = new object[dataProviders.Count];
				dataProviders.Keys.CopyTo(keys, 0);
				return keys;
			}
		}

		object[] IGraphAdapter.DataProviderKeys
		{
			get { return DataProviderKeys; }
		}

		/// <summary>
		/// Creates a <see cref="NodeLabelCandidate"/> for a given <see cref="ILabel"/>.
		/// </summary>
		/// <param name="originalLabel">The label that receives the new placement, or <code>null</code> if it is a new label.</param>
		/// <param name="dummyLabel">The dummy label, allocated for layout purposes only.</param>
		/// <param name="layoutParameter">The <see cref="ILabelModelParameter"/> for the given <see cref="ILabel"/>,
		/// indicating the placement of this label candidate.</param>
		/// <param name="ownerLayout">The layout of the owner of the label.</param>
		/// <returns>An appropriate candidate for label layout, or <code>null</code> if no such candidate could be created.</returns>
		[CanBeNull]
		protected internal virtual NodeLabelCandidate CreateNodeLabelCandidate([NotNull]ILabel originalLabel, [NotNull] ILabel dummyLabel, [NotNull]ILabelModelParameter layoutParameter, [NotNull]INodeLabelLayout ownerLayout)
		{
			IOrientedRectangle geometry = layoutParameter.Model.GetGeometry(dummyLabel, layoutParameter);

			ILabelCandidateDescriptor descriptor = GetLabelCandidateDescriptor(originalLabel, dummyLabel, layoutParameter);
			NodeLabelCandidate result;
			if (descriptor != null)
			{
				result = new ExtendedNodeLabelCandidate(geometry.ToOrientedRectangle(),
					layoutParameter,
					ownerLayout,
					!descriptor.ExternalCandidate,
					descriptor);
			}
			else
			{
				result = new NodeLabelCandidate(geometry.ToOrientedRectangle(),
					layoutParameter,
					ownerLayout,
					true);
			}
			return result;
		}

		/// <summary>
		/// Determines the <see cref="ILabelCandidateDescriptor"/> to associate with the candidate for the given label.
		/// </summary>
		/// <remarks>
		/// The order in which to determine the descriptor is 
		/// <list type="bullet">
		///		<item><description>The <see cref="ILabelCandidateDescriptorProvider"/> returned by <see cref="GetLabelCandidateDescriptorProvider"/>,</description></item>
		///		<item><description>The <see cref="ILookup"/> context that the label model provides for the label and parameter,</description></item>
		///		<item><description>The <see cref="ILabelCandidateDescriptorProvider"/> found in the lookup of the label model from which the label layout parameter originated.</description></item>
		/// </list>
		/// </remarks>
		[CanBeNull]
		protected virtual ILabelCandidateDescriptor GetLabelCandidateDescriptor([NotNull]ILabel originalLabel, [NotNull]ILabel dummyLabel, [NotNull]ILabelModelParameter layoutParameter)
		{
			// The first non-null result wins: the graph-level provider, then the label model's
			// context, then the provider in the label model's lookup.
			ILabelCandidateDescriptor lookupAccess = null;

			if (ilabelCandidateDescriptorProvider != null)
			{
				lookupAccess = ilabelCandidateDescriptorProvider.GetDescriptor(originalLabel, layoutParameter);
			}

			if (lookupAccess == null)
			{
				// The label model's context is used without a null check.
				ILookup lookup = layoutParameter.Model.GetContext(originalLabel, layoutParameter);
				lookupAccess = lookup.Lookup<ILabelCandidateDescriptor>();
			}

			if (lookupAccess == null)
			{
				ILabelCandidateDescriptorProvider provider = layoutParameter.Model.Lookup<ILabelCandidateDescriptorProvider>();
				if (provider != null)
				{
					lookupAccess = provider.GetDescriptor(originalLabel, layoutParameter);
				}
			}
			return lookupAccess;
		}


		/// <summary>
		/// Creates an <see cref="EdgeLabelCandidate"/> for a given <see cref="ILabel"/>.
		/// </summary>
		/// <param name="originalLabel">The label that receives the new placement, or <code>null</code> if it is a new label.</param>
		/// <param name="dummyLabel">The dummy label, allocated for layout purposes only.</param>
		/// <param name="layoutParameter">The <see cref="ILabelModelParameter"/> for the given <see cref="ILabel"/>,
		/// indicating the placement of this label candidate.</param>
		/// <param name="labelLayout">The layout of the owner of the label.</param>
		/// <returns>An appropriate candidate for label layout, or <code>null</code> if no such candidate could be created.</returns>
		[CanBeNull]
		protected internal virtual EdgeLabelCandidate CreateEdgeLabelCandidate([NotNull]ILabel originalLabel, [NotNull] ILabel dummyLabel, [NotNull]ILabelModelParameter layoutParameter, [NotNull]IEdgeLabelLayout labelLayout)
		{
			IOrientedRectangle geometry = layoutParameter.Model.GetGeometry(dummyLabel, layoutParameter);

			ILabelCandidateDescriptor descriptor = GetLabelCandidateDescriptor(originalLabel, dummyLabel, layoutParameter);

			EdgeLabelCandidate result;
			if (descriptor != null)
			{
				result = new ExtendedEdgeLabelCandidate(geometry.ToOrientedRectangle(),
					layoutParameter,
					labelLayout,
					true,
					descriptor);
			}
			else
			{
				result = new EdgeLabelCandidate(geometry.ToOrientedRectangle(),
					layoutParameter,
					labelLayout,
					true);
			}
			return result;
		}

		/// <summary>
		/// Copies a given style into an independent instance.
		/// </summary>
		/// <param name="style">The style to copy.</param>
		/// <returns>A copy of the given style that will not change.</returns>
		/// <remarks>
		/// Only copying the visually relevant parts of the style,
		/// including pen, brush, and shape.
		/// Unknown styles are replaced by a rectangular shape style.
		/// </remarks>
		[NotNull]
		protected virtual INodeStyle CopyStyle([NotNull]INodeStyle style)
		{
			if (style is VoidNodeStyle)
			{
				// Void styles draw nothing, so a plain clone is enough.
				return (VoidNodeStyle)style.Clone();
			}
			if (style is ShapeNodeStyle)
			{
				ShapeNodeStyle shapeStyle = (ShapeNodeStyle)style;
				ShapeNodeStyle copy = new ShapeNodeStyle();
				// Shape, pen and brush are copied by reference. Only the style object itself is
				// new.
				copy.Shape = shapeStyle.Shape;
				copy.Pen = shapeStyle.Pen;
				copy.Brush = shapeStyle.Brush;
				return copy;
			}
			if (style is UriImageNodeStyle || style is MemoryImageNodeStyle)
			{
				// Image styles are replaced by an unfilled rectangle, so the outline is the node
				// box.
				return new ShapeNodeStyle { Shape = ShapeNodeShape.Rectangle, Pen = null, Brush = null };
			}
			if (style is CollapsibleNodeStyleDecorator)
			{
				CollapsibleNodeStyleDecorator collapsibleStyle = (CollapsibleNodeStyleDecorator)style;
				// The decorator is new, but the wrapped style is shared with the original.
				CollapsibleNodeStyleDecorator copy = new CollapsibleNodeStyleDecorator(collapsibleStyle.Wrapped) { Insets = collapsibleStyle.Insets, ButtonPlacement = collapsibleStyle.ButtonPlacement, ExpandedIcon = collapsibleStyle.ExpandedIcon, CollapsedIcon = collapsibleStyle.CollapsedIcon };
				return copy;
			}
			if (style is GeneralPathNodeStyle)
			{
				GeneralPathNodeStyle generalPathNodeStyle = (GeneralPathNodeStyle)style;
				GeneralPathNodeStyle copy = new GeneralPathNodeStyle(generalPathNodeStyle.Path) {Pen = generalPathNodeStyle.Pen, Brush = generalPathNodeStyle.Brush};
				return copy;
			}
			if (style is PanelNodeStyle)
			{
				PanelNodeStyle panelNodeStyle = (PanelNodeStyle)style;
				// Only the insets are carried over. The panel's other settings keep their
				// defaults.
				PanelNodeStyle copy = new PanelNodeStyle {Insets = panelNodeStyle.Insets};
				return copy;
			}
			if (style is ShinyPlateNodeStyle)
			{
				ShinyPlateNodeStyle shinyStyle = (ShinyPlateNodeStyle)style;
				ShinyPlateNodeStyle copy = new ShinyPlateNodeStyle();
				copy.DrawShadow = shinyStyle.DrawShadow;
				copy.Insets = shinyStyle.Insets;
				copy.Pen = shinyStyle.Pen;
				copy.Radius = shinyStyle.Radius;
				return copy;
			}
			if (style is TableNodeStyle)
			{
				TableNodeStyle tableStyle = (TableNodeStyle)style;
				// A table is represented by its background style, copied through the cache so
				// equal instances share one copy.
				return GetCopiedStyle(tableStyle.BackgroundStyle);
			}
			if (style is BevelNodeStyle)
			{
				BevelNodeStyle bevelStyle = (BevelNodeStyle)style;
				BevelNodeStyle copy = new BevelNodeStyle();
				copy.DrawShadow = bevelStyle.DrawShadow;
				copy.Inset = bevelStyle.Inset;
				copy.Radius = bevelStyle.Radius;
				return copy;
			}
			if (style is ShadowNodeStyleDecorator)
			{
				ShadowNodeStyleDecorator shadowStyle = (ShadowNodeStyleDecorator)style;
				// The wrapped style is copied through the cache, and the shadow decorator is
				// rebuilt around it.
				return new ShadowNodeStyleDecorator(GetCopiedStyle(shadowStyle.Wrapped));
			}
			// Any other node style is replaced by an unfilled rectangle.
			return new ShapeNodeStyle { Shape = ShapeNodeShape.Rectangle, Pen = null, Brush = null };
		}

		/// <summary>
		/// Copies a given edge style into an independent instance.
		/// </summary>
		/// <param name="style">The style to copy.</param>
		/// <returns>A clone of the given style that will not change.</returns>
		[NotNull]
		protected virtual IEdgeStyle CopyStyle([NotNull]IEdgeStyle style)
		{
			return (IEdgeStyle)style.Clone();
		}

		/// <summary>
		/// Returns a cached independent copy of the given style if <see cref="CopyStyles"/> is enabled.
		/// </summary>
		/// <param name="iedgeStyle">The style to copy.</param>
		/// <returns>The copy of the given style, or the style itself if styles are not copied.</returns>
		[NotNull]
		internal IEdgeStyle GetCopiedStyle([NotNull]IEdgeStyle iedgeStyle)
		{
			// With CopyStyles off, the same instance is returned and no cache is touched.
			if (!CopyStyles)
			{
				return iedgeStyle;
			}
			IEdgeStyle style;
			if (TryGetStyleFromCache(iedgeStyle, out style))
			{
				return style;
			}
			style = CopyStyle(iedgeStyle);
			CacheStyle(iedgeStyle, style);
			return style;
		}

		/// <summary>
		/// Returns a cached independent copy of the given style if <see cref="CopyStyles"/> is enabled.
		/// </summary>
		/// <param name="inodeStyle">The style to copy.</param>
		/// <returns>The copy of the given style, or the style itself if styles are not copied.</returns>
		[NotNull]
		internal INodeStyle GetCopiedStyle([NotNull]INodeStyle inodeStyle)
		{
			if (!CopyStyles)
			{
				return inodeStyle;
			}
			INodeStyle style;
			if (TryGetStyleFromCache(inodeStyle, out style))
			{
				return style;
			}
			// The copy is cached per style instance, so every node sharing one style also shares
			// one copy.
			style = CopyStyle(inodeStyle);
			CacheStyle(inodeStyle, style);
			return style;
		}

		/// <summary>
		/// Gets/sets whether node and edge styles are copied before they are used during the layout.
		/// </summary>
		/// <remarks>
		/// This can be left false if all styles are stateless.
		/// </remarks>
		public bool CopyStyles
		{
			get { return copyStyles; }
			set { copyStyles = value; }
		}

		private void CacheStyle<T>([CanBeNull] T style, [CanBeNull] T copy) where T : class
		{
			// A null style is kept in separate fields because Dictionary throws on null keys.
			if (style == null)
			{
				lastNullStyle = copy;
				lastNullStyleIsCached = true;
				return;
			}
			styleCache[style] = copy;
		}

		private bool TryGetStyleFromCache<T>([CanBeNull] T style, [CanBeNull] out T copy) where T : class
		{
			if (style == null)
			{
				copy = lastNullStyle as T;
				// The flag tells a cached null copy apart from nothing cached at all.
				return lastNullStyleIsCached;
			}
			object cachedCopy;
			if (styleCache.TryGetValue(style, out cachedCopy))
			{
				copy = cachedCopy as T;
				return true;
			}
			copy = null;
			return false;
		}

		private void ClearCopyStylesCache()
		{
			lastNullStyle = null;
			lastNullStyleIsCached = false;
			styleCache.Clear();
		}

		/// <summary>
		/// Creates a <see cref="CopiedLayoutGraph"/> from this graph that is used for performing the layout.
		/// </summary>
		[NotNull]
		public CopiedLayoutGraph CreateCopiedLayoutGraph()
		{
			return new CopiedLayoutGraph(this, this, true);
		}
		/// <summary>
		/// Applies the given layout algorithm and layout data to the <paramref name="graph"/>.
		/// </summary>
		/// <param name="graph">The graph to be laid out by the <paramref name="layout"/>.</param>
		/// <param name="layout">An algorithm to perform the actual layout.</param>
		/// <param name="layoutData">The data to be associated with the model graph elements.</param>
		/// <remarks>
		/// This method first creates a <see cref="CopiedLayoutGraph"/> from the given <paramref name="graph"/>.
		/// and applies the <paramref name="layout"/> algorithm to it.
		/// After the layout algorithm has finished its work, the changes to the copied graph get transferred to the <paramref name="graph"/>.
		/// </remarks>
		/// <seealso cref="ApplyLayout(zaldaNia.Layout.ILayoutAlgorithm,zaldaNia.Layout.LayoutData)"/>
		public static void ApplyLayout([NotNull]IGraph graph, [NotNull]ILayoutAlgorithm layout, [CanBeNull]LayoutData layoutData = null)
		{
			new LayoutGraphAdapter(graph, null).ApplyLayout(layout, layoutData);
		}

		/// <summary>
		/// Applies the given layout algorithm and layout data to the <see cref="IGraph"/> 
		/// that this instance adapts.
		/// </summary>
		/// <param name="layoutData">The data to be associated with the model graph elements.</param>
		/// <param name="layout">An algorithm to perform the actual layout.</param>
		/// <remarks>
		/// This method first creates a <see cref="CopiedLayoutGraph"/> from the adapted graph, that will be exposed to the given layout algorithm.
		/// When the given layout algorithm is done, the changes applied to this copy get transferred back to the adapted graph.
		/// </remarks>
		/// <seealso cref="ApplyLayout(zaldaNia.Graph.IGraph,zaldaNia.Layout.ILayoutAlgorithm,zaldaNia.Layout.LayoutData)"/>
		public void ApplyLayout([NotNull]ILayoutAlgorithm layout, [CanBeNull]LayoutData layoutData = null)
		{
			CopiedLayoutGraph copiedLayoutGraph = new CopiedLayoutGraph(this, this, false);

			if (layoutData != null)
			{
				// Layout data is applied to the copy before the copy is prepared and the algorithm
				// runs.
				layoutData.Apply(this, layout, copiedLayoutGraph);
			}

			// The copy is prepared with the preferred placement key, so edge label descriptors
			// reach the algorithm.
			copiedLayoutGraph.PrepareForLayout(EdgeLabelLayoutPreferredPlacementDescriptorDpKey);

			// All writes back to the graph are collected in this edit, so the layout is undone as
			// one step.
			ICompoundEdit undoCompoundEdit = adaptedGraph.BeginEdit("Layout", "Layout");
			ILayoutAlgorithm layoutGraphAlgorithm;
			if (PortAdjustmentPolicy == PortAdjustmentPolicy.Never)
			{
				layoutGraphAlgorithm = layout;
			}
			else
			{
				// PortCalculator runs the core algorithm and then adjusts the ports. The
				// intersection calculators use PortAdjustmentPolicy to decide which way ends may
				// move.
				PortCalculator lastStage = new PortCalculator(null);
				lastStage.CoreLayout = layout;
				layoutGraphAlgorithm = lastStage;
			}

			bool success = false;
			try
			{
				layoutGraphAlgorithm.ApplyLayout(copiedLayoutGraph);
				// The results of the copy are written to the graph inside the edit. If this
				// throws, the finally block cancels the edit.
				copiedLayoutGraph.CommitLayoutToOriginalGraph();
				// When BeginEdit yields no edit, there is nothing to commit or cancel.
				if (undoCompoundEdit != null)
				{
					success = true;
					undoCompoundEdit.Commit();
				}
			}
			finally
			{
				//if final result not applicable, undo the changes
				if (!success)
				{
					if (undoCompoundEdit != null)
					{
						undoCompoundEdit.Cancel();
					}
				}
			}
		}

		/// <summary>
		/// The key for the preferred placement descriptors of edge labels.
		/// </summary>
		[NotNull]
		public static readonly IEdgeLabelLayoutDpKey<PreferredPlacementDescriptor> EdgeLabelLayoutPreferredPlacementDescriptorDpKey = new IEdgeLabelLayoutDpKey<PreferredPlacementDescriptor>(typeof(LayoutGraphAdapter), "EdgeLabelLayoutPreferredPlacementDescriptorDpKey");

		/// <summary>
		/// The key for the original nodes.
		/// </summary>
		[NotNull]
		public static readonly NodeDpKey<INode> OriginalNodeDpKey = new NodeDpKey<INode>(typeof(LayoutGraphAdapter), "OriginalNodeDpKey");

		/// <summary>
		/// The key for the original edges.
		/// </summary>
		[NotNull]
		public static readonly EdgeDpKey<IEdge> OriginalEdgeDpKey = new EdgeDpKey<IEdge>(typeof(LayoutGraphAdapter), "OriginalEdgeDpKey");

		/// <summary>
		/// The key for the original node labels.
		/// </summary>
		[NotNull]
		public static readonly INodeLabelLayoutDpKey<ILabel> OriginalNodeLabelDpKey = new INodeLabelLayoutDpKey<ILabel>(typeof(LayoutGraphAdapter), "OriginalNodeLabelDpKey");

		/// <summary>
		/// The key for the original edge labels.
		/// </summary>
		[NotNull]
		public static readonly IEdgeLabelLayoutDpKey<ILabel> OriginalEdgeLabelDpKey = new IEdgeLabelLayoutDpKey<ILabel>(typeof(LayoutGraphAdapter), "OriginalEdgeLabelDpKey");

		/// <summary>
		/// The key for the original source ports of the edges.
		/// </summary>
		[NotNull]
		public static readonly EdgeDpKey<IPort> OriginalSourcePortDpKey = new EdgeDpKey<IPort>(typeof(LayoutGraphAdapter), "OriginalSourcePortDpKey");

		/// <summary>
		/// The key for the original target ports of the edges.
		/// </summary>
		[NotNull]
		public static readonly EdgeDpKey<IPort> OriginalTargetPortDpKey = new EdgeDpKey<IPort>(typeof(LayoutGraphAdapter), "OriginalTargetPortDpKey");

		/// <summary>
		/// The key for the ports without edges of a port owner.
		/// </summary>
		[NotNull]
		public static readonly GraphObjectDpKey<IEnumerable<IPort>> UnconnectedPortsDpKey = new GraphObjectDpKey<IEnumerable<IPort>>(typeof(LayoutGraphAdapter), "UnconnectedPortsDpKey");

		/// <summary>
		/// The key for the edges that own the ports modeled as nodes.
		/// </summary>
		[NotNull]
		public static readonly NodeDpKey<IEdge> PortDummyNodeDpKey = new NodeDpKey<IEdge>(typeof(LayoutGraphAdapter), "PortDummyNodeDpKey");

		/// <summary>
		/// Provides the owning edge for ports that are modeled as nodes.
		/// </summary>
		private sealed class PortDummyNodeDataProvider : DataProviderAdapter
		{
			public override object Get(object dataHolder)
			{
				if (!(dataHolder is IPort))
				{
					return null;
				}
				return ((IPort)dataHolder).Owner as IEdge;
			}

			public override bool GetBool(object dataHolder)
			{
				// True only for ports whose owner is an edge, which are the dummy nodes.
				return dataHolder is IPort && ((IPort)dataHolder).Owner is IEdge;
			}
		}

		/// <summary>
		/// Provides the minimum size of nodes.
		/// </summary>
		private sealed class MinimumNodeSizeProvider : DataProviderAdapter
		{
			public override object Get(object dataHolder)
			{
				INode node = dataHolder as INode;
				if (node != null)
				{
					INodeSizeConstraintProvider provider = node.Lookup<INodeSizeConstraintProvider>();
					if (provider != null)
					{
						SizeD size = provider.GetMinimumSize(node);
						// Nodes without a size constraint provider, and anything that is not a
						// node, yield null, which means no minimum size.
						return new YDimension(size.Width, size.Height);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Provides intersection calculators for the source or target end of edges.
		/// </summary>
		private class IntersectionCalculatorProvider : DataProviderAdapter
		{
			private readonly bool source;
			private readonly LayoutGraphAdapter adapter;

			public IntersectionCalculatorProvider(bool source, LayoutGraphAdapter adapter)
			{
				this.source = source;
				this.adapter = adapter;
			}

			public override object Get(object dataHolder)
			{
				IEdge edge = dataHolder as IEdge;
				if (edge == null)
				{
					return null;
				}
				return new EdgeIntersectionCalculator(source, edge, adapter);
			}
		}

		/// <summary>
		/// Calculates where an edge end meets the outline of its node.
		/// </summary>
		private class EdgeIntersectionCalculator : IIntersectionCalculator
		{
			private readonly bool source;
			private readonly IEdge edge;
			private readonly LayoutGraphAdapter adapter;

			public EdgeIntersectionCalculator(bool source, IEdge edge, LayoutGraphAdapter adapter)
			{
				this.source = source;
				this.edge = edge;
				this.adapter = adapter;
			}

			public YPoint CalculateIntersectionPoint(INodeLayout nodeLayout, double offsetX, double offsetY, double dx, double dy)
			{
				IPort port = source ? edge.SourcePort : edge.TargetPort;
				INode node = port.Owner as INode;
				if (node == null)
				{
					// A port owned by an edge has no node outline, so the center of the layout
					// square the algorithm passed in is returned, as a zero offset from that center.
					return YPoint.Origin;
				}
				// A detached node carrying the copied style and the box the algorithm chose lets
				// the style compute its outline at the new position without touching the real
				// node.
				SimpleNode dummyNode = new SimpleNode();
				dummyNode.Style = adapter.GetCopiedStyle(node.Style);
				dummyNode.Tag = node.Tag;
				dummyNode.Layout = new MutableRectangle(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
				IShapeGeometry geometry = dummyNode.Style.Renderer.GetShapeGeometry(dummyNode, dummyNode.Style);
				// Styles that provide no shape geometry yield null. Null here means no
				// intersection is reported for this edge end.
				if (geometry == null)
				{
					return null;
				}
				PointD center = dummyNode.Layout.GetCenter();
				double centerX = center.X;
				double centerY = center.Y;
				double innerX, innerY, outerX, outerY;
				// The search bound is larger than any distance across the node box. For a 40 x 20
				// node it is 10 + 40 = 50, so the probes reach up to 100 units.
				double maxDistance = 10 + Math.Max(dummyNode.Layout.Width, dummyNode.Layout.Height);
				// The offset is relative to the node center. If the port point lies inside the
				// shape, the crossing is searched backwards against the edge direction. If it lies
				// outside, the search walks forward along the direction into the shape.
				if (geometry.IsInside(new PointD(centerX + offsetX, centerY + offsetY)))
				{
					// Lengthen only extends edge ends that stop short of the outline, so a port
					// that is already inside keeps the position the algorithm chose.
					if (adapter.PortAdjustmentPolicy == PortAdjustmentPolicy.Lengthen)
					{
						return null;
					}
					innerX = centerX + offsetX;
					innerY = centerY + offsetY;
					// Stepping back twice the bound guarantees a point outside the node box. If
					// that point is still inside the shape, there is no crossing to report.
					outerX = innerX - 2 * maxDistance * dx;
					outerY = innerY - 2 * maxDistance * dy;
					if (geometry.IsInside(new PointD(outerX, outerY)))
					{
						return null;
					}
				}
				else
				{
					// Shorten only pulls edge ends in to the outline, so a port lying outside the
					// shape is left where it is.
					if (adapter.PortAdjustmentPolicy == PortAdjustmentPolicy.Shorten)
					{
						return null;
					}
					// The walk starts five steps further out than the port. Each iteration then
					// advances one unit along (dx, dy) until the first sample lands inside the
					// shape.
					outerX = centerX + offsetX - dx * 5;
					outerY = centerY + offsetY - dy * 5;
					innerX = centerX;
					innerY = centerY;
					for (double step = 0; step < maxDistance * 2; step++)
					{
						double x = outerX + dx * step;
						double y = outerY + dy * step;
						if (geometry.IsInside(new PointD(x, y)))
						{
							innerX = x;
							innerY = y;
							// The outer point is moved back to two steps before the first inside
							// sample, so the inner/outer segment is short and straddles the
							// outline.
							outerX = innerX - dx * 2;
							outerY = innerY - dy * 2;
							break;
						}
					}
					// If no sample hit the shape, inner stays at the center. A center that lies
					// outside the shape means no usable crossing exists.
					if (!geometry.IsInside(new PointD(innerX, innerY)))
					{
						return null;
					}
				}
				// GetIntersection gets a segment with one end inside and one outside. It returns
				// no value when the segment does not cross the outline.
				PointD? intersection = geometry.GetIntersection(new PointD(innerX, innerY), new PointD(outerX, outerY));
				if (!intersection.HasValue)
				{
					return null;
				}
				// The result is relative to the node center, like SourcePoint and TargetPoint. For
				// center (120, 60) and crossing (100, 60), it is (-20, 0).
				return new YPoint(intersection.Value.X - centerX, intersection.Value.Y - centerY);
			}
		}

		/// <summary>
		/// Provides the insets of group nodes.
		/// </summary>
		private sealed class GroupingInsetsProvider : DataProviderAdapter
		{
			private readonly Insets emptyInsets = new Insets(0, 0, 0, 0);

			public override object Get(object dataHolder)
			{
				INode node = dataHolder as INode;
				if (node != null)
				{
					INodeInsetsProvider provider = node.Lookup(typeof(INodeInsetsProvider)) as INodeInsetsProvider;
					if (provider != null)
					{
						InsetsD insets = provider.GetInsets(node);
						// The insets are copied as top, left, bottom, right. A node without an
						// insets provider gets zero insets, and a non-node gets null.
						return new Insets(insets.Top, insets.Left, insets.Bottom, insets.Right);
					}
					return emptyInsets;
				}
				return null;
			}
		}

		/// <summary>
		/// Determines whether a node is a group node.
		/// </summary>
		private sealed class IsGroupNodeDataProvider : DataProviderAdapter
		{
			private readonly IGraph graph;

			public IsGroupNodeDataProvider(IGraph graph)
			{
				this.graph = graph;
			}

			public override object Get(object dataHolder)
			{
				return GetBool(dataHolder);
			}

			public override bool GetBool(object dataHolder)
			{
				INode node = dataHolder as INode;
				return node != null && graph.IsGroupNode(node);
			}
		}

		/// <summary>
		/// Provides the data holder itself.
		/// </summary>
		private class YIdentityDataProvider : DataProviderAdapter
		{
			public override object Get(object dataHolder)
			{
				return dataHolder;
			}
		}

		/// <summary>
		/// Provides the parent group node of a node.
		/// </summary>
		private class GroupIdDataProvider : DataProviderAdapter
		{
			private readonly IGraph graph;
			private readonly INode root;

			public GroupIdDataProvider(IGraph graph)
			{
				this.graph = graph;
				root = null;
			}

			public override object Get(object dataHolder)
			{
				INode node = dataHolder as INode;
				if (node != null)
				{
					INode parent = graph.GetParent(node);
					// The root is always null here, so a parentless node yields null, just like a
					// non-node.
					if (parent != root)
					{
						return parent;
					}
					return null;
				}
				return null;
			}
		}

		/// <summary>
		/// Provides the original label of a node label layout.
		/// </summary>
		private class OriginalNodeLabelLayoutDataProvider : DataProviderAdapter
		{
			public override object Get(object dataHolder)
			{
				NodeLabelLayout layout = dataHolder as NodeLabelLayout;
				if (layout != null)
				{
					return layout.Label;
				}
				return null;
			}
		}

		/// <summary>
		/// Provides the original label of an edge label layout.
		/// </summary>
		private class OriginalEdgeLabelLayoutDataProvider : DataProviderAdapter
		{
			public override object Get(object dataHolder)
			{
				EdgeLabelLayout layout = dataHolder as EdgeLabelLayout;
				if (layout != null)
				{
					return layout.Label;
				}
				return null;
			}
		}

		/// <summary>
		/// Provides the original source or target port of an edge.
		/// </summary>
		private class OriginalPortDataProvider : DataProviderAdapter
		{
			private readonly bool source;

			public OriginalPortDataProvider(bool source)
			{
				this.source = source;
			}

			public override object Get(object dataHolder)
			{
				IEdge edge = dataHolder as IEdge;
				if (edge != null)
				{
					if (!source)
					{
						return edge.TargetPort;
					}
					return edge.SourcePort;
				}
				return null;
			}
		}

		/// <summary>
		/// Provides the ports of a port owner that have no edges attached.
		/// </summary>
		private class UnconnectedPortsDataProvider : DataProviderAdapter
		{
			private readonly LayoutGraphAdapter adapter;

			public UnconnectedPortsDataProvider(LayoutGraphAdapter adapter)
			{
				this.adapter = adapter;
			}

			public override object Get(object dataHolder)
			{
				IPortOwner owner = dataHolder as IPortOwner;
				if (owner != null)
				{
					return owner.Ports.Where(port => adapter.AdaptedGraph.EdgesAt(port, AdjacencyTypes.All).Count == 0);
				}
				return null;
			}
		}

		/// <summary>
		/// Provides the shared source or target port as group id of edges.
		/// </summary>
		private class GroupIdsDataProvider : DataProviderAdapter
		{
			private readonly bool source;
			private readonly LayoutGraphAdapter adapter;

			public GroupIdsDataProvider(LayoutGraphAdapter adapter, bool source)
			{
				this.source = source;
				this.adapter = adapter;
			}

			public override object Get(object dataHolder)
			{
				IEdge edge = dataHolder as IEdge;
				if (edge == null)
				{
					return null;
				}
				if (source)
				{
					IPort sourcePort = edge.SourcePort;
					// A shared port serves as group id only while more than one edge leaves it.
					// This is the same test that decided whether the key was registered.
					if (adapter.AdaptedGraph.OutDegree(sourcePort) > 1)
					{
						return sourcePort;
					}
				}
				else
				{
					IPort targetPort = edge.TargetPort;
					if (adapter.AdaptedGraph.InDegree(targetPort) > 1)
					{
						return targetPort;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Determines whether an item is selected.
		/// </summary>
		private class SelectedItemsDataProvider : DataProviderAdapter
		{
			private readonly LayoutGraphAdapter adapter;

			public SelectedItemsDataProvider(LayoutGraphAdapter adapter)
			{
				this.adapter = adapter;
			}

			public override object Get(object dataHolder)
			{
				return GetBool(dataHolder);
			}

			public override bool GetBool(object dataHolder)
			{
				// Without a selection model, no item counts as affected.
				if (adapter.SelectionModel == null)
				{
					return false;
				}
				IModelItem item = dataHolder as IModelItem;
				if (item == null)
				{
					return false;
				}
				return adapter.selectionModel.IsSelected(item);
			}
		}

		/// <summary>
		/// The node layout of a port that is owned by an edge.
		/// </summary>
		private sealed class EdgePortLayout : INodeLayout
		{
			private readonly LayoutGraphAdapter adapter;
			private readonly IPort port;
			private double width;
			private double height;

			public EdgePortLayout(LayoutGraphAdapter adapter, IPort port, double width, double height)
			{
				this.adapter = adapter;
				this.port = port;
				this.width = width;
				this.height = height;
			}

			public double X
			{
				// The square is centered on the port. A port at (100, 50) with a 3 x 3 size gives
				// X = 98.5.
				get { return port.GetLocation().X - width * 0.5; }
			}

			public double Y
			{
				get { return port.GetLocation().Y - height * 0.5; }
			}

			public double Width
			{
				get { return width; }
			}

			public double Height
			{
				get { return height; }
			}

			public void SetLocation(double x, double y)
			{
				// This reverses the half-size shift: X = 98.5 with width 3 moves the port to 100.
				adapter.SetEdgePortLocation(port, new PointD(x + width * 0.5, y + height * 0.5));
			}

			public void SetSize(double width, double height)
			{
				// The size is kept locally and never written to the graph.
				this.width = width;
				this.height = height;
			}
		}

		/// <summary>
		/// The edge layout of an edge that connects two nodes.
		/// </summary>
		private class PhysicalIEdgeLayout : IEdgeLayout
		{
			private readonly LayoutGraphAdapter adapter;
			private readonly IGraph graph;
			private readonly IEdge edge;
			private readonly IRectangle targetBounds;
			private readonly IRectangle sourceBounds;

			public PhysicalIEdgeLayout(LayoutGraphAdapter adapter, IGraph graph, IRectangle sourceBounds, IEdge edge, IRectangle targetBounds)
			{
				this.adapter = adapter;
				this.graph = graph;
				this.sourceBounds = sourceBounds;
				this.edge = edge;
				this.targetBounds = targetBounds;
			}

			public int PointCount()
			{
				return edge.Bends.Count;
			}

			public YPoint GetPoint(int index)
			{
				IPoint location = edge.Bends[index].Location;
				return new YPoint(location.X, location.Y);
			}

			public void SetPoint(int index, double x, double y)
			{
				graph.SetBendLocation(edge.Bends[index], new PointD(x, y));
			}

			public void AddPoint(double x, double y)
			{
				// New points are appended after the existing bends.
				graph.AddBend(edge, new PointD(x, y), edge.Bends.Count);
			}

			public void ClearPoints()
			{
				graph.ClearBends(edge);
			}

			public YPoint SourcePoint
			{
				get
				{
					PointD location = edge.SourcePort.GetLocation();
					// The offset is measured from the node center. A port at (110, 60) on a node
					// box (100, 50, 40, 20) gives (-10, 0).
					return new YPoint(location.X - (sourceBounds.X + sourceBounds.Width * 0.5), location.Y - (sourceBounds.Y + sourceBounds.Height * 0.5));
				}
				set { adapter.SetRelativePortLocation(edge.SourcePort, value.ToPointD()); }
			}

			public YPoint TargetPoint
			{
				get
				{
					PointD location = edge.TargetPort.GetLocation();
					return new YPoint(location.X - (targetBounds.X + targetBounds.Width * 0.5), location.Y - (targetBounds.Y + targetBounds.Height * 0.5));
				}
				set { adapter.SetRelativePortLocation(edge.TargetPort, value.ToPointD()); }
			}
		}

		/// <summary>
		/// The edge layout of an edge that connects to another edge.
		/// </summary>
		private class VirtualIEdgeLayout : IEdgeLayout
		{
			private readonly LayoutGraphAdapter adapter;
			private readonly IGraph graph;
			private readonly IEdge edge;

			public VirtualIEdgeLayout(LayoutGraphAdapter adapter, IGraph graph, IEdge edge)
			{
				this.adapter = adapter;
				this.graph = graph;
				this.edge = edge;
			}

			public int PointCount()
			{
				return edge.Bends.Count;
			}

			public YPoint GetPoint(int index)
			{
				IPoint location = edge.Bends[index].Location;
				return new YPoint(location.X, location.Y);
			}

			public void SetPoint(int index, double x, double y)
			{
				graph.SetBendLocation(edge.Bends[index], new PointD(x, y));
			}

			public void AddPoint(double x, double y)
			{
				graph.AddBend(edge, new PointD(x, y), edge.Bends.Count);
			}

			public void ClearPoints()
			{
				graph.ClearBends(edge);
			}

			public YPoint SourcePoint
			{
				get
				{
					// An end attached to an edge has no node, so it reports the origin offset and
					// ignores any assignment.
					INode sourceNode = edge.GetSourceNode();
					if (sourceNode != null)
					{
						PointD location = edge.SourcePort.GetLocation();
						IRectangle bounds = sourceNode.Layout;
						return new YPoint(location.X - (bounds.X + bounds.Width * 0.5), location.Y - (bounds.Y + bounds.Height * 0.5));
					}
					return YPoint.Origin;
				}
				set
				{
					INode sourceNode = edge.GetSourceNode();
					if (sourceNode != null)
					{
						adapter.SetRelativePortLocation(edge.SourcePort, value.ToPointD());
					}
				}
			}

			public YPoint TargetPoint
			{
				get
				{
					INode targetNode = edge.GetTargetNode();
					if (targetNode != null)
					{
						PointD location = edge.TargetPort.GetLocation();
						IRectangle bounds = targetNode.Layout;
						return new YPoint(location.X - (bounds.X + bounds.Width * 0.5), location.Y - (bounds.Y + bounds.Height * 0.5));
					}
					return YPoint.Origin;
				}
				set
				{
					INode targetNode = edge.GetTargetNode();
					if (targetNode != null)
					{
						adapter.SetRelativePortLocation(edge.TargetPort, value.ToPointD());
					}
				}
			}
		}

		/// <summary>
		/// The node layout that writes directly to the layout rectangle of a node.
		/// </summary>
		private class NodeLayout : INodeLayout
		{
			private readonly IMutableRectangle rectangle;

			public NodeLayout(IMutableRectangle rectangle)
			{
				this.rectangle = rectangle;
			}

			public double X
			{
				get { return rectangle.X; }
			}

			public double Y
			{
				get { return rectangle.Y; }
			}

			public double Width
			{
				get { return rectangle.Width; }
			}

			public double Height
			{
				get { return rectangle.Height; }
			}

			/// <summary>
			/// Values are written straight into the node's layout rectangle, so they reach the
			/// graph immediately.
			/// </summary>
			public void SetLocation(double x, double y)
			{
				rectangle.X = x;
				rectangle.Y = y;
			}

			public void SetSize(double width, double height)
			{
				rectangle.Width = width;
				rectangle.Height = height;
			}
		}

		/// <summary>
		/// The layout of a label that is treated as a node label.
		/// </summary>
		internal class NodeLabelLayout : NodeLabelLayoutBase
		{
			private readonly LayoutGraphAdapter adapter;
			private readonly ILabel label;
			private readonly NodeLabelLayoutModelAdapter labelModel;

			public NodeLabelLayout(LayoutGraphAdapter adapter, ILabel label)
			{
				this.adapter = adapter;
				this.label = label;
				IOrientedRectangle layout = label.GetLayout();
				RectD bounds = layout.GetBounds();
				// A box with a negative width or height is not used directly. The label's
				// preferred size, clamped at zero, is placed at its owner instead.
				if (!(bounds.Width < 0) && bounds.Height >= 0)
				{
					base.OrientedBox = layout.ToOrientedRectangle();
				}
				else
				{
					PointD location = PointD.Origin;
					if (label.Owner is INode)
					{
						// A node label falls back to the node's top-left corner, and a port label
						// to the port location.
						location = ((INode)label.Owner).Layout.GetTopLeft();
					}
					else if (label.Owner is IPort)
					{
						location = ((IPort)label.Owner).GetLocation();
					}
					SizeD size = label.PreferredSize;
					base.OrientedBox = new YOrientedRectangle(location.X, location.Y, Math.Max(0, size.Width), Math.Max(0, size.Height));
				}
				labelModel = new NodeLabelLayoutModelAdapter(label, adapter);
			}

			public override YOrientedRectangle OrientedBox
			{
				get { return base.OrientedBox; }
				set
				{
					// Setting the box also stores its size as the label's preferred size in the
					// graph.
					adapter.adaptedGraph.SetLabelPreferredSize(label, new SizeD(value.Width, value.Height));
					base.OrientedBox = value;
				}
			}

			public override YRectangle BoundingBox
			{
				get { return base.BoundingBox; }
				// Only the size reaches the graph. The stored box keeps its old value.
				set { adapter.adaptedGraph.SetLabelPreferredSize(label, new SizeD(value.Width, value.Height)); }
			}

			public override INodeLabelLayoutModel LabelModel
			{
				get { return labelModel; }
			}

			public override object ModelParameter
			{
				get { return label.LayoutParameter; }
				// The value must be an ILabelModelParameter, or the cast throws.
				set { adapter.adaptedGraph.SetLabelLayoutParameter(label, (ILabelModelParameter)value); }
			}

			internal ILabel Label
			{
				get { return label; }
			}
		}

		/// <summary>
		/// The layout of a label that is treated as an edge label.
		/// </summary>
		internal class EdgeLabelLayout : EdgeLabelLayoutBase
		{
			private readonly LayoutGraphAdapter adapter;
			private readonly ILabel label;
			private readonly EdgeLabelLayoutModelAdapter labelModel;

			public EdgeLabelLayout(LayoutGraphAdapter adapter, ILabel label, [NotNull] IEdgeStyle edgeStyle, [NotNull] INodeStyle sourceStyle, [NotNull] INodeStyle targetStyle)
			{
				this.adapter = adapter;
				this.label = label;
				InitOrientedBox();
				labelModel = new EdgeLabelLayoutModelAdapter(label, adapter, edgeStyle, sourceStyle, targetStyle);
			}

			public EdgeLabelLayout(LayoutGraphAdapter adapter, ILabel label, IEdgeStyle edgeStyle, INodeStyle sourceStyle, INodeStyle targetStyle, IEdge edge, IPortStyle portStyle, bool atSource)
			{
				this.adapter = adapter;
				this.label = label;
				InitOrientedBox();
				labelModel = new EdgeLabelLayoutModelAdapter(label, adapter, edgeStyle, sourceStyle, targetStyle, edge, portStyle, atSource);
			}

			private void InitOrientedBox()
			{
				IOrientedRectangle layout = label.GetLayout();
				RectD bounds = layout.GetBounds();
				if (!(bounds.Width < 0) && bounds.Height >= 0)
				{
					base.OrientedBox = layout.ToOrientedRectangle();
					return;
				}
				PointD location = PointD.Origin;
				if (label.Owner is IEdge)
				{
					// An edge label falls back to the source port location, and a port label to
					// its port.
					location = ((IEdge)label.Owner).SourcePort.GetLocation();
				}
				else if (label.Owner is IPort)
				{
					location = ((IPort)label.Owner).GetLocation();
				}
				SizeD size = label.PreferredSize;
				// The anchor is shifted down by the height, so the fallback box extends from the
				// fallback location by the label height.
				base.OrientedBox = new YOrientedRectangle(location.X, location.Y + Math.Max(0, size.Height), Math.Max(0, size.Width), Math.Max(0, size.Height));
			}

			public override YOrientedRectangle OrientedBox
			{
				get { return base.OrientedBox; }
				set
				{
					adapter.adaptedGraph.SetLabelPreferredSize(label, new SizeD(value.Width, value.Height));
					base.OrientedBox = value;
				}
			}

			public override YRectangle BoundingBox
			{
				get { return base.BoundingBox; }
				set { adapter.adaptedGraph.SetLabelPreferredSize(label, new SizeD(value.Width, value.Height)); }
			}

			public override IEdgeLabelLayoutModel LabelModel
			{
				get { return labelModel; }
			}

			public override object ModelParameter
			{
				get { return label.LayoutParameter; }
				set { adapter.adaptedGraph.SetLabelLayoutParameter(label, (ILabelModelParameter)value); }
			}

			internal ILabel Label
			{
				get { return label; }
			}
		}

		/// <summary>
		/// Compares style instances by reference.
		/// </summary>
		private sealed class IdentityComparer : IEqualityComparer<object>
		{
			bool IEqualityComparer<object>.Equals(object x, object y)
			{
				// Keys match by reference, so two equal but distinct style instances get separate
				// copies.
				return x == y;
			}

			public int GetHashCode(object obj)
			{
				return obj.GetHashCode();
			}
		}
	}
}
