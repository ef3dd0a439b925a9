/*
 * Assigns hierarchic layers to graph nodes while honoring per-node layer constraints (top, bottom,
 * above, below, same layer) stored through the nested constraint factory. CalculateLayering builds
 * a separate constraint graph with one representative per original node, merging same-layer and
 * top or bottom groups into one representative, and rejects cyclic constraints. It then layers
 * that graph with the sub-layerer, turns each original edge into a weighted auxiliary node, runs
 * network simplex per connected component and compacts the ranks into the caller's layer map.
 * Upward original edges are finally reversed and reported.
 */
namespace zaldaNia.jalsaTro.Algorithms.Layout.Hierarchic
{
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	public class ConstraintLayerer : IHierarchicLayerer, ILayerer
	{
		/// <summary>
		/// Representative that every AT_TOP node is merged into, or null; every other constraint
		/// node gets a minimum-length-1 edge from it.
		/// </summary>
		private Node topNode;
		/// <summary>
		/// Representative that every AT_BOTTOM node is merged into, or null; every other constraint
		/// node gets a minimum-length-1 edge to it.
		/// </summary>
		private Node bottomNode;
		/// <summary>
		/// Constraint-graph nodes made per original edge by AddAuxiliaryNode, each with exactly two
		/// out-edges.
		/// </summary>
		private NodeList auxiliaryNodes;
		private IHierarchicLayerer subLayerer;
		private IDataProvider constraints;
		/// <summary>
		/// Maps a node id, or the node itself when no id provider exists, to the original node, so
		/// a constraint's reference key can be resolved.
		/// </summary>
		private HashMap nodeById;
		private LayoutGraph constraintGraph;
		/// <summary>
		/// Simplex cost per constraint edge; minLengths holds the minimum rank difference from
		/// source to target.
		/// </summary>
		private IEdgeMap weights;
		private IEdgeMap minLengths;
		/// <summary>
		/// Constraint node to the NodeList of original nodes it stands for; auxiliary nodes have no
		/// entry.
		/// </summary>
		private INodeMap representedNodes;
		private INodeMap constraintLayers;
		private INodeMap representatives;
		private IDataProvider edgeWeightDp;
		/// <summary>
		/// Heavy weight for edges that should not stretch: one per above or below constraint, then
		/// raised by the edge count plus 10, so it outweighs all unit edge weights together.
		/// </summary>
		private int weightId;
		/// <summary>
		/// Original edges whose representatives lie in different, respectively the same, components
		/// of the constraint graph with top and bottom edges hidden.
		/// </summary>
		private EdgeList interComponentEdges;
		private EdgeList intraComponentEdges;
		private bool allowSameLayerEdges;
		/// <summary>
		/// Cleared as soon as any node has a constraint list; with no edge weight provider it
		/// selects the plain sub-layerer path.
		/// </summary>
		private bool noConstraints = true;
		public ConstraintLayerer(IHierarchicLayerer subLayerer)
		{
			this.subLayerer = new IdentityLayerer();
			this.subLayerer = subLayerer;
		}
		/// <summary>
		/// Defaults the sub-layerer to an IdentityLayerer with reranking turned off.
		/// </summary>
		public ConstraintLayerer() : this(new IdentityLayerer())
		{
			((IdentityLayerer)subLayerer).RankingPolicy = LayerRankingPolicy.NoReranking;
		}
		/// <summary>
		/// The graph provider under this key is queried with the same key and yields the map from
		/// node key to its list of Constraint objects.
		/// </summary>
		public static readonly object LAYER_CONSTRAINTS_MEMENTO_DPKEY = "y.layout.hierarchic.ConstraintLayerer.ConstraintFactory.LAYER_CONSTRAINTS_MEMENTO_DPKEY";
		/// <summary>
		/// Optional per-edge integer weight; it sets how strongly an edge pulls its endpoints
		/// together and raises weights of parallel constraint edges.
		/// </summary>
		public static readonly string EDGE_WEIGHTS_DPKEY = "y.layout.hierarchic.ConstraintLayerer.EDGE_WEIGHTS_DPKEY";

		public virtual IHierarchicLayerer SubLayerer
		{
			get
			{
				return subLayerer;
			}
			set
			{
				subLayerer = value;
			}
		}

		// if false, nodes connected by an edge are moved apart so that no edge stays within one layer
		public virtual bool AllowSameLayerEdges
		{
			get
			{
				return allowSameLayerEdges;
			}
			set
			{
				this.allowSameLayerEdges = value;
			}
		}

		/// <summary>
		/// Step order matters: BuildConstraintGraph must run before CheckConstraints,
		/// LayerConstraintGraph fills the constraintLayers that CreateEdgeConstraints reads, and
		/// simplex then uses all weights and minLengths. Returns the number of compacted layers.
		/// </summary>
		public virtual int CalculateLayering(LayoutGraph graph, INodeMap layerAssignment, EdgeList reversedEdges)
		{
			constraintGraph = new DefaultLayoutGraph();
			IDataProvider constraintProvider = graph.GetDataProvider(LAYER_CONSTRAINTS_MEMENTO_DPKEY);
			if (constraintProvider == null)
			{
				constraints = null;
			}
			else
			{
				constraints = (IDataProvider)constraintProvider.Get(LAYER_CONSTRAINTS_MEMENTO_DPKEY);
			}
			IDataProvider nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			nodeById = new HashMap();
			edgeWeightDp = graph.GetDataProvider(EDGE_WEIGHTS_DPKEY);
			representatives = graph.CreateNodeMap();
			representedNodes = constraintGraph.CreateNodeMap();
			weightId = 0;
			// Without ids each node is its own key, matching the key BuildConstraintGraph uses to
			// look up constraints.
			if (nodeIds == null)
			{
				for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					nodeById.Put(node, node);
				}
			}
			else
			{
				for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					nodeById.Put(nodeIds.Get(node), node);
				}
			}
			BuildConstraintGraph(graph);
			if (noConstraints && edgeWeightDp == null)
			{
				// only use sub layerer
				graph.DisposeNodeMap(representatives);
				return LayerComponents(graph, layerAssignment, reversedEdges);
			}
			CheckConstraints();
			LayerConstraintGraph(graph);
			CreateEdgeConstraints(graph);
			int layerCount = AssignLayersFromConstraintGraph(graph, layerAssignment);
			if (!allowSameLayerEdges)
			{
				// Edges whose endpoints shared a layer get separating edges, so simplex must be
				// run again to reassign layers.
				AddFeasibilityEdges(graph, layerAssignment);
				layerCount = AssignLayersFromConstraintGraph(graph, layerAssignment);
			}
			CollectReversedEdges(graph, layerAssignment, reversedEdges);
			graph.DisposeNodeMap(representatives);
			nodeById.Clear();
			return layerCount;
		}
		/// <summary>
		/// Replaces each auxiliary node by a direct edge that keeps the current layer gap with
		/// weight 1, e.g. source in layer 2 and target in layer 5 give minimum length 3; endpoints
		/// sharing a layer get a minimum-length-1 edge of weight 100 oriented by topological order.
		/// </summary>
		private void AddFeasibilityEdges(LayoutGraph graph, INodeMap layerAssignment)
		{
			NodeList sameLayerNodes = new NodeList();
			HashMap sources = new HashMap();
			HashMap targets = new HashMap();
			// Endpoints are read before the auxiliary nodes are removed, because removing a node
			// drops its edges.
			for (INodeCursor nc = auxiliaryNodes.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node auxNode = nc.Node;
				INodeCursor successors = auxNode.Successors();
				Node source = successors.Node;
				successors.Next();
				Node target = successors.Node;
				sources.Put(auxNode, source);
				targets.Put(auxNode, target);
			}
			for (INodeCursor nc = auxiliaryNodes.GetNodeCursor(); nc.Ok; nc.Next())
			{
				constraintGraph.RemoveNode(nc.Node);
			}
			for (INodeCursor nc = auxiliaryNodes.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node auxNode = nc.Node;
				Node source = (Node)sources.Get(auxNode);
				Node target = (Node)targets.Get(auxNode);
				// All originals of a representative got the same layer, so the first one stands
				// for the group.
				int sourceLayer = layerAssignment.GetInt(((NodeList)representedNodes.Get(source)).FirstNode());
				int targetLayer = layerAssignment.GetInt(((NodeList)representedNodes.Get(target)).FirstNode());
				// Both ends merged into one representative; no layer gap can be enforced.
				if (source == target)
				{
					continue;
				}
				if (sourceLayer == targetLayer)
				{
					sameLayerNodes.Add(auxNode);
				}
				else if (sourceLayer < targetLayer)
				{
					// An existing edge between the pair already constrains it, so no parallel edge
					// is added.
					if (source.GetEdgeTo(target) == null)
					{
						Edge edge = constraintGraph.CreateEdge(source, target);
						minLengths.SetInt(edge, targetLayer - sourceLayer);
						weights.SetInt(edge, 1);
					}
				}
				else
				{
					if (source.GetEdgeFrom(target) == null)
					{
						Edge edge = constraintGraph.CreateEdge(target, source);
						minLengths.SetInt(edge, sourceLayer - targetLayer);
						weights.SetInt(edge, 1);
					}
				}
			}
			// separate the end points of intra layer edges following the topological order
			INodeMap topologicalOrder = constraintGraph.CreateNodeMap();
			NodeOrders.ToNodeMap(NodeOrders.Topological(constraintGraph), topologicalOrder);
			for (INodeCursor nc = sameLayerNodes.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node auxNode = nc.Node;
				Node source = (Node)sources.Get(auxNode);
				int sourceIndex = topologicalOrder.GetInt(source);
				Node target = (Node)targets.Get(auxNode);
				int targetIndex = topologicalOrder.GetInt(target);
				// Each new edge runs from the earlier to the later node in one fixed topological
				// order, so these additions cannot close a cycle.
				if (sourceIndex > targetIndex)
				{
					if (source.GetEdgeFrom(target) != null)
					{
						continue;
					}
					Edge backEdge = constraintGraph.CreateEdge(target, source);
					minLengths.SetInt(backEdge, 1);
					weights.SetInt(backEdge, 100);
				}
				else
				{
					if (source.GetEdgeTo(target) != null)
					{
						continue;
					}
					Edge feasibilityEdge = constraintGraph.CreateEdge(source, target);
					minLengths.SetInt(feasibilityEdge, 1);
					weights.SetInt(feasibilityEdge, 100);
				}
			}
			constraintGraph.DisposeNodeMap(topologicalOrder);
		}
		private void CollectReversedEdges(LayoutGraph graph, INodeMap layerAssignment, EdgeList reversedEdges)
		{
			reversedEdges.AddAll(EdgeReverser.ReverseUpwardEdges(graph, layerAssignment));
		}
		private void CreateEdgeConstraints(LayoutGraph graph)
		{
			auxiliaryNodes = new NodeList();
			// E.g. 3 edges and 2 relative constraints give weight 2 + 3 + 10 = 15.
			weightId += graph.EdgeCount + 10;
			for (IEdgeCursor ec = intraComponentEdges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				AddEdgeConstraint((Node)representatives.Get(edge.Source), (Node)representatives.Get(edge.Target), edge, true);
			}
			for (IEdgeCursor ec = interComponentEdges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				AddEdgeConstraint((Node)representatives.Get(edge.Source), (Node)representatives.Get(edge.Target), edge, false);
			}
		}
		/// <summary>
		/// If the representatives are already joined in either direction, only that edge's weight
		/// is raised to this edge's weight (1 without a provider). Otherwise an auxiliary node is
		/// added, oriented by the preliminary constraint layers: srcPos 4 and tgtPos 2 swap the
		/// ends, so the original edge points upward and is reversed later.
		/// </summary>
		private void AddEdgeConstraint(Node src, Node tgt, Edge edge, bool sameComponent)
		{
			int srcPos = constraintLayers.GetInt(src);
			int tgtPos = constraintLayers.GetInt(tgt);
			Edge existingEdge = src.GetEdge(tgt);
			if (existingEdge != null)
			{
				//parallel edge, only the weight may increase
				int newWeight;
				if (edgeWeightDp == null)
				{
					newWeight = 1;
				}
				else
				{
					newWeight = edgeWeightDp.GetInt(edge);
				}
				weights.SetInt(existingEdge, Math.Max(newWeight, weights.GetInt(existingEdge)));
				return;
			}
			// Endpoints merged into one representative leave nothing to constrain.
			if (src == tgt)
			{
				return;
			}
			if (srcPos < tgtPos)
			{
				AddAuxiliaryNode(src, tgt, edge, false, false);
				return;
			}
			if (srcPos == tgtPos)
			{
				AddAuxiliaryNode(src, tgt, edge, true, true);
				return;
			}
			//reversing is better
			AddAuxiliaryNode(tgt, src, edge, false, true);
		}
		/// <summary>
		/// Simplex keeps rank(src) at least rank(aux) and rank(tgt) at least rank(aux) plus the
		/// minimum length, paying weight times length. With weightId 15 and layer weight 1, src
		/// rank 2 and tgt rank 5 cost 3, but tgt 2 below src 4 forces aux to 1 and costs 15*3+1=46,
		/// so tgt is pushed past src. When sameLayer, both edges are heavy with length 0, so the
		/// cost is weightId times the rank distance.
		/// </summary>
		private void AddAuxiliaryNode(Node src, Node tgt, Edge edge, bool sameLayer, bool reversed)
		{
			Node aux = constraintGraph.CreateNode();
			auxiliaryNodes.Add(aux);
			Edge toSource = constraintGraph.CreateEdge(aux, src);
			int layerWeight = edgeWeightDp == null ? 1 : edgeWeightDp.GetInt(edge);
			weights.SetInt(toSource, weightId);
			minLengths.SetInt(toSource, 0);
			Edge toTarget = constraintGraph.CreateEdge(aux, tgt);
			weights.SetInt(toTarget, sameLayer ? weightId : layerWeight);
			minLengths.SetInt(toTarget, sameLayer ? 0 : 1);
		}
		/// <summary>
		/// Computes preliminary layers used only to orient edge constraints. Top and bottom edges
		/// are hidden so components reflect relative constraints alone; each original edge is
		/// sorted by component and also added temporarily, and MakeConnected links the components,
		/// so the sub-layerer sees the whole structure.
		/// </summary>
		private void LayerConstraintGraph(Graph graph)
		{
			constraintLayers = constraintGraph.CreateNodeMap();
			interComponentEdges = new EdgeList();
			intraComponentEdges = new EdgeList();
			EdgeList reversedEdges = new EdgeList();
			EdgeList temporaryEdges = new EdgeList();
			GraphHider hider = new GraphHider(constraintGraph);
			if (topNode != null)
			{
				hider.Hide(topNode.Edges());
			}
			if (bottomNode != null)
			{
				hider.Hide(bottomNode.Edges());
			}
			INodeMap components = constraintGraph.CreateNodeMap();
			GraphConnectivity.ConnectedComponents(constraintGraph, components);
			for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				Node source = (Node)representatives.Get(edge.Source);
				Node target = (Node)representatives.Get(edge.Target);
				if (source == target)
				{
					continue;
				}
				int sourceComponent = components.GetInt(source);
				int targetComponent = components.GetInt(target);
				Edge temporaryEdge = constraintGraph.CreateEdge(source, target);
				temporaryEdges.Add(temporaryEdge);
				if (sourceComponent == targetComponent)
				{
					intraComponentEdges.Add(edge);
				}
				else
				{
					interComponentEdges.Add(edge);
				}
			}
			temporaryEdges.AddAll(GraphConnectivity.MakeConnected(constraintGraph));
			int layerCount = subLayerer.CalculateLayering(constraintGraph, constraintLayers, reversedEdges);
			// Edges the sub-layerer reported are reversed and the temporary edges removed, leaving
			// only constraint edges.
			for (IEdgeCursor ec = reversedEdges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				constraintGraph.ReverseEdge(ec.Edge);
			}
			for (IEdgeCursor ec = temporaryEdges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				constraintGraph.RemoveEdge(ec.Edge);
			}
			hider.UnhideAll();
			if (topNode != null)
			{
				// Top and bottom get layers outside the sub-layerer's range: -1 and layerCount +
				// 1.
				constraintLayers.SetInt(topNode, -1);
			}
			if (bottomNode != null)
			{
				constraintLayers.SetInt(bottomNode, layerCount + 1);
			}
			constraintGraph.DisposeNodeMap(components);
		}
		/// <summary>
		/// Each connected component is shown alone and ranked by simplex; a representative's rank
		/// is copied to every original it stands for. Ranks of different components may overlap,
		/// and compaction maps the distinct ranks to consecutive layers from 0, e.g. ranks -1, 2,
		/// 2, 5 become 0, 1, 1, 2 and 3 is returned.
		/// </summary>
		private int AssignLayersFromConstraintGraph(LayoutGraph graph, INodeMap layerAssignment)
		{
			INodeMap layers = constraintGraph.CreateNodeMap();
			INodeMap layerIds = graph.CreateNodeMap();
			INodeMap components = constraintGraph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(constraintGraph, components);
			GraphPartitionManager partitionManager = new GraphPartitionManager(constraintGraph, components);
			for (int i = 0; i < componentCount; i++)
			{
				partitionManager.DisplayPartition(i);
				RankAssignments.Simplex(constraintGraph, layers, weights, minLengths);
				for (INodeCursor nc = constraintGraph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					int layer = layers.GetInt(node);
					NodeList nodes = (NodeList)representedNodes.Get(node);
					// Auxiliary nodes stand for no original node.
					if (nodes == null)
					{
						continue;
					}
					for (INodeCursor originals = nodes.GetNodeCursor(); originals.Ok; originals.Next())
					{
						layerIds.SetInt(originals.Node, layer);
					}
				}
			}
			int layerCount = new GivenLayersLayerer().AssignCompactLayers(graph, layerIds, layerAssignment);
			graph.DisposeNodeMap(layerIds);
			constraintGraph.DisposeNodeMap(layers);
			constraintGraph.DisposeNodeMap(components);
			partitionManager.UnhideAll();
			return layerCount;
		}
		/// <summary>
		/// Lays out each connected component separately into the shared map and list, returning the
		/// largest layer count of any component.
		/// </summary>
		private int LayerComponents(LayoutGraph graph, INodeMap layerAssignment, EdgeList reversedEdges)
		{
			INodeMap components = graph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(graph, components);
			GraphPartitionManager partitionManager = new GraphPartitionManager(graph, components);
			int layerCount = 0;
			for (int i = 0; i < componentCount; i++)
			{
				partitionManager.DisplayPartition(i);
				layerCount = Math.Max(layerCount, subLayerer.CalculateLayering(graph, layerAssignment, reversedEdges));
			}
			partitionManager.UnhideAll();
			graph.DisposeNodeMap(components);
			return layerCount;
		}
		/// <summary>
		/// Throws ArgumentException when the merged constraints form a cycle, e.g. A above B
		/// together with B above A.
		/// </summary>
		protected virtual void CheckConstraints()
		{
			if (!GraphChecker.IsAcyclic(constraintGraph))
			{
				throw new ArgumentException("Circular constraints detected");
			}
		}
		/// <summary>
		/// Every original node gets a representative. Above and below constraints become edges
		/// whose minimum length is the constraint's Diff. Top, bottom and same-layer constraints
		/// produce merge edges whose target is then folded into the source, moving its edges and
		/// represented originals.
		/// </summary>
		private void BuildConstraintGraph(LayoutGraph graph)
		{
			IEdgeMap mergeEdgeMarks = constraintGraph.CreateEdgeMap();
			weights = constraintGraph.CreateEdgeMap();
			minLengths = constraintGraph.CreateEdgeMap();
			IDataProvider nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			EdgeList mergeEdges = new EdgeList();
			INodeMap bottomNodes = constraintGraph.CreateNodeMap();
			INodeMap topNodes = constraintGraph.CreateNodeMap();
			INodeMap excludedNodes = constraintGraph.CreateNodeMap();
			topNode = null;
			bottomNode = null;
			for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				Node representative = GetRepresentative(node);
				if (constraints == null)
				{
					continue;
				}
				object key = nodeIds != null ? nodeIds.Get(node) : node;
				YList nodeConstraints = (YList)constraints.Get(key);
				if (nodeConstraints == null)
				{
					continue;
				}
				noConstraints = false;
				for (ICursor cursor = nodeConstraints.Cursor(); cursor.Ok; cursor.Next())
				{
					Constraint constraint = cursor.Current as Constraint;
					if (constraint == null)
					{
						continue;
					}
					Node reference = GetRepresentative((Node)nodeById.Get(constraint.Data));
					if (representative == null)
					{
						continue;
					}
					Edge edge;
					switch (constraint.Type)
					{
						case Constraint.AT_BOTTOM:
						{
							if (bottomNode != null)
							{
								edge = constraintGraph.CreateEdge(representative, bottomNode);
								mergeEdges.Add(edge);
								mergeEdgeMarks.SetBool(edge, true);
							}
							else
							{
								bottomNode = representative;
							}
							bottomNodes.SetBool(representative, true);
							break;
						}

						case Constraint.BELOW_REFERENCE:
						{
							if (reference == null)
							{
								break;
							}
							// Edge reference to node: the node's rank must exceed the reference's
							// by at least Diff.
							edge = constraintGraph.CreateEdge(reference, representative);
							minLengths.SetInt(edge, constraint.Diff);
							weights.SetInt(edge, constraint.EdgeWeight);
							weightId++;
							break;
						}

						case Constraint.AT_TOP:
						{
							if (topNode != null)
							{
								edge = constraintGraph.CreateEdge(representative, topNode);
								mergeEdges.Add(edge);
								mergeEdgeMarks.SetBool(edge, true);
							}
							else
							{
								topNode = representative;
							}
							topNodes.SetBool(representative, true);
							break;
						}

						case Constraint.ABOVE_REFERENCE:
						{
							if (reference == null)
							{
								break;
							}
							// Edge node to reference: the reference's rank must exceed the node's
							// by at least Diff.
							edge = constraintGraph.CreateEdge(representative, reference);
							minLengths.SetInt(edge, constraint.Diff);
							weights.SetInt(edge, constraint.EdgeWeight);
							weightId++;
							break;
						}

						case Constraint.SAME_LAYER:
						{
							if (reference == null)
							{
								break;
							}
							edge = constraintGraph.CreateEdge(representative, reference);
							mergeEdges.Add(edge);
							mergeEdgeMarks.SetBool(edge, true);
							break;
						}
					}
				}
			}
			if (topNode != null)
			{
				for (INodeCursor nc = constraintGraph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					if (topNodes.GetBool(node) || excludedNodes.GetBool(node))
					{
						continue;
					}
					Edge edge = constraintGraph.CreateEdge(topNode, node);
					minLengths.SetInt(edge, 1);
					// Weight 0 makes these pure bounds: they force order but add no simplex cost.
					weights.SetInt(edge, 0);
				}
			}
			if (bottomNode != null)
			{
				for (INodeCursor nc = constraintGraph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					if (bottomNodes.GetBool(node) || excludedNodes.GetBool(node))
					{
						continue;
					}
					Edge edge = constraintGraph.CreateEdge(node, bottomNode);
					minLengths.SetInt(edge, 1);
					weights.SetInt(edge, 0);
				}
			}
			// merge nodes that have to be placed in the same layer
			for (IEdgeCursor ec = mergeEdges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge mergeEdge = ec.Edge;
				Node kept = mergeEdge.Source;
				Node merged = mergeEdge.Target;
				constraintGraph.RemoveEdge(mergeEdge);
				if (kept == merged && mergeEdgeMarks.GetBool(mergeEdge))
				{
					continue;
				}
				// Edges are copied into a list first because ChangeEdge alters the node's edge
				// list while it is walked.
				EdgeList outEdges = new EdgeList(merged.OutEdges());
				for (IEdgeCursor oc = outEdges.GetEdgeCursor(); oc.Ok; oc.Next())
				{
					Edge edge = oc.Edge;
					constraintGraph.ChangeEdge(edge, kept, edge.Target);
				}
				EdgeList inEdges = new EdgeList(merged.InEdges());
				for (IEdgeCursor ic = inEdges.GetEdgeCursor(); ic.Ok; ic.Next())
				{
					Edge edge = ic.Edge;
					constraintGraph.ChangeEdge(edge, edge.Source, kept);
				}
				// The kept node takes over the merged node's originals, and their representatives
				// are redirected to it.
				NodeList mergedNodes = (NodeList)representedNodes.Get(merged);
				NodeList keptNodes = (NodeList)representedNodes.Get(kept);
				if (mergedNodes != null)
				{
					for (INodeCursor mc = mergedNodes.GetNodeCursor(); mc.Ok; mc.Next())
					{
						Node original = mc.Node;
						keptNodes.Add(original);
						representatives.Set(original, kept);
					}
				}
				// Keeps topNode and bottomNode pointing at a node still in the graph.
				if (merged == bottomNode)
				{
					bottomNode = kept;
				}
				if (merged == topNode)
				{
					topNode = kept;
				}
				constraintGraph.RemoveNode(merged);
			}
			constraintGraph.DisposeEdgeMap(mergeEdgeMarks);
			constraintGraph.DisposeNodeMap(bottomNodes);
			constraintGraph.DisposeNodeMap(excludedNodes);
			constraintGraph.DisposeNodeMap(topNodes);
		}
		/// <summary>
		/// Creates a constraint node lazily on first request, recording the mapping in both
		/// directions; null yields null.
		/// </summary>
		private Node GetRepresentative(Node node)
		{
			if (node == null)
			{
				return null;
			}
			Node representative = (Node)representatives.Get(node);
			if (representative == null)
			{
				representative = constraintGraph.CreateNode();
				representatives.Set(node, representative);
				NodeList nodes = new NodeList();
				nodes.Add(node);
				representedNodes.Set(representative, nodes);
			}
			return representative;
		}
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
		{
			new OldLayererWrapper(this).AssignLayers(graph, layers, ldp);
		}
		/// <summary>
		/// The returned factory registers its constraint map on the graph under
		/// LAYER_CONSTRAINTS_MEMENTO_DPKEY; Dispose removes it.
		/// </summary>
		public static IConstraintFactory Default(Graph graph)
		{
			return new DefaultConstraintFactory(graph);
		}
		/// <summary>
		/// Constraints are stored under the key of the node they constrain, with the other node's
		/// key as reference; keys must match the node id provider's values, or be the nodes
		/// themselves when none exists. Overloads without edgeWeight store weight 0.
		/// </summary>
		private class DefaultConstraintFactory : IConstraintFactory
		{
			private Graph graph;
			private IDataMap constraints;
			public DefaultConstraintFactory(Graph graph)
			{
				this.graph = graph;
				constraints = Maps.CreateHashedDataMap();
				if (graph != null)
				{
					graph.AddDataProvider(ConstraintLayerer.LAYER_CONSTRAINTS_MEMENTO_DPKEY, DataProviders.CreateConstantDataProvider(constraints));
				}
			}
			public virtual object DataProvider
			{
				get
				{
					return constraints;
				}
			}
			public virtual void Dispose()
			{
				if (graph != null)
				{
					// The graph is cleared so a second Dispose does not remove the provider again.
					graph.RemoveDataProvider(ConstraintLayerer.LAYER_CONSTRAINTS_MEMENTO_DPKEY);
					graph = null;
				}
				constraints = null;
			}

			public virtual void TargetBelowSource(object src, object tgt)
			{
				Store(tgt, new Constraint(Constraint.BELOW_REFERENCE, src, 1));
			}

			public virtual void TargetBelowSource(object src, object tgt, int diff)
			{
				Store(tgt, new Constraint(Constraint.BELOW_REFERENCE, src, diff));
			}

			public virtual void TargetBelowSource(object src, object tgt, int diff, int edgeWeight)
			{
				Store(tgt, new Constraint(Constraint.BELOW_REFERENCE, src, diff, edgeWeight));
			}

			/// <summary>
			/// Stores ABOVE_REFERENCE on tgt with src as reference, which yields an edge from tgt
			/// to src, so src ranks at least diff below tgt.
			/// </summary>
			public virtual void SourceBelowTarget(object src, object tgt)
			{
				Store(tgt, new Constraint(Constraint.ABOVE_REFERENCE, src, 1));
			}

			public virtual void SourceBelowTarget(object src, object tgt, int diff)
			{
				Store(tgt, new Constraint(Constraint.ABOVE_REFERENCE, src, diff));
			}

			public virtual void SourceBelowTarget(object src, object tgt, int diff, int edgeWeight)
			{
				Store(tgt, new Constraint(Constraint.ABOVE_REFERENCE, src, diff, edgeWeight));
			}

			public virtual void BothOnSamePrimaryLayer(object src, object tgt)
			{
				Store(tgt, new Constraint(Constraint.SAME_LAYER, src, 0));
			}

			public virtual void TopNode(object node)
			{
				Store(node, new Constraint(Constraint.AT_TOP, null, 0));
			}

			public virtual void BottomNode(object node)
			{
				Store(node, new Constraint(Constraint.AT_BOTTOM, null, 0));
			}

			public virtual void Clear(object node)
			{
				constraints.Set(node, null);
			}

			/// <summary>
			/// Appends to the node's list, creating it on first use; duplicate constraints are
			/// kept.
			/// </summary>
			private void Store(object node, Constraint constraint)
			{
				YList nodeConstraints = (YList)this.constraints.Get(node);
				if (nodeConstraints == null)
				{
					nodeConstraints = new YList();
					this.constraints.Set(node, nodeConstraints);
				}
				nodeConstraints.Add(constraint);
			}
		}
		/// <summary>
		/// Data holds the reference node key (null for top and bottom), Diff the minimum layer
		/// distance, EdgeWeight the simplex weight.
		/// </summary>
		private class Constraint
		{
			internal const sbyte SAME_LAYER = 0;
			internal const sbyte ABOVE_REFERENCE = -1;
			internal const sbyte BELOW_REFERENCE = 1;
			internal const sbyte AT_TOP = 2;
			internal const sbyte AT_BOTTOM = -2;
			private object data;
			private int diff;
			private sbyte type;
			private int edgeWeight;
			public Constraint(sbyte type, object data, int diff)
				: this(type, data, diff, 0)
			{
			}

			public Constraint(sbyte type, object data, int diff, int edgeWeight)
			{
				this.data = data;
				this.diff = diff;
				this.type = type;
				this.edgeWeight = edgeWeight;
			}

			public virtual int EdgeWeight
			{
				get
				{
					return edgeWeight;
				}
			}

			public virtual sbyte Type
			{
				get
				{
					return type;
				}
			}

			public virtual object Data
			{
				get
				{
					return data;
				}
			}

			public virtual int Diff
			{
				get
				{
					return diff;
				}
			}
		}

		public interface IConstraintFactory
		{
			object DataProvider
			{
				get;
			}

			void Dispose();

			void TargetBelowSource(object src, object tgt);

			void TargetBelowSource(object src, object tgt, int diff);

			void TargetBelowSource(object src, object tgt, int diff, int edgeWeight);

			void SourceBelowTarget(object src, object tgt);

			void SourceBelowTarget(object src, object tgt, int diff);

			void SourceBelowTarget(object src, object tgt, int diff, int edgeWeight);

			void BothOnSamePrimaryLayer(object src, object tgt);

			void TopNode(object node);

			void BottomNode(object node);

			void Clear(object node);
		}
	}
}
