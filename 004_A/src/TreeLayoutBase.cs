/*
 * Holds the settings for finding tree- and chain-shaped subgraphs in an orthogonal layout, plus
 * the static helpers that find and shape them. PrepareTrees reads edge directedness, turns
 * negatively directed edges around for the tree tests, and either reports the whole graph as one
 * tree or gathers node groups. In both cases it restores the original edge directions before
 * returning, and CollectTrees then checks each group for chain shape. SelectOutEdgeForOrientation
 * picks the out-edge at a node after which a tree can attach in the shape graph, bending edges
 * when needed to free a side. Orientation codes 0 to 3 map to Down, Right, Up and Left, and 4
 * means no orientation.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;

abstract class TreeLayoutBase
{
  /// <summary>
  /// Starts as true. SelectOutEdge passes it as the reshape flag, so by default edges are bent to
  /// free a side rather than only picking a neighbouring edge.
  /// </summary>
  private bool chainEdgesEnabled = true;
  private bool edgesReversed;
  /// <summary>
  /// RestoreHiddenElements only checks this list for being non-empty; the unhiding itself goes
  /// through the graph hider.
  /// </summary>
  private IList<object> hiddenElements;
  private LayoutGraphHider graphHider;
  /// <summary>
  /// Stored as sbyte and cast to and from TreeLayoutStyle in the property.
  /// </summary>
  private sbyte treeStyle;
  /// <summary>
  /// Uses codes 0 Down, 1 Right, 2 Up, 3 Left, or 4 for no orientation, as read by
  /// SelectOutEdgeForOrientation.
  /// </summary>
  private sbyte treeOrientation;
  /// <summary>
  /// CollectTrees and CollectDirectedTrees drop node groups smaller than this; in
  /// CollectDirectedTrees the root counts toward the size.
  /// </summary>
  private int minimumGroupSize;
  private sbyte chainStyle;
  /// <summary>
  /// IsChainCandidate rejects any node cursor whose size is below this value.
  /// </summary>
  private int minimumNodeCount;
  private bool keepEdgeDirections;
  private IEdgeMap edgeWeights;
  private EdgeLayoutDescriptor defaultEdgeLayout;
  private bool isMirrored;
  internal static readonly object TestDataProviderKey = "AbstractTreeTool_YTF_TEST_DPKEY";

  internal TreeLayoutBase()
  {
  }

  internal virtual IList<object> GetHiddenElements()
  {
    return hiddenElements;
  }

  internal virtual void SetHiddenElements(IList<object> elements)
  {
    hiddenElements = elements;
  }

  internal virtual LayoutGraphHider GetGraphHider()
  {
    return graphHider;
  }

  internal virtual void SetGraphHider(LayoutGraphHider hider)
  {
    graphHider = hider;
  }

  public virtual IEdgeMap EdgeWeights
  {
    get { return edgeWeights; }
    set { edgeWeights = value; }
  }

  public virtual EdgeLayoutDescriptor DefaultEdgeLayout
  {
    get { return defaultEdgeLayout; }
    set { defaultEdgeLayout = value; }
  }

  public abstract bool CanLayout(LayoutGraph graph);

  public abstract void PrepareLayout(LayoutGraph graph);

  public abstract bool IsTreeShape(LayoutGraph graph);

  public abstract void ApplyLayout(LayoutGraph graph, OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding);

  public abstract void PrepareEdges(LayoutGraph graph, OrthogonalShapeGraph shapeGraph);

  public abstract ICollection<object> LayoutItems { get; }

  public abstract void ResetGraph(LayoutGraph graph);

  public virtual TreeLayoutStyle TreeStyle
  {
    get { return (TreeLayoutStyle) treeStyle; }
    set { treeStyle = (sbyte) value; }
  }

  public virtual sbyte TreeOrientation
  {
    get { return treeOrientation; }
    set { treeOrientation = value; }
  }

  public virtual int MinimumGroupSize
  {
    get { return minimumGroupSize; }
    set { minimumGroupSize = value; }
  }

  public virtual ChainLayoutStyle ChainStyle
  {
    get { return (ChainLayoutStyle) chainStyle; }
    set { chainStyle = (sbyte) value; }
  }

  public virtual int MinimumNodeCount
  {
    get { return minimumNodeCount; }
    set { minimumNodeCount = value; }
  }

  public virtual bool EdgesReversed
  {
    get { return edgesReversed; }
    set { edgesReversed = value; }
  }

  public virtual bool ChainEdgesEnabled
  {
    get { return chainEdgesEnabled; }
    set { chainEdgesEnabled = value; }
  }

  public virtual bool KeepEdgeDirections
  {
    get { return keepEdgeDirections; }
    set { keepEdgeDirections = value; }
  }

  public virtual bool IsMirrored
  {
    get { return isMirrored; }
    set { isMirrored = value; }
  }

  /// <summary>
  /// Calls UnhideAll on the hider only when the list is non-null and non-empty, so a hider must
  /// have been set whenever elements were recorded.
  /// </summary>
  public virtual void RestoreHiddenElements()
  {
    if (hiddenElements != null && !CollectionExtensions.IsEmptyCollection<object>(hiddenElements))
    {
      GetGraphHider().UnhideAll();
    }
  }

  /// <summary>
  /// A descriptor stored for the edge takes priority. A null provider or a null entry falls back to
  /// DefaultEdgeLayout, which may itself be null.
  /// </summary>
  internal virtual EdgeLayoutDescriptor GetEdgeLayout(IDataProvider provider, Edge edge)
  {
    if (provider != null)
    {
      EdgeLayoutDescriptor edgeLayoutDescriptor = (EdgeLayoutDescriptor) provider.Get(edge);
      if (edgeLayoutDescriptor != null)
      {
        return edgeLayoutDescriptor;
      }
    }
    return defaultEdgeLayout;
  }

  /// <summary>
  /// Uses this instance's TreeOrientation, and ChainEdgesEnabled as the flag that allows reshaping
  /// edges.
  /// </summary>
  internal virtual Edge SelectOutEdge(Node node, OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding, OrthogonalDirection[] directionResult, bool[] fixedResult)
  {
    return SelectOutEdgeForOrientation(node, shapeGraph, embedding, directionResult, fixedResult, TreeOrientation, ChainEdgesEnabled);
  }

  /// <summary>
  /// The result comes back through one-element arrays. directionResult[0] gets the side chosen for
  /// the tree, and fixedResult[0] is false only when the edge came from FindEdgeAfterDirection.
  /// With no outer face or no out-edges, null is returned, with fixed true and the orientation's
  /// direction (default when the orientation is 4).
  /// </summary>
  internal static Edge SelectOutEdgeForOrientation(Node node, OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding, OrthogonalDirection[] directionResult, bool[] fixedResult, sbyte orientation, bool reshapeEdges)
  {
    Edge selected = null;
    // Counts the out-edges per direction code for the four sides. Used to pick the least-used side
    // when there is no orientation.
    int[] directionCounts = new int[4];
    bool hasOrientation = orientation != 4;
    OrthogonalDirection direction = hasOrientation ? DirectionFromOrientation(orientation) : default(OrthogonalDirection);
    if (embedding.OuterFace() != null && node.OutDegree != 0)
    {
      IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
      while (outEdgeCursor.Ok)
      {
        Edge edge = outEdgeCursor.Edge;
        // An angle above 1 leaves room after the edge. An angle of 4 counts as matching any
        // orientation; the loop below tests the angle-1 directions reached by turning the edge's
        // direction counterclockwise one quarter at a time.
        int angle = shapeGraph.GetEdgeAngle(edge);
        OrthogonalDirection edgeDirection = shapeGraph.GetEdgeDirectionSymbol(edge);
        directionCounts[edgeDirection.GetCode()]++;
        // Without an orientation, the first out-edge with any spare angle is taken as is.
        if (angle > 1)
        {
          if (!hasOrientation)
          {
            selected = edge;
            break;
          }
          if (!direction.IsSameDirection(edgeDirection))
          {
            bool matches = false;
            if (angle == 4)
            {
              matches = true;
            }
            else
            {
              // For example, an angle of 3 tests rotations by one and two quarter turns against
              // the direction that the orientation code requires.
              for (int i = 0; i < angle - 1; i++)
              {
                OrthogonalDirection rotated = edgeDirection.RotateCounterclockwiseBy(i + 1);
                if ((orientation == 0 && OrthogonalDirection.Down.IsSameDirection(rotated)) || (orientation == 2 && OrthogonalDirection.Up.IsSameDirection(rotated)) || (orientation == 1 && OrthogonalDirection.Right.IsSameDirection(rotated)) || (orientation == 3 && OrthogonalDirection.Left.IsSameDirection(rotated)))
                {
                  matches = true;
                  break;
                }
              }
            }
            if (matches)
            {
              selected = edge;
              break;
            }
          }
        }
        outEdgeCursor.Next();
      }
      // No out-edge had spare angle facing the wanted side, so either edges are bent to make room
      // (the choice is fixed) or the edge after the matching run is picked (the choice is not
      // fixed).
      if (selected == null)
      {
        if (hasOrientation)
        {
          if (reshapeEdges)
          {
            selected = ReshapeEdgesTowards(node, direction, shapeGraph, embedding);
            fixedResult[0] = true;
          }
          else
          {
            selected = FindEdgeAfterDirection(shapeGraph, direction, node.FirstOutEdge);
            fixedResult[0] = false;
          }
          directionResult[0] = direction;
          return selected;
        }
        // IndexOfMinimum keeps the lowest code on ties. For example, counts {2,0,1,0} give code 1.
        OrthogonalDirection leastUsed = OrthogonalDirection.FromCode(IndexOfMinimum(directionCounts));
        if (reshapeEdges)
        {
          selected = ReshapeEdgesTowards(node, leastUsed, shapeGraph, embedding);
          fixedResult[0] = true;
        }
        else
        {
          selected = FindEdgeAfterDirection(shapeGraph, leastUsed, node.FirstOutEdge);
          fixedResult[0] = false;
        }
        directionResult[0] = leastUsed;
        return selected;
      }
      fixedResult[0] = true;
      // Without an orientation, the reported side is the selected edge's direction turned one
      // quarter counterclockwise, the first spare side after it.
      directionResult[0] = hasOrientation ? direction : shapeGraph.GetEdgeDirectionSymbol(selected).RotateCounterclockwise();
      return selected;
    }
    fixedResult[0] = true;
    directionResult[0] = direction;
    return null;
  }

  /// <summary>
  /// Walks the node's out-edges from firstEdge and returns the first edge that follows a run of
  /// edges pointing in direction. A node with a single out-edge returns firstEdge at once. For
  /// example, with direction Down and edges Down, Left, Down, the Left edge is returned.
  /// </summary>
  private static Edge FindEdgeAfterDirection(OrthogonalShapeGraph shapeGraph, OrthogonalDirection direction, Edge firstEdge)
  {
    if (firstEdge.Source.OutDegree == 1)
    {
      return firstEdge;
    }
    PlanarEmbedding embedding = shapeGraph.GetBaseGraph();
    Edge edge = null;
    bool seen = direction.IsSameDirection(shapeGraph.GetEdgeDirectionSymbol(firstEdge));
    Edge nextOutEdge = firstEdge.NextOutEdge;
    while (!ReferenceEquals(nextOutEdge, firstEdge))
    {
      OrthogonalDirection edgeDirection = shapeGraph.GetEdgeDirectionSymbol(nextOutEdge);
      if (seen && !direction.IsSameDirection(edgeDirection))
      {
        return nextOutEdge;
      }
      if (direction.IsSameDirection(edgeDirection))
      {
        seen = true;
      }
      nextOutEdge = embedding.GetNextEdgeAroundNode(nextOutEdge);
    }
    // The walk ended back at firstEdge without such a change. If firstEdge's symbol is the
    // direction object itself, the first out-edge with a full angle of 4 is searched for, which
    // can yield null; otherwise firstEdge is used.
    if (ReferenceEquals(shapeGraph.GetEdgeDirectionSymbol(nextOutEdge), direction))
    {
      for (Edge candidate = firstEdge; candidate != null; candidate = candidate.NextOutEdge)
      {
        if (shapeGraph.GetEdgeAngle(candidate) == 4)
        {
          edge = candidate;
          break;
        }
      }
    }
    else
    {
      edge = firstEdge;
    }
    return edge;
  }

  /// <summary>
  /// Bends the out-edges that point in direction so that one side becomes free, and returns the
  /// edge after which the freed side lies. If some out-edge points elsewhere, only the edges
  /// pointing in direction are collected, going around the node after it. Otherwise every out-edge
  /// is collected.
  /// </summary>
  private static Edge ReshapeEdgesTowards(Node node, OrthogonalDirection direction, OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding)
  {
    Edge otherEdge = null;
    IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
    while (outEdgeCursor.Ok)
    {
      Edge edge = outEdgeCursor.Edge;
      if (!shapeGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(direction))
      {
        otherEdge = edge;
        break;
      }
      outEdgeCursor.Next();
    }
    Edge result = null;
    EdgeList edgeList = new EdgeList();
    IEdgeCursor edgeCursor;
    Edge current;
    if (otherEdge == null)
    {
      edgeCursor = node.GetOutEdgeCursor(null);
      while (edgeCursor.Ok)
      {
        edgeList.Add(edgeCursor.Edge);
        edgeCursor.Next();
      }
    }
    else
    {
      for (current = embedding.GetNextEdgeAroundNode(otherEdge); current != otherEdge; current = embedding.GetNextEdgeAroundNode(current))
      {
        if (shapeGraph.GetEdgeDirectionSymbol(current).IsSameDirection(direction))
        {
          edgeList.Add(current);
        }
      }
      // The starting result is the edge that follows the last collected edge around the node; it
      // gives up angle when a collected edge takes it over.
      result = embedding.GetNextEdgeAroundNode(edgeList.LastEdge());
    }
    bool turned = false;
    IEdgeCursor listCursor = edgeList.Edges();
    while (listCursor.Ok)
    {
      Edge edge = listCursor.Edge;
      string shape = shapeGraph.GetEdgeShape(edge);
      // A single-symbol shape is a straight edge. It gets a two-symbol shape chosen per direction,
      // and its angle becomes 1. The previous result loses one quarter of angle, and this edge
      // becomes the new result.
      if (shape.Length == 1)
      {
        if (OrthogonalDirection.Up.IsSameDirection(direction))
        {
          shapeGraph.SetEdgeShape(edge, ">^");
        }
        else if (OrthogonalDirection.Right.IsSameDirection(direction))
        {
          shapeGraph.SetEdgeShape(edge, "_>");
        }
        else if (OrthogonalDirection.Down.IsSameDirection(direction))
        {
          shapeGraph.SetEdgeShape(edge, "<_");
        }
        else if (OrthogonalDirection.Left.IsSameDirection(direction))
        {
          shapeGraph.SetEdgeShape(edge, "^<");
        }
        shapeGraph.SetEdgeAngle(edge, 1);
        if (result != null)
        {
          shapeGraph.SetEdgeAngle(result, shapeGraph.GetEdgeAngle(result) - 1);
        }
        result = edge;
        turned = true;
      }
      else
      {
        if (!turned)
        {
          // Multi-segment edges are prefixed with a clockwise turn from the first edge whose
          // second symbol points clockwise from direction onward. Edges before that get a
          // counterclockwise prefix and angle 0.
          turned = OrthogonalDirection.FromSymbol(shape[1]).IsSameDirection(direction.RotateClockwise());
          if (turned)
          {
            if (result != null)
            {
              shapeGraph.SetEdgeAngle(result, shapeGraph.GetEdgeAngle(result) - 1);
            }
            result = edge;
          }
        }
        if (turned)
        {
          // After the turn, every edge except the current result gets angle 0, so the spare angle
          // stays with result.
          shapeGraph.SetEdgeShape(edge, direction.RotateClockwise().ToString() + shape);
          if (!ReferenceEquals(edge, result))
          {
            shapeGraph.SetEdgeAngle(edge, 0);
          }
        }
        else
        {
          shapeGraph.SetEdgeShape(edge, direction.RotateCounterclockwise().ToString() + shape);
          shapeGraph.SetEdgeAngle(edge, 0);
          if (result == null)
          {
            result = edge;
          }
        }
      }
      // The collected edge's shape is reversed after its prefix is set.
      shapeGraph.ReverseEdgeShape(edge);
      listCursor.Next();
    }
    return result;
  }

  /// <summary>
  /// Returns the first index holding the smallest value; the strict comparison keeps the earliest
  /// index on ties. The array must not be empty.
  /// </summary>
  private static int IndexOfMinimum(int[] values)
  {
    int minIndex = 0;
    int minValue = values[0];
    for (int i = 1; i < values.Length; i++)
    {
      if (values[i] < minValue)
      {
        minIndex = i;
        minValue = values[i];
      }
    }
    return minIndex;
  }

  /// <summary>
  /// Maps 0 to Down, 2 to Up, 1 to Right and 3 to Left. Any other code, including 4, throws, so
  /// callers must handle 4 before calling.
  /// </summary>
  internal static OrthogonalDirection DirectionFromOrientation(sbyte orientation)
  {
    if (orientation == 0)
    {
      return OrthogonalDirection.Down;
    }
    if (orientation == 2)
    {
      return OrthogonalDirection.Up;
    }
    if (orientation == 1)
    {
      return OrthogonalDirection.Right;
    }
    if (orientation != 3)
    {
      throw new System.ArgumentException("Illegal tree orientation");
    }
    return OrthogonalDirection.Left;
  }

  /// <summary>
  /// Inverse of DirectionFromOrientation; any direction other than the four sides throws.
  /// </summary>
  internal static sbyte OrientationFromDirection(OrthogonalDirection direction)
  {
    if (OrthogonalDirection.Up.IsSameDirection(direction))
    {
      return 2;
    }
    if (OrthogonalDirection.Down.IsSameDirection(direction))
    {
      return 0;
    }
    if (OrthogonalDirection.Right.IsSameDirection(direction))
    {
      return 1;
    }
    if (!OrthogonalDirection.Left.IsSameDirection(direction))
    {
      throw new System.ArgumentException("Illegal direction.");
    }
    return 3;
  }

  /// <summary>
  /// Moves edge to just after or just before reference in the node's out-edge order. Out-edges are
  /// numbered 0, 1, 2 and so on, edge is renumbered to reference ±0.5, and the list is sorted. For
  /// example, with a,b,c,d and d placed after a, d gets 0.5, giving a,d,b,c.
  /// </summary>
  internal static void OrderOutEdges(Node node, Edge edge, Edge reference, bool after)
  {
    IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
    double index = 0.0;
    IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
    while (outEdgeCursor.Ok)
    {
      edgeMap.SetDouble(outEdgeCursor.Edge, index++);
      outEdgeCursor.Next();
    }
    var referencePosition = edgeMap.GetDouble(reference);
    var position = after ? referencePosition + 0.5 : referencePosition - 0.5;
    edgeMap.SetDouble(edge, position);
    node.SortOutEdges(new EdgeWeightComparer(edgeMap));
  }

  /// <summary>
  /// Returns null when the whole graph is one tree, and EdgesReversed records this. Otherwise the
  /// tree node groups are returned. In both cases the reversals made for directedness are undone.
  /// </summary>
  internal virtual ObjectArrayList PrepareTrees(LayoutGraph graph)
  {
    // The provider may be null, in which case every edge is treated as undirected.
    IDataProvider directedness = graph.GetDataProvider(OrthogonalLayout.EdgeDirectednessDpKey);
    EdgeList reversedEdges = new EdgeList();
    // This call reverses negatively weighted edges in the graph itself. Every path below must undo
    // those reversals before returning.
    bool[] array = ClassifyDirectedness(graph, directedness, reversedEdges);
    bool allUndirected = array[0];
    bool mixed = array[1];
    bool isTree = false;
    // An all-undirected graph is tested as an unrooted tree, an all-directed one as a rooted tree
    // after the reversals. A graph with both kinds of edges is never reported as one tree here.
    if (allUndirected)
    {
      isTree = Trees.IsTree(graph);
    }
    else if (!mixed)
    {
      isTree = Trees.IsRootedTree(graph);
    }

    if (isTree)
    {
      EdgesReversed = true;
      IEdgeCursor edgeCursor = reversedEdges.Edges();
      while (edgeCursor.Ok)
      {
        graph.ReverseEdge(edgeCursor.Edge);
        edgeCursor.Next();
      }
      return null;
    }
    return CollectTrees(graph, directedness, allUndirected, mixed, reversedEdges);
  }

  /// <summary>
  /// Uniform directedness uses the Trees helpers and keeps groups of at least MinimumGroupSize
  /// nodes, while mixed directedness uses CollectDirectedTrees.
  /// </summary>
  private ObjectArrayList CollectTrees(LayoutGraph graph, IDataProvider directedness, bool allUndirected, bool mixed, EdgeList reversedEdges)
  {
    ObjectArrayList trees;
    bool allDirected = !allUndirected && !mixed;

    if (allUndirected || allDirected)
    {
      NodeList[] array = allUndirected ? Trees.GetUndirectedTreeNodes(graph) : Trees.GetTreeNodes(graph);
      trees = new ObjectArrayList(array.Length);
      for (int i = 0; i < array.Length; i++)
      {
        NodeList nodeList = array[i];
        if (nodeList.Count >= MinimumGroupSize)
        {
          trees.Add(nodeList);
        }
      }
    }
    else
    {
      trees = CollectDirectedTrees(graph, directedness, MinimumGroupSize);
    }
    // The chain test reads negative weights against the original edge direction, so the reversals
    // are undone before it runs.
    IEdgeCursor edgeCursor = reversedEdges.Edges();
    while (edgeCursor.Ok)
    {
      graph.ReverseEdge(edgeCursor.Edge);
      edgeCursor.Next();
    }
    // Each group that IsChain accepts is toggled through the collection's iterator.
    IToggleable iterator = trees.AsObjectCollection();
    while (iterator.IsEnabled())
    {
      NodeList treeNodes = (NodeList)iterator.GetValue();
      if (IsChain(treeNodes, directedness))
      {
        iterator.Toggle();
      }
    }
    return trees;
  }

  /// <summary>
  /// Peels trees from the leaves inward in two passes. The first pass follows directed edges from
  /// degree-1 nodes whose edge points into them. The second pass follows undirected edges among
  /// nodes that have no directed subtree list. Each node holding a list then becomes the root of a
  /// group if the list plus the root reaches minimumSize and the node is not already a root.
  /// </summary>
  private static ObjectArrayList CollectDirectedTrees(LayoutGraph graph, IDataProvider directedness, int minimumSize)
  {
    ObjectArrayList result = new ObjectArrayList();
    // These arrays are indexed by Node.Index, so the indices must run from 0 to NodeCount-1.
    NodeList[] directedSubtrees = new NodeList[graph.NodeCount];
    NodeList[] undirectedSubtrees = new NodeList[graph.NodeCount];
    int[] directedCounts = new int[graph.NodeCount];
    int[] undirectedCounts = new int[graph.NodeCount];
    NodeList directedQueue = new NodeList();
    NodeList undirectedQueue = new NodeList();
    HashSet undirectedVisited = new HashSet();
    INodeMap parentEdges = graph.CreateNodeMap();
    HashSet usedRoots;
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      if (node.Degree == 1)
      {
        Edge edge = node.GetEdgeCursor().Edge;
        if (!IsUndirected(edge, directedness) && edge.Target == node)
        {
          directedQueue.Add(node);
          directedSubtrees[node.Index] = new NodeList();
        }
      }
      nodeCursor.Next();
    }
    while (!directedQueue.IsEmpty())
    {
      Node leaf = directedQueue.PopNode();
      Node parent = leaf.FirstInEdge.Source;
      int index = parent.Index;
      if (directedSubtrees[index] == null)
      {
        directedSubtrees[index] = new NodeList();
      }
      NodeList subtree = directedSubtrees[index];
      subtree.Add(leaf);
      // Appends the descendants already gathered under the leaf to the parent's list.
      subtree.Splice(directedSubtrees[leaf.Index]);
      directedCounts[index]++;
      // Once Degree-1 of a node's edges lead to absorbed children, only the edge to its own parent
      // is left. For example, a degree-3 node becomes a leaf after its second child.
      if (directedCounts[index] == parent.Degree - 1)
      {
        // Peeling continues upward only through a single directed in-edge.
        if (parent.InDegree == 1 && !IsUndirected(parent.FirstInEdge, directedness))
        {
          directedQueue.AddLast(parent);
        }
      }
    }
    usedRoots = new HashSet();
    INodeCursor rootCursor = graph.GetNodeCursor();

    while (rootCursor.Ok)
    {
      Node root = rootCursor.Node;
      int rootIndex = root.Index;
      NodeList subtree = directedSubtrees[rootIndex];
      if (subtree != null)
      {
        // usedRoots keeps a node from becoming a root twice across both passes.
        if (subtree.Count + 1 >= minimumSize && !usedRoots.Contains(root))
        {
          usedRoots.TryAdd(root);
          subtree.AddFirst(root);
          result.Add(subtree);
        }
      }
      else if (root.Degree == 1)
      {
        Edge edge = root.GetEdgeCursor().Edge;
        if (IsUndirected(edge, directedness))
        {
          Node opposite = edge.Opposite(root);
          // An undirected leaf starts peeling only if its neighbour has no directed subtree list.
          if (directedSubtrees[opposite.Index] == null)
          {
            undirectedQueue.Add(root);
            undirectedSubtrees[root.Index] = new NodeList();
            undirectedVisited.TryAdd(root);
            parentEdges.Set(root, edge);
          }
        }
      }
      rootCursor.Next();
    }
    while (!undirectedQueue.IsEmpty())
    {
      Node leaf = undirectedQueue.PopNode();
      // Undirected edges give no direction to follow, so the edge toward each queued node's parent
      // is stored in parentEdges.
      Node parent = ((Edge)parentEdges.Get(leaf)).Opposite(leaf);
      int index = parent.Index;
      if (undirectedSubtrees[index] == null)
      {
        undirectedSubtrees[index] = new NodeList();
      }
      NodeList subtree = undirectedSubtrees[index];
      subtree.Add(leaf);
      subtree.Splice(undirectedSubtrees[leaf.Index]);
      undirectedCounts[index]++;
      if (undirectedCounts[index] == parent.Degree - 1)
      {
        bool hasParentEdge = false;
        IEdgeCursor edgeCursor = parent.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
          Edge edge = edgeCursor.Edge;
          Node opposite = edge.Opposite(parent);
          // The parent's own parent edge must lead through an undirected edge to a node that is
          // neither visited nor holding a directed subtree list. If several edges qualify, the
          // last one found is kept.
          if (!undirectedVisited.Contains(opposite) && directedSubtrees[opposite.Index] == null && IsUndirected(edge, directedness))
          {
            hasParentEdge = true;
            parentEdges.Set(parent, edge);
          }
          edgeCursor.Next();
        }
        if (hasParentEdge)
        {
          undirectedQueue.AddLast(parent);
          undirectedVisited.TryAdd(parent);
        }
      }
    }
    INodeCursor undirectedRootCursor = graph.GetNodeCursor();
    while (undirectedRootCursor.Ok)
    {
      Node root = undirectedRootCursor.Node;
      NodeList subtree = undirectedSubtrees[root.Index];
      if (subtree != null && subtree.Count + 1 >= minimumSize && !usedRoots.Contains(root))
      {
        usedRoots.TryAdd(root);
        subtree.AddFirst(root);
        result.Add(subtree);
      }
      undirectedRootCursor.Next();
    }
    // The node map is taken from the graph, so it is handed back here.
    graph.DisposeNodeMap(parentEdges);
    return result;
  }

  /// <summary>
  /// A weight of exactly 0 means undirected; directedness must not be null here.
  /// </summary>
  private static bool IsUndirected(Edge edge, IDataProvider directedness)
  {
    return directedness.GetDouble(edge) == 0.0;
  }

  /// <summary>
  /// Returns {allUndirected, mixed}; a null provider gives {true, false}. Negative weights reverse
  /// the edge in place and record it. For example, weights {1, 0, -1} give {false, true}, and the
  /// third edge is reversed.
  /// </summary>
  private static bool[] ClassifyDirectedness(LayoutGraph graph, IDataProvider directedness, EdgeList reversedEdges)
  {
    bool allUndirected = true;
    bool mixed = false;
    if (directedness != null)
    {
      bool hasUndirected = false;
      IEdgeCursor edgeCursor = graph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge edge = edgeCursor.Edge;
        double d = directedness.GetDouble(edge);
        if (d != 0.0)
        {
          allUndirected = false;
          if (d < 0.0)
          {
            graph.ReverseEdge(edge);
            reversedEdges.Add(edge);
          }
        }
        else
        {
          hasUndirected = true;
        }
        edgeCursor.Next();
      }
      mixed = hasUndirected && !allUndirected;
    }
    return new bool[]
    {
              allUndirected,
              mixed
    };
  }

  /// <summary>
  /// Skips the list's first node, which for groups from CollectDirectedTrees is the root added with
  /// AddFirst, and tests the rest.
  /// </summary>
  private bool IsChain(NodeList nodes, IDataProvider directedness)
  {
    INodeCursor nodeCursor = nodes.Nodes();
    nodeCursor.Next();
    return IsChainCandidate(nodeCursor, directedness);
  }

  /// <summary>
  /// Rejects everything when ChainStyle is None or the cursor is smaller than MinimumNodeCount.
  /// Without directedness, a maximum degree of 2 is enough. Otherwise the last degree-1 node found
  /// becomes the end from which the chain is walked.
  /// </summary>
  internal virtual bool IsChainCandidate(INodeCursor nodeCursor, IDataProvider directedness)
  {
    if (this.ChainStyle == ChainLayoutStyle.None)
    {
      return false;
    }
    if (nodeCursor.Size < this.MinimumNodeCount)
    {
      return false;
    }
    if (directedness == null)
    {
      return HasMaxDegreeTwo(nodeCursor);
    }
    Node end = null;
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      if (node.Degree > 2)
      {
        return false;
      }
      if (node.Degree == 1)
      {
        end = node;
      }
      nodeCursor.Next();
    }
    if (end == null)
    {
      return false;
    }
    Edge edge = end.GetEdgeCursor().Edge;
    // An undirected first edge starts a walk through degree-2 nodes that fails on any directed
    // edge and stops at the first node whose degree is not 2.
    if (directedness.GetDouble(edge) == 0.0)
    {
      Edge current = edge;
      Node previous = end;
      while (current != null)
      {
        if (directedness.GetDouble(current) != 0.0)
        {
          return false;
        }
        Node next = current.Opposite(previous);
        if (next.Degree != 2)
        {
          break;
        }
        IEdgeCursor edgeCursor = next.GetEdgeCursor();
        if (ReferenceEquals(edgeCursor.Edge, current))
        {
          edgeCursor.Next();
        }
        current = edgeCursor.Edge;
        previous = next;
      }
      return true;
    }
    return IsConsistentlyDirectedChain(end, edge, directedness);
  }

  /// <summary>
  /// outward is true when the edge leaves start in its effective direction: a positive weight with
  /// start as source, or a negative weight with start as target. Each later edge must have the same
  /// outwardness from the node it leaves, so all edges point away from start or all point toward
  /// it. Any undirected edge fails, and the walk stops at a node of degree other than 2.
  /// </summary>
  private static bool IsConsistentlyDirectedChain(Node start, Edge firstEdge, IDataProvider directedness)
  {
    double weight = directedness.GetDouble(firstEdge);
    bool outward = ((weight > 0.0 && firstEdge.Source == start) || (weight < 0.0 && firstEdge.Target == start));
    Edge edge = firstEdge;
    Node node = firstEdge.Opposite(start);
    while (node != null)
    {
      if (!ReferenceEquals(node, start) && node.Degree != 2)
      {
        break;
      }
      IEdgeCursor edgeCursor = node.GetEdgeCursor();
      if (edgeCursor.Edge == edge)
      {
        edgeCursor.Next();
      }
      Edge nextEdge = edgeCursor.Edge;
      double nextWeight = directedness.GetDouble(nextEdge);
      if (nextWeight == 0.0)
      {
        return false;
      }
      bool nextOutward = ((nextWeight > 0.0 && nextEdge.Source == node) || (nextWeight < 0.0 && nextEdge.Target == node));
      if (nextOutward != outward)
      {
        return false;
      }
      node = nextEdge.Opposite(node);
      edge = nextEdge;
    }
    return true;
  }

  private static bool HasMaxDegreeTwo(INodeCursor nodeCursor)
  {
    while (nodeCursor.Ok)
    {
      if (nodeCursor.Node.Degree > 2)
      {
        return false;
      }
      nodeCursor.Next();
    }
    return true;
  }

  /// <summary>
  /// Runs an undirected DFS from root, and TreeEdgeCollector keeps the tree edges it reports.
  /// </summary>
  internal static EdgeList GetConnectedEdges(Graph graph, Node root)
  {
    EdgeList edgeList = new EdgeList();
    new TreeEdgeCollector(edgeList) { DirectedMode = false }.Start(graph, root);
    return edgeList;
  }

  /// <summary>
  /// Gives each node group an id 1, 2 and so on (0 means no group) and gathers the out-edges whose
  /// other end carries the current id, skipping self-loops. Only out-edges are read, so an edge
  /// inside a group is taken once; result i belongs to nodeGroups[i].
  /// </summary>
  internal static ObjectArrayList GroupEdgesByComponent(Graph graph, ObjectArrayList nodeGroups)
  {
    ObjectArrayList result = new ObjectArrayList(nodeGroups.Count);
    int[] groupIds = new int[graph.NodeCount];
    int groupId = 1;

    for (int i = 0; i < nodeGroups.Count; i++)
    {
      NodeList nodeList = (NodeList)nodeGroups[i];
      EdgeList groupEdges = new EdgeList();

      INodeCursor nodes = nodeList.Nodes();
      while (nodes.Ok)
      {
        groupIds[nodes.Node.Index] = groupId;
        nodes.Next();
      }

      INodeCursor nodeCursor = nodeList.Nodes();
      while (nodeCursor.Ok)
      {
        Node node = nodeCursor.Node;
        IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
          Edge edge = outEdgeCursor.Edge;
          if (groupIds[edge.Opposite(node).Index] == groupId && !edge.SelfLoop)
          {
            groupEdges.Push(edge);
          }
          outEdgeCursor.Next();
        }
        nodeCursor.Next();
      }

      result.Add(groupEdges);
      groupId++;
    }
    return result;
  }

  /// <summary>
  /// Orders edges by their double value in the map; OrderOutEdges uses it to sort out-edges by
  /// their assigned positions.
  /// </summary>
  private sealed class EdgeWeightComparer : IComparer<object>
  {
    private readonly IEdgeMap weights;

    public EdgeWeightComparer(IEdgeMap weights)
    {
      this.weights = weights;
    }

    public int Compare(object edge1, object edge2)
    {
      return Comparers.Compare(this.weights.GetDouble(edge1), this.weights.GetDouble(edge2));
    }
  }

  private sealed class TreeEdgeCollector : Dfs
  {
    private readonly EdgeList treeEdges;


    public TreeEdgeCollector(EdgeList treeEdges)
    {
      this.treeEdges = treeEdges;
    }

    /// <summary>
    /// Keeps only tree edges whose source is the node passed in.
    /// </summary>
    protected override void PreTraverse(Edge edge, Node node, bool treeEdge)
    {
      if (treeEdge && ReferenceEquals(edge.Source, node))
      {
        this.treeEdges.Push(edge);
      }
    }
  }
}
