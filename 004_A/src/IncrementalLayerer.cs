/*
 * Assigns layers to nodes flagged as incremental while keeping the existing layer order, by
 * building an auxiliary graph in which each existing layer and each incremental node in a
 * component with layered nodes is a single node. It then breaks cycles among the new edges and
 * ranks the auxiliary graph with RankAssignments.Simplex. Gaps between layer ranks become new
 * empty layers, and the incremental nodes go into the layers of their ranks. Connected components
 * with no layered node are shown one at a time, layered by the separate-components layerer and
 * merged in through the merger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Layout.Hierarchic;
using System.Collections;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

internal class IncrementalLayerer : ILayerer
	{
	/// <summary>
	/// Layers each component that has no node in the existing layers; the setter rejects null.
	/// </summary>
	private ILayerer separateComponentsLayerer;
	private ILayeredComponentsMerger layeredComponentsMerger;
	/// <summary>
	/// Residual cost below which FindCycleEdges counts an edge as fully paid for and hides it.
	/// </summary>
	private const double CostEpsilon = 0.001;

	public IncrementalLayerer()
		{
		this.separateComponentsLayerer = new WeightedLayerer(null);
		this.layeredComponentsMerger = new DefaultLayeredComponentsMerger();
		}

	/// <summary>
	/// Values that aren't of the expected interface type, null included, leave the current strategy
	/// as it is.
	/// </summary>
	internal virtual void ApplyOptions(IDictionary<object, object> options)
		{
		object obj = options["IncrementalLayerer.separateComponentsLayerer"];
		if (obj is ILayerer)
			{
			this.SetSeparateComponentsLayerer((ILayerer)obj);
			}
		object obj2 = options["IncrementalLayerer.layeredComponentsMerger"];
		if (obj2 is ILayeredComponentsMerger)
			{
			this.SetLayeredComponentsMerger((ILayeredComponentsMerger)obj2);
			}
		}

	public virtual void AssignLayers(zaldaNia.Layout.LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
		// Without the incremental-node flags the method returns at once and leaves the layers
		// untouched.
		IDataProvider incrementalNodesProvider = graph.GetDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey);
		if (incrementalNodesProvider == null)
			{
			return;
			}
		ObjectArrayList incrementalNodes = new ObjectArrayList(64);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
			{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			if (incrementalNodesProvider.GetBool(node))
				{
				incrementalNodes.Add(node);
				}
			nodeCursor.Next();
			}
		zaldaNia.Algorithms.Graph graph2 = new zaldaNia.Algorithms.Graph();
		AbortHandler.CopyHandler(graph, graph2);
		INodeMap nodeMap = graph.CreateNodeMap();
		// nodeMap holds each node's connected component; array starts as the identity from
		// component to itself and later marks the components that touch existing layers.
		int[] array = new int[GraphConnectivity.ConnectedComponents(graph, nodeMap)];
		for (int i = 0; i < array.Length; i++)
			{
			array[i] = i;
			}
		zaldaNia.Algorithms.Node[] array2 = new zaldaNia.Algorithms.Node[graph.N];
		IEdgeMap edgeMap = graph2.CreateEdgeMap();
		IEdgeMap edgeMap2 = graph2.CreateEdgeMap();
		INodeMap nodeMap2 = graph2.CreateNodeMap();
		zaldaNia.Algorithms.Node[] array3 = new zaldaNia.Algorithms.Node[layers.Size()];
		// bonusSlotsCount is the component number of the first node in layer 0 and serves as the
		// marker for components that already hold layered nodes; it is -1 when there are no
		// layers, so then no component matches.
		int bonusSlotsCount = (layers.Size() > 0) ? nodeMap.GetInt(layers.GetLayer(0).List.FirstNode()) : -1;
		EdgeList edgeList = new EdgeList();
		// Each layer becomes one auxiliary node, and consecutive layers are joined by an edge with
		// minimum length 1 weighted by the in-degree total of the later layer, which keeps the
		// layer order fixed.
		for (int j = 0; j < array3.Length; j++)
			{
			zaldaNia.Algorithms.Node node2 = graph2.CreateNode();
			array3[j] = node2;
			int num = 0;
			ListCell firstCell = layers.GetLayer(j).List.FirstCell;
			while (firstCell != null)
				{
				zaldaNia.Algorithms.Node node3 = (zaldaNia.Algorithms.Node)firstCell.Info;
				num += node3.InDegree;
				array2[node3.Index] = node2;
				array[nodeMap.GetInt(node3)] = bonusSlotsCount;
				firstCell = firstCell.Succ();
				}
			if (j > 0)
				{
				zaldaNia.Algorithms.Node source = array3[j - 1];
				zaldaNia.Algorithms.Edge edge = graph2.CreateEdge(source, node2);
				edgeList.Add(edge);
				edgeMap2.SetInt(edge, 1);
				edgeMap.SetInt(edge, num);
				}
			}
		// Every node whose component holds a layered node gets the marker in nodeMap, so later
		// tests against bonusSlotsCount select exactly the nodes of those components.
		INodeCursor nodeCursor2 = graph.GetNodeCursor();
		while (nodeCursor2.Ok)
			{
			zaldaNia.Algorithms.Node node4 = nodeCursor2.Node;
			if (array[nodeMap.GetInt(node4)] == bonusSlotsCount)
				{
				nodeMap.SetInt(node4, bonusSlotsCount);
				}
			nodeCursor2.Next();
			}
		IList<object> list = new ObjectArrayList(incrementalNodes.Count + 32);
		IToggleable iterator = incrementalNodes.GetIterator();
		while (iterator.IsEnabled())
			{
			zaldaNia.Algorithms.Node node5 = (zaldaNia.Algorithms.Node)iterator.GetValue();
			// Only incremental nodes that share a component with layered nodes get auxiliary
			// nodes; the others are left to separateComponentsLayerer below.
			if (nodeMap.GetInt(node5) == bonusSlotsCount)
				{
				zaldaNia.Algorithms.Node node6 = graph2.CreateNode();
				array2[node5.Index] = node6;
				// An edge is linked only when its other end already has an auxiliary node (a layer
				// or an earlier incremental node), so an edge between two incremental nodes is
				// counted once; parallel edges in the same direction raise one auxiliary edge's
				// weight instead of adding edges.
				for (zaldaNia.Algorithms.Edge edge2 = node5.FirstInEdge; edge2 != null; edge2 = edge2.NextInEdge)
					{
					if (!edge2.SelfLoop)
						{
						zaldaNia.Algorithms.Node source2 = edge2.Source;
						zaldaNia.Algorithms.Node node7 = array2[source2.Index];
						if (node7 != null)
							{
							zaldaNia.Algorithms.Edge edgeTo = node7.GetEdgeTo(node6);
							if (edgeTo != null)
								{
								edgeMap.SetInt(edgeTo, edgeMap.GetInt(edgeTo) + 1);
								}
							else
								{
								zaldaNia.Algorithms.Edge edge3 = graph2.CreateEdge(node7, node6);
								list.Add(edge3);
								edgeMap.SetInt(edge3, 1);
								edgeMap2.SetInt(edge3, 1);
								}
							}
						}
					}
				for (zaldaNia.Algorithms.Edge edge2 = node5.FirstOutEdge; edge2 != null; edge2 = edge2.NextOutEdge)
					{
					if (!edge2.SelfLoop)
						{
						zaldaNia.Algorithms.Node target = edge2.Target;
						zaldaNia.Algorithms.Node node8 = array2[target.Index];
						if (node8 != null)
							{
							zaldaNia.Algorithms.Edge edgeTo2 = node6.GetEdgeTo(node8);
							if (edgeTo2 != null)
								{
								edgeMap.SetInt(edgeTo2, edgeMap.GetInt(edgeTo2) + 1);
								}
							else
								{
								zaldaNia.Algorithms.Edge edge4 = graph2.CreateEdge(node6, node8);
								list.Add(edge4);
								edgeMap.SetInt(edge4, 1);
								edgeMap2.SetInt(edge4, 1);
								}
							}
						}
					}
				}
			}
		IEdgeMap stickyEdgeMap = Maps.CreateHashedEdgeMap();
		int newEdgeCost = 1;
		// Each layer chain edge costs more than all other auxiliary edges together (EdgeCount+1
		// against 1 each), so cycle breaking prefers new edges; with 10 edges, for example, a
		// chain edge costs 11.
		int layerEdgeCost = 1 * (graph2.EdgeCount + 1);
		IEdgeCursor edgeCursor = edgeList.Edges();
		while (edgeCursor.Ok)
			{
			stickyEdgeMap.SetInt(edgeCursor.Edge, layerEdgeCost);
			edgeCursor.Next();
			}
		for (int k = 0; k < list.Count; k++)
			{
			zaldaNia.Algorithms.Edge newEdge = (zaldaNia.Algorithms.Edge)list[k];
			stickyEdgeMap.SetInt(newEdge, newEdgeCost);
			}
		IEdgeMap cycleEdgeMap = Maps.CreateHashedEdgeMap();
		IncrementalLayerer.FindCycleEdges(graph2, cycleEdgeMap, stickyEdgeMap);
		EdgeList edgeList2 = new EdgeList();
		// Only new edges are reversed, so the chain and thus the layer order stay intact; the
		// reversals are undone after ranking.
		IToggleable iterator2 = CollectionExtensions.AsIterator(list);
		while (iterator2.IsEnabled())
			{
			zaldaNia.Algorithms.Edge edge5 = (zaldaNia.Algorithms.Edge)iterator2.GetValue();
			if (cycleEdgeMap.GetBool(edge5))
				{
				graph2.ReverseEdge(edge5);
				edgeList2.Add(edge5);
				}
			}
		// nodeMap2 gets ranks that keep each edge at least its minimum length while weighing
		// lengths by edgeMap; the last argument is long.MaxValue.
		RankAssignments.Simplex(graph2, nodeMap2, edgeMap, edgeMap2, 9223372036854775807L);
		IEdgeCursor edgeCursor2 = edgeList2.Edges();
		while (edgeCursor2.Ok)
			{
			graph2.ReverseEdge(edgeCursor2.Edge);
			edgeCursor2.Next();
			}
		// Ranks are shifted by their minimum so that the smallest rank becomes layer 0.
		int num2 = 2147483647;
		INodeCursor nodeCursor3 = graph2.GetNodeCursor();
		while (nodeCursor3.Ok)
			{
			num2 = Math.Min(num2, nodeMap2.GetInt(nodeCursor3.Node));
			nodeCursor3.Next();
			}
		// Empty layers fill gaps between consecutive layer ranks so each existing layer's index
		// equals its shifted rank; ranks 0 and 3, for example, get empty layers at 1 and 2, moving
		// the second layer to index 3.
		int num3 = 0;
		int num4 = 0;
		while (num4 < array3.Length)
			{
			zaldaNia.Algorithms.Node node9 = array3[num4];
			int num5 = nodeMap2.GetInt(node9) - num2;
			while (num5 > num3)
				{
				layers.Insert(LayerType.Normal, num3);
				num3++;
				}
			num4++;
			num3++;
			}
		// Each incremental node in a marked component goes into the layer equal to its shifted
		// rank, with empty layers appended when that rank lies past the end.
		IToggleable iterator3 = incrementalNodes.GetIterator();
		while (iterator3.IsEnabled())
			{
			zaldaNia.Algorithms.Node node10 = (zaldaNia.Algorithms.Node)iterator3.GetValue();
			if (nodeMap.GetInt(node10) == bonusSlotsCount)
				{
				zaldaNia.Algorithms.Node node11 = array2[node10.Index];
				if (node11 != null)
					{
					int num6 = nodeMap2.GetInt(node11) - num2;
					while (num6 >= layers.Size())
						{
						layers.Insert(LayerType.Normal, layers.Size());
						}
					layers.GetLayer(num6).Add(node10);
					}
				else
					{
					if (layers.Size() == 0)
						{
						layers.Insert(LayerType.Normal, 0);
						}
					layers.GetLayer(0).Add(node10);
					}
				}
			}
		// Each unmarked component is shown alone, layered from scratch into a fresh layers
		// instance and merged into the result; afterwards all nodes are shown again and the
		// component map is disposed.
		GraphPartitionManager graphPartitionManager = new GraphPartitionManager(graph, nodeMap);
		for (int l = 0; l < array.Length; l++)
			{
			int num7 = array[l];
			if (num7 != bonusSlotsCount)
				{
				graphPartitionManager.DisplayPartition(num7);
				ILayers layers2 = layers.CreateInstance();
				this.separateComponentsLayerer.AssignLayers(graph, layers2, layoutDataProvider);
				this.layeredComponentsMerger.Merge(graph, layoutDataProvider, layers2, layers);
				}
			}
		graphPartitionManager.UnhideAll();
		graph.DisposeNodeMap(nodeMap);
		}

	/// <summary>
	/// Marks in cycleEdges edges whose removal leaves the graph acyclic, favouring cheap edges; on
	/// an acyclic graph it returns without touching cycleEdges, and self-loops are always marked.
	/// </summary>
	private static void FindCycleEdges(zaldaNia.Algorithms.Graph graph, IEdgeMap cycleEdges, IDataProvider costs)
		{
		if (GraphChecker.IsAcyclic(graph))
			{
			return;
			}
		LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
		IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
			{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			edgeMap.SetDouble(edge, costs.GetDouble(edge));
			cycleEdges.SetBool(edge, false);
			if (edge.SelfLoop)
				{
				layoutGraphHider.Hide(edge);
				cycleEdges.SetBool(edge, true);
				}
			edgeCursor.Next();
			}
		EdgeList edgeList = new EdgeList();
		// Each cycle found has its minimum residual cost subtracted from all its edges, and edges
		// falling below CostEpsilon are hidden, which breaks it; a cycle with costs 1 and 11 hides
		// the cost-1 edge and leaves the other at 10.
		for (EdgeList edgeList2 = Cycles.FindCycle(graph, true); !edgeList2.IsEmpty(); edgeList2 = Cycles.FindCycle(graph, true))
			{
			double num = double.MaxValue;
			IEdgeCursor edgeCursor2 = edgeList2.Edges();
			while (edgeCursor2.Ok)
				{
				double cost = edgeMap.GetDouble(edgeCursor2.Edge);
				if (cost < num)
					{
					num = cost;
					}
				edgeCursor2.Next();
				}
			IEdgeCursor edgeCursor3 = edgeList2.Edges();
			while (edgeCursor3.Ok)
				{
				zaldaNia.Algorithms.Edge edge2 = edgeCursor3.Edge;
				double num2 = edgeMap.GetDouble(edge2) - num;
				edgeMap.SetDouble(edge2, num2);
				if (num2 < CostEpsilon)
					{
					layoutGraphHider.Hide(edge2);
					edgeList.Add(edge2);
					}
				edgeCursor3.Next();
				}
			}
		// Hidden edges are restored from most to least costly, and one that would close a cycle is
		// hidden again and marked, so edges not needed for acyclicity end up unmarked.
		edgeList.Sort(new IncrementalLayerer.EdgeCostComparer(costs));
		IEdgeCursor edgeCursor4 = edgeList.Edges();
		while (edgeCursor4.Ok)
			{
			zaldaNia.Algorithms.Edge edge3 = edgeCursor4.Edge;
			layoutGraphHider.UnhideEdge(edge3);
			if (!GraphChecker.IsAcyclic(graph))
				{
				layoutGraphHider.Hide(edge3);
				cycleEdges.SetBool(edge3, true);
				}
			edgeCursor4.Next();
			}
		// All edges are shown again, so only cycleEdges keeps the result.
		layoutGraphHider.UnhideAll();
		}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual ILayerer GetSeparateComponentsLayerer()
		{
		return this.separateComponentsLayerer;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetSeparateComponentsLayerer(ILayerer layerer)
		{
		if (layerer == null)
			{
			throw new ArgumentException();
			}
		this.separateComponentsLayerer = layerer;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual ILayeredComponentsMerger GetLayeredComponentsMerger()
		{
		return this.layeredComponentsMerger;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetLayeredComponentsMerger(ILayeredComponentsMerger merger)
		{
		if (merger == null)
			{
			throw new ArgumentException();
			}
		this.layeredComponentsMerger = merger;
		}

	private sealed class EdgeCostComparer : IComparer<object>
		{
		private readonly IDataProvider costs;

		public EdgeCostComparer(IDataProvider costs)
			{
			this.costs = costs;
			}

		/// <summary>
		/// Both costs are negated, so costlier edges sort first.
		/// </summary>
		public int Compare(object edge1, object edge2)
			{
			return Comparers.Compare(-this.costs.GetDouble(edge1), -this.costs.GetDouble(edge2));
			}
		}
	}
