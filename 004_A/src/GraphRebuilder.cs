/*
 * Builds a separate graph with one node per face of the context's embedding and one edge per edge
 * on each face's boundary, leading from that face's node to the node of the face holding the
 * edge's counterpart, like a directed dual. Each new edge carries the embedding's SourceCost of
 * its original edge as a weight, and maps record the edge pairing and the face-node pairing both
 * ways. Rebuild retraces faces, then creates every face node before any edge so each counterpart's
 * face already has a node.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class GraphRebuilder
{
	protected EdgeContext Context;

	protected Graph Graph;

	protected Graph RebuiltGraph;

	protected GroupTree NodeGroups;

	private IEdgeMap copyToOriginal;

	private IEdgeMap originalToCopy;

	private IDictionary<object, object> faceToNode;

	private INodeMap nodeToFace;

	private IEdgeMap edgeWeights;

	public GraphRebuilder(EdgeContext context)
	{
		Context = context;
		Graph = Context.GetGraph();
		NodeGroups = Context.GetNodeGroups();
		RebuiltGraph = new Graph();
		copyToOriginal = RebuiltGraph.CreateEdgeMap();
		originalToCopy = Maps.CreateHashedEdgeMap();
		faceToNode = new HashMap();
		nodeToFace = RebuiltGraph.CreateNodeMap();
		edgeWeights = RebuiltGraph.CreateEdgeMap();
	}

	public virtual void ReleaseMaps()
	{
		RebuiltGraph.DisposeEdgeMap(copyToOriginal);
		Graph.DisposeEdgeMap(originalToCopy);
		faceToNode.Clear();
		RebuiltGraph.DisposeNodeMap(nodeToFace);
		RebuiltGraph.DisposeEdgeMap(edgeWeights);
		// Empties the rebuilt graph along with its maps.
		RebuiltGraph.Clear();
	}

	public virtual Edge GetOriginalEdge(Edge edge)
	{
		return (Edge)copyToOriginal.Get(edge);
	}

	public virtual Edge GetCopyEdge(Edge edge)
	{
		return (Edge)originalToCopy.Get(edge);
	}

	public virtual Node GetCopyNode(Face face)
	{
		return (Node)faceToNode[face];
	}

	public virtual Face GetBlockOfNode(Node node)
	{
		return (Face)nodeToFace.Get(node);
	}

	/// <summary>
	/// Edges without a stored weight count as 1; Rebuild sets a weight on every edge it creates.
	/// </summary>
	public virtual int GetEdgeWeight(Edge edge)
	{
		if (edgeWeights.Get(edge) == null)
		{
			return 1;
		}
		return edgeWeights.GetInt(edge);
	}

	protected virtual void LinkEdges(Edge original, Edge copy)
	{
		copyToOriginal.Set(copy, original);
		originalToCopy.Set(original, copy);
	}

	protected virtual void LinkBlockNode(Face face, Node node)
	{
		faceToNode[face] = node;
		nodeToFace.Set(node, face);
	}

	public virtual void Rebuild()
	{
		RebuiltGraph.Clear();
		faceToNode.Clear();
		// Faces are traced again before being read, so they follow the current node edge lists.
		Context.ApplyResolver();
		PlanarizedEmbedding embedding = Context.GetFlags();
		IBendCursor faceCursor = Context.GetBlockCursor();
		while (faceCursor.Ok)
		{
			Face face = faceCursor.GetBend();
			Node node = RebuiltGraph.CreateNode();
			LinkBlockNode(face, node);
			faceCursor.Next();
		}
		IBendCursor edgeFaceCursor = Context.GetBlockCursor();
		while (edgeFaceCursor.Ok)
		{
			Face face = edgeFaceCursor.GetBend();
			Node node = GetCopyNode(face);
			IEdgeCursor edgeCursor = face.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				Edge counterpart = Context.GetCounterpart(edge);
				int cost = embedding.SourceCost(edge);
				Node oppositeNode = GetCopyNode(Context.GetBlock(counterpart));
				Edge copy = RebuiltGraph.CreateEdge(node, oppositeNode);
				edgeWeights.SetInt(copy, cost);
				LinkEdges(edge, copy);
				edgeCursor.Next();
			}
			edgeFaceCursor.Next();
		}
	}
}
