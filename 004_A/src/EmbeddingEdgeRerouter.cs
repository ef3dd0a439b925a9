using System;
#pragma warning disable 108
using zaldaNia.Algorithms;


/// <summary>
/// This class enables path insertion for the internal 
/// maintained data structures (faces, embedding).
/// </summary>
internal class EmbeddingEdgeRerouter
{
	private PlanarizedEmbedding embedding;
	
	private Graph graph;
	
	/// <summary> Creates a new instance working on the given embedding.
	/// </summary>
	/// <param name="embedding">The embedding to be modified.</param>
	public EmbeddingEdgeRerouter(PlanarizedEmbedding embedding) 
	{
		this.embedding = embedding;
		graph = embedding.Graph();
	}
	
	
	/// <summary>
	/// A self-loop is restored directly, and a null crossed-edge list selects the path that
	/// restores the edge without a common face.
	/// </summary>
	public virtual zaldaNia.Algorithms.EdgeList RerouteEdge(zaldaNia.Algorithms.EdgeList crossedEdges, zaldaNia.Algorithms.Edge edge)
	{
		return RerouteEdgeAcrossFaces(crossedEdges, null, null, edge);
	}
	
	/// <summary> Method for inserting an edge path into the embedding.
	/// </summary>
	/// <param name="crossedEdges">The edges crossed by the path; each one is split by a dummy node.</param>
	/// <param name="parentEdge">  The edge represented by the parent node in result of splitting.</param>
	/// <param name="childEdge">   The edge represented by the child node in result of splitting.</param>
	/// <param name="edge">        The edge that is represented by the new path.</param>
	public virtual zaldaNia.Algorithms.EdgeList RerouteEdgeAcrossFaces(zaldaNia.Algorithms.EdgeList crossedEdges, zaldaNia.Algorithms.Edge parentEdge, zaldaNia.Algorithms.Edge childEdge, zaldaNia.Algorithms.Edge edge)
	{
		// A self-loop crosses nothing, so it is re-added as a bridge and the embedding
		// re-triangulated before returning.
		if (edge.Source == edge.Target)
		{
			graph.Unhide(edge);
			embedding.AddBridge(null, edge);
			embedding.Triangulate();
			EdgeList result = new EdgeList();
			result.Add(edge);
			return result;
		}
		// Null and empty crossed lists differ: null restores the edge alone, while an empty list
		// means both ends already share a face.
		if (crossedEdges == null)
		{
			return RestoreSingleEdge(parentEdge, childEdge, edge);
		}
		if (crossedEdges.Count == 0)
		{
			return CreateEdgeInCommonFace(parentEdge, childEdge, edge);
		}
		//Get incident nodes of edge;
		Node source = edge.Source;
		Node target = edge.Target;
		//Get parent and child edge;
		Edge parent = parentEdge;
		Edge child = childEdge;
		//
		//Get face for source node;
		//
		Face face = null;
		Edge newEdge = null;
		EdgeList path = new EdgeList();
		Node current = source;
		if (parentEdge != null)
		{
			face = embedding.GetFace(parentEdge);
		}
		else
		{
			// Each crossed edge lies in two faces; the start face is whichever one has an edge
			// leaving the source, otherwise the face of the linked edge.
			Edge firstCrossed = crossedEdges.FirstEdge();
			if (embedding.GetFace(firstCrossed).HasEdgeFrom(current))
			{
				face = embedding.GetFace(firstCrossed);
			}
			else
			{
				face = embedding.GetFace(embedding.GetLinkedEdge(firstCrossed));
			}
		}
		Edge[] crossed = crossedEdges.ToEdgeArray();
		for (int i = 0; i < crossed.Length; i++)
		{
			Edge crossedEdge = crossed[i];
			// Only the unflagged member of a linked pair is split, so a flagged edge is first
			// swapped for its partner.
			if (embedding.IsEdgeFlagged(crossedEdge))
			{
				crossedEdge = embedding.GetLinkedEdge(crossedEdge);
			}
			Node dummyNode = embedding.InsertDummyNode(crossedEdge);
			EdgeList inEdges = new EdgeList(dummyNode.GetInEdgeCursor(null));
			EdgeList outEdges = new EdgeList(dummyNode.GetOutEdgeCursor(null));
			// Splitting replaces the crossed edge, so a parent or child that was that edge (or its
			// partner) must be redirected to a new half at the dummy node.
			if (crossedEdge == parent)
			{
				parent = outEdges.FirstEdge();
			}
			else
				if (embedding.GetLinkedEdge(crossedEdge) == parent)
				{
					parent = outEdges.LastEdge();
				}
			if (crossedEdge == child)
			{
				child = outEdges.FirstEdge();
			}
			else
				if (embedding.GetLinkedEdge(crossedEdge) == child)
				{
					child = outEdges.LastEdge();
				}
			newEdge = graph.CreateEdge(current, dummyNode);
			path.Add(newEdge);
			// The last step looks ahead to the child edge instead of another crossed edge;
			// FindInsertionEdge returns null when that is null.
			Edge nextEdge = (i == crossed.Length - 1)?child:crossed[i + 1];
			Edge insertionEdge = FindInsertionEdge(face, newEdge, parent, nextEdge, inEdges);
			embedding.SplitFaceWithEdges(face, newEdge, parent, insertionEdge);
			// Parent and face are cleared so the search below must find the face on the far side
			// of the dummy node.
			parent = null;
			face = null;
			//Determine next parent face.;
			IEdgeCursor inCursor = inEdges.Edges();
			while (inCursor.Ok)
			{
				if (face != null)
				{
					break;
				}
				//inCursor.Edge is in another face;
				Face candidate = embedding.GetFace(inCursor.Edge);
				IEdgeCursor faceCursor = candidate.GetEdgeCursor();
				//Set current edgeCursor to the member edge of the candidate face;
				while (faceCursor.Ok)
				{
					if (faceCursor.Edge == inCursor.Edge)
					{
						break;
					}
					faceCursor.Next();
				}
				// The next face is the one where an incoming half at the dummy node is followed
				// cyclically by an outgoing half.
				faceCursor.CyclicNext();
				if (outEdges.Contains(faceCursor.Edge))
				{
					parent = inCursor.Edge;
					face = candidate;
				}
					
				inCursor.Next();
			}
			//Next node is the dummy node of the crossed edge;
			current = dummyNode;
		}
		//Determine and add last edge of EdgeList;	
		newEdge = graph.CreateEdge(current, target);
		path.Add(newEdge);
		embedding.SplitFaceWithEdges(face, newEdge, parent, child);
		//Create path for plane graph edge;
		Edge[] pathArray = new Edge[path.Count];
		// The split must be reported before the edge is recovered from the path.
		embedding.NotifyEdgeSplit(edge, (Edge[]) path.ToArray(pathArray));
		embedding.RecoverEdge(edge, path, ToggleSetting.Disabled);
		return path;
	}
	
	
	/// <summary> Method for the determination of the embedding.
	/// </summary>
	/// <param name="face">     The face the new edge is located in.</param>
	/// <param name="newEdge">  The edge which is to be inserted.</param>
	/// <param name="parentEdge">The edge represented by the parent node in result of splitting.</param>
	/// <param name="nextEdge"> The next edge of the path.</param>
	/// <param name="inEdges">  The incoming edges of the dummy node.</param>
	private Edge FindInsertionEdge(Face face, Edge newEdge, Edge parentEdge, Edge nextEdge, EdgeList inEdges)
	{
		// Null is returned when there is no next edge, or when the dummy node's incoming halves
		// lie in different faces.
		if (nextEdge != null)
		{
			//Intermediate edges reside in the same face;
			if (embedding.GetFace(inEdges.FirstEdge()) == embedding.GetFace(inEdges.LastEdge()))
			{
				//CommonSource;
				//Find insert edge;
				IEdgeCursor cursor = face.GetEdgeCursor();
				if (parentEdge == null)
				{
					
					//get position of edge in face;
					while (cursor.Ok)
					{
						if (cursor.Edge.Target == newEdge.Source)
						{
							break;
						}
						cursor.CyclicNext();
					}
					parentEdge = cursor.Edge;
				}
				else
					//present edge;
					//Search the parent edge in the face;
				while (cursor.Ok)
				{
					if (cursor.Edge == parentEdge)
					{
						break;
					}
					cursor.CyclicNext();
				}
				//Search for duplicate edge(spanning tree edge) in list;
				bool flag = false;
				Edge linkedNextEdge = embedding.GetLinkedEdge(nextEdge);
				cursor.CyclicNext();
				// Walks from the parent edge to the first incoming half of the dummy node; if the
				// next path edge lies in between, the insertion point moves to the other side.
				while (!inEdges.Contains(cursor.Edge))
				{
					Edge faceEdge = cursor.Edge;
					if (faceEdge == nextEdge || faceEdge == linkedNextEdge)
					{
						flag = true;
					}
					cursor.CyclicNext();
				}
				Edge foundEdge = cursor.Edge;
				
				if (flag)
				{
					// Returns the first incoming half unless the found edge is that edge or its
					// linked partner; then the last one.
					if (foundEdge != inEdges.FirstEdge())
					{
						if (embedding.GetLinkedEdge(foundEdge) != inEdges.FirstEdge())
						{
							return inEdges.FirstEdge();
						}
					}
					return inEdges.LastEdge();
				}
				return foundEdge;
			}
			//CommonTarget;
		}
		//RootEdge;
		return null;
	}
	
