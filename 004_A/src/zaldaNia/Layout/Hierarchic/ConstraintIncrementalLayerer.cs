/*
 * Assigns layers to the nodes of a layout graph while honouring layer constraints, partition grid
 * rows and, in incremental mode, the layers that are already filled. Unless edge directedness is
 * non-uniform, it builds a separate constraint graph in which each existing layer, each new node,
 * a top node, a bottom node and the row boundaries are nodes, and each requirement is an edge with
 * a minimum length and a weight. AssignLayers builds that graph with CreateConstraintGraph, picks
 * starting layers with AssignInitialLayers, adds one dummy node per original edge in
 * AddEdgeConstraints, and then solves the graph with the network simplex in ComputeLayers. The
 * resulting ranks are normalized and written back into the layers. The fields hold the state for a
 * single AssignLayers call and are rebuilt on the next one.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// Layerer that positions nodes in layers after analyzing layer constraints, partition grid rows
	/// and the layers of nodes that have already been layered.
	/// </summary>
	/// <remarks>
	/// An instance of ConstraintIncrementalLayerer relies upon another <see cref="ILayerer"/> and
	/// uses its results to place each node at its desired position. With that respect it basically manages the preassigned
	/// nodes and constraints. The multi-component-aspect ratio is handled in the core <see cref="ILayerer"/>.
	/// </remarks>
	public class ConstraintIncrementalLayerer : ILayerer
	{
		/// <summary>
		/// AssignLayers stores the matching literals in its layer-position map: 1 for a middle
		/// layer, 2 for the first, 3 for the last and 4 when only one layer exists. Nodes it gives
		/// no position read back as 0, and CreateConstraintGraph treats them as new nodes.
		/// </summary>
		private const sbyte NODE_NEW = 0;

		private const sbyte NODE_IN_MIDDLE_LAYER = 1;

		private const sbyte NODE_IN_FIRST_LAYER = 2;

		private const sbyte NODE_IN_LAST_LAYER = 3;

		private const sbyte NODE_IN_SINGLE_LAYER = 4;

		/// <summary>
		/// Matches the literal 2 used as the minimum length between consecutive layers in the
		/// constraint graph. Row-boundary nodes reach their members with length 1, so a boundary
		/// can sit on the odd rank between two layers.
		/// </summary>
		private const int MIN_LAYER_DISTANCE = 2;

		/// <summary>
		/// An edge DP Key that stores original edges in a newly created graph.
		/// </summary>
		private static readonly EdgeDpKey<Edge> OriginalEdgesDpKey = new EdgeDpKey<Edge>(typeof(ConstraintIncrementalLayerer), "OriginalEdgesDpKey");

		/// <summary>
		/// An edge DP Key used to store optional edge weights. Edges with a greater weight
		/// will be optimized stronger than other edges with lower weights.
		/// </summary>
		/// <seealso cref="ILayerer"/>
		public static readonly EdgeDpKey<int> AdditionalEdgeWeightDpKey = new EdgeDpKey<int>(typeof(ConstraintIncrementalLayerer), "AdditionalEdgeWeightDpKey");

		/// <summary>
		/// The node that is always placed on the first layer
		/// </summary>
		private Node topNode;

		/// <summary>
		/// The node that is always placed on the last layer
		/// </summary>
		private Node bottomNode;

		/// <summary>
		/// Special nodes introduced for edges
		/// </summary>
		private NodeList edgeDummyNodes;

		/// <summary>
		/// Map marking the nodes that are excluded from layering
		/// </summary>
		private INodeMap virtualNodeMap;

		/// <summary>
		/// Edges between the row nodes and the nodes of the first or last row
		/// </summary>
		private ObjectArrayList lockedEdges;

		/// <summary>
		/// Nodes that separate the rows of a partition grid
		/// </summary>
		private Node[] rowNodes;

		/// <summary>
		/// The core layerer
		/// </summary>
		private readonly ILayerer coreLayerer;

		/// <summary>
		/// IDataProvider that stores the layer constraints for each node id.
		/// </summary>
		private IDataProvider layerConstraints;

		/// <summary>
		/// Map from node ids to nodes of the original graph
		/// </summary>
		private HashMap nodeById;

		/// <summary>
		/// Whether the graph has neither a partition grid nor layer constraints.
		/// </summary>
		private bool unconstrained;

		/// <summary>
		/// The internal graph the constraints are modeled in
		/// </summary>
		private LayoutGraph constraintGraph;

		/// <summary>
		/// Weights of the edges in the internal graph
		/// </summary>
		private IEdgeMap edgeWeights;

		/// <summary>
		/// Minimum lengths of the edges in the internal graph
		/// </summary>
		private IEdgeMap minLengths;

		/// <summary>
		/// Map from nodes in the internal graph to the lists of the nodes of the original graph they represent
		/// </summary>
		private INodeMap originalNodes;

		/// <summary>
		/// Initial layers of the nodes in the internal graph
		/// </summary>
		private INodeMap initialLayers;

		/// <summary>
		/// Map from nodes in original graph to nodes in internal graph
		/// </summary>
		private INodeMap representatives;

		/// <summary>
		/// IDataProvider for additional edge weights of the original graph.
		/// </summary>
		private IDataProvider additionalEdgeWeights;

		/// <summary>
		/// Weight that exceeds the sum of the weights of the edges
		/// </summary>
		private int largeWeight;

		/// <summary>
		/// Edges whose end nodes lie in different components
		/// </summary>
		private EdgeList crossComponentEdges;

		/// <summary>
		/// Edges whose end nodes lie in the same component
		/// </summary>
		private EdgeList sameComponentEdges;

		/// <summary>
		/// Maps the special edge nodes to original edges
		/// </summary>
		private INodeMap edgeNodeOrigins;

		/// <summary>
		/// Additional edges of the internal graph.
		/// </summary>
		private EdgeList extraEdges;

		/// <summary>
		/// Determines if the algorithm should allow assigning the start and end nodes of an edge to the same layer.
		/// </summary>
		private bool allowSameLayerEdges;

		/// <summary>
		/// Constructs a new instance of the layerer.
		/// </summary>
		/// <param name="coreLayerer">the core layerer</param>
		public ConstraintIncrementalLayerer(ILayerer coreLayerer)
		{
			// A null map means no node is excluded until SetVirtualNodeMap is called.
			virtualNodeMap = null;
			this.coreLayerer = coreLayerer;
		}

		/// <summary>
		/// If set to true the algorithm allows assigning the same layer to the start and end nodes of an edge.
		/// </summary>
		public virtual bool AllowSameLayerEdges
		{
			get
			{
				// Only HasSameLayerEdges reads this flag. When it is true, the second simplex pass
				// that pushes same-layer edge ends apart is skipped.
				return allowSameLayerEdges;
			}
			set
			{
				allowSameLayerEdges = value;
			}
		}

		/// <summary>
		/// Returns the map used to manage nodes to be hidden.
		/// </summary>
		/// <returns>the virtual node map</returns>
		internal virtual INodeMap GetVirtualNodeMap()
		{
			return virtualNodeMap;
		}

		/// <summary>
		/// Sets the map used to hide nodes.
		/// </summary>
		/// <param name="virtualNodeMap">the virtual node map</param>
		internal virtual void SetVirtualNodeMap(INodeMap virtualNodeMap)
		{
			// Nodes marked true are hidden while layering runs and are never added to the layers.
			// The map is also handed to HierarchicLayerAssigner as its excluded nodes.
			this.virtualNodeMap = virtualNodeMap;
		}

		/// <summary>
		/// Determines the layer for each node of given graph.
		/// </summary>
		/// <param name="graph">The graph to process.</param>
		/// <param name="layers">The layers that represents the assignment result.</param>
		/// <param name="layoutDataProvider">the layout data provider</param>
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			// On entry, layers holds the current layering. If it is empty, every non-virtual node
			// counts as new. Otherwise only the nodes flagged by the incremental-nodes provider
			// are added, and the existing layers stay in their order, possibly with empty layers
			// inserted between them.
			bool empty;
			IDataProvider incrementalInformationDP;
			ObjectArrayList incrementalNodes;
			IDataProvider constraintsProvider;
			Node[] layerNodes;
			INodeMap layerPositions;
			IEdgeMap layerEdges;
			IDataProvider nodeIds;
			LayoutGraphHider layoutGraphHider;
			INodeMap layerMap;
			int layerIndex;
			IDataProvider weightProvider;
			HierarchicLayerAssigner layerAssigner;
			bool componentwise;
			ILayerer singleLayerer;
			ILayerer multiSingleLayerer;
			// Mixed or non-positive directedness values are handled entirely by
			// HierarchicLayerAssigner, and none of the constraint-graph machinery below runs.
			if (HasNonUniformDirectedness(graph))
			{
				// HierarchicLayerAssigner reads the weights under its own key, so the provider is
				// registered there for the duration of the call and removed again afterwards.
				weightProvider = graph.GetDataProvider(AdditionalEdgeWeightDpKey);
				if (weightProvider != null)
				{
					graph.AddDataProvider(HierarchicLayerAssigner.AdditionalEdgeWeightDpKey, weightProvider);
				}
				layerAssigner = new HierarchicLayerAssigner(coreLayerer);
				layerAssigner.SetExcludedNodes(virtualNodeMap);
				// Componentwise layering is only allowed without a grid or constraints. In that
				// case the component layerer stays in charge, with its per-component layerer
				// temporarily replaced by layerAssigner, which in turn delegates to the replaced
				// layerer. The original is put back after the call.
				if ((componentwise = SupportsComponentLayering(graph)) && coreLayerer is AspectRatioComponentLayerer)
				{
					singleLayerer = ((AspectRatioComponentLayerer)coreLayerer).SingleComponentLayerer;
					((AspectRatioComponentLayerer)coreLayerer).SingleComponentLayerer = layerAssigner;
					layerAssigner.SetCoreLayerer(singleLayerer);
					coreLayerer.AssignLayers(graph, layers, layoutDataProvider);
					((AspectRatioComponentLayerer)coreLayerer).SingleComponentLayerer = singleLayerer;
				}
				else if (componentwise && coreLayerer is MultiComponentLayerer)
				{
					multiSingleLayerer = ((MultiComponentLayerer)coreLayerer).SingleComponentLayerer;
					((MultiComponentLayerer)coreLayerer).SingleComponentLayerer = layerAssigner;
					layerAssigner.SetCoreLayerer(multiSingleLayerer);
					coreLayerer.AssignLayers(graph, layers, layoutDataProvider);
					((MultiComponentLayerer)coreLayerer).SingleComponentLayerer = multiSingleLayerer;
				}
				else
				{
					// Without component support, or with another core type, the whole graph goes
					// through the assigner in one call.
					layerAssigner.AssignLayers(graph, layers, layoutDataProvider);
				}
				if (weightProvider != null)
				{
					graph.RemoveDataProvider(HierarchicLayerAssigner.AdditionalEdgeWeightDpKey);
				}
				// The directedness branch ends here and never touches the layers itself beyond
				// what the assigner wrote.
				return;
			}
			// An empty layers object means a from-scratch layout. Both the choice of incremental
			// nodes and the later choice between core and incremental layerer depend on this.
			empty = layers.Size() == 0;
			incrementalNodes = new ObjectArrayList(64);
			if (empty)
			{
				// Builds its own incremental marking: virtual nodes get false and every other node
				// gets true, so AssignInitialLayers sees all real nodes as new.
				incrementalInformationDP = Maps.CreateHashedNodeMap();
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					if (virtualNodeMap != null && virtualNodeMap.GetBool(node))
					{
						((INodeMap)incrementalInformationDP).SetBool(node, false);
					}
					else
					{
						incrementalNodes.Add(node);
						((INodeMap)incrementalInformationDP).SetBool(node, true);
					}
					nodeCursor.Next();
				}
			}
			else
			{
				// Without the incremental-nodes provider there is nothing to add, so the method
				// returns and leaves the layers unchanged.
				incrementalInformationDP = graph.GetDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey);
				if (incrementalInformationDP == null)
				{
					return;
				}
				INodeCursor incrementalCursor = graph.GetNodeCursor();
				while (incrementalCursor.Ok)
				{
					Node incrementalNode = incrementalCursor.Node;
					if (incrementalInformationDP.GetBool(incrementalNode))
					{
						incrementalNodes.Add(incrementalNode);
					}
					incrementalCursor.Next();
				}
			}
			constraintsProvider = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			if (constraintsProvider != null)
			{
				// The graph-level provider yields a second provider, keyed by node id or by node,
				// whose values are lists of LayerConstraint objects.
				layerConstraints = (IDataProvider)constraintsProvider.Get(graph);
			}
			else
			{
				layerConstraints = null;
			}
			// A node counts as constrained only if it has a non-null constraint list, or if the
			// graph has a partition grid at all.
			unconstrained = !HasConstraints(graph);
			constraintGraph = new DefaultLayoutGraph();
			// Sharing the abort handler lets a cancellation of the outer layout also stop the
			// simplex and cycle-breaking runs on the internal graph.
			AbortHandler.CopyHandler(graph, constraintGraph);
			additionalEdgeWeights = graph.GetDataProvider(AdditionalEdgeWeightDpKey);
			representatives = Maps.CreateHashedNodeMap();
			originalNodes = constraintGraph.CreateNodeMap();
			// This is reset per call and grown later by relative-constraint offsets in
			// CreateConstraintGraph and by edge weights in AddEdgeConstraints.
			largeWeight = 0;
			edgeWeights = constraintGraph.CreateEdgeMap();
			minLengths = constraintGraph.CreateEdgeMap();
			// Each existing layer becomes one constraint node, so all nodes of a layer move
			// together and the order of layers is kept.
			layerNodes = new Node[layers.Size()];
			layerPositions = Maps.CreateHashedNodeMap();
			layerEdges = Maps.CreateHashedEdgeMap();
			for (int i = 0; i < layerNodes.Length; i++)
			{
				Node layerNode = constraintGraph.CreateNode();
				layerNodes[i] = layerNode;
				int inDegreeSum = 0;
				for (ListCell listCell = layers.GetLayer(i).List.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					Node layeredNode = (Node)listCell.Info;
					// The summed in-degree of a layer's nodes becomes the weight of the chain edge
					// into that layer. Layers with many incoming edges therefore resist being
					// stretched away from their predecessor.
					inDegreeSum += layeredNode.InDegree;
					representatives.Set(layeredNode, layerNode);
					// Position codes: 4 when there is only one layer, 2 for the first, 3 for the
					// last and 1 otherwise. CreateConstraintGraph uses them to decide which top or
					// bottom constraints an existing node may still obey.
					if (layerNodes.Length == 1)
					{
						layerPositions.SetInt(layeredNode, 4);
					}
					else if (i == 0)
					{
						layerPositions.SetInt(layeredNode, 2);
					}
					else if (i == layerNodes.Length - 1)
					{
						layerPositions.SetInt(layeredNode, 3);
					}
					else
					{
						layerPositions.SetInt(layeredNode, 1);
					}
				}
				// A copy of the layer's node list is stored, so later merges that append to it do
				// not change the layers object.
				originalNodes.Set(layerNode, new NodeList(layers.GetLayer(i).List));
				if (i > 0)
				{
					Node previousLayerNode = layerNodes[i - 1];
					// Chain edges are marked in layerEdges so CreateConstraintGraph can reattach
					// them if the whole layer is moved to the top or bottom node.
					Edge edge = constraintGraph.CreateEdge(previousLayerNode, layerNode);
					layerEdges.SetBool(edge, true);
					// A minimum length of 2 keeps consecutive existing layers apart, and their
					// order is kept.
					minLengths.SetInt(edge, 2);
					edgeWeights.SetInt(edge, inDegreeSum);
				}
			}
			// Constraints name their subject by node id when ids exist. nodeById resolves such a
			// key back to the node, and falls back to the node itself when a node has no id.
			nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			nodeById = new HashMap();
			if (nodeIds != null)
			{
				INodeCursor idCursor = graph.GetNodeCursor();
				while (idCursor.Ok)
				{
					Node idNode = idCursor.Node;
					object key = ((nodeIds.Get(idNode) != null) ? nodeIds.Get(idNode) : idNode);
					nodeById[key] = idNode;
					idCursor.Next();
				}
			}
			else
			{
				INodeCursor plainCursor = graph.GetNodeCursor();
				while (plainCursor.Ok)
				{
					Node plainNode = plainCursor.Node;
					nodeById[plainNode] = plainNode;
					plainCursor.Next();
				}
			}
			extraEdges = new EdgeList();
			// The constraint graph is only needed when there are constraints or additional edge
			// weights. Otherwise the plain layerers below do the work.
			if (!unconstrained || additionalEdgeWeights != null)
			{
				CreateConstraintGraph(graph, layerPositions, layerEdges);
			}
			// Virtual nodes are hidden from the original graph before any layerer runs, and they
			// are shown again on each path that reaches the end of this method.
			layoutGraphHider = new LayoutGraphHider(graph);
			if (virtualNodeMap != null)
			{
				INodeCursor hideCursor = graph.GetNodeCursor();
				while (hideCursor.Ok)
				{
					Node hiddenNode = hideCursor.Node;
					if (virtualNodeMap.GetBool(hiddenNode))
					{
						layoutGraphHider.Hide(hiddenNode);
					}
					hideCursor.Next();
				}
			}
			// Without constraints and weights, a fresh layout uses the core layerer wrapped per
			// component, and an incremental one uses IncrementalLayerer.
			if (unconstrained && additionalEdgeWeights == null)
			{
				if (incrementalNodes.IsEmpty() || empty)
				{
					AssignLayersWithCore(graph, layers, layoutDataProvider);
				}
				else
				{
					new IncrementalLayerer().AssignLayers(graph, layers, layoutDataProvider);
				}
				layoutGraphHider.UnhideAll();
				return;
			}
			// The order matters. Initial layers decide the orientation of each edge dummy in
			// AddEdgeConstraints, and both must exist before ComputeLayers solves the graph.
			AssignInitialLayers(graph, incrementalInformationDP);
			edgeNodeOrigins = Maps.CreateHashedNodeMap();
			AddEdgeConstraints(graph);
			layerMap = Maps.CreateHashedNodeMap();
			ComputeLayers(graph, layerMap, virtualNodeMap);
			// If forbidden same-layer edges remain, the edge dummies are replaced by direct edges
			// that force a distance, and the simplex runs a second time.
			if (HasSameLayerEdges(graph, layerMap, virtualNodeMap))
			{
				SeparateSameLayerEdges(layerMap, extraEdges);
				ComputeLayers(graph, layerMap, virtualNodeMap);
			}
			AlignComponentsToRows(graph, layerMap);
			layerIndex = 0;
			// Walks the existing layers in order and inserts empty layers until the index reaches
			// the layer computed for the first node of each layer. For example, if old layers 0
			// and 1 land on layers 0 and 3, two layers are inserted at indices 1 and 2.
			for (int j = 0; j < layerNodes.Length; j++)
			{
				Node firstNode = ((NodeList)originalNodes.Get(layerNodes[j])).FirstNode();
				for (int targetLayer = layerMap.GetInt(firstNode); targetLayer > layerIndex; layerIndex++)
				{
					layers.Insert(LayerType.Normal, layerIndex);
				}
				layerIndex++;
			}
			IToggleable enumerator = incrementalNodes.GetIterator();
			while (enumerator.IsEnabled())
			{
				Node newNode = (Node)enumerator.GetValue();
				int newLayer = layerMap.GetInt(newNode);
				// Layers above the current count are appended one by one, so a new node mapped to
				// layer 5 in a 3-layer result adds layers 3, 4 and 5 first.
				while (newLayer >= layers.Size())
				{
					layers.Insert(LayerType.Normal, layers.Size());
				}
				layers.GetLayer(newLayer).Add(newNode);
			}
			layoutGraphHider.UnhideAll();
			// nodeById holds references into the graph and is cleared so the instance does not
			// keep them between calls. The other fields are overwritten on the next call.
			nodeById.Clear();
		}

		/// <summary>
		/// Gets whether the given graph can be layered component by component, i.e. it has neither a partition grid nor layer constraints.
		/// </summary>
		private static bool SupportsComponentLayering(LayoutGraph graph)
		{
			// A grid, or any node with a non-null constraint list, rules out layering components
			// one by one. The lookup key is the node id if present, and the node otherwise.
			if (PartitionGrid.GetPartitionGrid(graph) != null)
			{
				return false;
			}
			IDataProvider dataProvider = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			IDataProvider constraints = ((dataProvider == null) ? null : ((IDataProvider)dataProvider.Get(graph)));
			if (constraints != null)
			{
				IDataProvider nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					object key = ((nodeIds == null || nodeIds.Get(node) == null) ? node : nodeIds.Get(node));
					if ((YList)constraints.Get(key) != null)
					{
						return false;
					}
					nodeCursor.Next();
				}
			}
			return true;
		}

		/// <summary>
		/// Moves the components that lie within a single partition row up to the first layer of that row.
		/// </summary>
		private void AlignComponentsToRows(LayoutGraph graph, INodeMap layerMap)
		{
			// Looks up each node's partition cell, so the first layer of every row can be found
			// after the simplex has run.
			IDataProvider partitionLookUpDP = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
			// Needs the locked edges and at least a top and bottom boundary, both of which exist
			// only after CreateConstraintGraph has run.
			if (lockedEdges == null || rowNodes == null || rowNodes.Length < 2)
			{
				return;
			}
			// Removes the locked edges, which tie nodes to the top or bottom node, and the
			// interior row boundaries, so that the remaining connected components are groups held
			// together only by real relations.
			IToggleable enumerator = lockedEdges.GetIterator();
			while (enumerator.IsEnabled())
			{
				Edge edge = (Edge)enumerator.GetValue();
				if (constraintGraph.Contains(edge))
				{
					constraintGraph.RemoveEdge(edge);
				}
			}
			for (int i = 1; i < rowNodes.Length - 1; i++)
			{
				constraintGraph.RemoveNode(rowNodes[i]);
			}
			// Each component is expanded into the original nodes its constraint nodes stand for.
			// Components made only of nodes without original lists end up empty and are skipped
			// below.
			NodeList[] components = GraphConnectivity.ConnectedComponents(constraintGraph);
			NodeList[] componentNodes = new NodeList[components.Length];
			for (int c = 0; c < components.Length; c++)
			{
				NodeList component = components[c];
				componentNodes[c] = new NodeList();
				INodeCursor nodeCursor = component.Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					NodeList members = (NodeList)originalNodes.Get(node);
					if (members != null)
					{
						componentNodes[c].AddAll(members);
					}
					nodeCursor.Next();
				}
			}
			int[] rowStart = new int[rowNodes.Length - 1];
			for (int r = 0; r < rowStart.Length; r++)
			{
				// int.MaxValue marks a row that no node starts in. Such rows are passed over when
				// layers are assigned to rows.
				rowStart[r] = int.MaxValue;
			}
			int maxLayer = 0;
			INodeCursor graphCursor = graph.GetNodeCursor();
			while (graphCursor.Ok)
			{
				Node graphNode = graphCursor.Node;
				int layer = layerMap.GetInt(graphNode);
				maxLayer = Math.Max(maxLayer, layer);
				PartitionCellId partitionCellId = ((partitionLookUpDP == null) ? null : ((PartitionCellId)partitionLookUpDP.Get(graphNode)));
				if (partitionCellId != null && partitionCellId.Row != null && partitionCellId.Row.Index >= 0)
				{
					rowStart[partitionCellId.Row.Index] = Math.Min(rowStart[partitionCellId.Row.Index], layer);
				}
				graphCursor.Next();
			}
			// Row 0 always starts at layer 0, even when its first node was placed lower.
			rowStart[0] = 0;
			int[] rowOfLayer = new int[maxLayer + 1];
			int lastAssignedLayer = -1;
			int currentRow = 0;
			// Gives each layer the row whose start is the last one not below it. With rowStart =
			// [0, Max, 4] and a top layer of 6, layers 0 to 3 map to row 0 and layers 4 to 6 map
			// to row 2.
			for (int r = 0; r < rowStart.Length; r++)
			{
				int start = rowStart[r];
				if (start != int.MaxValue)
				{
					for (int l = lastAssignedLayer + 1; l < start; l++)
					{
						rowOfLayer[l] = currentRow;
					}
					currentRow = r;
					lastAssignedLayer = start - 1;
				}
			}
			for (int l = lastAssignedLayer + 1; l < rowOfLayer.Length; l++)
			{
				rowOfLayer[l] = currentRow;
			}
			for (int c = 0; c < componentNodes.Length; c++)
			{
				NodeList nodes = componentNodes[c];
				if (nodes.Count == 0)
				{
					continue;
				}
				INodeCursor componentCursor = nodes.Nodes();
				int minLayer = layerMap.GetInt(componentCursor.Node);
				// A component is moved only if all its nodes fall in one row, and its first layer
				// is measured from the lowest layer of its nodes.
				int componentRow = rowOfLayer[minLayer];
				bool singleRow = true;
				while (componentCursor.Ok)
				{
					int nodeLayer = layerMap.GetInt(componentCursor.Node);
					if (rowOfLayer[nodeLayer] != componentRow)
					{
						singleRow = false;
						break;
					}
					minLayer = Math.Min(minLayer, nodeLayer);
					componentCursor.Next();
				}
				if (!singleRow)
				{
					continue;
				}
				// Moves the whole component up by the same amount, so its internal distances stay
				// the same. For example, a component in a row starting at layer 4 whose top node
				// sits on layer 6 moves up by 2.
				int shift = minLayer - rowStart[componentRow];
				if (shift <= 0)
				{
					continue;
				}
				INodeCursor shiftCursor = nodes.Nodes();
				while (shiftCursor.Ok)
				{
					Node shiftedNode = shiftCursor.Node;
					layerMap.SetInt(shiftedNode, layerMap.GetInt(shiftedNode) - shift);
					shiftCursor.Next();
				}
			}
		}

		/// <summary>
		/// Reports whether any edge between two non-excluded nodes ended up on a single layer. It
		/// always reports false when same-layer edges are allowed, so the second pass is skipped.
		/// </summary>
		private bool HasSameLayerEdges(LayoutGraph graph, INodeMap layerMap, INodeMap excludedNodes)
		{
			if (allowSameLayerEdges)
			{
				return false;
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if ((excludedNodes == null || (!excludedNodes.GetBool(edge.Source) && !excludedNodes.GetBool(edge.Target))) && layerMap.GetInt(edge.Source) == layerMap.GetInt(edge.Target))
				{
					return true;
				}
				edgeCursor.Next();
			}
			return false;
		}

		/// <summary>
		/// Replaces each edge dummy by a direct edge that enforces the distance found in the first
		/// simplex pass, and forces pairs that landed on the same layer at least one layer apart.
		/// Direction is taken from the topological order of the remaining graph. New or reused
		/// edges are only added to the constraint graph, and the additionalEdges parameter is not
		/// read.
		/// </summary>
		private void SeparateSameLayerEdges(INodeMap layerMap, EdgeList additionalEdges)
		{
			NodeList sameLayerNodes = new NodeList();
			HashMap sources = new HashMap();
			HashMap targets = new HashMap();
			// A dummy's two neighbours are recorded before removal, because removing the dummy
			// also removes the edges that lead to them.
			INodeCursor nodeCursor = edgeDummyNodes.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				INodeCursor neighborCursor = node.GetNeighborCursor();
				Node sourceNode = neighborCursor.Node;
				neighborCursor.Next();
				Node targetNode = neighborCursor.Node;
				sources[node] = sourceNode;
				targets[node] = targetNode;
				nodeCursor.Next();
			}
			INodeCursor removeCursor = edgeDummyNodes.Nodes();
			while (removeCursor.Ok)
			{
				Node dummy = removeCursor.Node;
				constraintGraph.RemoveNode(dummy);
				removeCursor.Next();
			}
			// Locked edges tie nodes to the top or bottom node with length 0. They are never
			// reused, so raising their minimum length cannot push nodes away from the top or
			// bottom.
			HashSet locked = new HashSet(lockedEdges);
			INodeCursor dummyCursor = edgeDummyNodes.Nodes();
			while (dummyCursor.Ok)
			{
				Node dummyNode = dummyCursor.Node;
				Node source = (Node)sources[dummyNode];
				Node target = (Node)targets[dummyNode];
				// Layers are read through the first original node of each representative, since
				// layerMap is keyed by original nodes.
				int sourceLayer = layerMap.GetInt(((NodeList)originalNodes.Get(source)).FirstNode());
				int targetLayer = layerMap.GetInt(((NodeList)originalNodes.Get(target)).FirstNode());
				if (source != target)
				{
					if (sourceLayer == targetLayer)
					{
						sameLayerNodes.Add(dummyNode);
					}
					else if (sourceLayer < targetLayer)
					{
						Edge edgeTo = source.GetEdgeTo(target);
						if (edgeTo != null && !locked.Contains(edgeTo))
						{
							// Keeps the larger of the existing and the measured distance. For
							// example, ends on layers 1 and 3 need a minimum length of 2 * (3 - 1)
							// = 4, because constraint ranks step by 2 per layer.
							minLengths.SetInt(edgeTo, Math.Max(minLengths.GetInt(edgeTo), 2 * (targetLayer - sourceLayer)));
							edgeWeights.SetInt(edgeTo, Math.Max(edgeWeights.GetInt(edgeTo), 1));
						}
						else
						{
							edgeTo = constraintGraph.CreateEdge(source, target);
							minLengths.SetInt(edgeTo, 2 * (targetLayer - sourceLayer));
							edgeWeights.SetInt(edgeTo, 1);
						}
					}
					else
					{
						Edge edgeFrom = source.GetEdgeFrom(target);
						if (edgeFrom != null && !locked.Contains(edgeFrom))
						{
							minLengths.SetInt(edgeFrom, Math.Max(minLengths.GetInt(edgeFrom), 2 * (sourceLayer - targetLayer)));
							edgeWeights.SetInt(edgeFrom, Math.Max(edgeWeights.GetInt(edgeFrom), 1));
						}
						else
						{
							edgeFrom = constraintGraph.CreateEdge(target, source);
							minLengths.SetInt(edgeFrom, 2 * (sourceLayer - targetLayer));
							edgeWeights.SetInt(edgeFrom, 1);
						}
					}
				}
				dummyCursor.Next();
			}
			INodeMap nodeMap = constraintGraph.CreateNodeMap();
			// The topological order is taken after every different-layer edge has been added, so
			// orienting same-layer pairs along it does not close a cycle among those edges.
			NodeOrders.ToNodeMap(NodeOrders.Topological(constraintGraph), nodeMap);
			INodeCursor sameLayerCursor = sameLayerNodes.Nodes();
			while (sameLayerCursor.Ok)
			{
				Node sameLayerNode = sameLayerCursor.Node;
				Node first = (Node)sources[sameLayerNode];
				int firstOrder = nodeMap.GetInt(first);
				Node second = (Node)targets[sameLayerNode];
				int secondOrder = nodeMap.GetInt(second);
				// The endpoint that comes earlier in topological order becomes the upper one, and
				// the length 2 places the other exactly one layer lower at least.
				if (firstOrder <= secondOrder)
				{
					Edge forwardEdge = first.GetEdgeTo(second);
					if (forwardEdge != null && !locked.Contains(forwardEdge))
					{
						minLengths.SetInt(forwardEdge, Math.Max(minLengths.GetInt(forwardEdge), 2));
					}
					else
					{
						forwardEdge = constraintGraph.CreateEdge(first, second);
						minLengths.SetInt(forwardEdge, 2);
						edgeWeights.SetInt(forwardEdge, 1);
					}
				}
				else
				{
					Edge backwardEdge = first.GetEdgeFrom(second);
					if (backwardEdge != null && !locked.Contains(backwardEdge))
					{
						minLengths.SetInt(backwardEdge, Math.Max(minLengths.GetInt(backwardEdge), 2));
					}
					else
					{
						backwardEdge = constraintGraph.CreateEdge(second, first);
						minLengths.SetInt(backwardEdge, 2);
						edgeWeights.SetInt(backwardEdge, 1);
					}
				}
				sameLayerCursor.Next();
			}
			constraintGraph.DisposeNodeMap(nodeMap);
		}

		/// <summary>
		/// Calculates a feasible acyclic orientation for the given graph. The returned edgelist contains all edges in the
		/// given graph which were removed to achieve acyclicity.
		/// </summary>
		internal static EdgeList BreakCycles(Graph graph, IDataProvider weights)
		{
			// Returns an empty list for an acyclic graph. Otherwise it holds removed self-loops
			// and the cycle edges that could not be put back without closing a cycle. All other
			// edges stay in the graph.
			EdgeList removedEdges = new EdgeList();
			if (GraphChecker.IsAcyclic(graph))
			{
				return removedEdges;
			}
			if (weights == null)
			{
				// Missing weights count as 1 for every edge, which makes the graph unweighted.
				weights = DataProviders.CreateConstantDataProvider(1);
			}
			bool weighted = false;
			IEdgeMap remainingWeights = Maps.CreateHashedEdgeMap();
			// The graph is treated as weighted only if some edge weight differs from the first
			// edge's weight. The cheaper unweighted path removes whole cycles at once.
			int firstWeight = weights.GetInt(graph.FirstEdge);
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Self-loops are removed and reported directly, because they can never be placed
				// in a topological order.
				if (edge.SelfLoop)
				{
					removedEdges.Add(edge);
					graph.RemoveEdge(edge);
				}
				int weight = weights.GetInt(edge);
				remainingWeights.SetInt(edge, weight);
				if (weight != firstWeight)
				{
					weighted = true;
				}
				edgeCursor.Next();
			}
			LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				// Nodes of degree 0 or 1 cannot lie on any cycle once self-loops are gone, so
				// hiding them shrinks the cycle search.
				if (node.Degree <= 1)
				{
					layoutGraphHider.Hide(node);
				}
				nodeCursor.Next();
			}
			int unitWeight = 1;
			EdgeList cycleEdges = new EdgeList();
			LayoutGraphHider cycleHider = new LayoutGraphHider(graph);
			EdgeList cycle;
			while (!(cycle = Cycles.FindCycle(graph, true)).IsEmpty())
			{
				int minWeight;
				// Weighted case: each cycle is charged its minimum remaining weight, and edges
				// that drop to zero are removed. For example, a cycle a→b(5), b→c(2), c→a(2)
				// removes b→c and c→a and leaves a→b at 3.
				if (weighted)
				{
					minWeight = int.MaxValue;
					IEdgeCursor weightCursor = cycle.Edges();
					while (weightCursor.Ok)
					{
						int cycleWeight = remainingWeights.GetInt(weightCursor.Edge);
						if (cycleWeight < minWeight)
						{
							minWeight = cycleWeight;
						}
						weightCursor.Next();
					}
				}
				else
				{
					minWeight = unitWeight;
				}
				NodeList cycleNodes = new NodeList();
				IEdgeCursor cycleCursor = cycle.Edges();
				while (cycleCursor.Ok)
				{
					Edge cycleEdge = cycleCursor.Edge;
					cycleNodes.Add(cycleEdge.Source);
					if (weighted)
					{
						int value = remainingWeights.GetInt(cycleEdge) - minWeight;
						remainingWeights.SetInt(cycleEdge, value);
						if (value == 0)
						{
							cycleEdges.Add(cycleEdge);
							graph.RemoveEdge(cycleEdge);
						}
					}
					else
					{
						// Unweighted case: every edge of the found cycle is removed, and
						// reinsertion below puts back those that fit.
						cycleEdges.Add(cycleEdge);
						graph.RemoveEdge(cycleEdge);
					}
					cycleCursor.Next();
				}
				INodeCursor cycleNodeCursor = cycleNodes.Nodes();
				while (cycleNodeCursor.Ok)
				{
					Node cycleNode = cycleNodeCursor.Node;
					// Removing cycle edges can leave a node of degree 1 or less, which cannot be
					// on any further cycle and is hidden to speed up the next search.
					if (cycleNode.Degree <= 1)
					{
						cycleHider.Hide(cycleNode);
					}
					cycleNodeCursor.Next();
				}
			}
			cycleHider.UnhideAll();
			if (weighted)
			{
				// Heavier edges are tried first during reinsertion, so when two edges close a
				// cycle the lighter one is the one dropped.
				cycleEdges.Sort(new EdgeWeightComparer(weights));
			}
			int[] order = new int[graph.NodeCount];
			NodeOrders.Topological(graph, order);
			IEdgeCursor reinsertCursor = cycleEdges.Edges();
			while (reinsertCursor.Ok)
			{
				Edge reinsertedEdge = reinsertCursor.Edge;
				graph.ReInsertEdge(reinsertedEdge);
				// An edge that follows the current topological order can stay. A backward edge
				// stays only if its target cannot reach its source, and in that case the order is
				// recomputed to include it.
				if (order[reinsertedEdge.Source.Index] > order[reinsertedEdge.Target.Index])
				{
					if (IsReachable(reinsertedEdge.Target, reinsertedEdge.Source, order))
					{
						graph.RemoveEdge(reinsertedEdge);
						removedEdges.Add(reinsertedEdge);
					}
					else
					{
						NodeOrders.Topological(graph, order);
					}
				}
				reinsertCursor.Next();
			}
			layoutGraphHider.UnhideAll();
			return removedEdges;
		}

		/// <summary>
		/// Breadth-first search from `from` that follows only nodes ordered before `to`, since in a
		/// topological order every node on a path to `to` comes before it. It returns true when
		/// both nodes are the same.
		/// </summary>
		private static bool IsReachable(Node from, Node to, int[] order)
		{
			if (from == to)
			{
				return true;
			}
			int limit = order[to.Index];
			NodeList queue = new NodeList(from);
			HashSet visited = new HashSet();
			visited.TryAdd(from);
			while (!queue.IsEmpty())
			{
				INodeCursor nodeCursor = queue.PopNode().GetSuccessorCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					if (node == to)
					{
						return true;
					}
					if (order[node.Index] < limit && visited.TryAdd(node))
					{
						queue.Add(node);
					}
					nodeCursor.Next();
				}
			}
			return false;
		}

		/// <summary>
		/// largeWeight is 10 plus all relevant edge weights plus the relative-constraint offsets
		/// gathered earlier, so a single edge of that weight outweighs all other edge terms in the
		/// simplex. It must be complete before any dummy is created.
		/// </summary>
		private void AddEdgeConstraints(LayoutGraph graph)
		{
			edgeDummyNodes = new NodeList();
			// For example, with no offsets and three edges of weight 1, largeWeight becomes 13.
			largeWeight += 10;
			IEdgeCursor edgeCursor = sameComponentEdges.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				largeWeight += GetEdgeWeight(edge);
				edgeCursor.Next();
			}
			IEdgeCursor edgeCursor2 = crossComponentEdges.Edges();
			while (edgeCursor2.Ok)
			{
				Edge edge2 = edgeCursor2.Edge;
				largeWeight += GetEdgeWeight(edge2);
				edgeCursor2.Next();
			}
			IEdgeCursor edgeCursor3 = sameComponentEdges.Edges();
			while (edgeCursor3.Ok)
			{
				Edge edge3 = edgeCursor3.Edge;
				AddEdgeConstraint(edge3, graph);
				edgeCursor3.Next();
			}
			IEdgeCursor edgeCursor4 = crossComponentEdges.Edges();
			while (edgeCursor4.Ok)
			{
				Edge edge4 = edgeCursor4.Edge;
				AddEdgeConstraint(edge4, graph);
				edgeCursor4.Next();
			}
		}

		/// <summary>
		/// Edges whose two ends share a representative are skipped, because both ends are already
		/// fixed to one constraint node and their distance is 0.
		/// </summary>
		private void AddEdgeConstraint(Edge edge, LayoutGraph graph)
		{
			Node source = (Node)representatives.Get(edge.Source);
			Node target = (Node)representatives.Get(edge.Target);
			if (source == target)
			{
				return;
			}
			RowRange sourceRows = RowRange.GetRowRange(edge.Source, graph);
			RowRange targetRows = RowRange.GetRowRange(edge.Target, graph);
			// If the row ranges overlap, the edge becomes a dummy oriented by the initial layers.
			// Otherwise a direct edge from the upper row to the lower one with length 2 enforces
			// the row order.
			if (sourceRows.GetMin() <= targetRows.GetMax() && targetRows.GetMin() <= sourceRows.GetMax())
			{
				int sourceLayer = initialLayers.GetInt(source);
				int targetLayer = initialLayers.GetInt(target);
				if (sourceLayer < targetLayer)
				{
					CreateEdgeNode(source, target, edge, false);
				}
				else if (sourceLayer == targetLayer)
				{
					CreateEdgeNode(source, target, edge, true);
				}
				else
				{
					CreateEdgeNode(target, source, edge, false);
				}
			}
			else
			{
				Edge constraintEdge = ((sourceRows.GetMin() > targetRows.GetMax()) ? constraintGraph.CreateEdge(target, source) : constraintGraph.CreateEdge(source, target));
				int weight = GetEdgeWeight(edge);
				edgeWeights.SetInt(constraintEdge, weight);
				minLengths.SetInt(constraintEdge, 2);
			}
		}

		/// <summary>
		/// Negative additional weights are raised to 0. Without a weight provider each edge weighs
		/// 1.
		/// </summary>
		private int GetEdgeWeight(Edge edge)
		{
			if (additionalEdgeWeights != null)
			{
				return Math.Max(0, additionalEdgeWeights.GetInt(edge));
			}
			return 1;
		}

		/// <summary>
		/// The dummy has edges to both ends. The heavy edge with length 0 pins the dummy to the
		/// rank of `first`, and the edge to `second` with length 2 and the edge weight keeps
		/// `second` at least one layer lower while the simplex shortens the span. For same-layer
		/// ends both edges are heavy with length 0.
		/// </summary>
		private void CreateEdgeNode(Node first, Node second, Edge edge, bool sameLayer)
		{
			Node edgeNode = constraintGraph.CreateNode();
			edgeDummyNodes.Add(edgeNode);
			edgeNodeOrigins.Set(edgeNode, edge);
			Edge firstEdge = constraintGraph.CreateEdge(edgeNode, first);
			edgeWeights.SetInt(firstEdge, largeWeight);
			minLengths.SetInt(firstEdge, 0);
			Edge secondEdge = constraintGraph.CreateEdge(edgeNode, second);
			int weight = GetEdgeWeight(edge);
			edgeWeights.SetInt(secondEdge, sameLayer ? largeWeight : weight);
			minLengths.SetInt(secondEdge, sameLayer ? 0 : 2);
		}

		/// <summary>
		/// Returns whether the core layerer is a weighted, topological or BFS layerer that can be used for the initial assignment.
		/// </summary>
		private bool IsSimpleCoreLayerer()
		{
			// Unwraps a MultiComponentLayerer and then a DelegatingLayerer to reach the layerer
			// that really assigns layers. Only weighted, topological or BFS layering is used for
			// the initial assignment, and everything else falls back to a TopologicalLayerer.
			object layerer = coreLayerer;
			if (layerer is MultiComponentLayerer)
			{
				layerer = ((MultiComponentLayerer)layerer).SingleComponentLayerer;
			}
			if (layerer is DelegatingLayerer)
			{
				layerer = ((DelegatingLayerer)layerer).LayerAssigner;
			}
			return layerer is WeightedLayerer || layerer is TopologicalLayerer || layerer is BFSLayerer;
		}

		/// <summary>
		/// Computes rough layers for the constraint graph, which AddEdgeConstraint uses to orient
		/// each edge dummy. It also sorts the incremental edges into same-component and
		/// cross-component lists, based on the connected components the constraint graph has before
		/// they are added.
		/// </summary>
		private void AssignInitialLayers(Graph graph, IDataProvider incrementalNodes)
		{
			initialLayers = constraintGraph.CreateNodeMap();
			crossComponentEdges = new EdgeList();
			sameComponentEdges = new EdgeList();
			EdgeList reversedEdges = new EdgeList();
			EdgeList temporaryEdges = new EdgeList();
			LayoutGraphHider layoutGraphHider = new LayoutGraphHider(constraintGraph);
			// The edges of the top and bottom nodes are hidden so that components reflect only
			// real groupings, and not everything that is tied to the top or bottom.
			if (topNode != null)
			{
				layoutGraphHider.Hide(topNode.GetEdgeCursor());
			}
			if (bottomNode != null)
			{
				layoutGraphHider.Hide(bottomNode.GetEdgeCursor());
			}
			INodeMap componentIds = constraintGraph.CreateNodeMap();
			GraphConnectivity.ConnectedComponents(constraintGraph, componentIds);
			IEdgeMap cycleWeights = Maps.CreateHashedEdgeMap();
			// Every existing constraint edge gets a weight larger than the number of original
			// edges, while temporary edges weigh 1. Cycle breaking therefore removes temporary
			// edges before constraint edges.
			int heavyWeight = graph.EdgeCount + 1;
			IEdgeCursor edgeCursor = constraintGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				cycleWeights.SetInt(edge, heavyWeight);
				edgeCursor.Next();
			}
			IEdgeMap originalEdges = Maps.CreateHashedEdgeMap();
			constraintGraph.AddDataProvider(OriginalEdgesDpKey, originalEdges);
			IEdgeCursor graphEdgeCursor = graph.GetEdgeCursor();
			while (graphEdgeCursor.Ok)
			{
				Edge graphEdge = graphEdgeCursor.Edge;
				// Only edges that touch an incremental node are modelled. Edges inside the
				// existing layering already have fixed layers.
				if (incrementalNodes.GetBool(graphEdge.Source) || incrementalNodes.GetBool(graphEdge.Target))
				{
					Node source = (Node)representatives.Get(graphEdge.Source);
					Node target = (Node)representatives.Get(graphEdge.Target);
					if (source != target)
					{
						int sourceComponent = componentIds.GetInt(source);
						int targetComponent = componentIds.GetInt(target);
						Edge temporaryEdge = constraintGraph.CreateEdge(source, target);
						originalEdges.Set(temporaryEdge, graphEdge);
						cycleWeights.SetInt(temporaryEdge, 1);
						temporaryEdges.Add(temporaryEdge);
						if (sourceComponent != targetComponent)
						{
							crossComponentEdges.Add(graphEdge);
						}
						else
						{
							sameComponentEdges.Add(graphEdge);
						}
					}
				}
				graphEdgeCursor.Next();
			}
			BreakCycles(constraintGraph, cycleWeights);
			NodeList[] components = GraphConnectivity.ConnectedComponents(constraintGraph);
			// Each component is hooked below the top node, so the layerer sees one connected graph
			// with the top node as its root.
			foreach (NodeList component in components)
			{
				Node firstNode = component.FirstNode();
				if (firstNode != topNode)
				{
					constraintGraph.CreateEdge(topNode, firstNode);
				}
			}
			ILayerer layerer;
			if (!IsSimpleCoreLayerer())
			{
				ILayerer topologicalLayerer = new TopologicalLayerer();
				layerer = topologicalLayerer;
			}
			else
			{
				layerer = coreLayerer;
			}
			int maxLayer = new LayerAssigner(layerer).AssignNodeLayer(constraintGraph, initialLayers, reversedEdges);
			graph.RemoveDataProvider(OriginalEdgesDpKey);
			IEdgeCursor reversedCursor = reversedEdges.Edges();
			while (reversedCursor.Ok)
			{
				Edge reversedEdge = reversedCursor.Edge;
				// Edges the layerer reversed are turned back, and the temporary edges for original
				// edges are removed, so that only constraint edges remain for the next steps.
				constraintGraph.ReverseEdge(reversedEdge);
				reversedCursor.Next();
			}
			IEdgeCursor temporaryCursor = temporaryEdges.Edges();
			while (temporaryCursor.Ok)
			{
				Edge removedEdge = temporaryCursor.Edge;
				if (constraintGraph.Contains(removedEdge))
				{
					constraintGraph.RemoveEdge(removedEdge);
				}
				temporaryCursor.Next();
			}
			layoutGraphHider.UnhideAll();
			// The top node is placed one layer above everything and the bottom node one below the
			// highest layer, so edges to them always point down.
			if (topNode != null)
			{
				initialLayers.SetInt(topNode, -1);
			}
			if (bottomNode != null)
			{
				initialLayers.SetInt(bottomNode, maxLayer + 1);
			}
			constraintGraph.DisposeNodeMap(componentIds);
		}

		/// <summary>
		/// Solves each connected component of the constraint graph separately with network simplex,
		/// using edgeWeights and minLengths. It copies each node's rank to all the original nodes
		/// it represents, skipping excluded ones, and then compresses the ranks into consecutive
		/// layers in layerMap. It returns the number of layers.
		/// </summary>
		private int ComputeLayers(LayoutGraph graph, INodeMap layerMap, INodeMap excludedNodes)
		{
			INodeMap layering = constraintGraph.CreateNodeMap();
			INodeMap originalLayering = graph.CreateNodeMap();
			INodeMap componentIds = constraintGraph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(constraintGraph, componentIds);
			GraphPartitionManager graphPartitionManager = new GraphPartitionManager(constraintGraph, componentIds);
			for (int component = 0; component < componentCount; component++)
			{
				// Only one component is visible during each simplex run, so components are ranked
				// independently of each other.
				graphPartitionManager.DisplayPartition(component);
				RankAssignments.Simplex(constraintGraph, layering, edgeWeights, minLengths, long.MaxValue);
				INodeCursor nodeCursor = constraintGraph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					int layer = layering.GetInt(node);
					NodeList members = (NodeList)originalNodes.Get(node);
					if (members != null)
					{
						INodeCursor memberCursor = members.Nodes();
						while (memberCursor.Ok)
						{
							Node member = memberCursor.Node;
							if (excludedNodes == null || !excludedNodes.GetBool(member))
							{
								originalLayering.SetInt(member, layer);
							}
							memberCursor.Next();
						}
					}
					nodeCursor.Next();
				}
			}
			int layerCount = new GivenLayersLayerer().Normalize(graph, originalLayering, layerMap);
			graph.DisposeNodeMap(originalLayering);
			constraintGraph.DisposeNodeMap(layering);
			constraintGraph.DisposeNodeMap(componentIds);
			graphPartitionManager.UnhideAll();
			return layerCount;
		}

		/// <summary>
		/// The core layerer is wrapped in a MultiComponentLayerer unless it already is one. The
		/// return value is the resulting layer count.
		/// </summary>
		private int AssignLayersWithCore(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			if (coreLayerer is MultiComponentLayerer)
			{
				coreLayerer.AssignLayers(graph, layers, layoutDataProvider);
				return layers.Size();
			}
			new MultiComponentLayerer(coreLayerer).AssignLayers(graph, layers, layoutDataProvider);
			return layers.Size();
		}

		/// <summary>
		/// Tests if all constraints are fulfilled or resolvable.
		/// </summary>
		/// <remarks>
		/// Currently an <see cref="ArgumentException"/> will be raised if constraints are cyclic.
		/// </remarks>
		/// <exception cref="ArgumentException">if constraints are not resolvable</exception>
		protected virtual void CheckConstraints()
		{
			if (!GraphChecker.IsAcyclic(constraintGraph))
			{
				throw new ArgumentException("Circular constraints detected");
			}
		}

		/// <summary>
		/// Returns whether the edge directedness values of the graph are not all equal and positive.
		/// </summary>
		private static bool HasNonUniformDirectedness(LayoutGraph graph)
		{
			// Returns false when there are no edges or no directedness provider. Otherwise a
			// single value of 0 or less, or a value that differs from the first edge's value,
			// triggers the HierarchicLayerAssigner path. For example, all values 1.0 gives false,
			// and values 1.0 and 0.5 give true.
			IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.EdgeDirectednessDpKey);
			if (dataProvider != null && graph.EdgeCount != 0)
			{
				double firstValue = dataProvider.GetDouble(graph.FirstEdge);
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					double value = dataProvider.GetDouble(edgeCursor.Edge);
					if (value <= 0.0 || value != firstValue)
					{
						return true;
					}
					edgeCursor.Next();
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns true if the current graph has a partition grid or layer constraints.
		/// </summary>
		private bool HasConstraints(LayoutGraph graph)
		{
			// Must run after layerConstraints is set, because it reads that field rather than the
			// graph's provider.
			if (PartitionGrid.GetPartitionGrid(graph) != null)
			{
				return true;
			}
			if (layerConstraints == null)
			{
				return false;
			}
			IDataProvider dataProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				object key = ((dataProvider == null || dataProvider.Get(node) == null) ? node : dataProvider.Get(node));
				if ((YList)layerConstraints.Get(key) != null)
				{
					return true;
				}
				nodeCursor.Next();
			}
			return false;
		}

		/// <summary>
		/// Computes the nodes between <paramref name="first"/> and <paramref name="second"/> that have to be merged
		/// to place both in the same layer, or null if this is not possible.
		/// </summary>
		private NodeList FindMergePath(Node first, Node second)
		{
			// A path with positive length from one node to the other forces them apart, so null is
			// returned. A zero-length path lists every node that must be merged for both to share
			// a layer. Without any path the two nodes alone are returned.
			if (first == null || second == null || first == second)
			{
				return null;
			}
			NodeList nodeList = new NodeList();
			int length = LongestPath(constraintGraph, first, second, minLengths, nodeList);
			if (!nodeList.IsEmpty())
			{
				if (length > 0)
				{
					return null;
				}
				return nodeList;
			}
			int reverseLength = LongestPath(constraintGraph, second, first, minLengths, nodeList);
			if (!nodeList.IsEmpty())
			{
				if (reverseLength > 0)
				{
					return null;
				}
				return nodeList;
			}
			nodeList.Add(first);
			nodeList.Add(second);
			return nodeList;
		}

		/// <summary>
		/// Compute the longest path with the lengths in <paramref name="lengths"/> from <paramref name="start"/> to <paramref name="end"/>.
		/// </summary>
		/// <param name="graph">the graph to work on</param>
		/// <param name="start">the starting node</param>
		/// <param name="end">the target node</param>
		/// <param name="lengths">the data provider containing the edge values, (the amount of weight between edges)</param>
		/// <param name="path">the computed path</param>
		/// <returns>the number of weights that add up between the nodes along the edges in path</returns>
		private static int LongestPath(Graph graph, Node start, Node end, IDataProvider lengths, NodeList path)
		{
			// Longest path in a DAG. Nodes are visited in topological order from `start`,
			// distances are relaxed along out-edges, and -1 marks unreached nodes. The graph must
			// be acyclic, which the callers ensure by breaking cycles first.
			path.Clear();
			int[] distances = new int[graph.N];
			ArrayUtilities.FillInts(distances, -1);
			distances[start.Index] = 0;
			Node[] predecessors = new Node[graph.N];
			INodeCursor nodeCursor = NodeOrders.Topological(graph).Nodes();
			while (nodeCursor.Ok && nodeCursor.Node != start)
			{
				nodeCursor.Next();
			}
			for (; nodeCursor.Ok; nodeCursor.Next())
			{
				Node node = nodeCursor.Node;
				if (distances[node.Index] < 0)
				{
					// Reaching `end` without a distance means there is no path: the method returns
					// 0 with an empty path list, and FindMergePath takes that as the signal to try
					// the other direction.
					if (node == end)
					{
						return 0;
					}
					continue;
				}
				if (node == end)
				{
					// Walks the predecessors back from `end` to fill the path, so it starts at
					// `start`.
					for (Node pathNode = end; pathNode != null; pathNode = predecessors[pathNode.Index])
					{
						path.AddFirst(pathNode);
					}
					return distances[node.Index];
				}
				IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					int index = edge.Target.Index;
					if (predecessors[index] == null || distances[node.Index] + lengths.GetInt(edge) > distances[index])
					{
						predecessors[index] = node;
						distances[index] = distances[node.Index] + lengths.GetInt(edge);
					}
					outEdgeCursor.Next();
				}
			}
			return 0;
		}

		/// <summary>
		/// Determine constraints and create dummy nodes where needed.
		/// </summary>
		/// <param name="graph">the graph to process.</param>
		/// <param name="layerPositions">DataProvider containing for nodes the position of their previous layer.</param>
		/// <param name="layerEdges">DataProvider marking the edges between the nodes of previous layers.</param>
		private void CreateConstraintGraph(LayoutGraph graph, IDataProvider layerPositions, IDataProvider layerEdges)
		{
			// Builds the fixed part of the constraint graph: the top and bottom nodes, a chain of
			// row-boundary nodes when a grid has more than one row, edges tying each node into its
			// rows, and the top or bottom assignments taken from constraints. Relative and
			// same-layer constraints are collected first and applied after all nodes have been
			// seen.
			IDataProvider dataProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			topNode = constraintGraph.CreateNode();
			originalNodes.Set(topNode, new NodeList());
			bottomNode = constraintGraph.CreateNode();
			originalNodes.Set(bottomNode, new NodeList());
			lockedEdges = new ObjectArrayList();
			PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
			rowNodes = null;
			int rowCount;
			// With a grid of R rows, R + 1 boundary nodes are chained. The top node reaches the
			// first interior boundary with length 1, interior boundaries are 2 apart, and the last
			// boundary reaches the bottom node with length 1. All these edges have weight 0, so
			// they only bound and never pull.
			if (partitionGrid != null && partitionGrid.GetRowsInternal().Count > 1)
			{
				rowCount = partitionGrid.GetRowsInternal().Count;
				rowNodes = new Node[rowCount + 1];
				rowNodes[0] = topNode;
				rowNodes[rowCount] = bottomNode;
				for (int i = 1; i < rowCount; i++)
				{
					rowNodes[i] = constraintGraph.CreateNode();
					Edge edge = constraintGraph.CreateEdge(rowNodes[i - 1], rowNodes[i]);
					if (i == 1)
					{
						minLengths.SetInt(edge, 1);
					}
					else
					{
						minLengths.SetInt(edge, 2);
					}
					edgeWeights.SetInt(edge, 0);
				}
				Edge edge2 = constraintGraph.CreateEdge(rowNodes[rowCount - 1], rowNodes[rowCount]);
				minLengths.SetInt(edge2, 1);
				edgeWeights.SetInt(edge2, 0);
			}
			else
			{
				// Without a usable grid, a single locked edge of length 0 links the top node to
				// the bottom node, so the top node is never placed below the bottom node.
				rowNodes = new Node[2];
				rowNodes[0] = topNode;
				rowNodes[1] = bottomNode;
				Edge edge3 = constraintGraph.CreateEdge(rowNodes[0], rowNodes[1]);
				lockedEdges.Add(edge3);
				minLengths.SetInt(edge3, 0);
				edgeWeights.SetInt(edge3, 0);
				rowCount = 1;
			}
			YList sameLayerConstraints = new YList();
			YList relativeConstraints = new YList();
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				int position = layerPositions.GetInt(node);
				// GetRepresentative creates a singleton constraint node for each new node. Nodes
				// of existing layers get their layer node.
				Node representative = GetRepresentative(node);
				RowRange rows = RowRange.GetRowRange(node, graph);
				Node rowTop = rowNodes[rows.GetMin()];
				if (rowTop != representative)
				{
					Edge edge4 = constraintGraph.CreateEdge(rowTop, representative);
					int value;
					// A node in the first row is tied to the top node with length 0 and the edge
					// is locked. A node in a lower row must lie strictly below its boundary. For
					// example, in a 3-row grid, a node in row 1 gets edges from boundary 1 and to
					// boundary 2, each with length 1.
					if (rows.GetMin() == 0)
					{
						value = 0;
						lockedEdges.Add(edge4);
					}
					else
					{
						value = 1;
					}
					minLengths.SetInt(edge4, value);
					edgeWeights.SetInt(edge4, 0);
				}
				Node rowBottom = rowNodes[rows.GetMax() + 1];
				if (rowBottom != representative)
				{
					Edge edge5 = constraintGraph.CreateEdge(representative, rowBottom);
					int value2;
					// rowNodes.Length - 2 is the index of the last row, whose members are tied to
					// the bottom node with length 0 through a locked edge.
					if (rows.GetMax() == rowNodes.Length - 2)
					{
						value2 = 0;
						lockedEdges.Add(edge5);
					}
					else
					{
						value2 = 1;
					}
					minLengths.SetInt(edge5, value2);
					edgeWeights.SetInt(edge5, 0);
				}
				LayerConstraint topConstraint = null;
				LayerConstraint bottomConstraint = null;
				object key = ((dataProvider == null || dataProvider.Get(node) == null) ? node : dataProvider.Get(node));
				if (layerConstraints != null)
				{
					YList constraints = (YList)layerConstraints.Get(key);
					if (constraints != null)
					{
						ICursor cursor = constraints.Cursor();
						while (cursor.Ok)
						{
							object current = cursor.Current;
							if (current is LayerConstraint)
							{
								LayerConstraint constraint = (LayerConstraint)current;
								Node otherNode = (Node)nodeById[constraint.Subject()];
								int otherPosition = layerPositions.GetInt(otherNode);
								RowRange otherRows = RowRange.GetRowRange(otherNode, graph);
								switch (constraint.Kind())
								{
								// A kind -2 constraint is kept only for new nodes or nodes in the
								// last or single layer that reach the last row. Among several, the
								// one with the highest priority wins and is later applied by
								// merging into the bottom node.
								case -2:
									if ((position == 0 || position == 3 || position == 4) && rows.GetMax() == rowCount - 1)
									{
										if (bottomConstraint == null || bottomConstraint.Priority < constraint.Priority)
										{
											bottomConstraint = constraint;
										}
									}
									break;
								case -1:
									// Relative constraints are kept only when at least one of the
									// two nodes is new and the subject's first row is not below
									// this node's last row. Their offset is added to largeWeight
									// so the heavy dummy edges still dominate.
									if ((otherPosition == 0 || position == 0) && otherRows.GetMin() <= rows.GetMax())
									{
										relativeConstraints.Add(new PendingConstraint(node, constraint));
										largeWeight += constraint.Offset();
									}
									break;
								case 0:
									// Same-layer constraints need at least one new node and a row
									// shared by both nodes. For example, rows 1–2 and 2–3 share
									// row 2, while rows 0–0 and 1–1 share none and are dropped.
									if (otherPosition == 0 || position == 0)
									{
										int lowestRow = Math.Max(rows.GetMin(), otherRows.GetMin());
										int highestRow = Math.Min(rows.GetMax(), otherRows.GetMax());
										if (lowestRow <= highestRow)
										{
											sameLayerConstraints.Add(new PendingConstraint(node, constraint));
										}
									}
									break;
								case 1:
									if ((otherPosition == 0 || position == 0) && otherRows.GetMin() <= rows.GetMax())
									{
										relativeConstraints.Add(new PendingConstraint(node, constraint));
										largeWeight += constraint.Offset();
									}
									break;
								case 2:
									// The kind 2 counterpart of case -2: allowed for new nodes or
									// nodes in the first or single layer that start in the first
									// row, and only the highest priority is kept.
									if ((position == 0 || position == 2 || position == 4) && rows.GetMin() == 0)
									{
										if (topConstraint == null || topConstraint.Priority < constraint.Priority)
										{
											topConstraint = constraint;
										}
									}
									break;
								}
							}
							cursor.Next();
						}
						// Skips a node whose representative already is the top node when it has a
						// bottom constraint, or is the bottom node when it has a top constraint.
						if (bottomConstraint == null || representative != topNode)
						{
							if (topConstraint == null || representative != bottomNode)
							{
								NodeList nodeList = (NodeList)originalNodes.Get(representative);
								Node targetNode = null;
								if (topConstraint != null && bottomConstraint != null)
								{
									// When both a top and a bottom constraint apply, the higher
									// priority wins and ties go to the bottom. Every original node
									// of the representative moves into the chosen node's list, so
									// a whole existing layer moves with it.
									if (topConstraint.Priority > bottomConstraint.Priority)
									{
										NodeList nodeList2 = (NodeList)originalNodes.Get(topNode);
										if (nodeList != null)
										{
											INodeCursor nodeCursor2 = nodeList.Nodes();
											while (nodeCursor2.Ok)
											{
												Node node7 = nodeCursor2.Node;
												if (representatives.Get(node7) != topNode)
												{
													nodeList2.Add(node7);
													representatives.Set(node7, topNode);
												}
												nodeCursor2.Next();
											}
										}
										targetNode = topNode;
									}
									else
									{
										NodeList nodeList3 = (NodeList)originalNodes.Get(bottomNode);
										if (nodeList != null)
										{
											INodeCursor nodeCursor3 = nodeList.Nodes();
											while (nodeCursor3.Ok)
											{
												Node node8 = nodeCursor3.Node;
												if (representatives.Get(node8) != bottomNode)
												{
													nodeList3.Add(node8);
													representatives.Set(node8, bottomNode);
												}
												nodeCursor3.Next();
											}
										}
										targetNode = bottomNode;
									}
								}
								else if (topConstraint != null)
								{
									NodeList nodeList4 = (NodeList)originalNodes.Get(topNode);
									if (nodeList != null)
									{
										INodeCursor nodeCursor4 = nodeList.Nodes();
										while (nodeCursor4.Ok)
										{
											Node node9 = nodeCursor4.Node;
											if (representatives.Get(node9) != topNode)
											{
												nodeList4.Add(node9);
												representatives.Set(node9, topNode);
											}
											nodeCursor4.Next();
										}
									}
									targetNode = topNode;
								}
								else if (bottomConstraint != null)
								{
									NodeList nodeList5 = (NodeList)originalNodes.Get(bottomNode);
									if (nodeList != null)
									{
										INodeCursor nodeCursor5 = nodeList.Nodes();
										while (nodeCursor5.Ok)
										{
											Node node10 = nodeCursor5.Node;
											if (representatives.Get(node10) != bottomNode)
											{
												nodeList5.Add(node10);
												representatives.Set(node10, bottomNode);
											}
											nodeCursor5.Next();
										}
									}
									targetNode = bottomNode;
								}
								if (targetNode != null)
								{
									// For a node of an existing layer, the layer chain edges are
									// moved from the layer node to the chosen top or bottom node
									// before the layer node is removed, so the neighbouring layers
									// stay linked.
									if (position != 0)
									{
										IEdgeCursor edgeCursor = representative.GetEdgeCursor();
										while (edgeCursor.Ok)
										{
											Edge edge6 = edgeCursor.Edge;
											if (layerEdges.GetBool(edge6))
											{
												Node newSource = ((edge6.Source == representative) ? targetNode : edge6.Source);
												Node newTarget = ((edge6.Source == representative) ? edge6.Target : targetNode);
												constraintGraph.ChangeEdge(edge6, newSource, newTarget);
											}
											edgeCursor.Next();
										}
									}
									if (representative != topNode && representative != bottomNode)
									{
										constraintGraph.RemoveNode(representative);
									}
								}
							}
						}
					}
				}
				nodeCursor.Next();
			}
			// Relative constraints become edges whose minimum length is twice the constraint's
			// index and whose weight is its offset. Kind -1 points from the constrained node to
			// the subject, and kind 1 points the other way.
			if (!relativeConstraints.IsEmpty())
			{
				IEdgeMap priorities = Maps.CreateHashedEdgeMap();
				int maxPriority = 1;
				ICursor cursor2 = relativeConstraints.Cursor();
				while (cursor2.Ok)
				{
					PendingConstraint pending = (PendingConstraint)cursor2.Current;
					Node first = GetRepresentative(pending.constrainedNode);
					Node second = GetRepresentative((Node)nodeById[pending.constraint.Subject()]);
					if (first != second && second != null)
					{
						Edge edge7 = null;
						switch (pending.Kind())
						{
						case -1:
							edge7 = constraintGraph.CreateEdge(first, second);
							break;
						case 1:
							edge7 = constraintGraph.CreateEdge(second, first);
							break;
						}
						if (edge7 != null)
						{
							priorities.SetInt(edge7, pending.Priority());
							maxPriority = Math.Max(maxPriority, pending.Priority());
							minLengths.SetInt(edge7, pending.constraint.Index() * 2);
							edgeWeights.SetInt(edge7, pending.constraint.Offset());
						}
					}
					cursor2.Next();
				}
				// Every edge that is not a relative constraint gets a priority above all
				// constraint priorities. For example, with a maximum priority of 5 and 20 edges it
				// gets 105, so cycle breaking drops low-priority relative constraints first.
				maxPriority *= constraintGraph.EdgeCount + 1;
				IEdgeCursor edgeCursor2 = constraintGraph.GetEdgeCursor();
				while (edgeCursor2.Ok)
				{
					Edge edge8 = edgeCursor2.Edge;
					if (priorities.GetInt(edge8) == 0)
					{
						priorities.SetInt(edge8, maxPriority);
					}
					edgeCursor2.Next();
				}
				BreakCycles(constraintGraph, priorities);
			}
			if (sameLayerConstraints.IsEmpty())
			{
				return;
			}
			// Same-layer constraints are applied in order of falling priority, so a
			// higher-priority merge happens before a lower one that may conflict with it.
			sameLayerConstraints.Sort(new ConstraintPriorityComparer());
			ICursor cursor3 = sameLayerConstraints.Cursor();
			while (cursor3.Ok)
			{
				PendingConstraint sameLayer = (PendingConstraint)cursor3.Current;
				Node node15 = GetRepresentative(sameLayer.constrainedNode);
				Node node16 = (Node)nodeById[sameLayer.constraint.Subject()];
				Node node17 = GetRepresentative(node16);
				NodeList nodeList6 = FindMergePath(node15, node17);
				if (nodeList6 != null)
				{
					INodeCursor nodeCursor6 = nodeList6.Nodes();
					while (nodeCursor6.Ok)
					{
						if (nodeCursor6.Node != node15)
						{
							MergeNodes(node15, nodeCursor6.Node);
						}
						nodeCursor6.Next();
					}
					// Merging can turn an edge between the merged nodes into a self-loop, or close
					// a cycle. Breaking cycles without weights afterwards keeps the graph acyclic
					// for the next LongestPath call and for the simplex.
					BreakCycles(constraintGraph, null);
				}
				cursor3.Next();
			}
		}

		/// <summary>
		/// Moves every in- and out-edge of `merged` onto `target`, moves its original nodes and
		/// their representative entries, and updates the top or bottom handle if one of them was
		/// merged. It then deletes `merged`.
		/// </summary>
		private void MergeNodes(Node target, Node merged)
		{
			// The edges are copied into lists first, because changing an edge while iterating the
			// node's own adjacency would alter the list being walked.
			IEdgeCursor edgeCursor = new EdgeList(merged.GetOutEdgeCursor(null)).Edges();
			while (edgeCursor.Ok)
			{
				constraintGraph.ChangeEdge(edgeCursor.Edge, target, edgeCursor.Edge.Target);
				edgeCursor.Next();
			}
			IEdgeCursor edgeCursor2 = new EdgeList(merged.GetInEdgeCursor(null)).Edges();
			while (edgeCursor2.Ok)
			{
				constraintGraph.ChangeEdge(edgeCursor2.Edge, edgeCursor2.Edge.Source, target);
				edgeCursor2.Next();
			}
			NodeList nodeList = (NodeList)originalNodes.Get(target);
			NodeList nodeList2 = (NodeList)originalNodes.Get(merged);
			if (nodeList != null && nodeList2 != null)
			{
				INodeCursor nodeCursor = nodeList2.Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					nodeList.Add(node);
					representatives.Set(node, target);
					nodeCursor.Next();
				}
			}
			if (merged == bottomNode)
			{
				bottomNode = target;
			}
			if (merged == topNode)
			{
				topNode = target;
			}
			constraintGraph.RemoveNode(merged);
		}

		/// <summary>
		/// Returns null for null input. Otherwise it lazily creates a singleton constraint node for
		/// an original node that has none yet, so later lookups for that node all return the same
		/// constraint node.
		/// </summary>
		private Node GetRepresentative(Node original)
		{
			if (original == null)
			{
				return null;
			}
			Node node = (Node)representatives.Get(original);
			if (node == null)
			{
				node = constraintGraph.CreateNode();
				representatives.Set(original, node);
				NodeList nodeList = new NodeList();
				nodeList.Add(original);
				originalNodes.Set(node, nodeList);
			}
			return node;
		}

		/// <summary>
		/// Sorts pending constraints by descending priority. Equal priorities compare as 0, so
		/// their relative order is left to the sort.
		/// </summary>
		internal sealed class ConstraintPriorityComparer : IComparer<object>
		{
			public int Compare(object edge1, object edge2)
			{
				PendingConstraint first = (PendingConstraint)edge1;
				PendingConstraint second = (PendingConstraint)edge2;
				if (first.Priority() > second.Priority())
				{
					return -1;
				}
				if (first.Priority() < second.Priority())
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Orders edges by descending weight from the given provider. BreakCycles uses it to
		/// reinsert heavy edges before light ones.
		/// </summary>
		internal sealed class EdgeWeightComparer : IComparer<object>
		{
			/// <summary>
			/// IDataProvider containing for each edge the weight.
			/// </summary>
			private IDataProvider weights;

			internal EdgeWeightComparer(IDataProvider weights)
			{
				this.weights = weights;
			}

			public int Compare(object edge1, object edge2)
			{
				int firstWeight = weights.GetInt(edge1);
				int secondWeight = weights.GetInt(edge2);
				if (firstWeight > secondWeight)
				{
					return -1;
				}
				if (firstWeight < secondWeight)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Class holding constraint information
		/// </summary>
		internal class PendingConstraint
		{
			/// <summary>
			/// The node this constraint is valid for
			/// </summary>
			internal Node constrainedNode;

			/// <summary>
			/// Reference to the layer constraint
			/// </summary>
			internal LayerConstraint constraint;

			/// <summary>
			/// Creates a new instance for a node and a layer constraint.
			/// </summary>
			internal PendingConstraint(Node constrainedNode, LayerConstraint constraint)
			{
				// Stores the original node whose constraint list contained the constraint. The
				// subject is resolved later through nodeById.
				this.constrainedNode = constrainedNode;
				this.constraint = constraint;
			}

			/// <summary>
			/// Gets the constraint type
			/// </summary>
			internal virtual sbyte Kind()
			{
				return constraint.Kind();
			}

			/// <summary>
			/// Gets the priority of this constraint
			/// </summary>
			internal virtual int Priority()
			{
				return constraint.Priority;
			}
		}
	}
}
