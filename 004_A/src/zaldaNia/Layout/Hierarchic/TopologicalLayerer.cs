/*
 * Assigns layers by longest path, handling each connected component separately. Nodes are taken in
 * reversed DFS completion order, and each gets one more than the highest layer among its
 * predecessors. Edges that then point backwards are reversed and collected in the caller's list.
 * The chosen ranking policy may optionally run DownShift, or DownShift followed by TightTree. The
 * result is the largest layer count of any component.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Hierarchic
{
	/// Implementation of the layer assignment interface that computes an initial layering
	/// with respect to the topology of the graph. The layering can be optimized for tree-like graphs.
	public class TopologicalLayerer : INodeLayerAssigner, ILayerer
	{
		/// <summary>
		/// Kept as sbyte; the setter accepts only NoReranking, DownShift and TightTree.
		/// </summary>
		internal sbyte rankingPolicy;
		
		/// Instantiates a TopologicalLayerer with default settings.
		public TopologicalLayerer()
		{
		}

		/// Specifies the ranking policy for the layering process.
		/// Default value is no reranking.
		/// For smaller trees, TightTree ranking is recommended. For larger trees TightTree computation
		/// might be time-consuming. In that case DownShift will be faster.
		public virtual RankingPolicy RankingPolicy
		{
			get
			{
				return (RankingPolicy)rankingPolicy;
			}
			set
			{
				if (value != RankingPolicy.NoReranking && value != RankingPolicy.DownShift && value != RankingPolicy.TightTree)
				{
					throw new System.ArgumentException("Unknown ranking policy: " + (sbyte)value);
				}
				rankingPolicy = (sbyte)value;
			}
		}


		internal virtual int AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
		{
			if (graph.Empty)
			{
				return 0;
			}

			INodeMap nodeMap = graph.CreateNodeMap();
			int numberOfPartitions = GraphConnectivity.ConnectedComponents(graph, nodeMap);

			GraphPartitionManager graphPartitionManager = new GraphPartitionManager(graph, nodeMap);

			// Components are shown one at a time and each is layered from 0, so the count is the
			// maximum over components, not the sum.
			int numberOfLayers = 0;
			for (int i = 0; i < numberOfPartitions; i++)
			{
				graphPartitionManager.DisplayPartition(i);
				int layersInThisComponent = AssignNodeLayer(graph, layerID);
				SplitSelfloopEdges(graph, layerID, reversedEdges);
				switch ((RankingPolicy) rankingPolicy)
				{
					default:
					{
						break;
					}

					case RankingPolicy.DownShift:
					{
						DownShift(graph, layerID, layersInThisComponent);
						break;
					}

					case RankingPolicy.TightTree:
					{
						DownShift(graph, layerID, layersInThisComponent);
						layersInThisComponent = TightTree(graph, layerID);
						break;
					}
				}
				numberOfLayers = System.Math.Max(numberOfLayers, layersInThisComponent);
			}
			graphPartitionManager.UnhideAll();
			graph.DisposeNodeMap(nodeMap);
			return numberOfLayers;
		}

		int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
		{
			return AssignNodeLayer(graph, layerID, reversedEdges);
		}

		/// <summary>
		/// A layer of -1 marks nodes not yet reached, so a predecessor seen only through a cycle
		/// adds nothing. Example: edges a→b, a→c and b→c give the order a, b, c and layers 0, 1, 2,
		/// so 3 is returned.
		/// </summary>
		internal virtual int AssignNodeLayer(Graph graph, INodeMap LayerKey)
		{
			NodeList l = NodeOrders.DfsCompletion(graph);
			l.Reverse();
			int maxLayer = 0;
			var nc = l.Nodes();
			while (nc.Ok)
			{
				LayerKey.SetInt(nc.Node, -1);
				nc.Next();
			}
			// longest-path layerer from here on
			var nc2 = l.Nodes();
			while (nc2.Ok)
			{
				Node node = nc2.Node;
				int maxPredecessorLayer = -1;
				var predecessorCursor = node.GetPredecessorCursor();
				while (predecessorCursor.Ok)
				{
					maxPredecessorLayer = System.Math.Max(maxPredecessorLayer, LayerKey.GetInt(predecessorCursor.Node));
					predecessorCursor.Next();
				}
				LayerKey.SetInt(node, maxPredecessorLayer + 1);
				maxLayer = System.Math.Max(maxLayer, maxPredecessorLayer + 1);
				nc2.Next();
			}
			return maxLayer + 1;
		}

		private void SplitSelfloopEdges(Graph graph, INodeMap layerIds, EdgeList reversedEdges)
		{
			// The edges reversed by BackEdgeReverser for this component are appended to
			// reversedEdges.
			reversedEdges.Splice(BackEdgeReverser.ReverseBackEdges(graph, layerIds));
		}

		/// <summary>
		/// Nodes are bucketed by layer, and layers are visited from the second-to-last up to 0, so
		/// successors already have their final layers. A node whose nearest successor is more than
		/// one layer below moves to just above it, but only if its out-degree is at least its
		/// in-degree. Example: layer 1 with successors at 4 and 5 becomes 3.
		/// </summary>
		private void DownShift(Graph graph, INodeMap layerIds, int layerCount)
		{
			YList[] arr = new YList[layerCount + 1];
			for (int i = 0; i <= layerCount; i++)
			{
				arr[i] = new YList();
			}
			var nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				arr[layerIds.GetInt(nc.Node)].AddLast(nc.Node);
				nc.Next();
			}
			for (int layer = layerCount - 1; layer >= 0; layer--)
			{
				var cursor = arr[layer].Cursor();
				while (cursor.Ok)
				{
					Node node = (Node)cursor.Current;
					if (node.OutDegree != 0)
					{
						int minSuccessorLayer = layerCount;
						var successorCursor = node.GetSuccessorCursor();
						while (successorCursor.Ok)
						{
							minSuccessorLayer = System.Math.Min(minSuccessorLayer, layerIds.GetInt(successorCursor.Node));
							successorCursor.Next();
						}
						if (minSuccessorLayer > layerIds.GetInt(node) + 1 && node.OutDegree >= node.InDegree)
						{
							layerIds.SetInt(node, minSuccessorLayer - 1);
						}
					}
					cursor.Next();
				}
			}
		}

		/// <summary>
		/// Layers are copied into an array indexed by node index, every edge gets weight 1, and
		/// RankAssignments.Simple is called with long.MaxValue as its limit. The ranks are copied
		/// back, and its return value becomes the component's layer count.
		/// </summary>
		private int TightTree(Graph graph, INodeMap layerIds)
		{
			int[] layers = new int[graph.N];
			var nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				layers[node.Index] = layerIds.GetInt(node);
				nc.Next();
			}
			int[] edgeWeights = new int[graph.E];
			ArrayUtilities.FillInts(edgeWeights, 1);
			int result = RankAssignments.Simple(graph, layers, edgeWeights, long.MaxValue);
			var nc2 = graph.GetNodeCursor();
			while (nc2.Ok)
			{
				Node node2 = nc2.Node;
				layerIds.SetInt(node2, layers[node2.Index]);
				nc2.Next();
			}
			return result;
		}

		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
		{
			// Adapts this node-layer assigner to the ILayers interface through DelegatingLayerer.
			new DelegatingLayerer(this).AssignLayers(graph, layers, ldp);
		}
	}
}
