/*
 * Routes one edge of a planarized embedding through the faces between its endpoints by finding a
 * cheapest path in a layered routing graph. RouteEdge builds an OuterFaceGraph from the embedding
 * and the side tracker. It then adds a start node joined to the routing nodes of the faces around
 * the edge's source, and an end node fed by those around its target, and searches from start to
 * end. The original edges crossed along the path go to EmbeddingEdgeRerouter. Afterwards the
 * tracker's first edges at the source and sink are updated when the route used the outer face.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class EdgeRouteBuilder
{
	private PlanarizedEmbedding embedding;

	private EmbeddingTracker tracker;

	private Node sourceNode;

	private Node sinkNode;

	/// <summary>
	/// Optional maps handed to each routing graph; a flagged edge changes the weight of crossing it
	/// (see OuterFaceGraph.BuildRoutingGraph).
	/// </summary>
	private IEdgeMap heavyEdges;

	private IEdgeMap fixedEdges;

	public EdgeRouteBuilder(PlanarizedEmbedding sourceEmbedding, EmbeddingTracker sideTracker, Node source, Node sink)
	{
		heavyEdges = null;
		fixedEdges = null;
		embedding = sourceEmbedding;
		tracker = sideTracker;
		sourceNode = source;
		sinkNode = sink;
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
	/// Returns the original edges the new route crosses, in path order. The routing graph is built
	/// anew on each call and all its maps are released at the end, so nothing carries over between
	/// calls. hiddenEdges is lent to the routing graph, which adds the routed edge to it and
	/// removes it again.
	/// </summary>
	protected internal virtual EdgeList RouteEdge(Edge edge, EdgeList hiddenEdges, EdgeList extraEdges)
	{
		Edge sourceOuterEdge = null;
		Edge sinkOuterEdge = null;
		OuterFaceGraph routingGraph = new OuterFaceGraph(embedding, tracker);
		routingGraph.SetHeavyEdges(heavyEdges);
		routingGraph.SetFixedEdges(fixedEdges);
		routingGraph.BuildRoutingGraph(edge, hiddenEdges);
		Graph graph = routingGraph.Graph();
		int startLayer = routingGraph.GetNodeRank(edge.Source);
		// Crossing edges for an original edge between ranks a and b exist only at layers a to b-1.
		// A route from a source at rank 2 to a target at rank 5 therefore runs on layers 2 through
		// 4, so the end layer is one below the target's rank.
		int endLayer = routingGraph.GetNodeRank(edge.Target) - 1;
		Node start = graph.CreateNode();
		routingGraph.SetNodeLabel(start, "S" + startLayer);
		Node end = graph.CreateNode();
		routingGraph.SetNodeLabel(end, "E" + endLayer);
		IEdgeMap originalEdges = graph.CreateEdgeMap();
		for (IEdgeCursor iEdgeCursor = edge.Source.GetOutEdgeCursor(null); iEdgeCursor.Ok; iEdgeCursor.Next())
		{
			Face sourceFace = embedding.GetFace(iEdgeCursor.Edge);
			System.Collections.Generic.IList<object> list = routingGraph.GetEdgeNodeList(iEdgeCursor.Edge);
			if (routingGraph.GetFaceLevel(sourceFace) <= startLayer && routingGraph.GetFaceLevel(sourceFace) + list.Count > startLayer)
			{
				// The chain of a face with level 2 and three nodes covers layers 2 to 4, so start
				// layer 3 selects index 1; faces whose chain misses the layer get no attachment.
				int index = startLayer - routingGraph.GetFaceLevel(sourceFace);
				Edge startEdge = graph.CreateEdge(start, (Node)list[index]);
				// Attachment edges cost nothing, so only crossing edges add to the path's cost.
				routingGraph.SetEdgeWeight(startEdge, 0.0);
				// Remembers which original edge around the source led to this attachment; after
				// the search this shows where the new edge leaves the source.
				originalEdges.Set(startEdge, iEdgeCursor.Edge);
				// At the designated source on the outer face, the route may begin on either side
				// of the outer face, so start also links to the same index of the opposite outer
				// chain. Only the same-side edge is kept in sourceOuterEdge.
				if (edge.Source == sourceNode && routingGraph.IsOuterNodeList(list))
				{
					sourceOuterEdge = startEdge;
					Edge oppositeStartEdge = graph.CreateEdge(start, (Node)routingGraph.GetOppositeOuterNodes(list)[index]);
					routingGraph.SetEdgeWeight(oppositeStartEdge, 0.0);
					originalEdges.Set(oppositeStartEdge, iEdgeCursor.Edge);
				}
			}
		}
		for (IEdgeCursor iEdgeCursor2 = edge.Target.GetOutEdgeCursor(null); iEdgeCursor2.Ok; iEdgeCursor2.Next())
		{
			Face targetFace = embedding.GetFace(iEdgeCursor2.Edge);
			System.Collections.Generic.IList<object> list2 = routingGraph.GetEdgeNodeList(iEdgeCursor2.Edge);
			if (routingGraph.GetFaceLevel(targetFace) <= endLayer && routingGraph.GetFaceLevel(targetFace) + list2.Count > endLayer)
			{
				int index2 = endLayer - routingGraph.GetFaceLevel(targetFace);
				Edge endEdge = graph.CreateEdge((Node)list2[index2], end);
				routingGraph.SetEdgeWeight(endEdge, 0.0);
				originalEdges.Set(endEdge, iEdgeCursor2.Edge);
				if (edge.Target == sinkNode && routingGraph.IsOuterNodeList(list2))
				{
					sinkOuterEdge = endEdge;
					Edge oppositeEndEdge = graph.CreateEdge((Node)routingGraph.GetOppositeOuterNodes(list2)[index2], end);
					routingGraph.SetEdgeWeight(oppositeEndEdge, 0.0);
					originalEdges.Set(oppositeEndEdge, iEdgeCursor2.Edge);
				}
			}
		}
		EdgeList path = ShortestPaths.SingleSourceSingleSink(graph, start, end, true, routingGraph.GetEdgeWeightMap());
		EdgeList route = new EdgeList();
		// Attachment and chain edges have no origin, so route holds only the original edges the
		// path crosses.
		for (IEdgeCursor iEdgeCursor3 = path.Edges(); iEdgeCursor3.Ok; iEdgeCursor3.Next())
		{
			Edge origin = routingGraph.GetEdgeOrigin(iEdgeCursor3.Edge);
			if (origin != null)
			{
				route.Add(origin);
			}
		}
		EmbeddingEdgeRerouter rerouter = new EmbeddingEdgeRerouter(embedding);
		Edge anchorEdge = (Edge)originalEdges.Get(path.FirstEdge());
		// The path's first edge names an original edge around the source. Stepping the out-edge
		// cursor at that edge back once cyclically and taking its linked edge gives the
		// source-side anchor for the rerouter; the same is done at the target with the last path
		// edge.
		IEdgeCursor outEdgeCursor = edge.Source.GetOutEdgeCursor(anchorEdge);
		outEdgeCursor.CyclicPrev();
		Edge firstEdge = embedding.GetLinkedEdge(outEdgeCursor.Edge);
		anchorEdge = (Edge)originalEdges.Get(path.LastEdge());
		outEdgeCursor = edge.Target.GetOutEdgeCursor(anchorEdge);
		outEdgeCursor.CyclicPrev();
		Edge lastEdge = embedding.GetLinkedEdge(outEdgeCursor.Edge);
		EdgeList newEdges = rerouter.RerouteEdgeAcrossFaces(route, firstEdge, lastEdge, edge);
		// originalEdges lives on the routing graph and is needed only until both anchors are
		// found.
		graph.DisposeEdgeMap(originalEdges);
		// Only a route that starts through the same-side outer attachment moves the source's first
		// outgoing edge. The new edge is taken in the direction leaving sourceNode, using its
		// linked edge when the rerouter returned it the other way round.
		if (path.FirstEdge() == sourceOuterEdge)
		{
			Edge firstNewEdge = newEdges.FirstEdge();
			if (firstNewEdge.Source == sourceNode)
			{
				tracker.SetFirstOutgoing(sourceNode, firstNewEdge);
			}
			else
			{
				tracker.SetFirstOutgoing(sourceNode, embedding.GetLinkedEdge(firstNewEdge));
			}
		}
		if (path.LastEdge() == sinkOuterEdge)
		{
			Edge lastNewEdge = newEdges.LastEdge();
			if (lastNewEdge.Source == sinkNode)
			{
				tracker.SetFirstIncoming(sinkNode, lastNewEdge);
			}
			else
			{
				tracker.SetFirstIncoming(sinkNode, embedding.GetLinkedEdge(lastNewEdge));
			}
		}
		// Re-triangulate and make the face of the source's first outgoing edge the outer face
		// again. RemoveFlaggedEdges then releases every map of routingGraph, so routingGraph must
		// not be used afterwards.
		embedding.Triangulate();
		embedding.OuterFace(embedding.GetFace(tracker.GetFirstOutgoing(sourceNode)));
		routingGraph.RemoveFlaggedEdges();
		return route;
	}
}