	/// <summary> Insert the edge without any change in the structure
	/// </summary>
	/// <param name="parentEdge">     The parentEdge (edge group member)</param>
	/// <param name="childEdge">      The childEdge (edge group member)</param>
	/// <param name="edge">           The new edge</param>
	/// <returns>A list holding the new edge.</returns>
	protected virtual EdgeList RestoreSingleEdge(Edge parentEdge, Edge childEdge, Edge edge)
	{
		EdgeList c = new EdgeList();
		graph.Unhide(edge);
		embedding.CreateBridgeFace(edge, parentEdge, childEdge);
		c.Add(edge);
		return c;
	}
	
	/// <summary> Insert the edge into a face common to both of its end nodes.
	/// </summary>
	/// <param name="parentEdge">     The parentEdge (edge group member)</param>
	/// <param name="childEdge">      The targetEdge (edge group member)</param>
	/// <param name="edge">           The new edge</param>
	/// <returns>A list holding the new edge.</returns>
	protected virtual EdgeList CreateEdgeInCommonFace(Edge parentEdge, Edge childEdge, Edge edge)
	{
		EdgeList c = new EdgeList();
		IEdgeCursor faceCursor = null;
		Node source = edge.Source;
		Node target = edge.Target;
		graph.Unhide(edge);
		//Create a speed up structure for faces;
		YList faces = new YList();
		Face commonFace = null;
		if (parentEdge == null && childEdge == null)
		{
			//Start node of search;
			Node startNode = target;
			//End   node of search;
			Node endNode = source;
			// The search starts from the end with the smaller out-degree, so fewer faces are
			// collected.
			if (source.OutDegree < target.OutDegree)
			{
				startNode = source;
				endNode = target;
			}
			//Get all faces incident to start node;
			IEdgeCursor outCursor = startNode.GetOutEdgeCursor(null);
			while (outCursor.Ok)
			{
				if (outCursor.Edge != edge)
				{
					faces.Add(embedding.GetFace(outCursor.Edge));
				}
				outCursor.Next();
			}
			//Find face which contains the end node;
			ICursor facesCursor = faces.Cursor();
			while (facesCursor.Ok)
			{
				//Try to find a face edge whose target node is equal to the end node;
				faceCursor = ((Face) facesCursor.Current).GetEdgeCursor();
				while (faceCursor.Ok)
				{
					// The last matching face wins when several faces contain the end node.
					if (faceCursor.Edge.Target == endNode)
					{
						commonFace = embedding.GetFace(faceCursor.Edge);
					}
					faceCursor.Next();
				}
				facesCursor.Next();
			}
		}
		else if (parentEdge != null)
			commonFace = embedding.GetFace(parentEdge);
		else
			commonFace = embedding.GetFace(childEdge);
		// The edge is hidden again before throwing, so a failed insertion leaves the graph as it
		// was.
		if (commonFace == null)
		{
			graph.Hide(edge);
			throw new System.Exception("No common face found !");
		}
		embedding.SplitFaceWithEdges(commonFace, edge, parentEdge, childEdge);
		c.Add(edge);
		return c;
	}
}
