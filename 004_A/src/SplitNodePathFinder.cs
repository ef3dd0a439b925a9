/*
 * Keeps a rebuilt auxiliary graph whose nodes are copies of faces, adds a super source and a super
 * sink, and answers shortest-path queries between two nodes over it. Each query first removes the
 * previous query's temporary edges. ConnectTerminals then links the super source to the faces of
 * the source's primary edges, and those of the target to the super sink. It also adds crossing
 * edges for each group node met while climbing the group tree from either end toward their common
 * parent. The three Find methods differ only in the weights. GetWeights supplies the base weights,
 * uniform costs are used when avoiding, and some edge copies are set to zero. SplitNode replaces
 * one face node with a node for each part face. Side and owner data for auxiliary edges is created
 * lazily in an edge map.
 */
using System;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

#pragma warning disable 108

/// <summary>
/// Constructs an auxiliary graph for ST path computation 
/// </summary>
internal class SplitNodePathFinder : GraphRebuilder
{
    /// <summary>
    /// Side tag for temporary edges leaving the super source.
    /// </summary>
    public const int SourceSideEdge = 0;

    /// <summary>
    /// Side tag for temporary edges entering the super sink.
    /// </summary>
    public const int TargetSideEdge = 1;

    /// <summary>
    /// Side reported for any edge that has an original edge, whatever side value is stored for it.
    /// </summary>
    public const int ContractedEdge = 2;

    /// <summary>
    /// Side tag for crossing edges added on the source's way up the group tree.
    /// </summary>
    public const int ForwardCopy = 3;

    /// <summary>
    /// Side tag for crossing edges added on the target's way up the group tree, which run in the
    /// reverse direction.
    /// </summary>
    public const int BackwardCopy = 4;

    private zaldaNia.Algorithms.Node superSource;
    private zaldaNia.Algorithms.Node superSink;
    /// <summary>
    /// Edges added for the current query. They are removed at the start of the next query and in
    /// ReleaseMaps.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList tempEdges;
    private zaldaNia.Algorithms.IEdgeMap edgeDataMap;

    /// <summary>
    /// Constructs a auxiliary graph obejct. This object provides several method for
    /// computing ST paths in an auxiliary calculation graph
    /// </summary>
    public SplitNodePathFinder(EdgeContext edgeContext) : base(edgeContext)
    {
      // The map exists before Rebuild fills the graph. The super nodes are created afterwards, so
      // they are not copies of any face.
      edgeDataMap = RebuiltGraph.CreateEdgeMap();
      Rebuild();
      superSource = RebuiltGraph.CreateNode();
      superSink = RebuiltGraph.CreateNode();
      tempEdges = new zaldaNia.Algorithms.EdgeList();
    }

    /// <summary>
    /// Removes the helper nodes and releases the edge data
    /// </summary>
    public override void ReleaseMaps()
    {
      // Undoes the construction in reverse: temporary edges, the super nodes and the edge map,
      // then the base maps.
      RemoveTempEdges();
      RebuiltGraph.RemoveNode(superSource);
      RebuiltGraph.RemoveNode(superSink);
      RebuiltGraph.DisposeEdgeMap(edgeDataMap);
      base.ReleaseMaps();
    }

    /// <summary>
    /// Computes a shortest path between the two given nodes using a specified weighting function
    /// </summary>
    public virtual zaldaNia.Algorithms.EdgeList FindPath(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target)
    {
      // Clearing first means only one query's terminals are ever connected at a time.
      RemoveTempEdges();
      ConnectTerminals(source, target);
      // The weights are computed after ConnectTerminals, so the array also covers the temporary
      // edges just added.
      return ShortestPaths.SingleSourceSingleSink(RebuiltGraph, superSource, superSink, true, GetWeights(RebuiltGraph));
    }

