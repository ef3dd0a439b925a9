/*
 * Builds and maintains the planar dual of an embedding: one dual node for each face of the primal
 * embedding and one dual edge for each primal edge, with the dual edges of each linked primal pair
 * linked to each other. The constructor runs ComputeDualGraph, which fills two-way face/node and
 * edge lookups through MapFace and MapEdge. The lookup getters refuse to answer until that pass
 * has succeeded. The Route and Apply methods then edit the dual in place as primal edges are split
 * or merged or faces are replaced, and each ends with the OnDualGraphChanged hook. SortNodeEdges
 * works the other way, reordering the primal nodes' out-edges from faces traced on the dual.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;


/// <summary>
/// The class is itself a planar embedding of the dual graph, created empty in the constructor, so
/// inherited members such as Graph(), GetFaceCursor and TraceFaces act on the dual, while embedding
/// and primalGraph refer to the primal side.
/// </summary>
internal class DualEmbedding : PlanarEmbedding, IEdgeRouter
{
	private Graph primalGraph;
	/// <summary>
	/// Keyed by dual edges and created on the dual graph; RemoveFlaggedEdges disposes it along with
	/// nodeToFace.
	/// </summary>
	private IEdgeMap dualToPrimal;
	/// <summary>
	/// Keyed by primal edges, so it is a hashed map rather than one created on the dual graph;
	/// ComputeDualGraph replaces it on every run.
	/// </summary>
	private IEdgeMap primalToDual;
	private IDictionary<object, object> faceToNode;
	private INodeMap nodeToFace;
	/// <summary>
	/// Set only at the end of a ComputeDualGraph run that passes its consistency check; the four
	/// lookup getters throw while it is false.
	/// </summary>
	private bool dualComputed;
	private PlanarEmbedding embedding;

	public DualEmbedding(PlanarEmbedding primalEmbedding) : this(primalEmbedding, null)
	{
	}

	/// <summary>
	/// The hidden edges are hidden again before ComputeDualGraph runs, so the dual and its
	/// edge-count check cover only the edges that are visible then.
	/// </summary>
	public DualEmbedding(PlanarEmbedding primalEmbedding, EdgeList hiddenEdges) : base(new Graph())
	{
		embedding = primalEmbedding;
		primalGraph = embedding.Graph();
		if (hiddenEdges != null)
		{
			for (IEdgeCursor ac = hiddenEdges.Edges(); ac.Ok; ac.Next())
			{
				primalGraph.Unhide(ac.Edge);
			}
		}
		faceToNode = new HashMap();
		dualToPrimal = Graph().CreateEdgeMap();
		primalToDual = Maps.CreateHashedEdgeMap();
		nodeToFace = Graph().CreateNodeMap();
		if (hiddenEdges != null)
		{
			for (IEdgeCursor ad = hiddenEdges.Edges(); ad.Ok; ad.Next())
			{
				primalGraph.Hide(ad.Edge);
			}
		}
		ComputeDualGraph();
	}

	/// <summary>
	/// Each call should be matched by EndUpdate, which removes the same listener registration.
	/// </summary>
	public virtual void BeginUpdate()
	{
		// With any embedding other than PlanarizedEmbedding, this call does nothing.
		if (embedding is PlanarizedEmbedding)
		{
			((PlanarizedEmbedding) embedding).AddListener(this);
		}
	}

	public virtual void EndUpdate()
	{
		if (embedding is PlanarizedEmbedding)
		{
			((PlanarizedEmbedding) embedding).RemoveListener(this);
		}
	}

	/// <summary>The router follows the embedding's changes from Prepare to Restore.</summary>
	public virtual void Prepare() => BeginUpdate();

	public virtual void Restore() => EndUpdate();

	/// <summary>The node of the dual graph that stands for the face.</summary>
	public virtual Node GetFaceNode(Face face) => GetNode(face);

	/// <summary>
	/// Like GetNode, GetPrimalEdge and GetDualEdge, this throws until ComputeDualGraph has
	/// completed; the constructor normally ensures that.
	/// </summary>
	public virtual Face GetFace(Node node)
	{
		if (!dualComputed)
		{
			throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}
		return (Face) nodeToFace.Get(node);
	}

	public virtual Node GetNode(Face face)
	{
		if (!dualComputed)
		{
			throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}
		return (Node) faceToNode[face];
	}

	public virtual Edge GetPrimalEdge(Edge dualEdge)
	{
		if (!dualComputed)
		{
			throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}
		return (Edge) dualToPrimal.Get(dualEdge);
	}

	public virtual Edge GetDualEdge(Edge primalEdge)
	{
		if (!dualComputed)
		{
			throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}
		return (Edge) primalToDual.Get(primalEdge);
	}

	public virtual void ComputeDualGraph()
	{
		Graph dualGraph = Graph();
		// A rerun starts from an empty dual graph, so any earlier dual nodes and edges are
		// dropped.
		dualGraph.Clear();
		faceToNode.Clear();
		primalToDual = Maps.CreateHashedEdgeMap();
		
		// Создаем узлы двойственного графа
		for (IBendCursor faces = embedding.GetFaceCursor(); faces.Ok; faces.Next())
		{
			Face face = faces.GetBend();
			Node dualNode = dualGraph.CreateNode();
			MapFace(face, dualNode);
		}
		
		// Создаем ребра двойственного графа
		for (IBendCursor faces = embedding.GetFaceCursor(); faces.Ok; faces.Next())
		{
			Face currentFace = faces.GetBend();
			Node dualNode = (Node) faceToNode[currentFace];
			
			// Получаем граничные ребра грани
			IEdgeCursor boundaryEdges = currentFace.GetEdgeCursor();
			// The boundary is walked from last to first, so the dual edges leave each dual node in
			// the reverse of the face's boundary order.
			boundaryEdges.ToLast();
			
			while (boundaryEdges.Ok)
			{
				Edge originalEdge = boundaryEdges.Edge;
				Edge twinEdge = embedding.GetLinkedEdge(originalEdge);
				
				// Проверяем существующие двойственные рёбра
				Edge existingDualEdge = (Edge) primalToDual.Get(twinEdge);
				Face adjacentFace = embedding.GetFace(twinEdge);
				Node adjacentNode = (Node) faceToNode[adjacentFace];
				
				// Создаем новое двойственное ребро
				Edge newDualEdge = dualGraph.CreateEdge(dualNode, adjacentNode);
				
				// Проверяем симметрию рёбер
				if (existingDualEdge != null)
				{
					LinkEdges(existingDualEdge, newDualEdge);
					
					// Рёбра должны быть взаимно обратными
					if (existingDualEdge.Source != newDualEdge.Target && existingDualEdge.Target != newDualEdge.Source)
					{
						throw new Exception(" ***** Error setting reverse edge *****");
					}
				}
				
				// Добавляем в карту и сохраняем связь
				MapEdge(originalEdge, newDualEdge);
				boundaryEdges.Prev();
			}
		}
		
		// Проверка корректности данных
		int expectedNodes = embedding.Faces.Count;
		int actualNodes = faceToNode.Count;
		if (dualGraph.EdgeCount != primalGraph.EdgeCount || expectedNodes != actualNodes)
		{
			throw new Exception("Error computing dual graph!");
		}
		
		dualComputed = true;
	}

    public virtual void SortNodeEdges()
    {
        // Indices are stored per primal edge, with one slot for each of the primal graph's E
        // edges.
        IEdgeMap edgeIndexedMap = Maps.CreateIndexEdgeMap(new int[primalGraph.E]);
        // Traces the faces of the dual embedding itself, not of the primal one.
        TraceFaces();
        
        IBendCursor faceIterator = GetFaceCursor();
        while (faceIterator.Ok)
        {
            IEdgeCursor faceEdgeCursor = faceIterator.GetBend().GetEdgeCursor();
            int edgeOrder = 0;
            while (faceEdgeCursor.Ok)
            {
                Edge primalEdge = (Edge)dualToPrimal.Get(faceEdgeCursor.Edge);
                // The position of a dual edge within its dual face is stored on the linked partner
                // of its primal edge, not on the primal edge itself.
                edgeIndexedMap.SetInt(embedding.GetLinkedEdge(primalEdge), edgeOrder++);
                faceEdgeCursor.Next();
            }
            faceIterator.Next();
        }

        INodeCursor graphNodes = primalGraph.GetNodeCursor();
        while (graphNodes.Ok)
        {
            // EdgeIndexComparer sorts by descending index, so the edge numbered last in a face
            // comes first.
            graphNodes.Node.SortOutEdges(new EdgeIndexComparer(edgeIndexedMap));
            graphNodes.Next();
        }
    }

    public virtual void RouteToEdges(Edge edge, Edge[] newEdges)
    {
        // A primal edge without a dual edge is left alone, and the dual stays unchanged.
        Edge originalDualEdge = GetDualEdge(edge);
        if (originalDualEdge == null)
        {
            return;
        }

        Edge reverseEdge = embedding.GetLinkedEdge(edge);
        Face sourceFace = embedding.GetFace(edge);
        Node sourceNode = GetNode(sourceFace);
        
        Face targetFace = embedding.GetFace(reverseEdge);
        Node targetNode = GetNode(targetFace);
        
        Edge reverseDualEdge = GetDualEdge(reverseEdge);

        Edge currentSourceEdge = originalDualEdge;
        Edge currentTargetEdge = reverseDualEdge;

        for (int i = 0; i < newEdges.Length; i++)
        {
            Edge newEdge = newEdges[i];
            Edge oppositeEdge = embedding.GetLinkedEdge(newEdge);
            
            // The first new dual edge is placed after the original one at sourceNode; each later
            // one goes after the previous new edge, so the new edges keep the order of newEdges.
            Edge newSourceEdge = InputGraph.CreateEdge(
                sourceNode, 
                currentSourceEdge, 
                targetNode, 
                null, 
                GraphElementInsertion.After, 
                GraphElementInsertion.After
            );
            
            // Each target-side edge goes before the previous new one, so around targetNode the
            // new dual edges run in the reverse order, as the other end of parallel edges must.
            Edge newTargetEdge = InputGraph.CreateEdge(
                targetNode, 
                currentTargetEdge, 
                sourceNode, 
                null, 
                GraphElementInsertion.Before, 
                GraphElementInsertion.Before
            );
            
            LinkEdges(newSourceEdge, newTargetEdge);
            MapEdge(newEdge, newSourceEdge);
            MapEdge(oppositeEdge, newTargetEdge);
            
            currentSourceEdge = newSourceEdge;
            currentTargetEdge = newTargetEdge;
        }

        // The original dual edges are removed only now, because the first insertions above use
        // them as anchors.
        primalToDual.Set(edge, null);
        primalToDual.Set(reverseEdge, null);
        InputGraph.RemoveEdge(originalDualEdge);
        InputGraph.RemoveEdge(reverseDualEdge);

        OnDualGraphChanged();
    }

    public virtual void RouteFromEdges(Edge[] oldEdges, Edge edge)
    {
        // The faces of the merged edge and its linked edge must already be mapped to dual nodes,
        // since GetNode is used on them.
        Edge oppositeEdge = embedding.GetLinkedEdge(edge);
        Face sourceFace = embedding.GetFace(edge);
        Node sourceNode = GetNode(sourceFace);
        
        Face targetFace = embedding.GetFace(oppositeEdge);
        Node targetNode = GetNode(targetFace);

        Edge mergedSourceEdge = InputGraph.CreateEdge(sourceNode, targetNode);
        Edge mergedTargetEdge = InputGraph.CreateEdge(targetNode, sourceNode);
        
        LinkEdges(mergedSourceEdge, mergedTargetEdge);
        MapEdge(edge, mergedSourceEdge);
        MapEdge(oppositeEdge, mergedTargetEdge);

        for (int i = 0; i < oldEdges.Length; i++)
        {
            Edge sourceEdge = oldEdges[i];
            Edge oppositeSourceEdge = embedding.GetLinkedEdge(sourceEdge);
            // The dual edges are looked up before their mappings are cleared; after that point
            // GetDualEdge gives null for these primal edges.
            Edge dualSourceEdge = GetDualEdge(sourceEdge);
            Edge dualOppositeEdge = GetDualEdge(oppositeSourceEdge);

            primalToDual.Set(sourceEdge, null);
            primalToDual.Set(oppositeSourceEdge, null);
            InputGraph.RemoveEdge(dualSourceEdge);
            InputGraph.RemoveEdge(dualOppositeEdge);
        }

        OnDualGraphChanged();
    }

    public virtual void ApplyBends(Edge edge, Face[] oldFaces, Face[] newFaces)
    {
        Edge oppositeEdge = embedding.GetLinkedEdge(edge);

        Node[] oldNodes = new Node[oldFaces.Length];
        for (int i = 0; i < oldFaces.Length; i++)
        {
            oldNodes[i] = (Node)faceToNode[oldFaces[i]];
        }

        // All new nodes are mapped before any boundary is walked, because a boundary edge of one
        // new face may lead to another new face.
        Node[] newNodes = new Node[newFaces.Length];
        for (int i = 0; i < newFaces.Length; i++)
        {
            Node newNode = InputGraph.CreateNode();
            MapFace(newFaces[i], newNode);
            newNodes[i] = newNode;
        }

        Edge newInitialEdge = null;
        Edge newOppositeEdge = null;
        for (int i = 0; i < newFaces.Length; i++)
        {
            Node currentNewNode = newNodes[i];
            IEdgeCursor faceEdges = newFaces[i].GetEdgeCursor();
            while (faceEdges.Ok)
            {
                Edge faceEdge = faceEdges.Edge;
                
                // The dual pair for edge and its linked edge is built from scratch, so these two
                // need to appear on the new faces' boundaries for both variables to be set.
                if (faceEdge == edge)
                {
                    // Handle initial edge case
                    Node sourceNode = GetNode(embedding.GetFace(oppositeEdge));
                    newInitialEdge = InputGraph.CreateEdge(currentNewNode, sourceNode);
                }
                else if (faceEdge == oppositeEdge)
                {
                    // Handle opposite edge case
                    Node targetNode = GetNode(embedding.GetFace(edge));
                    newOppositeEdge = InputGraph.CreateEdge(currentNewNode, targetNode);
                }
                else
                {
                    // Regular edge update logic
                    Edge linkedEdge = embedding.GetLinkedEdge(faceEdges.Edge);
                    Edge originalDualEdge = GetDualEdge(faceEdge);
                    Edge updatedDualEdge = GetDualEdge(linkedEdge);
                    
                    // A dual edge runs from the face of its primal edge, so moving this face to
                    // the new node means changing the source of the edge's dual and the target of
                    // the twin's dual.
                    InputGraph.ChangeEdge(originalDualEdge, currentNewNode, originalDualEdge.Target);
                    InputGraph.ChangeEdge(updatedDualEdge, updatedDualEdge.Source, currentNewNode);
                }

                faceEdges.Next();
            }
        }

        LinkEdges(newInitialEdge, newOppositeEdge);
        MapEdge(edge, newInitialEdge);
        MapEdge(oppositeEdge, newOppositeEdge);

        // The old nodes are removed last, after the boundary edges of the new faces have been
        // moved off them.
        for (int i = 0; i < oldNodes.Length; i++)
        {
            InputGraph.RemoveNode(oldNodes[i]);
        }

        OnDualGraphChanged();
    }

    /// <summary>
    /// Works like ApplyBends, except that no boundary edge is treated specially; every boundary
    /// edge's dual pair is moved onto the new face's node.
    /// </summary>
    public virtual void ApplyPorts(Edge edge, Face[] oldFaces, Face[] newFaces)
    {
        Node[] oldNodes = new Node[oldFaces.Length];
        for (int i = 0; i < oldFaces.Length; i++)
        {
            oldNodes[i] = (Node)faceToNode[oldFaces[i]];
        }

        Node[] newNodes = new Node[newFaces.Length];
        for (int i = 0; i < newFaces.Length; i++)
        {
            Node newNode = InputGraph.CreateNode();
            MapFace(newFaces[i], newNode);
            newNodes[i] = newNode;
        }

        for (int i = 0; i < newFaces.Length; i++)
        {
            Node currentNewNode = newNodes[i];
            IEdgeCursor faceEdges = newFaces[i].GetEdgeCursor();
            while (faceEdges.Ok)
            {
                Edge faceEdge = faceEdges.Edge;
                Edge linkedEdge = embedding.GetLinkedEdge(faceEdges.Edge);
                Edge originalDualEdge = GetDualEdge(faceEdge);
                Edge updatedDualEdge = GetDualEdge(linkedEdge);

                InputGraph.ChangeEdge(originalDualEdge, currentNewNode, originalDualEdge.Target);
                InputGraph.ChangeEdge(updatedDualEdge, updatedDualEdge.Source, currentNewNode);
                faceEdges.Next();
            }
        }

        for (int i = 0; i < oldNodes.Length; i++)
        {
            InputGraph.RemoveNode(oldNodes[i]);
        }

        OnDualGraphChanged();
    }

	/// <summary>
	/// Disposes the two maps that the constructor created on the dual graph and empties the face
	/// lookup.
	/// </summary>
	public override void RemoveFlaggedEdges()
	{
		base.RemoveFlaggedEdges();
		Graph graph = Graph();
		graph.DisposeEdgeMap(dualToPrimal);
		graph.DisposeNodeMap(nodeToFace);
		faceToNode.Clear();
	}

	/// <summary>
	/// Writes both directions so that GetNode and GetFace stay inverse to each other.
	/// </summary>
	private void MapFace(Face face, Node node)
	{
		faceToNode[face] = node;
		nodeToFace.Set(node, face);
	}

	/// <summary>
	/// Writes both directions so that GetDualEdge and GetPrimalEdge stay inverse to each other.
	/// </summary>
	private void MapEdge(Edge primalEdge, Edge dualEdge)
	{
		dualToPrimal.Set(dualEdge, primalEdge);
		primalToDual.Set(primalEdge, dualEdge);
	}

	/// <summary>
	/// Called at the end of every incremental change to the dual graph.
	/// </summary>
	protected virtual void OnDualGraphChanged()
	{
	}

	private sealed class EdgeIndexComparer : IComparer<object>
	{
		private readonly IEdgeMap indexMap;

		public EdgeIndexComparer(IEdgeMap edgeIndexMap)
		{
			indexMap = edgeIndexMap;
		}

		/// <summary>
		/// The order is descending: with indices 3 and 5, the result is 1, so the edge indexed 3
		/// sorts after the one indexed 5.
		/// </summary>
		public int Compare(object edge1, object edge2)
		{
			Edge first = (Edge) edge1;
			Edge second = (Edge) edge2;
			int firstIndex = indexMap.GetInt(first);
			int secondIndex = indexMap.GetInt(second);
			int result;
			if (firstIndex == secondIndex)
			{
				result = 0;
			}
			else if (firstIndex < secondIndex)
			{
				result = 1;
			}
			else
			{
				result = -1;
			}
			return result;
		}
	}
}
