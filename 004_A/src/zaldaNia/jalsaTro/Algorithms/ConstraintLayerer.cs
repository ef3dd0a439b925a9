/*
 * Assigns a layer index to every node of a layout graph while honouring per-node layer
 * constraints: same layer, above, below, top and bottom. These constraints are stored by node id
 * in a memento that the nested factory registers on the graph. AssignNodeLayer builds a constraint
 * graph in which same-layer, top and bottom groups are merged into shared representatives, and
 * rejects cyclic constraints. It then gives the constraint graph preliminary layers with the
 * nested layerer and adds each original edge as a soft constraint through a helper node. Finally
 * it solves ranks with the network simplex per connected component and compacts them through
 * GivenLayersLayerer. The private steps pass their results to each other through the instance
 * fields, so they only work in the order AssignNodeLayer calls them.
 */
using System;
using System.Collections;
namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	///  An <see cref="ILayerer"/> implementation that takes layer constraints into consideration.
	/// </summary>
	/// <seealso cref="IConstraintFactory"/>
	public class ConstraintLayerer:ILayerer, IIncrementalLayerer
	{
		/// <summary>
		/// Representative of the top-constrained nodes. Every other constraint node gets an edge
		/// from it with minimum length 1, and its preliminary layer is forced to -1.
		/// </summary>
		private Node topNode;
		/// <summary>
		/// Representative of the bottom-constrained nodes. It gets a minimum-length-1 edge from
		/// every other constraint node, and its preliminary layer is forced to one past the nested
		/// layerer's layer count.
		/// </summary>
		private Node bottomNode;
		/// <summary>
		/// One helper node per original edge inserted as a constraint. SeparateSameLayerEdges later
		/// replaces these helpers with direct edges.
		/// </summary>
		private NodeList helperNodes;
		private ILayerer layerer = new LongestPathLayerer();
		/// <summary>
		/// Maps a node id, or the node itself when the graph has no id provider, to a YList of
		/// LayerConstraint objects.
		/// </summary>
		private IDataProvider constraintMemento;
		/// <summary>
		/// Resolves the reference ids stored in constraints back to nodes of the input graph.
		/// </summary>
		private HashMap idToNode;
		private LayoutGraph constraintGraph;
		private IEdgeMap weightMap;
		private IEdgeMap minLengthMap;
		/// <summary>
		/// Constraint node to NodeList of the input nodes it stands for. Helper nodes have no
		/// entry.
		/// </summary>
		private INodeMap representedNodes;
		/// <summary>
		/// Preliminary layers of constraint nodes. AddEdgeConstraint uses them to decide which end
		/// of an edge a helper treats as upper.
		/// </summary>
		private INodeMap constraintLayers;
		/// <summary>
		/// Input node to the constraint node that represents it. Merging same-layer nodes repoints
		/// entries here.
		/// </summary>
		private INodeMap representatives;
		private IDataProvider edgeWeights;
		/// <summary>
		/// Counts the Above and Below constraints, then grows by the edge count plus 10. Helper
		/// edges that must hold firmly use this weight.
		/// </summary>
		private int strongWeight;
		/// <summary>
		/// Original edges whose end representatives lay in different components of the constraint
		/// graph built from constraints alone. Edges inside one component go to
		/// intraComponentEdges.
		/// </summary>
		private EdgeList interComponentEdges;
		private EdgeList intraComponentEdges;
		private bool allowSameLayerEdges;
		/// <summary>
		/// Reset at the start of every AssignNodeLayer call and cleared as soon as any node has a
		/// constraint list.
		/// </summary>
		private bool noConstraints = true;
		
		public ConstraintLayerer(ILayerer layerer) 
		{
			this.layerer = layerer;
		}
		
		/// <summary>
		/// The default nested layerer is a longest-path layerer switched to its BFS strategy.
		/// </summary>
		public ConstraintLayerer():this(new LongestPathLayerer())
		{
			((LongestPathLayerer)this.layerer).LayeringStrategy = LayeringStrategies.Bfs;
		}
		
		/// <summary>
		/// The key under which the memento of a constraint factory is registered as <see cref="IDataProvider"/>.
		/// </summary>
		public static readonly Object LAYER_CONSTRAINTS_MEMENTO_DPKEY = "y.layout.hierarchic.ConstraintLayerer.ConstraintFactory.LAYER_CONSTRAINTS_MEMENTO_DPKEY";
		
		/// <summary>
		/// The optional input data <see cref="IDataProvider"/> for specifying edge weights.
		/// </summary>
		public static readonly System.String EDGE_WEIGHTS_DPKEY = "y.layout.hierarchic.ConstraintLayerer.EDGE_WEIGHTS_DPKEY";
		
		
		/// <summary>
		/// Returns the nested ILayerer instance.
		/// </summary>
		public virtual ILayerer Layerer
		{
			get
			{
				return layerer;
			}
			
			set
			{
				this.layerer = value;
			}
			
		}
		
		/// <summary>
		/// Returns whether or not edges may connect nodes in the same layer.
		/// </summary>
		public virtual bool AllowSameLayerEdges
		{
			set
			{
				allowSameLayerEdges = value;
			}
			get
			{
				return allowSameLayerEdges;
			}
			
		}
		
		
		/// <summary>
		/// Returns the layer count, writes each node's layer into layerMap, and appends to
		/// reversedEdges the edges that LayeringUtil reports as reversed under the final layering.
		/// Throws ArgumentException when the constraints form a cycle.
		/// </summary>
		public virtual int AssignNodeLayer(LayoutGraph graph, INodeMap layerMap, EdgeList reversedEdges)
		{
			// Must be reset here because CreateConstraintGraph only ever sets it to false.
			noConstraints = true;
			constraintGraph = new DefaultLayoutGraph();
			IDataProvider mementoProvider = graph.GetDataProvider(LAYER_CONSTRAINTS_MEMENTO_DPKEY);
			if (mementoProvider != null)
			{
				// The factory registers the memento through a constant provider, so asking it for
				// any key, here the key itself, yields the memento map.
				constraintMemento = (IDataProvider) mementoProvider.Get(LAYER_CONSTRAINTS_MEMENTO_DPKEY);
			}
			else
			{
				constraintMemento = null;
			}
			IDataProvider nodeIds = graph.GetDataProvider(LayouterKeys.NodeIdDpKey);
			idToNode = new HashMap();
			edgeWeights = graph.GetDataProvider(EDGE_WEIGHTS_DPKEY);
			representatives = graph.CreateNodeMap();
			representedNodes = constraintGraph.CreateNodeMap();
			strongWeight = 0;
			// The keys put here must match the keys CreateConstraintGraph uses for lookup: ids
			// when an id provider exists, otherwise the nodes themselves. With duplicate ids the
			// node visited last wins.
			if (nodeIds != null)
			{
				for (INodeCursor nct = graph.GetNodeCursor(); nct.Ok; nct.Next())
				{
					Node node = nct.Node;
					idToNode.Put(nodeIds.Get(node), node);
				}
			}
			else
			{
				for (INodeCursor nct = graph.GetNodeCursor(); nct.Ok; nct.Next())
				{
					Node node = nct.Node;
					idToNode.Put(node, node);
				}
			}
			CreateConstraintGraph(graph);
			// Fast path, taken only when no node had a constraint and no edge weights were given.
			// The nested layerer then runs on each component of the input graph directly.
			if (noConstraints && edgeWeights == null)
			{
				graph.DisposeNodeMap(representatives);
				return AssignLayersWithoutConstraints(graph, layerMap, reversedEdges);
			}
			// Runs before any layering so that circular constraints fail early, instead of being
			// handed to the simplex.
			CheckConstraints();
			LayerConstraintGraph(graph);
			InsertEdgeConstraints(graph);
			int layerCount = AssignFinalLayers(graph, layerMap);
			// The first solve may put both ends of an edge in one layer. The second solve fixes
			// the order found so far and forces such pairs one layer apart.
			if (!allowSameLayerEdges)
			{
				SeparateSameLayerEdges(graph, layerMap);
				layerCount = AssignFinalLayers(graph, layerMap);
			}
			CollectReversedEdges(graph, layerMap, reversedEdges);
			graph.DisposeNodeMap(representatives);
			// Clears the id lookup so that input nodes are not kept alive between calls.
			idToNode.Clear();
			return layerCount;
		}
		
		/// <summary>
		/// Replaces the helper nodes of the edge constraints by direct constraint edges according to the
		/// current layer assignment.
		/// </summary>
		private void SeparateSameLayerEdges(LayoutGraph graph, INodeMap layerMap)
		{
			// Helpers whose two ends received the same layer in the first solve.
			NodeList sameLayerHelpers = new NodeList();
			HashMap firstEnds = new HashMap();
			HashMap secondEnds = new HashMap();
			// The two ends are read before the helpers are removed, because removing a helper also
			// removes its edges. Each helper has exactly two successors.
			for (INodeCursor nct = helperNodes.GetNodeCursor(); nct.Ok; nct.Next())
			{
				Node helper = nct.Node;
				INodeCursor successors = helper.GetSuccessorCursor();
				Node first = successors.Node;
				successors.Next();
				Node second = successors.Node;
				firstEnds.Put(helper, first);
				secondEnds.Put(helper, second);
			}
			for (INodeCursor nct = helperNodes.GetNodeCursor(); nct.Ok; nct.Next())
			{
				constraintGraph.RemoveNode(nct.Node);
			}
			for (INodeCursor nct = helperNodes.GetNodeCursor(); nct.Ok; nct.Next())
			{
				Node helper = nct.Node;
				Node first = (Node) firstEnds.Get(helper);
				Node second = (Node) secondEnds.Get(helper);
				// Any input node of a representative carries the representative's rank, so the
				// first one serves.
				int firstLayer = layerMap.GetInt(((NodeList) representedNodes.Get(first)).FirstNode());
				int secondLayer = layerMap.GetInt(((NodeList) representedNodes.Get(second)).FirstNode());
				if (first == second)
				{
					continue;
				}
				// Same-layer pairs wait until a topological order exists, so that their ordering
				// cannot introduce a cycle.
				if (firstLayer == secondLayer)
				{
					sameLayerHelpers.Add(helper);
				}
				else if (firstLayer > secondLayer)
				{
					if (first.GetEdgeFrom(second) == null)
					{
						Edge constraint = constraintGraph.AddEdge(second, first);
						minLengthMap.SetInt(constraint, firstLayer - secondLayer);
						weightMap.SetInt(constraint, 1);
					}
				}
				else
				{
					if (first.GetEdgeTo(second) == null)
					{
						Edge constraint = constraintGraph.AddEdge(first, second);
						minLengthMap.SetInt(constraint, secondLayer - firstLayer);
						weightMap.SetInt(constraint, 1);
					}
				}
			}
			INodeMap orderIndex = constraintGraph.CreateNodeMap();
			// Every later edge runs from the earlier to the later node in this topological order,
			// so the constraint graph stays acyclic.
			NodeOrders.ToIndexMap(NodeOrders.Topological(constraintGraph), orderIndex);
			for (INodeCursor nct = sameLayerHelpers.GetNodeCursor(); nct.Ok; nct.Next())
			{
				Node helper = nct.Node;
				Node first = (Node) firstEnds.Get(helper);
				int firstIndex = orderIndex.GetInt(first);
				Node second = (Node) secondEnds.Get(helper);
				int secondIndex = orderIndex.GetInt(second);
				// The node that comes first topologically goes above. Weight 100 and minimum
				// length 1 make the two ends one layer apart.
				if (firstIndex > secondIndex)
				{
					if (first.GetEdgeFrom(second) == null)
					{
						Edge constraint = constraintGraph.AddEdge(second, first);
						minLengthMap.SetInt(constraint, 1);
						weightMap.SetInt(constraint, 100);
					}
				}
				else
				{
					if (first.GetEdgeTo(second) == null)
					{
						Edge constraint = constraintGraph.AddEdge(first, second);
						minLengthMap.SetInt(constraint, 1);
						weightMap.SetInt(constraint, 100);
					}
				}
			}
			constraintGraph.DisposeNodeMap(orderIndex);
		}
		
		private void CollectReversedEdges(LayoutGraph graph, INodeMap layerMap, EdgeList reversedEdges)
		{
			reversedEdges.AddAll((ICollection) LayeringUtil.GetReversedEdges(graph, layerMap));
		}
		
		/// <summary>
		/// Inserts the edges of the graph as constraints into the constraint graph.
		/// </summary>
		private void InsertEdgeConstraints(LayoutGraph graph)
		{
			helperNodes = new NodeList();
			strongWeight += graph.EdgeCount + 10;
			for (IEdgeCursor ect = intraComponentEdges.GetEdgeCursor(); ect.Ok; ect.Next())
			{
				Edge edge = ect.Edge;
				Node source = (Node) representatives.Get(edge.Source);
				Node target = (Node) representatives.Get(edge.Target);
				AddEdgeConstraint(source, target, edge, false);
			}
			for (IEdgeCursor ect = interComponentEdges.GetEdgeCursor(); ect.Ok; ect.Next())
			{
				Edge edge = ect.Edge;
				Node source = (Node) representatives.Get(edge.Source);
				Node target = (Node) representatives.Get(edge.Target);
				AddEdgeConstraint(source, target, edge, true);
			}
		}
		
		/// <summary>
		/// Adds one original edge as a soft constraint between two representatives. Parallel edges
		/// only raise the weight of the existing constraint edge to the larger of the two weights.
		/// Self loops, such as edges inside a merged same-layer group, are dropped.
		/// </summary>
		private void AddEdgeConstraint(Node source, Node target, Edge edge, bool betweenComponents)
		{
			int sourceLayer = constraintLayers.GetInt(source);
			int targetLayer = constraintLayers.GetInt(target);
			Edge existing = source.GetEdge(target);
			if (existing != null)
			{
				int weight = edgeWeights != null ? edgeWeights.GetInt(edge) : 1;
				weightMap.SetInt(existing, System.Math.Max(weight, weightMap.GetInt(existing)));
				return ;
			}
			if (source == target)
			{
				return ;
			}
			// The end with the smaller preliminary layer becomes first. For example, preliminary
			// layers 3 for the source and 1 for the target make the target first.
			if (sourceLayer < targetLayer)
			{
				AddHelperNode(source, target, edge, false, false);
			}
			else if (sourceLayer != targetLayer)
			{
				AddHelperNode(target, source, edge, false, true);
			}
			else
			{
				AddHelperNode(source, target, edge, true, true);
			}
		}
		
		/// <summary>
		/// With rank(v) − rank(u) ≥ minLength on each edge u→v, the helper satisfies rank(first) ≥
		/// rank(helper) and rank(second) ≥ rank(helper) + 1. The heavy first edge keeps the helper
		/// at first's rank. The lighter second edge then charges the distance to second without
		/// forbidding any order. For same-layer pairs both edges are heavy with length 0, which
		/// pulls both ends to the helper's rank.
		/// </summary>
		private void AddHelperNode(Node first, Node second, Edge edge, bool sameLayer, bool reversed)
		{
			Node helper = constraintGraph.AddNode();
			helperNodes.Add(helper);
			Edge firstEdge = constraintGraph.AddEdge(helper, first);
			int weight = edgeWeights == null ? 1 : edgeWeights.GetInt(edge);
			weightMap.SetInt(firstEdge, strongWeight);
			minLengthMap.SetInt(firstEdge, 0);
			Edge secondEdge = constraintGraph.AddEdge(helper, second);
			weightMap.SetInt(secondEdge, sameLayer ? strongWeight : weight);
			minLengthMap.SetInt(secondEdge, sameLayer ? 0 : 1);
		}
		
		/// <summary>
		/// Assigns preliminary layers to the nodes of the constraint graph using the nested layerer.
		/// </summary>
		private void LayerConstraintGraph(Graph graph)
		{
			constraintLayers = constraintGraph.CreateNodeMap();
			interComponentEdges = new EdgeList();
			intraComponentEdges = new EdgeList();
			EdgeList reversed = new EdgeList();
			EdgeList addedEdges = new EdgeList();
			GraphHider hider = new GraphHider(constraintGraph);
			// The edges of the top and bottom nodes touch every node. Hiding them keeps the
			// components below limited to real constraints.
			if (topNode != null)
			{
				hider.Hide(topNode.GetEdgeCursor());
			}
			if (bottomNode != null)
			{
				hider.Hide(bottomNode.GetEdgeCursor());
			}
			INodeMap components = constraintGraph.CreateNodeMap();
			GraphConnectivity.ConnectedComponents(constraintGraph, components);
			// Original edges are added only temporarily, so that the nested layerer sees them.
			// They are also sorted by whether they link constraint components.
			for (IEdgeCursor ect = graph.GetEdgeCursor(); ect.Ok; ect.Next())
			{
				Edge edge = ect.Edge;
				Node source = (Node) representatives.Get(edge.Source);
				Node target = (Node) representatives.Get(edge.Target);
				if (source == target)
				{
					continue;
				}
				int sourceComponent = components.GetInt(source);
				int targetComponent = components.GetInt(target);
				addedEdges.Add(constraintGraph.AddEdge(source, target));
				if (sourceComponent == targetComponent)
				{
					intraComponentEdges.Add(edge);
				}
				else
				{
					interComponentEdges.Add(edge);
				}
			}
			// The nested layerer gets a connected graph. All edges added in this method are
			// removed again once it returns.
			addedEdges.AddAll((ICollection) GraphConnectivity.MakeConnected(constraintGraph));
			int layerCount = layerer.AssignNodeLayer(constraintGraph, constraintLayers, reversed);
			for (IEdgeCursor ect = reversed.GetEdgeCursor(); ect.Ok; ect.Next())
			{
				constraintGraph.ReverseEdge(ect.Edge);
			}
			for (IEdgeCursor ect = addedEdges.GetEdgeCursor(); ect.Ok; ect.Next())
			{
				constraintGraph.RemoveEdge(ect.Edge);
			}
			hider.UnhideAll();
			// Top and bottom are moved strictly outside the range the nested layerer produced, so
			// AddEdgeConstraint always sees them as extreme.
			if (topNode != null)
			{
				constraintLayers.SetInt(topNode, -1);
			}
			if (bottomNode != null)
			{
				constraintLayers.SetInt(bottomNode, layerCount + 1);
			}
			constraintGraph.DisposeNodeMap(components);
		}
		
		/// <summary>
		/// Assigns the final layers by solving the constraint graph for each connected component.
		/// </summary>
		private int AssignFinalLayers(LayoutGraph graph, INodeMap layerMap)
		{
			INodeMap rankMap = constraintGraph.CreateNodeMap();
			INodeMap layerIds = graph.CreateNodeMap();
			INodeMap components = constraintGraph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(constraintGraph, components);
			GraphPartitionManager partitionManager = new GraphPartitionManager(constraintGraph, components);
			for (int component = 0; component < componentCount; component++)
			{
				partitionManager.DisplayPartition((object) component);
				RankAssignments.Simplex(constraintGraph, rankMap, (IDataProvider) weightMap, (IDataProvider) minLengthMap);
				for (INodeCursor nct = constraintGraph.GetNodeCursor(); nct.Ok; nct.Next())
				{
					Node node = nct.Node;
					int rank = rankMap.GetInt(node);
					NodeList originals = (NodeList) representedNodes.Get(node);
					if (originals == null)
					{
						continue;
					}
					for (INodeCursor oct = originals.GetNodeCursor(); oct.Ok; oct.Next())
					{
						layerIds.SetInt(oct.Node, rank);
					}
				}
			}
			int layerCount = new GivenLayersLayerer().AssignLayers(graph, layerIds, layerMap);
			graph.DisposeNodeMap(layerIds);
			constraintGraph.DisposeNodeMap(rankMap);
			constraintGraph.DisposeNodeMap(components);
			partitionManager.UnhideAll();
			return layerCount;
		}
		
		/// <summary>
		/// The components share layerMap and reversedEdges, and each component is layered from its
		/// own start. The result is the largest layer count of any component.
		/// </summary>
		private int AssignLayersWithoutConstraints(LayoutGraph graph, INodeMap layerMap, EdgeList reversedEdges)
		{
			INodeMap components = graph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(graph, components);
			GraphPartitionManager partitionManager = new GraphPartitionManager(graph, components);
			int maxLayerCount = 0;
			for (int component = 0; component < componentCount; component++)
			{
				partitionManager.DisplayPartition((object) component);
				maxLayerCount = System.Math.Max(maxLayerCount, layerer.AssignNodeLayer(graph, layerMap, reversedEdges));
			}
			partitionManager.UnhideAll();
			graph.DisposeNodeMap(components);
			return maxLayerCount;
		}
		
		/// <summary>
		/// Throws ArgumentException when the merged constraint graph has a cycle, for example when
		/// A must be above B and B must be above A.
		/// </summary>
		protected virtual void CheckConstraints()
		{
			if (!GraphChecker.IsAcyclic(constraintGraph))
			{
				throw new System.ArgumentException("Circular constraints detected");
			}
		}
		
		/// <summary>
		/// Builds the constraint graph from the constraints registered for the nodes of the graph.
		/// </summary>
		private void CreateConstraintGraph(LayoutGraph graph)
		{
			// Marks the edges that stand for same-layer, top or bottom grouping and must be
			// contracted rather than kept.
			IEdgeMap contractionMap = constraintGraph.CreateEdgeMap();
			weightMap = constraintGraph.CreateEdgeMap();
			minLengthMap = constraintGraph.CreateEdgeMap();
			IDataProvider nodeIds = graph.GetDataProvider(LayouterKeys.NodeIdDpKey);
			EdgeList sameLayerEdges = new EdgeList();
			INodeMap bottomNodes = constraintGraph.CreateNodeMap();
			INodeMap topNodes = constraintGraph.CreateNodeMap();
			topNode = null;
			bottomNode = null;
			for (INodeCursor nct = graph.GetNodeCursor(); nct.Ok; nct.Next())
			{
				Node node = nct.Node;
				// Called before the memento check, so every input node gets a representative even
				// without constraints.
				Node representative = GetRepresentative(node);
				if (constraintMemento == null)
				{
					continue;
				}
				object key = nodeIds != null ? nodeIds.Get(node) : node;
				YList constraints = (YList) constraintMemento.Get(key);
				if (constraints == null)
				{
					continue;
				}
				noConstraints = false;
				for (ICursor cursor = constraints.Cursor(); cursor.Ok; cursor.Next())
				{
					LayerConstraint constraint = cursor.Current as LayerConstraint;
					if (constraint == null)
					{
						continue;
					}
					// An unknown reference id resolves to null. Same-layer, above and below
					// constraints with a null reference are then ignored.
					Node reference = GetRepresentative((Node) idToNode.Get(constraint.Reference));
					if (representative == null)
					{
						continue;
					}
					Edge constraintEdge;
					int minDistance = 0;
					switch (constraint.Type)
					{
						case LayerConstraint.SameLayer: 
							if (reference != null)
							{
								constraintEdge = constraintGraph.AddEdge(representative, reference);
								sameLayerEdges.Add(constraintEdge);
								contractionMap.SetBool(constraintEdge, true);
							}
							break;
						
						// Below adds reference→node, so the node's rank must be at least the
						// reference's rank plus the minimum distance. Above adds the opposite
						// edge.
						case LayerConstraint.Below: 
							if (reference != null)
							{
								minDistance = constraint.MinDistance;
								constraintEdge = constraintGraph.AddEdge(reference, representative);
								minLengthMap.SetInt(constraintEdge, minDistance);
								weightMap.SetInt(constraintEdge, constraint.Weight);
								strongWeight++;
							}
							break;
						
						case LayerConstraint.Above: 
							if (reference != null)
							{
								minDistance = constraint.MinDistance;
								constraintEdge = constraintGraph.AddEdge(representative, reference);
								minLengthMap.SetInt(constraintEdge, minDistance);
								weightMap.SetInt(constraintEdge, constraint.Weight);
								strongWeight++;
							}
							break;
						
						// The first top-constrained node becomes topNode, and later ones are tied
						// to it for merging. All of them are marked, so none receives the edge
						// from topNode added below.
						case LayerConstraint.Top: 
							if (topNode != null)
							{
								constraintEdge = constraintGraph.AddEdge(representative, topNode);
								sameLayerEdges.Add(constraintEdge);
								contractionMap.SetBool(constraintEdge, true);
							}
							else
							{
								topNode = representative;
							}
							topNodes.SetBool(representative, true);
							break;
						
						case LayerConstraint.Bottom: 
							if (bottomNode != null)
							{
								constraintEdge = constraintGraph.AddEdge(representative, bottomNode);
								sameLayerEdges.Add(constraintEdge);
								contractionMap.SetBool(constraintEdge, true);
							}
							else
							{
								bottomNode = representative;
							}
							bottomNodes.SetBool(representative, true);
							break;
						
						default: 
							break;
						
					}
				}
			}
			if (topNode != null)
			{
				for (INodeCursor nct = constraintGraph.GetNodeCursor(); nct.Ok; nct.Next())
				{
					Node node = nct.Node;
					if (topNodes.GetBool(node))
					{
						continue;
					}
					Edge constraintEdge = constraintGraph.AddEdge(topNode, node);
					minLengthMap.SetInt(constraintEdge, 1);
					// Weight 0 with minimum length 1 puts every node strictly below top at no
					// cost.
					weightMap.SetInt(constraintEdge, 0);
				}
			}
			if (bottomNode != null)
			{
				for (INodeCursor nct = constraintGraph.GetNodeCursor(); nct.Ok; nct.Next())
				{
					Node node = nct.Node;
					if (bottomNodes.GetBool(node))
					{
						continue;
					}
					Edge constraintEdge = constraintGraph.AddEdge(node, bottomNode);
					minLengthMap.SetInt(constraintEdge, 1);
					weightMap.SetInt(constraintEdge, 0);
				}
			}
			// Contracts each grouping edge by folding its target into its source: edges are
			// redirected, input nodes moved and representatives repointed. A chain A→B, B→C first
			// merges B into A, which turns B→C into A→C, and then merges C. A pair A→B, B→A leaves
			// a self loop that is skipped.
			for (IEdgeCursor ect = sameLayerEdges.GetEdgeCursor(); ect.Ok; ect.Next())
			{
				Edge edge = ect.Edge;
				Node source = edge.Source;
				Node target = edge.Target;
				constraintGraph.RemoveEdge(edge);
				if (source == target && contractionMap.GetBool(edge))
				{
					continue;
				}
				EdgeList outEdges = new EdgeList(target.GetOutEdgeCursor());
				for (IEdgeCursor oct = outEdges.GetEdgeCursor(); oct.Ok; oct.Next())
				{
					Edge outEdge = oct.Edge;
					constraintGraph.ChangeEdge(outEdge, source, outEdge.Target);
				}
				EdgeList inEdges = new EdgeList(target.GetInEdgeCursor());
				for (IEdgeCursor ict = inEdges.GetEdgeCursor(); ict.Ok; ict.Next())
				{
					Edge inEdge = ict.Edge;
					constraintGraph.ChangeEdge(inEdge, inEdge.Source, source);
				}
				NodeList targetNodes = (NodeList) representedNodes.Get(target);
				NodeList sourceNodes = (NodeList) representedNodes.Get(source);
				if (targetNodes != null)
				{
					for (INodeCursor nct = targetNodes.GetNodeCursor(); nct.Ok; nct.Next())
					{
						Node original = nct.Node;
						sourceNodes.Add(original);
						representatives.Set(original, source);
					}
				}
				// The top or bottom marker follows a merged node to its surviving representative.
				if (target == bottomNode)
				{
					bottomNode = source;
				}
				if (target == topNode)
				{
					topNode = source;
				}
				constraintGraph.RemoveNode(target);
			}
			constraintGraph.DisposeEdgeMap(contractionMap);
			constraintGraph.DisposeNodeMap(bottomNodes);
			constraintGraph.DisposeNodeMap(topNodes);
		}
		
		/// <summary>
		/// Returns the node of the constraint graph that represents the given node, creating it if necessary.
		/// </summary>
		private Node GetRepresentative(Node node)
		{
			if (node == null)
			{
				return null;
			}
			Node representative = (Node) representatives.Get(node);
			if (representative == null)
			{
				representative = constraintGraph.AddNode();
				representatives.Set(node, representative);
				NodeList nodes = new NodeList();
				nodes.Add(node);
				representedNodes.Set(representative, nodes);
			}
			return representative;
		}
		
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData)
		{
			// Delegates to an OldLayererWrapper built around this instance.
			new OldLayererWrapper(this).AssignLayers(graph, layers, layoutData);
		}
		
		/// <summary>
		/// Creates a factory that stores layer constraints for the nodes of the given graph.
		/// </summary>
		public static IConstraintFactory CreateConstraintFactory(Graph graph)
		{
			return new ConstraintFactoryImpl(graph);
		}
		
		/// <summary>
		/// Collects constraints in a hashed data map keyed by node id. AssignNodeLayer finds this
		/// map through the constant provider the constructor registers.
		/// </summary>
		private class ConstraintFactoryImpl:IConstraintFactory
		{
			private Graph graph;
			private IDataMap memento;
			
			public ConstraintFactoryImpl(Graph graph)
			{
				this.graph = graph;
				memento = Maps.CreateHashedDataMap();
				if (graph != null)
				{
					graph.AddDataProvider(ConstraintLayerer.LAYER_CONSTRAINTS_MEMENTO_DPKEY, DataProviders.CreateConstantDataProvider(memento));
				}
			}
			
			public virtual object Memento
			{
				get
				{
					return memento;
				}
			}
			
			/// <summary>
			/// Removes the registered provider, so later layering runs see no constraints.
			/// </summary>
			public virtual void Dispose()
			{
				if (graph != null)
				{
					graph.RemoveDataProvider(ConstraintLayerer.LAYER_CONSTRAINTS_MEMENTO_DPKEY);
					graph = null;
				}
				memento = null;
			}
			
			public virtual void AddPlaceNodeBelowConstraint(object referenceId, object belowId)
			{
				// The shorter overloads default to minimum distance 1 and weight 0. Weight 0
				// enforces the distance without adding cost to the simplex.
				AddConstraint(belowId, new LayerConstraint(LayerConstraint.Below, referenceId, 1));
			}
			
			public virtual void AddPlaceNodeBelowConstraint(object referenceId, object belowId, int minDistance)
			{
				AddConstraint(belowId, new LayerConstraint(LayerConstraint.Below, referenceId, minDistance));
			}
			
			public virtual void AddPlaceNodeBelowConstraint(object referenceId, object belowId, int minDistance, int weight)
			{
				AddConstraint(belowId, new LayerConstraint(LayerConstraint.Below, referenceId, minDistance, weight));
			}
			
			public virtual void AddPlaceNodeAboveConstraint(object referenceId, object aboveId)
			{
				AddConstraint(aboveId, new LayerConstraint(LayerConstraint.Above, referenceId, 1));
			}
			
			public virtual void AddPlaceNodeAboveConstraint(object referenceId, object aboveId, int minDistance)
			{
				AddConstraint(aboveId, new LayerConstraint(LayerConstraint.Above, referenceId, minDistance));
			}
			
			public virtual void AddPlaceNodeAboveConstraint(object referenceId, object aboveId, int minDistance, int weight)
			{
				AddConstraint(aboveId, new LayerConstraint(LayerConstraint.Above, referenceId, minDistance, weight));
			}
			
			public virtual void AddPlaceNodeInSameLayerConstraint(object referenceId, object sameLayerId)
			{
				AddConstraint(sameLayerId, new LayerConstraint(LayerConstraint.SameLayer, referenceId, 0));
			}
			
			public virtual void AddPlaceNodeAtTopConstraint(object nodeId)
			{
				AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Top, null, 0));
			}
			
			public virtual void AddPlaceNodeAtBottomConstraint(object nodeId)
			{
				AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Bottom, null, 0));
			}
			
			public virtual void RemoveConstraints(object nodeId)
			{
				// A null list makes CreateConstraintGraph treat the node as unconstrained.
				memento.Set(nodeId, null);
			}
			
			/// <summary>
			/// Constraints accumulate per node, and duplicates are kept.
			/// </summary>
			private void AddConstraint(object nodeId, LayerConstraint constraint)
			{
				YList constraints = (YList) memento.Get(nodeId);
				if (constraints == null)
				{
					constraints = new YList();
					memento.Set(nodeId, constraints);
				}
				constraints.Add(constraint);
			}
		}
		
		/// <summary>
		/// One stored constraint: its kind code, the reference node id (null for top and bottom),
		/// the minimum layer distance and the simplex weight.
		/// </summary>
		private class LayerConstraint
		{
			internal const sbyte SameLayer = 0;
			internal const sbyte Above = -1;
			internal const sbyte Below = 1;
			internal const sbyte Top = 2;
			internal const sbyte Bottom = -2;
			private object reference;
			private int minDistance;
			private sbyte type;
			private int weight;
			
			public LayerConstraint(sbyte type, object reference, int minDistance):this(type, reference, minDistance, 0)
			{
			}
			
			public LayerConstraint(sbyte type, object reference, int minDistance, int weight)
			{
				this.reference = reference;
				this.minDistance = minDistance;
				this.type = type;
				this.weight = weight;
			}
			
			public virtual int Weight
			{
				get
				{
					return weight;
				}
			}
			
			public virtual sbyte Type
			{
				get
				{
					return type;
				}
			}
			
			public virtual object Reference
			{
				get
				{
					return reference;
				}
			}
			
			public virtual int MinDistance
			{
				get
				{
					return minDistance;
				}
			}
		}
		
		/// <summary>
		/// Stores layer constraints for the nodes of a graph.
		/// </summary>
		public interface IConstraintFactory
		{
			object Memento
			{
				get;
			}
			void Dispose();
			void AddPlaceNodeBelowConstraint(object referenceId, object belowId);
			void AddPlaceNodeBelowConstraint(object referenceId, object belowId, int minDistance);
			void AddPlaceNodeBelowConstraint(object referenceId, object belowId, int minDistance, int weight);
			void AddPlaceNodeAboveConstraint(object referenceId, object aboveId);
			void AddPlaceNodeAboveConstraint(object referenceId, object aboveId, int minDistance);
			void AddPlaceNodeAboveConstraint(object referenceId, object aboveId, int minDistance, int weight);
			void AddPlaceNodeInSameLayerConstraint(object referenceId, object sameLayerId);
			void AddPlaceNodeAtTopConstraint(object nodeId);
			void AddPlaceNodeAtBottomConstraint(object nodeId);
			void RemoveConstraints(object nodeId);
		}
	}
}