    /// <summary>
    /// Computes a shortest path between the two given nodes using a specified weighting function
    /// </summary>
    public virtual double FindPathAvoiding(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target, zaldaNia.Algorithms.EdgeList freeEdges, zaldaNia.Algorithms.EdgeList path)
    {
      RemoveTempEdges();
      ConnectTerminals(source, target);
      // Every edge costs one, and copies of the free edges cost zero. The result is therefore the
      // number of non-free edges on the path. The path is appended to the given list, which is not
      // cleared.
      double[] weights = ShortestPaths.UniformCost(RebuiltGraph);
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = freeEdges.Edges();
      while (edgeCursor.Ok)
      {
        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
        zaldaNia.Algorithms.Edge copy = GetCopyEdge(edge);
        weights[copy.Index] = 0.0;
        edgeCursor.Next();
      }
      // Predecessor edges per node of the auxiliary graph, filled by the search and turned into
      // the path below.
      zaldaNia.Algorithms.Edge[] edges = new zaldaNia.Algorithms.Edge[RebuiltGraph.N];
      double result = ShortestPaths.SingleSourceSingleSink(RebuiltGraph, superSource, superSink, true, weights, edges);
      path.AddAll(ShortestPaths.ConstructEdgePath(superSource, superSink, edges));
      return result;
    }

    /// <summary>
    /// Computes a shortest path between the two given nodes using a specified weighting function
    /// The resulting path will contain at least on edge of the specified sub path.
    /// The used Path is storeged in the given EdgeList
    /// </summary>
    public virtual double FindPathAroundEdge(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.EdgeList path)
    {
      // Copies of the edges in this edge's sub path cost zero, so a route along that sub path is
      // preferred.
      zaldaNia.Algorithms.EdgeList subPath = Context.GetEdgeList(edge);
      RemoveTempEdges();
      ConnectTerminals(edge.Source, edge.Target);
      double[] weights = GetWeights(RebuiltGraph);
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = subPath.Edges();
      while (edgeCursor.Ok)
      {
        zaldaNia.Algorithms.Edge subEdge = edgeCursor.Edge;
        zaldaNia.Algorithms.Edge copy = GetCopyEdge(subEdge);
        weights[copy.Index] = 0.0;
        edgeCursor.Next();
      }
      zaldaNia.Algorithms.Edge[] edges = new zaldaNia.Algorithms.Edge[RebuiltGraph.N];
      double result = ShortestPaths.SingleSourceSingleSink(RebuiltGraph, superSource, superSink, true, weights, edges);
      path.AddAll(ShortestPaths.ConstructEdgePath(superSource, superSink, edges));
      return result;
    }

