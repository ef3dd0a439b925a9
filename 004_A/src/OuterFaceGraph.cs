/*
 * Builds a separate graph used to route one edge through a planarized embedding. Nodes of the
 * original graph get ranks from a rank assignment over their left-side edges. Each inner face then
 * gets a chain of routing nodes, one per layer its boundary spans, and the outer face gets a left
 * and a right chain. Every original edge adds one weighted crossing edge per spanned layer,
 * joining the chains of the faces on its two sides and recording the original edge as its origin.
 * BuildRoutingGraph must run before the rank, level and chain lookups, and RemoveFlaggedEdges ends
 * the object's use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class OuterFaceGraph : PlanarizedEmbedding
{
	private sealed class NonFixedEdgeProvider : DataProviderAdapter
	{
		private readonly OuterFaceGraph owner;

		public NonFixedEdgeProvider(OuterFaceGraph outerFaceGraph)
		{
			owner = outerFaceGraph;
		}

		public override int GetInt(object dataHolder)
		{
			if (owner.fixedEdges == null || !owner.fixedEdges.GetBool(dataHolder))
			{
				// Edges not marked fixed weigh 1 in the rank assignment and fixed ones weigh 0, so
				// only non-fixed edges pull layers together. When fixedEdges is not set, every edge
				// counts as non-fixed.
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Crossing weight for a heavy edge whose SourceCost is 1; a plain edge with that cost weighs
	/// 10 instead.
	/// </summary>
	public const double HighWeight = 100.0;

	/// <summary>
	/// Rank of each node of the original graph, filled by AssignLayers.
	/// </summary>
	private INodeMap layers;

	private PlanarizedEmbedding embedding;

	private Graph originalGraph;

	private IEdgeMap edgeWeights;

	/// <summary>
	/// Per face, its routing nodes indexed by layer minus face level; the outer face never gets an
	/// entry here.
	/// </summary>
	private IBendDataProvider faceNodeLists;

	/// <summary>
	/// Per face, the lowest source rank on its boundary. It is created in BuildRoutingGraph rather
	/// than in the constructor, so GetFaceLevel needs that call first.
	/// </summary>
	private IBendDataProvider faceLevels;

	private IBendDataProvider faceNodes;

	/// <summary>
	/// For each routing edge, the original edge it crosses; chain and attachment edges have none.
	/// </summary>
	private IEdgeMap edgeOrigins;

	/// <summary>
	/// Chains for the outer face, one per side; an outer-face edge uses the left chain only when
	/// its tracked side is 1.
	/// </summary>
	private IList<Object> leftOuterNodes;

	private IList<Object> rightOuterNodes;

	/// <summary>
	/// Outer chain nodes are labelled LO or RO followed by the layer as a string; inner chain nodes
	/// carry the layer as an int.
	/// </summary>
	private readonly INodeMap nodeLabels;

	private EmbeddingTracker tracker;

	private IEdgeMap heavyEdges;

	private IEdgeMap fixedEdges;

	/// <summary>
	/// Value returned by the rank assignment in AssignLayers.
	/// </summary>
	protected int LayerCount;

	/// <summary>
	/// The base embedding wraps a new, empty graph that will hold all routing nodes and edges,
	/// while the layer map is created on the original graph.
	/// </summary>
	public OuterFaceGraph(PlanarizedEmbedding sourceEmbedding, EmbeddingTracker sideTracker)
		: base(new Graph())
	{
		heavyEdges = null;
		fixedEdges = null;
		embedding = sourceEmbedding;
		originalGraph = embedding.Graph();
		tracker = sideTracker;
		layers = originalGraph.CreateNodeMap();
		leftOuterNodes = new ObjectArrayList();
		rightOuterNodes = new ObjectArrayList();
		nodeLabels = base.Graph().CreateNodeMap();
		edgeWeights = base.Graph().CreateEdgeMap();
		faceNodeLists = embedding.CreateTraversalState();
		faceNodes = embedding.CreateTraversalState();
		edgeOrigins = base.Graph().CreateEdgeMap();
	}

	[SpecialName]
	public virtual void SetHeavyEdges(IEdgeMap edgeMap)
	{
		heavyEdges = edgeMap;
	}

	[SpecialName]
	public virtual void SetFixedEdges(IEdgeMap edgeMap)
	{
		fixedEdges = edgeMap;
	}

	/// <summary>
	/// The routed edge is added to hiddenEdges for the rank assignment and removed again at the
	/// end, after the embedding has been triangulated.
	/// </summary>
	public virtual void BuildRoutingGraph(Edge edge, EdgeList hiddenEdges)
	{
		Graph graph = base.Graph();
		hiddenEdges.Add(edge);
		LayerCount = AssignLayers(layers, hiddenEdges);
		faceLevels = embedding.CreateTraversalState();
		for (IBendCursor faceCursor = embedding.GetFaceCursor(); faceCursor.Ok; faceCursor.Next())
		{
			Face face = faceCursor.GetBend();
			// minLayer is the lowest source rank and maxLayer the highest target rank on the face,
			// and the face needs maxLayer - minLayer routing nodes. A face whose edges run from
			// rank 1 up to rank 4 gets three nodes, for layers 1, 2 and 3.
			int minLayer = int.MaxValue;
			int maxLayer = 0;
			for (IEdgeCursor iEdgeCursor = face.GetEdgeCursor(); iEdgeCursor.Ok; iEdgeCursor.Next())
			{
				Edge faceEdge = iEdgeCursor.Edge;
				Node source = faceEdge.Source;
				Node target = faceEdge.Target;
				minLayer = Math.Min(minLayer, GetNodeRank(source));
				maxLayer = Math.Max(maxLayer, GetNodeRank(target));
			}
			faceLevels.SetBendIndex(face, minLayer);
			// The outer face gets two chains of that length instead of a face list, so
			// GetFaceNodes returns null for it and GetEdgeNodeList chooses a side.
			if (face == embedding.OuterFace())
			{
				for (int i = 0; i < maxLayer - minLayer; i++)
				{
					Node leftNode = graph.CreateNode();
					leftOuterNodes.Add(leftNode);
					nodeLabels.Set(leftNode, "LO" + (minLayer + i));
					Node rightNode = graph.CreateNode();
					rightOuterNodes.Add(rightNode);
					nodeLabels.Set(rightNode, "RO" + (minLayer + i));
				}
				continue;
			}

			var faceNodeList = new ObjectArrayList(maxLayer - minLayer);
			for (int j = 0; j < maxLayer - minLayer; j++)
			{
				Node layerNode = graph.CreateNode();
				nodeLabels.SetInt(layerNode, minLayer + j);
				faceNodeList.Add(layerNode);
			}
			SetFaceNodes(face, faceNodeList);
		}
		for (IBendCursor faceCursor = embedding.GetFaceCursor(); faceCursor.Ok; faceCursor.Next())
		{
			Face face = faceCursor.GetBend();
			if (face.Equals(embedding.OuterFace()))
			{
				continue;
			}
			IList<Object> nodes = GetFaceNodes(face);
			// Zero-weight chain edges let a path change layer inside one face at no cost.
			for (int j = 1; j < nodes.Count; j++)
			{
				Edge chainEdge = graph.CreateEdge((Node)nodes[j - 1], (Node)nodes[j]);
				SetEdgeWeight(chainEdge, 0.0);
			}
		}
		for (int j = 1; j < leftOuterNodes.Count; j++)
		{
			Edge leftChainEdge = graph.CreateEdge((Node)leftOuterNodes[j - 1], (Node)leftOuterNodes[j]);
			SetEdgeWeight(leftChainEdge, 0.0);
		}
		for (int j = 1; j < rightOuterNodes.Count; j++)
		{
			Edge rightChainEdge = graph.CreateEdge((Node)rightOuterNodes[j - 1], (Node)rightOuterNodes[j]);
			SetEdgeWeight(rightChainEdge, 0.0);
		}
		// Each original edge links the chain on its own side with the chain on its twin's side, at
		// every layer the edge spans.
		for (IEdgeCursor edgeCursor = originalGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
		{
			Edge originalEdge = edgeCursor.Edge;
			Edge mirrorEdge = embedding.GetLinkedEdge(edgeCursor.Edge);
			Face sourceFace = embedding.GetFace(originalEdge);
			Face targetFace = embedding.GetFace(mirrorEdge);
			IList<Object> sourceNodes = GetEdgeNodeList(originalEdge);
			IList<Object> targetNodes = GetEdgeNodeList(mirrorEdge);
			if (sourceNodes == null)
			{
				sourceNodes = leftOuterNodes;
			}
			if (targetNodes == null)
			{
				targetNodes = rightOuterNodes;
			}
			int sourceLevel = faceLevels.GetInt(sourceFace);
			int targetLevel = faceLevels.GetInt(targetFace);
			// An edge between ranks 2 and 5 gets crossings at layers 2, 3 and 4. Each chain is
			// indexed by layer minus its face level, so a face with level 1 uses index 1 for layer
			// 2.
			int layer = Math.Min(layers.GetInt(originalEdge.Source), layers.GetInt(originalEdge.Target));
			int endLayer = Math.Max(layers.GetInt(originalEdge.Source), layers.GetInt(originalEdge.Target));
			while (layer < endLayer)
			{
				Edge crossingEdge = graph.CreateEdge((Node)sourceNodes[layer - sourceLevel], (Node)targetNodes[layer - targetLevel]);
				// Fixed edges weigh 1.0 per crossing. Otherwise a SourceCost of 1 becomes 100 for
				// heavy edges (checked on the edge and on its twin) and 10 for the rest, and any
				// other cost is used as is; for example, cost 3 weighs 3 in both cases.
				if (fixedEdges != null && fixedEdges.GetBool(originalEdge))
				{
					SetEdgeWeight(crossingEdge, 1.0);
				}
				else if (heavyEdges != null && (heavyEdges.GetBool(originalEdge) || heavyEdges.GetBool(mirrorEdge)))
				{
					int cost = embedding.SourceCost(originalEdge);
					SetEdgeWeight(crossingEdge, (cost == 1) ? HighWeight : ((double)cost));
				}
				else
				{
					int cost = embedding.SourceCost(originalEdge);
					SetEdgeWeight(crossingEdge, (cost == 1) ? 10.0 : ((double)cost));
				}
				SetEdgeOrigin(crossingEdge, originalEdge);
				layer++;
			}
		}
		embedding.Triangulate();
		hiddenEdges.Remove(edge);
	}

	protected virtual void SetFaceNode(Face face, Node node)
	{
		faceNodes.SetBendData(face, node);
	}

	protected virtual Node GetFaceNode(Face face)
	{
		return (Node)faceNodes.Get(face);
	}

	protected internal virtual Edge GetEdgeOrigin(Edge edge)
	{
		return (Edge)edgeOrigins.Get(edge);
	}

	protected virtual void SetEdgeOrigin(Edge edge, Edge origin)
	{
		edgeOrigins.Set(edge, origin);
	}

	[SpecialName]
	public virtual void SetEdgeWeights(double weight)
	{
		for (IEdgeCursor iEdgeCursor = Graph().GetEdgeCursor(); iEdgeCursor.Ok; iEdgeCursor.Next())
		{
			edgeWeights.SetDouble(iEdgeCursor.Edge, weight);
		}
	}

	[SpecialName]
	protected internal virtual IEdgeMap GetEdgeWeightMap()
	{
		return edgeWeights;
	}

	protected virtual double GetEdgeWeight(Edge edge)
	{
		return edgeWeights.GetDouble(edge);
	}

	protected internal virtual void SetEdgeWeight(Edge edge, double weight)
	{
		edgeWeights.SetDouble(edge, weight);
	}

	protected internal virtual void SetNodeLabel(Node node, Object label)
	{
		nodeLabels.Set(node, label);
	}

	protected virtual object GetNodeLabel(Node node)
	{
		return nodeLabels.Get(node);
	}

	protected internal virtual int GetFaceLevel(Face face)
	{
		return faceLevels.GetInt(face);
	}

	protected internal virtual int GetNodeRank(Node node)
	{
		return layers.GetInt(node);
	}

	private IList<Object> GetFaceNodes(Face face)
	{
		return (IList<Object>)faceNodeLists.Get(face);
	}

	private void SetFaceNodes(Face face, IList<Object> nodes)
	{
		faceNodeLists.SetBendData(face, nodes);
	}

	/// <summary>
	/// An edge with no face list lies on the outer face and falls back to the left chain when its
	/// tracked side is 1, or to the right chain for any other side.
	/// </summary>
	protected internal virtual IList<Object> GetEdgeNodeList(Edge edge)
	{
		Face face = embedding.GetFace(edge);
		IList<Object> list = GetFaceNodes(face);
		if (list == null)
		{
			if (tracker.GetSide(edge) == 1)
			{
				list = leftOuterNodes;
			}
			else
			{
				list = rightOuterNodes;
			}
		}
		return list;
	}

	[SpecialName]
	protected virtual IList<Object> GetLeftOuterNodes()
	{
		return leftOuterNodes;
	}

	[SpecialName]
	protected virtual IList<Object> GetRightOuterNodes()
	{
		return rightOuterNodes;
	}

	/// <summary>
	/// Compares the list with Equals against the two outer chains.
	/// </summary>
	protected internal virtual bool IsOuterNodeList(IList<Object> nodes)
	{
		if (!nodes.Equals(leftOuterNodes))
		{
			return nodes.Equals(rightOuterNodes);
		}
		return true;
	}

	/// <summary>
	/// Returns the other outer chain, and throws for a list that is neither outer chain.
	/// </summary>
	protected internal virtual IList<Object> GetOppositeOuterNodes(IList<Object> nodes)
	{
		if (nodes.Equals(leftOuterNodes))
		{
			return rightOuterNodes;
		}
		if (!nodes.Equals(rightOuterNodes))
		{
			throw new Exception("given vector equals neither the left nor the right outer face vector!");
		}
		return leftOuterNodes;
	}

	/// <summary>
	/// First unhides every edge in hiddenEdges. It then hides, for the rank run only, every edge
	/// whose side is not 1, so ranks follow left-side edges alone. Non-fixed edges weigh 1 and
	/// fixed ones 0, and a constant 1 is passed as the second provider. Afterwards all temporarily
	/// hidden edges return and the hiddenEdges edges are hidden again.
	/// </summary>
	internal virtual int AssignLayers(INodeMap layerMap, EdgeList hiddenEdges)
	{
		IEdgeCursor iEdgeCursor = hiddenEdges.Edges();
		while (iEdgeCursor.Ok)
		{
			originalGraph.Unhide(iEdgeCursor.Edge);
			iEdgeCursor.Next();
		}
		LayoutGraphHider layoutGraphHider = new LayoutGraphHider(originalGraph);
		for (IEdgeCursor iEdgeCursor2 = originalGraph.GetEdgeCursor(); iEdgeCursor2.Ok; iEdgeCursor2.Next())
		{
			Edge edge = iEdgeCursor2.Edge;
			if (tracker.GetSide(edge) != 1)
			{
				layoutGraphHider.Hide(edge);
			}
		}
		IDataProvider weightProvider = new NonFixedEdgeProvider(this);
		IDataProvider pathWeightProvider = DataProviders.CreateConstantDataProvider(1);
		int result = RankAssignments.Simplex(originalGraph, layerMap, weightProvider, pathWeightProvider, long.MaxValue);
		layoutGraphHider.UnhideAll();
		for (IEdgeCursor iEdgeCursor3 = hiddenEdges.Edges(); iEdgeCursor3.Ok; iEdgeCursor3.Next())
		{
			originalGraph.Hide(iEdgeCursor3.Edge);
		}
		return result;
	}

	/// <summary>
	/// Disposes every map and traversal state this object created, on both graphs, before the base
	/// cleanup; the object must not be used after this.
	/// </summary>
	public override void RemoveFlaggedEdges()
	{
		Graph graph = base.Graph();
		originalGraph.DisposeNodeMap(layers);
		graph.DisposeEdgeMap(edgeWeights);
		embedding.ReleaseTraversalState(faceNodeLists);
		embedding.ReleaseTraversalState(faceLevels);
		embedding.ReleaseTraversalState(faceNodes);
		graph.DisposeEdgeMap(edgeOrigins);
		graph.DisposeNodeMap(nodeLabels);
		base.RemoveFlaggedEdges();
	}
}