    /// <summary>
    /// Returns a Array containing for ever edge its weight used in the ST path algorithm
    /// </summary>
    private double[] GetWeights(zaldaNia.Algorithms.Graph auxGraph)
    {
      // Indexed by edge index, so every edge in the auxiliary graph at call time has a slot.
      double[] array = new double[auxGraph.E];
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = auxGraph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
        int weight = GetEdgeWeight(edge);
        array[edge.Index] = weight;
        edgeCursor.Next();
      }
      return array;
    }

    private void ConnectTerminals(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target)
    {
      // Every primary edge of the source adds one edge from the super source to the copy of that
      // edge's face.
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = Context.GetPrimaryEdges(source).Edges();
      zaldaNia.Algorithms.Edge edge;
      zaldaNia.Algorithms.Node faceNode;
      zaldaNia.Algorithms.Edge auxEdge;
      while (edgeCursor.Ok)
      {
        edge = edgeCursor.Edge;
        faceNode = GetCopyNode(Context.GetBlock(edge));
        auxEdge = RebuiltGraph.CreateEdge(superSource, faceNode);

        SetEdgeSide(auxEdge, SourceSideEdge);
        AddTempEdge(auxEdge);
        edgeCursor.Next();
      }
      edgeCursor = Context.GetPrimaryEdges(target).Edges();
      while (edgeCursor.Ok)
      {
        edge = edgeCursor.Edge;
        faceNode = GetCopyNode(Context.GetBlock(edge));
        auxEdge = RebuiltGraph.CreateEdge(faceNode, superSink);
        SetEdgeSide(auxEdge, TargetSideEdge);
        AddTempEdge(auxEdge);
        edgeCursor.Next();
      }
      // Climbs from the parents of both nodes up to their common parent, which is not included.
      // Each group node passed adds crossing edges for its secondary edges, forward on the source
      // side and backward on the target side.
      IIterator sourceItem = NodeGroups.GetItem(source), targetItem = NodeGroups.GetItem(target), commonParent = TreeUtil.GetCommonParent(sourceItem, targetItem);
      for (sourceItem = sourceItem.GetParentItem();sourceItem != commonParent;sourceItem = sourceItem.GetParentItem())
      {
        AddIncidentEdges(((GroupTreeNode) sourceItem).GetNode(), ForwardCopy);
      }
      for (targetItem = targetItem.GetParentItem();targetItem != commonParent;targetItem = targetItem.GetParentItem())
      {
        AddIncidentEdges(((GroupTreeNode) targetItem).GetNode(), BackwardCopy);
      }
    }

    /// <summary>
    /// To fit in a planar input graph the auxiliary graph must contain a copy of every neighbour edge
    /// and the internal connecting edges of its vertices
    /// </summary>
    public virtual void AddIncidentEdges(zaldaNia.Algorithms.Node node, int side)
    {
      // For each secondary edge of the node, its face and the face of its alternate are joined.
      // The alternate is switched to its counterpart when it starts at the node. The new edge
      // records the node as owner and the given side.
      zaldaNia.Algorithms.Edge edge, alternate;
      zaldaNia.Algorithms.Node firstFaceNode, secondFaceNode;
      Face firstFace, secondFace;
      zaldaNia.Algorithms.Edge auxEdge;

      zaldaNia.Algorithms.IEdgeCursor edgeCursor = Context.GetSecondaryEdges(node).Edges();
      while (edgeCursor.Ok)
      {
        edge = edgeCursor.Edge;
        firstFace = Context.GetBlock(edge);
        firstFaceNode = GetCopyNode(firstFace);
        alternate = Context.GetAlternate(edge);
        if (alternate.Source == node)
        {
          alternate = Context.GetCounterpart(alternate);
        }
        secondFace = Context.GetBlock(alternate);
        secondFaceNode = GetCopyNode(secondFace);
        if (side == ForwardCopy)
        {
          auxEdge = RebuiltGraph.CreateEdge(firstFaceNode, secondFaceNode);
          SetEdgeOwner(auxEdge, node);
          SetEdgeSide(auxEdge, ForwardCopy);
          AddTempEdge(auxEdge);
        }
        else
        {
          auxEdge = RebuiltGraph.CreateEdge(secondFaceNode, firstFaceNode);
          SetEdgeOwner(auxEdge, node);
          SetEdgeSide(auxEdge, BackwardCopy);
          AddTempEdge(auxEdge);
        }
        edgeCursor.Next();
      }
    }

    private void RemoveTempEdges()
    {
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = tempEdges.Edges();
      while (edgeCursor.Ok)
      {
        // Contains guards against edges that are no longer in the graph, such as ones whose node
        // SplitNode has removed.
        if (RebuiltGraph.Contains(edgeCursor.Edge))
        {
          RebuiltGraph.RemoveEdge(edgeCursor.Edge);
        }
        edgeCursor.Next();
      }
      tempEdges.Clear();
    }

    private void AddTempEdge(zaldaNia.Algorithms.Edge edge)
    {
      tempEdges.Add(edge);
    }

    /// <summary>
    /// Takes out the face node and the copies of its edges in both directions. It then adds a node
    /// per part, linked to that part, and connects each part to the face across each of its edges
    /// with a forward and a backward copy.
    /// </summary>
    public virtual void SplitNode(Face face, Face[] parts)
    {
      zaldaNia.Algorithms.Node faceNode = GetCopyNode(face);
      bool[] flagArray;
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = face.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
        zaldaNia.Algorithms.Edge counterpart = Context.GetCounterpart(edge);
        zaldaNia.Algorithms.Edge copy = GetCopyEdge(edge);
        zaldaNia.Algorithms.Edge counterpartCopy = GetCopyEdge(counterpart);
        if (RebuiltGraph.Contains(copy))
        {
          RebuiltGraph.RemoveEdge(copy);
        }
        if (RebuiltGraph.Contains(counterpartCopy))
        {
          RebuiltGraph.RemoveEdge(counterpartCopy);
        }
        edgeCursor.Next();
      }
      RebuiltGraph.RemoveNode(faceNode);
      for (int i = 0; i < parts.Length; i++)
      {
        Face part = parts[i];
        zaldaNia.Algorithms.Node partNode = RebuiltGraph.CreateNode();
        LinkBlockNode(part, partNode);
      }
      // Sized by the context graph's edges. An edge and its counterpart are both flagged, so a
      // pair gets copies only once, even when both sides belong to parts of this split.
      flagArray = new bool[Graph.E];
      for (int i = 0; i < parts.Length; i++)
      {
        Face part = parts[i];
        zaldaNia.Algorithms.Node partNode = GetCopyNode(part);
        zaldaNia.Algorithms.IEdgeCursor partCursor = part.GetEdgeCursor();
        while (partCursor.Ok)
        {
          zaldaNia.Algorithms.Edge edge = partCursor.Edge;
          zaldaNia.Algorithms.Edge counterpart = Context.GetCounterpart(edge);
          Face neighbourFace = Context.GetBlock(counterpart);
          zaldaNia.Algorithms.Node neighbourNode = GetCopyNode(neighbourFace);
          if (!flagArray[edge.Index])
          {
            zaldaNia.Algorithms.Edge forward = RebuiltGraph.CreateEdge(partNode, neighbourNode);
            LinkEdges(edge, forward);
            flagArray[edge.Index] = true;
            zaldaNia.Algorithms.Edge backward = RebuiltGraph.CreateEdge(neighbourNode, partNode);
            LinkEdges(counterpart, backward);
            flagArray[counterpart.Index] = true;
          }
          partCursor.Next();
        }
      }
    }

    public virtual void SetEdgeSide(zaldaNia.Algorithms.Edge edge, int side)
    {
      (GetEdgeData(edge)).Side = side;
    }

    public virtual int GetEdgeSide(zaldaNia.Algorithms.Edge edge)
    {
      // Copies of context edges always report ContractedEdge, whatever side value is stored for
      // them.
      if (GetOriginalEdge(edge) != null)
      {
        return ContractedEdge;
      }
      return (GetEdgeData(edge)).Side;
    }

    public virtual void SetEdgeOwner(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.Node owner)
    {
      (GetEdgeData(edge)).Owner = owner;
    }

    public virtual zaldaNia.Algorithms.Node GetEdgeOwner(zaldaNia.Algorithms.Edge edge)
    {
      return (GetEdgeData(edge)).Owner;
    }

    public virtual zaldaNia.Algorithms.Edge GetMirrorEdge(zaldaNia.Algorithms.Edge edge)
    {
      return GetOriginalEdge(edge);
    }

    /// <summary>
    /// Data is created on first access. A fresh entry has side 0, equal to SourceSideEdge, and a
    /// null owner.
    /// </summary>
    private EdgeData GetEdgeData(zaldaNia.Algorithms.Edge edge)
    {
      EdgeData data = (EdgeData) edgeDataMap.Get(edge);
      if (data == null)
      {
        data = CreateEdgeData();
        edgeDataMap.Set(edge, data);
      }
      return data;
    }

    private EdgeData CreateEdgeData()
    {
      return new EdgeData();
    }

    private class EdgeData
    {
      internal int Side;
      internal zaldaNia.Algorithms.Node Owner;
    }
}
