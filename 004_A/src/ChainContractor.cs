/*
 * Finds runs of degree-two nodes (chains) in a layout graph, hides them, and later puts them back
 * with straight or serpentine orthogonal shapes. FindChains collects the chains, rewires the last
 * outer edge of each closed chain so it joins the chain's two anchors directly, and hides the
 * chain nodes. ApplyChainLayout then takes the shape graph and planarized embedding of the reduced
 * graph, unhides each chain, writes direction shapes and angles for its edges and retraces faces.
 * Wrapped styles add auxiliary edges between rows, which are recorded so Reset can remove them.
 * FindChains must run before ApplyChainLayout, and Reset nulls the chain list so EnsureChains
 * searches again.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;

/// <summary>
/// Encapsulates functionality for orthogonally laying out sequences of degree-two nodes and chains of degree-two nodes as straight line.
/// </summary>
internal class ChainContractor
{
    /// <summary>
    /// True when FindChains found exactly one chain that covers every node of the graph; an
    /// excluded end node sets it back to false, and it switches ApplyChainLayout and
    /// AssignChainShapes to the single-chain path.
    /// </summary>
    private bool singleChain;
    /// <summary>
    /// Hider over the input graph; it first hides branch nodes while chains are searched, and after
    /// RestoreChainNodes it holds the hidden chain nodes until they are unhidden.
    /// </summary>
    private LayoutGraphHider hider;
    /// <summary>
    /// ChainInfo entries from the last FindChains call; null before the first call and after Reset,
    /// which is what EnsureChains checks.
    /// </summary>
    private IList<object> chains;
    /// <summary>
    /// Edges made by CreateAuxiliaryEdge between rows of wrapped chains, removed by Reset.
    /// </summary>
    private EdgeList auxiliaryEdges;
    /// <summary>
    /// Receives a descriptor with zero minimum segment lengths for every auxiliary edge, so it must
    /// be set before a wrapped style lays out chains.
    /// </summary>
    private IEdgeMap edgeLayoutMap;
    /// <summary>
    /// ChainLayoutStyle stored as sbyte: None disables the search, Straight suppresses turns, and
    /// WrappedWithBendsAtTurns gives turn edges three-symbol shapes plus a second auxiliary edge.
    /// </summary>
    private sbyte chainStyle;
    /// <summary>
    /// Fewest nodes the graph and each component need before chains are searched; a closed chain
    /// trimmed at a shared anchor must still keep this many.
    /// </summary>
    private int minimumNodeCount;
    private HashSet reversedEdges;
    /// <summary>
    /// Cycle style and cycleMinLength are consulted only for a closed chain whose two ends attach
    /// to the same anchor.
    /// </summary>
    private sbyte cycleStyle;
    private int cycleMinLength;
    /// <summary>
    /// Supplies RootNodes, which FindChains treats like branch nodes.
    /// </summary>
    private TreeRouter settings;
    /// <summary>
    /// Shape graph and embedding passed to ApplyChainLayout, kept for the private layout helpers it
    /// calls.
    /// </summary>
    private OrthogonalShapeGraph shapeGraph;
    private PlanarizedEmbedding embedding;
    /// <summary>
    /// Node set from SetExcludedEdges; an open chain whose first or last node is in it is not
    /// contracted.
    /// </summary>
    private IObjectSet excludedNodes;

    public ChainContractor(ChainLayoutStyle chainLayoutStyle, int minNodeCount)
    {
      // The style is kept as an sbyte and compared against casts of ChainLayoutStyle values.
      chainStyle = (sbyte) chainLayoutStyle;
      minimumNodeCount = minNodeCount;
    }

    public virtual TreeRouter Settings
    {
      get
      {
        return settings;
      }
      set
      {
        settings = value;
      }
    }

    /// <summary>
    /// Sets the layout style used for all cycles of the input graph.
    /// </summary>
    public virtual CycleLayoutStyle CycleLayoutStyle
    {
      set
      {
        cycleStyle = (sbyte) value;
      }
    }

    /// <summary>
    /// Sets the minimum number of nodes a cycle needs to contain to be handled as a cycle.
    /// </summary>
    public virtual int CycleMinLength
    {
      set
      {
        cycleMinLength = value;
      }
    }

    internal virtual IList<object> GetChains()
    {
      return chains;
    }

    public virtual IEdgeMap EdgeLayoutMap
    {
      set
      {
        edgeLayoutMap = value;
      }
    }

    internal virtual void SetExcludedEdges(IObjectSet excluded)
    {
      // The set is matched against chain end nodes in FindChains.
      excludedNodes = excluded;
    }

    internal virtual IObjectSet GetExcludedEdges()
    {
      return excludedNodes;
    }

    /// <summary>
    /// Collects the endNode of each chain, which is the attached end popped off an open chain.
    /// Closed chains and the single chain never set endNode, so their entries are null.
    /// </summary>
    internal virtual ICollection<object> GetChainNodes()
    {
      // A null or empty chain list yields the shared empty list.
      if (chains != null && !CollectionExtensions.IsEmptyCollection(chains))
      {
        ObjectArrayList objectList = new ObjectArrayList();
        IToggleable iterator = CollectionExtensions.AsIterator(chains);
        while (iterator.IsEnabled())
          objectList.Add(((ChainInfo) iterator.GetValue()).endNode);
        return objectList;
      }
      return ListUtilities.EmptyList;
    }

    /// <summary>
    /// Returns whether the given <paramref name="edge" /> is part of a chain with reversed direction.
    /// </summary>
    /// <param name="edge">The edge to check.</param>
    /// <returns>true iff the edge is part of an oppositely directed chain.</returns>
    public virtual bool IsReversedChainEdge(Edge edge)
    {
      // Before the first closed chain is recorded the set is null, so every edge reports false.
      if (reversedEdges != null)
        return reversedEdges.Contains(edge);
      return false;
    }

    /// <summary>Analyzes the input graph and collects all chains therein.</summary>
    /// <param name="graph">The graph to analyze.</param>
    public virtual void FindChains(LayoutGraph graph)
    {
      // The list is replaced on every call, so earlier chains are dropped even when the style or
      // node count makes the method return early.
      chains = new ObjectArrayList();
      if (chainStyle == (sbyte) ChainLayoutStyle.None)
        return;
      int minCount = minimumNodeCount;
      if (graph.NodeCount < minCount) {
        return;
      }
      // Root nodes from the settings count as branch nodes, so no chain runs through them.
      IObjectSet blockedNodes = Settings != null ? Settings.RootNodes : null;
      hider = new LayoutGraphHider(graph);
      IDataProvider directedness = graph.GetDataProvider(OrthogonalLayout.EdgeDirectednessDpKey);
      int nodeCount = graph.NodeCount;
      NodeList branchNodes = new NodeList();
      INodeCursor nodeCursor = graph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        Node node = nodeCursor.Node;
        // Degree is taken in the full graph. Hiding these nodes leaves only paths, cycles and lone
        // nodes, all of degree at most two.
        if (node.Degree > 2 || blockedNodes != null && blockedNodes.Contains(node))
          branchNodes.Add(node);
        nodeCursor.Next();
      }
      hider.Hide(branchNodes);
      // With directedness data, a degree-two node is split by hiding its second edge when exactly
      // one of its edges is directed, or when both are directed but are not one in-edge and one
      // out-edge. A chain then neither mixes directed and undirected edges nor changes flow
      // direction. Any nonzero value counts as directed.
      if (directedness != null)
      {
        INodeCursor degreeTwoCursor = graph.GetNodeCursor();
        while (degreeTwoCursor.Ok)
        {
          Node node = degreeTwoCursor.Node;
          if (node.Degree == 2)
          {
            IEdgeCursor edgeCursor = node.GetEdgeCursor();
            Edge firstEdge = edgeCursor.Edge;
            bool firstDirected = !(directedness.GetDouble(firstEdge) == 0.0);
            edgeCursor.Next();
            Edge secondEdge = edgeCursor.Edge;
            bool secondDirected = !(directedness.GetDouble(secondEdge) == 0.0);
            if (firstDirected != secondDirected || (firstDirected && (node.OutDegree != 1 || node.InDegree != 1)))
              hider.Hide(secondEdge);
          }
          degreeTwoCursor.Next();
        }
      }
      // endMarks flags the ends of found chains; later an anchor carrying this flag makes a chain
      // be rejected.
      INodeMap endMarks = graph.CreateNodeMap();
      foreach (NodeList component in GraphConnectivity.ConnectedComponents(graph))
      {
        // Each reduced component is a path, a cycle or a lone node. Only a path has two degree-one
        // ends, so cycles and lone nodes are skipped even when they are large enough.
        if (component.Count >= minCount)
        {
          Node first = null;
          Node last = null;
          INodeCursor componentCursor = component.Nodes();
          // The scan stops at the second degree-one node, which is the other end of the path.
          while (componentCursor.Ok && last == null)
          {
            Node node = componentCursor.Node;
            if (node.Degree == 1)
            {
              if (first != null)
                last = node;
              else
                first = node;
            }
            componentCursor.Next();
          }
          if (first != null && last != null)
          {
            endMarks.SetBool(first, true);
            endMarks.SetBool(last, true);
            NodeList chainNodes = new NodeList();
            EdgeList chainEdges = new EdgeList();
            chainNodes.Add(first);
            Node current = first;
            Edge edge = first.GetEdgeCursor().Edge;
            // Walks from first to the other end, so chainEdges[i] joins chainNodes[i] and
            // chainNodes[i+1]. The walk stops at the first node whose reduced degree is not two,
            // which in a path is the last node.
            while (edge != null)
            {
              chainEdges.Add(edge);
              Node next = edge.Opposite(current);
              chainNodes.Add(next);
              current = next;
              if (next.Degree == 2)
              {
                IEdgeCursor edgeCursor = next.GetEdgeCursor();
                Edge nextEdge = null;
                while (nextEdge == null && edgeCursor.Ok)
                {
                  if (edge != edgeCursor.Edge)
                    nextEdge = edgeCursor.Edge;
                  else
                    edgeCursor.Next();
                }
                if (nextEdge == null)
                  continue;
                edge = nextEdge;
              }
              else
                edge = null;
            }
            chains.Add(new ChainInfo(chainNodes, chainEdges));
          }
        }
      }
      // From here degrees are taken in the full graph again: an end with degree one is a real
      // leaf, and any other end is attached to the rest of the graph.
      hider.UnhideAll();
      // For example, a graph that is itself one simple path yields a single chain holding every
      // node.
      singleChain = chains.Count == 1 && ((ChainInfo) chains[0]).chainNodes.Count == nodeCount;
      {
        IToggleable iterator = CollectionExtensions.AsIterator(chains);
        while (iterator.IsEnabled())
        {
          ChainInfo chain = (ChainInfo) iterator.GetValue();
          NodeList chainNodes = chain.chainNodes;
          Node first = chainNodes.FirstNode();
          Node last = chainNodes.LastNode();
          EdgeList chainEdges = chain.chainEdges;
          // Neither end is a leaf, so the chain joins two nodes of the rest of the graph and is
          // treated as closed, with its outer edges leading to the anchors.
          if (first.Degree != 1 && last.Degree != 1)
          {
            chain.isClosed = true;
            Edge firstOuter = GetOtherEdge(first, chainEdges.FirstEdge());
            Node firstAnchor = firstOuter.Opposite(first);
            Edge lastOuter = GetOtherEdge(last, chainEdges.LastEdge());
            Node lastAnchor = lastOuter.Opposite(last);
            Node firstEnd = first;
            Node lastEnd = last;
            // Both ends hang off the same anchor, forming a cycle through it. If cycles get no
            // layout of their own or this one is shorter than cycleMinLength, and at least
            // minCount nodes remain without both ends, the outermost chain nodes become the
            // anchors and the first and last chain edges become the outer edges. For example, a
            // 7-node chain with minCount 5 keeps its middle 5 nodes. Otherwise the chain is given
            // up.
            if (firstAnchor == lastAnchor)
            {
              endMarks.SetBool(first, false);
              endMarks.SetBool(last, false);
              if ((cycleStyle == (sbyte) CycleLayoutStyle.None || chainNodes.Count < cycleMinLength) && chainNodes.Count - 2 >= minCount)
              {
                firstAnchor = chainNodes.PopNode();
                firstEnd = chainNodes.FirstNode();
                lastAnchor = (Node) chainNodes.PopLast();
                lastEnd = chainNodes.LastNode();
                endMarks.SetBool(firstEnd, true);
                endMarks.SetBool(lastEnd, true);
                firstOuter = (Edge) chainEdges.Pop();
                lastOuter = (Edge) chainEdges.PopLast();
              }
              else
              {
                iterator.Toggle();
                continue;
              }
            }
            // A closed chain is accepted only if neither anchor is another chain's end. Its last
            // outer edge is rewired from firstAnchor to lastAnchor, so the anchors stay connected
            // while the chain nodes are hidden. isReversed records whether that edge originally
            // pointed from lastAnchor into the chain.
            if (!endMarks.GetBool(firstAnchor) && !endMarks.GetBool(lastAnchor))
            {
              chain.firstEdge = firstOuter;
              chain.lastEdge = lastOuter;
              chain.isReversed = lastOuter.Source == lastAnchor;
              if (reversedEdges == null)
                reversedEdges = new HashSet();
              reversedEdges.TryAdd(chain.lastEdge);
              graph.ChangeEdge(chain.lastEdge, firstAnchor, lastAnchor);
              continue;
            }
            // Rejected: the end marks are cleared so other chains may still anchor at these nodes,
            // and the iterator is toggled.
            endMarks.SetBool(firstEnd, false);
            endMarks.SetBool(lastEnd, false);
            iterator.Toggle();
            continue;
          }
          chain.isClosed = false;
          // An open chain that touches an excluded node is dropped, and the graph no longer counts
          // as one chain.
          if (excludedNodes != null && (excludedNodes.Contains(first) || excludedNodes.Contains(last)))
          {
            endMarks.SetBool(first, false);
            endMarks.SetBool(last, false);
            iterator.Toggle();
            this.singleChain = false;
            continue;
          }
          // In the single chain the first node is popped and becomes startNode, the point the
          // whole layout grows from.
          if (singleChain)
            chain.startNode = chainNodes.PopNode();
          else
          {
            // The chain is oriented so its attached end comes first, reversing both lists if the
            // first node is a leaf. That attached node is popped into endNode and stays visible,
            // and startNode becomes its neighbour outside the chain.
            if (first.Degree == 1)
            {
              chainNodes.Reverse();
              chainEdges.Reverse();
            }
            chain.endNode = chainNodes.PopNode();
            Edge outerEdge = GetOtherEdge(chain.endNode, chainEdges.FirstEdge());
            chain.startNode = outerEdge.Opposite(chain.endNode);
            // Rejects the chain when that neighbour is itself a chain end, so two chains never
            // hang off each other.
            if (endMarks.GetBool(chain.startNode))
            {
              endMarks.SetBool(first, false);
              endMarks.SetBool(last, false);
              iterator.Toggle();
              continue;
            }
          }
          // Walks the edges in layout direction and marks each edge whose source is not the node
          // being left. AssignChainShapes then writes shapes on the dual of such edges, so each
          // shape follows the walk.
          Node source = singleChain ? chain.startNode : chain.endNode;
          IEdgeCursor chainEdgeCursor = chainEdges.Edges();
          while (chainEdgeCursor.Ok)
          {
            Edge edge = chainEdgeCursor.Edge;
            if (edge.Source != source)
              chain.AddExcludedEdge(edge);
            source = edge.Opposite(source);
            chainEdgeCursor.Next();
          }
        }
        graph.DisposeNodeMap(endMarks);
        // Re-hides the nodes of every listed chain; the popped endNode or startNode stays visible.
        RestoreChainNodes();
      }
    }

    /// <summary>
    /// Returns the first edge at node other than chainEdge. Callers pass chain ends of degree two,
    /// where exactly one such edge exists; if there is none, this throws.
    /// </summary>
    private static Edge GetOtherEdge(Node node, Edge chainEdge)
    {
      IEdgeCursor edgeCursor = node.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge edge = edgeCursor.Edge;
        if (edge != chainEdge)
          return edge;
        edgeCursor.Next();
      }
      throw new InvalidOperationException("Did not find non-chain edge!");
    }

    /// <summary>
    /// Unhides everything the hider holds, then hides the nodes of every chain again. For closed
    /// chains the rewired edge keeps the anchors connected.
    /// </summary>
    public virtual void RestoreChainNodes()
    {
      if (chains != null && !CollectionExtensions.IsEmptyCollection(chains))
      {
        hider.UnhideAll();
        IToggleable iterator = CollectionExtensions.AsIterator(chains);
        while (iterator.IsEnabled())
        {
          INodeCursor nodeCursor = ((ChainInfo) iterator.GetValue()).chainNodes.Nodes();
          while (nodeCursor.Ok)
          {
            hider.Hide(nodeCursor.Node);
            nodeCursor.Next();
          }
        }
      }
    }

    public virtual void UnhideChains()
    {
      if (chains != null && !CollectionExtensions.IsEmptyCollection(chains))
        hider.UnhideAll();
    }

    internal virtual void EnsureChains(LayoutGraph graph)
    {
      // Searches only while chains is null, meaning before the first search or after Reset; an
      // empty list from an earlier search is kept.
      if (chains != null)
        return;
      FindChains(graph);
    }

    internal virtual void ApplyChainLayout(OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding)
    {
      if (chains == null || CollectionExtensions.IsEmptyCollection(chains)) {
        return;
      }
      this.shapeGraph = shapeGraph;
      this.embedding = embedding;
      // For the single chain nothing else is in the reduced graph. The chain is therefore shaped
      // from startNode heading Down with no entry edge, and the face of its first edge becomes the
      // outer face.
      if (singleChain)
      {
        ChainInfo chain = (ChainInfo) chains[0];
        Node startNode = chain.startNode;
        UnhideChains();
        this.AssignChainShapes(chain, null, OrthogonalDirection.Down);
        shapeGraph.AssignAngles(startNode);
        INodeCursor nodeCursor = chain.chainNodes.Nodes();
        while (nodeCursor.Ok)
        {
          shapeGraph.AssignAngles(nodeCursor.Node);
          nodeCursor.Next();
        }
        embedding.TraceFaces();
        embedding.OuterFace(embedding.GetFace(chain.chainEdges.FirstEdge()));
      }
      else
      {
        IToggleable iterator = CollectionExtensions.AsIterator(chains);
        while (iterator.IsEnabled())
        {
          ChainInfo chain = (ChainInfo) iterator.GetValue();
          // The outer-face cursor is taken before the chain changes the graph. After faces are
          // retraced, edges with an endpoint no longer in a graph are skipped, and the outer face
          // is set from the first remaining edge.
          IEdgeCursor outerEdges = shapeGraph.GetOuterFace().GetEdgeCursor();
          if (chain.isClosed)
            this.LayoutClosedChain(chain);
          else
            this.LayoutOpenChain(chain);
          embedding.TraceFaces();
          while (outerEdges.Edge.Source.Graph == null || outerEdges.Edge.Target.Graph == null)
            outerEdges.Next();
          embedding.OuterFace(embedding.GetFace(outerEdges.Edge));
        }
      }
    }

    /// <summary>
    /// Puts a closed chain back in place of its rewired closing edge. The edge's shape sets the
    /// chain's direction, the chain is shaped along it with serpentine turns unless the style is
    /// straight, and the closing edge is moved to join the chain's last node to the far anchor.
    /// </summary>
    private void LayoutClosedChain(ChainInfo chain)
    {
      Graph graph = shapeGraph.GetGraph();
      Edge edge = chain.lastEdge;
      Edge dualEdge = shapeGraph.GetDualEdge(edge);
      EdgeList segments = null;
      // A closing edge that is no longer in the graph has been split into segments by the
      // embedding, so its first segment and that segment's dual are used instead.
      if (edge.Graph == null)
      {
        segments = new EdgeList(embedding.GetSegments(edge));
        edge = segments.FirstEdge();
        dualEdge = shapeGraph.GetDualEdge(edge);
        // When the first segment ends at a bend node, consecutive segments across bend nodes are
        // merged. Their shapes are concatenated and the bend nodes are collected for removal,
        // until a segment ends at a non-bend node, mergedTarget.
        if (shapeGraph.IsBend(edge.Target))
        {
          Edge segment = segments.PopEdge();
          Edge firstSegment = segment;
          int firstAngle = shapeGraph.GetEdgeAngle(segment);
          string mergedShape = shapeGraph.GetEdgeShape(segment);
          NodeList bendNodes = new NodeList();
          while (shapeGraph.IsBend(segment.Target))
          {
            bendNodes.Add(segment.Target);
            segment = segments.PopEdge();
            mergedShape += shapeGraph.GetEdgeShape(segment);
          }
          Node mergedTarget = segment.Target;
          int lastAngle = shapeGraph.GetEdgeAngle(shapeGraph.GetDualEdge(segment));
          IEdgeCursor outerEdges = shapeGraph.GetOuterFace().GetEdgeCursor();
          // If every segment was merged, the original closing edge and its dual are unhidden and
          // recovered whole, taking the first segment's angle.
          if (segments.IsEmpty())
          {
            segments = null;
            graph.Unhide(chain.lastEdge);
            graph.Unhide(shapeGraph.GetDualEdge(chain.lastEdge));
            edge = chain.lastEdge;
            dualEdge = shapeGraph.GetDualEdge(chain.lastEdge);
            shapeGraph.SetEdgeAngle(edge, firstAngle);
            TreeLayoutBase.OrderOutEdges(firstSegment.Source, edge, firstSegment, false);
            EdgeList recovered = new EdgeList(embedding.GetSegments(chain.lastEdge));
            embedding.RecoverEdge(chain.lastEdge, recovered, ToggleSetting.Enabled);
          }
          else
          {
            // If segments remain, the first segment and its dual are stretched to mergedTarget,
            // replacing the merged run.
            graph.ChangeEdge(edge, edge.Source, mergedTarget);
            graph.ChangeEdge(dualEdge, mergedTarget, edge.Source);
          }
          shapeGraph.SetEdgeAngle(dualEdge, lastAngle);
          TreeLayoutBase.OrderOutEdges(mergedTarget, dualEdge, shapeGraph.GetDualEdge(segment), false);
          shapeGraph.SetEdgeShape(edge, mergedShape);
          shapeGraph.ReverseEdgeShape(edge);
          INodeCursor bendCursor = bendNodes.Nodes();
          while (bendCursor.Ok)
          {
            graph.RemoveNode(bendCursor.Node);
            bendCursor.Next();
          }
          // Removing bend nodes changes the faces, so they are retraced and the outer face is
          // restored from the first edge still in the graph.
          embedding.TraceFaces();
          while (outerEdges.Edge.Graph == null)
            outerEdges.Next();
          embedding.OuterFace(embedding.GetFace(outerEdges.Edge));
        }
      }
      Face face = shapeGraph.GetFaceOf(edge);
      Face dualFace = shapeGraph.GetFaceOf(dualEdge);
      string shape = shapeGraph.GetEdgeShape(edge);
      Node anchorSource = edge.Source;
      Node anchorTarget = edge.Target;
      bool straight = chainStyle == (sbyte) ChainLayoutStyle.Straight;
      bool compact = chainStyle == (sbyte) ChainLayoutStyle.WrappedWithBendsAtTurns;
      NodeList chainNodes = chain.chainNodes;
      // Step length is the ceiling of the square root of the chain size, so 10 nodes give 4; it
      // bounds how many edges run straight before a turn.
      int stepLength = LangSupport.TruncateToInt(Math.Ceiling(Math.Sqrt((double) chainNodes.Count)));
      hider.UnhideNodes(chainNodes, true);
      INodeMap incomingEdges = graph.CreateNodeMap();
      string[] parts;
      OrthogonalDirection direction;
      string firstShape;
      string lastShape;
      // The closing edge's shape is split between the first outer edge and the closing edge. A
      // single symbol goes to both. With one bend, ChooseBendDirection picks which side takes the
      // bend. With more bends, the chain runs in the second symbol's direction: a four-symbol
      // shape s0s1s2s3 gives the first edge s0s1 and the closing edge s1s2s3.
      if (shape.Length > 1)
      {
        if (shape.Length == 2)
        {
          parts = new string[2];
          direction = this.ChooseBendDirection(chain, edge, parts);
          firstShape = parts[0];
          lastShape = parts[1];
        }
        else
        {
          direction = OrthogonalDirection.FromSymbol(shape[1]);
          firstShape = shape.Substring(0, 2);
          lastShape = shape.Substring(1, shape.Length - 1);
        }
      }
      else
      {
        direction = OrthogonalDirection.FromSymbol(shape[0]);
        firstShape = shape;
        lastShape = shape;
      }
      Edge firstEdge = chain.firstEdge;
      // The first outer edge joins anchorSource to the first chain node. If it points the other
      // way, its dual carries the shape so the shape reads from the anchor, and it is ordered next
      // to the closing edge at that anchor.
      bool firstReversed = firstEdge.Source != anchorSource;
      embedding.MarkAsOriginal(firstEdge);
      embedding.AssignEdgeToFace(firstEdge, chainNodes.FirstNode(), firstReversed ? dualFace : face);
      Edge firstForward = firstReversed ? shapeGraph.GetDualEdge(firstEdge) : firstEdge;
      shapeGraph.SetEdgeShape(firstForward, firstShape);
      shapeGraph.ReverseEdgeShape(firstForward);
      shapeGraph.SetEdgeAngle(firstForward, shapeGraph.GetEdgeAngle(edge));
      TreeLayoutBase.OrderOutEdges(anchorSource, firstForward, edge, false);
      int stepCount = 0;
      // A wrapped chain starts perpendicular to the closing edge, rotated counterclockwise from
      // its direction; a straight chain keeps that direction.
      OrthogonalDirection current = straight ? direction : direction.RotateCounterclockwise();
      Node node = chainNodes.FirstNode();
      // incomingEdges maps each chain node to the edge that reached it, and CreateAuxiliaryEdge
      // uses it to place new edges in the cyclic order.
      incomingEdges.Set(node, firstEdge);
      bool clockwise = true;
      EdgeList chainEdges = chain.chainEdges;
      Node previousTurn = null;
      Node lastTurn = chainNodes.FirstNode();
      IEdgeCursor edgeCursor = chainEdges.Edges();
      while (edgeCursor.Ok)
      {
        Edge chainEdge = edgeCursor.Edge;
        Node next = chainEdge.Opposite(node);
        incomingEdges.Set(next, chainEdge);
        bool forward = chainEdge.Source == node;
        embedding.MarkAsOriginal(chainEdge);
        embedding.AssignEdgeToFace(chainEdge, next, forward ? face : dualFace);
        Edge directed = chainEdge.Source == node ? chainEdge : shapeGraph.GetDualEdge(chainEdge);
        // After stepLength - 1 straight edges the next edge turns. turn is current rotated once
        // and after is current rotated twice, which is the opposite heading, so rows alternate
        // direction and the rotation sense flips at each turn. Without bends at turns the turn
        // edge gets only the turn symbol; WrappedWithBendsAtTurns gives it three symbols and adds
        // a second auxiliary edge across the turn.
        if (!straight && stepCount == stepLength - 1)
        {
          OrthogonalDirection turn = clockwise ? current.RotateClockwise() : current.RotateCounterclockwise();
          OrthogonalDirection after = clockwise ? turn.RotateClockwise() : turn.RotateCounterclockwise();
          if (compact)
            shapeGraph.SetEdgeShape(directed, current.ToString() + turn.ToString() + after.ToString());
          else
            shapeGraph.SetEdgeShape(directed, turn.ToString());
          // From the second turn on, an auxiliary edge pointing against the turn links the end of
          // the finished row to the start of the row before it. previousTurn holds that start and
          // lastTurn holds the start of the new row.
          if (previousTurn != null)
            this.CreateAuxiliaryEdge(node, previousTurn, turn.Opposite(), clockwise, incomingEdges);
          if (compact)
            this.CreateAuxiliaryEdge(next, node, turn.Opposite(), !clockwise, incomingEdges);
          previousTurn = lastTurn;
          lastTurn = next;
          current = after;
          stepCount = 0;
          clockwise = !clockwise;
        }
        else
        {
          shapeGraph.SetEdgeShapeSymbol(directed, current);
          ++stepCount;
        }
        shapeGraph.ReverseEdgeShape(directed);
        node = next;
        edgeCursor.Next();
      }
      // Not reversed: the closing edge now runs from the last chain node to anchorTarget and takes
      // lastShape. A split lastEdge is moved the same way, and it is recovered from edge plus the
      // remaining segments when the list no longer starts with edge.
      if (!chain.isReversed)
      {
        graph.ChangeEdge(edge, chainNodes.LastNode(), anchorTarget);
        graph.ChangeEdge(dualEdge, anchorTarget, chainNodes.LastNode());
        shapeGraph.SetEdgeShape(edge, lastShape);
        shapeGraph.ReverseEdgeShape(edge);
        if (segments != null)
        {
          graph.ChangeEdge(chain.lastEdge, chainNodes.LastNode(), segments.LastEdge().Target);
          if (segments.FirstEdge() != edge)
          {
            segments.AddFirst(edge);
            embedding.RecoverEdge(chain.lastEdge, segments, ToggleSetting.Disabled);
          }
        }
      }
      else
      {
        // Reversed: the closing edge originally pointed from anchorTarget into the chain. Each
        // remaining segment is flipped, swapping shape and angle with its dual while keeping the
        // cyclic order at its nodes. The closing edge and its dual are then rewired, and the
        // segments are recovered in reverse order.
        int reverseAngle = shapeGraph.GetEdgeAngle(dualEdge);
        if (segments != null)
        {
          graph.ChangeEdge(chain.lastEdge, segments.LastEdge().Target, chainNodes.LastNode());
          IEdgeCursor segmentCursor = segments.Edges();
          while (segmentCursor.Ok)
          {
            if (segmentCursor.Edge != edge)
            {
              Edge segmentEdge = segmentCursor.Edge;
              Edge segmentDual = shapeGraph.GetDualEdge(segmentEdge);
              Edge nextAroundSegment = embedding.GetNextEdgeAroundNode(segmentEdge);
              Edge nextAroundDual = embedding.GetNextEdgeAroundNode(segmentDual);
              int segmentAngle = shapeGraph.GetEdgeAngle(segmentEdge);
              int dualAngle = shapeGraph.GetEdgeAngle(segmentDual);
              string dualShape = shapeGraph.GetEdgeShape(segmentDual);
              graph.ReverseEdge(segmentEdge);
              graph.ReverseEdge(segmentDual);
              shapeGraph.SetEdgeShape(segmentEdge, dualShape);
              shapeGraph.ReverseEdgeShape(segmentEdge);
              shapeGraph.SetEdgeAngle(segmentEdge, dualAngle);
              shapeGraph.SetEdgeAngle(segmentDual, segmentAngle);
              TreeLayoutBase.OrderOutEdges(segmentEdge.Source, segmentEdge, nextAroundDual, false);
              TreeLayoutBase.OrderOutEdges(segmentDual.Source, segmentDual, nextAroundSegment, false);
            }
            segmentCursor.Next();
          }
        }
        graph.ChangeEdge(edge, anchorTarget, chainNodes.LastNode());
        TreeLayoutBase.OrderOutEdges(anchorTarget, edge, dualEdge, false);
        graph.ChangeEdge(dualEdge, chainNodes.LastNode(), anchorTarget);
        if (segments != null)
        {
          segments.Reverse();
          embedding.RecoverEdge(chain.lastEdge, segments, ToggleSetting.Disabled);
        }
        shapeGraph.SetEdgeShape(dualEdge, lastShape);
        shapeGraph.ReverseEdgeShape(dualEdge);
        shapeGraph.SetEdgeAngle(edge, reverseAngle);
      }
      // When the chain ends exactly one edge short of another turn, the last row also gets an
      // auxiliary edge back to the start of the row before it.
      if (!straight && previousTurn != null && stepCount == stepLength - 1)
      {
        OrthogonalDirection closing = clockwise ? current.RotateCounterclockwise() : current.RotateClockwise();
        this.CreateAuxiliaryEdge(node, previousTurn, closing, clockwise, incomingEdges);
      }
      // Angles are assigned only after every chain edge has a shape.
      INodeCursor nodeCursor = chain.chainNodes.Nodes();
      while (nodeCursor.Ok)
      {
        shapeGraph.AssignAngles(nodeCursor.Node);
        nodeCursor.Next();
      }
      graph.DisposeNodeMap(incomingEdges);
    }

    /// <summary>
    /// Decides for a one-bend closing edge which side keeps the bend. The chain's edges are hidden
    /// so they do not count as blockers. If the source side is free, the first edge runs straight
    /// and the closing edge keeps both symbols. If only the target side is free, the first edge
    /// takes the bend. Otherwise the first edge bends and turns back, as shape plus first symbol.
    /// </summary>
    private OrthogonalDirection ChooseBendDirection(ChainInfo chain, Edge edge, string[] parts)
    {
      string shape = shapeGraph.GetEdgeShape(edge);
      Graph graph = shapeGraph.GetGraph();
      OrthogonalDirection first = OrthogonalDirection.FromSymbol(shape[0]);
      OrthogonalDirection second = OrthogonalDirection.FromSymbol(shape[1]);
      graph.Hide(chain.firstEdge);
      IEdgeCursor edgeCursor = chain.chainEdges.Edges();
      while (edgeCursor.Ok)
      {
        graph.Hide(edgeCursor.Edge);
        edgeCursor.Next();
      }
      bool sourceSideFree = this.IsBendSideFree(edge, first, second, true);
      bool targetSideFree = this.IsBendSideFree(edge, first, second, false);
      IEdgeCursor unhideCursor = chain.chainEdges.Edges();
      while (unhideCursor.Ok)
      {
        graph.Unhide(unhideCursor.Edge);
        unhideCursor.Next();
      }
      graph.Unhide(chain.firstEdge);
      if (sourceSideFree)
      {
        parts[0] = first.ToString();
        parts[1] = shape;
        return first;
      }
      if (targetSideFree)
      {
        parts[0] = shape;
        parts[1] = second.ToString();
        return second;
      }
      parts[0] = shape + first.ToString();
      parts[1] = shape;
      return first;
    }

    /// <summary>
    /// Tests whether the anchor at one end of a bent edge can take the chain. Seen from the target,
    /// the edge leaves in the reverse of its second direction and turns into the reverse of the
    /// first.
    /// </summary>
    private bool IsBendSideFree(Edge edge, OrthogonalDirection first, OrthogonalDirection second, bool atSource)
    {
      OrthogonalDirection outgoing;
      OrthogonalDirection turn;
      if (atSource)
      {
        outgoing = first;
        turn = second;
      }
      else
      {
        outgoing = second.Opposite();
        turn = first.Opposite();
      }
      // The side is blocked when another out edge leaves straight in the same direction to a node
      // that is not a bend.
      IEdgeCursor edgeCursor = (atSource ? edge.Source : edge.Target).GetOutEdgeCursor(null);
      while (edgeCursor.Ok)
      {
        Edge outEdge = edgeCursor.Edge;
        if (shapeGraph.GetEdgeDirectionSymbol(outEdge).IsSameDirection(outgoing) && !shapeGraph.IsBend(outEdge.Target) && shapeGraph.GetEdgeShape(outEdge).Length == 1)
          return false;
        edgeCursor.Next();
      }
      // The neighbour in the cyclic order is taken on the side the turn points to. It blocks if it
      // leaves in the same direction and then turns the same way, or turns the opposite way with
      // exactly one bend and a parallel out edge at its far end.
      if (turn.RotateClockwise().IsSameDirection(outgoing))
      {
        Edge neighbor = embedding.GetNextEdgeAroundNode(atSource ? edge : shapeGraph.GetDualEdge(edge));
        if (shapeGraph.GetEdgeDirectionSymbol(neighbor).IsSameDirection(outgoing))
        {
          string neighborShape = GetShapeAcrossBend(neighbor);
          OrthogonalDirection neighborTurn = OrthogonalDirection.FromSymbol(neighborShape[1]);
          if (neighborTurn.IsSameDirection(turn))
            return false;
          if (neighborTurn.IsSameDirection(turn.Opposite()) && neighborShape.Length == 2 && HasParallelOutEdge(shapeGraph.GetDualEdge(neighbor)))
            return false;
        }
      }
      else
      {
        Edge neighbor = embedding.GetPrevEdgeAroundNode(atSource ? edge : shapeGraph.GetDualEdge(edge));
        if (shapeGraph.GetEdgeDirectionSymbol(neighbor).IsSameDirection(outgoing))
        {
          string neighborShape = GetShapeAcrossBend(neighbor);
          OrthogonalDirection neighborTurn = OrthogonalDirection.FromSymbol(neighborShape[1]);
          if (neighborTurn.IsSameDirection(turn))
            return false;
          if (neighborTurn.IsSameDirection(turn.Opposite()) && neighborShape.Length == 2 && HasParallelOutEdge(shapeGraph.GetDualEdge(neighbor)))
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns the shape of edge, extended by the shape of the continuing edge when its target is a
    /// bend node. The continuation is the bend's first out edge, unless that is edge's dual, in
    /// which case it is the last.
    /// </summary>
    private string GetShapeAcrossBend(Edge edge)
    {
      Node target = edge.Target;
      if (shapeGraph.IsBend(target))
      {
        Edge continuation = target.FirstOutEdge != shapeGraph.GetDualEdge(edge) ? target.FirstOutEdge : target.LastOutEdge;
        return shapeGraph.GetEdgeShape(edge) + shapeGraph.GetEdgeShape(continuation);
      }
      return shapeGraph.GetEdgeShape(edge);
    }

    /// <summary>
    /// True if any out edge at the source of edge has the same direction symbol as edge.
    /// </summary>
    private bool HasParallelOutEdge(Edge edge)
    {
      IEdgeCursor edgeCursor = edge.Source.GetOutEdgeCursor(null);
      while (edgeCursor.Ok)
      {
        Edge outEdge = edgeCursor.Edge;
        if (shapeGraph.GetEdgeDirectionSymbol(outEdge).IsSameDirection(shapeGraph.GetEdgeDirectionSymbol(edge)))
          return true;
        edgeCursor.Next();
      }
      return false;
    }

    private void LayoutOpenChain(ChainInfo chain)
    {
      // The chain nodes are unhidden; startNode is re-read as the source of endNode's first
      // in-edge, and the chain continues in the last direction of the entry edge's shape.
      hider.UnhideNodes(chain.chainNodes, true);
      chain.startNode = chain.endNode.FirstInEdge.Source;
      Edge entryEdge = chain.startNode.GetEdgeTo(chain.endNode);
      string shape = shapeGraph.GetEdgeShape(entryEdge);
      OrthogonalDirection direction = OrthogonalDirection.FromSymbol(shape[shape.Length - 1]);
      this.AssignChainShapes(chain, entryEdge, direction);
      // endNode is not in chainNodes, so its angles are assigned separately.
      shapeGraph.AssignAngles(chain.endNode);
      INodeCursor nodeCursor = chain.chainNodes.Nodes();
      while (nodeCursor.Ok)
      {
        shapeGraph.AssignAngles(nodeCursor.Node);
        nodeCursor.Next();
      }
    }

    /// <summary>
    /// Writes direction shapes along the chain from startNode. For an open chain the entry edge is
    /// prepended for the walk, so it counts toward the first row but keeps its own shape. The
    /// single chain appends its popped startNode back to the node list, so the row length counts
    /// it.
    /// </summary>
    private void AssignChainShapes(ChainInfo chain, Edge entryEdge, OrthogonalDirection startDirection)
    {
      bool straight = this.chainStyle == (sbyte) ChainLayoutStyle.Straight;
      bool compact = this.chainStyle == (sbyte) ChainLayoutStyle.WrappedWithBendsAtTurns;
      Node node = chain.startNode;
      if (this.singleChain)
        chain.chainNodes.Add(chain.startNode);
      int stepLength = LangSupport.TruncateToInt(Math.Ceiling(Math.Sqrt((double) chain.chainNodes.Count)));
      // countdown counts edges left in the row, and an edge turns when countdown equals
      // stepLength. With stepLength 3 an open chain sees 3 on the entry edge, then 2 and 1, and
      // its third chain edge sees 3 and turns. The single chain starts one lower because it has no
      // entry edge. Under Straight countdown starts at 0 and only falls, so it never matches and
      // incomingEdges may stay null.
      int countdown = 0;
      INodeMap incomingEdges = null;
      if (!straight)
      {
        countdown = !this.singleChain ? stepLength : stepLength - 1;
        incomingEdges = this.shapeGraph.GetGraph().CreateNodeMap();
      }
      Node previousTurn = null;
      Node lastTurn = null;
      bool clockwise = true;
      OrthogonalDirection current = startDirection;
      if (!this.singleChain && entryEdge != null)
        chain.chainEdges.AddFirst(entryEdge);
      IEdgeCursor edgeCursor = chain.chainEdges.Edges();
      while (edgeCursor.Ok)
      {
        Edge edge = edgeCursor.Edge;
        Node next = edge.Opposite(node);
        if (incomingEdges != null)
          incomingEdges.Set(next, edge);
        // On the first edge lastTurn becomes the start of the first row: startNode for the single
        // chain, otherwise the node after the entry edge.
        if (node == chain.startNode)
          lastTurn = this.singleChain ? chain.startNode : next;
        // The entry edge belongs to the reduced layout and is not reshaped. Every other edge is
        // marked original and put into the entry edge's face, or gets a mirror edge when there is
        // no entry edge.
        if (node != chain.startNode || this.singleChain)
        {
          this.embedding.MarkAsOriginal(edge);
          if (entryEdge != null)
            this.embedding.AssignEdgeToFace(edge, next, this.shapeGraph.GetFaceOf(entryEdge));
          else
            this.embedding.CreateMirrorEdge(edge);
          // Edges running against the walk were marked in FindChains, so their dual carries the
          // shape and the shape reads in walk direction.
          Edge directed = chain.IsExcludedEdge(edge) ? this.shapeGraph.GetDualEdge(edge) : edge;
          if (countdown == stepLength)
          {
            OrthogonalDirection turn = clockwise ? current.RotateClockwise() : current.RotateCounterclockwise();
            OrthogonalDirection after = clockwise ? turn.RotateClockwise() : turn.RotateCounterclockwise();
            if (compact)
              this.shapeGraph.SetEdgeShape(directed, current.ToString() + turn.ToString() + after.ToString());
            else
              this.shapeGraph.SetEdgeShape(directed, turn.ToString());
            if (previousTurn != null)
              this.CreateAuxiliaryEdge(node, previousTurn, turn.Opposite(), clockwise, incomingEdges);
            if (compact)
              this.CreateAuxiliaryEdge(next, node, turn.Opposite(), !clockwise, incomingEdges);
            previousTurn = lastTurn;
            lastTurn = next;
            current = after;
            clockwise = !clockwise;
          }
          else
            this.shapeGraph.SetEdgeShape(directed, current.ToString());
          this.shapeGraph.ReverseEdgeShape(directed);
        }
        node = next;
        if (countdown == 1)
          countdown = stepLength;
        else
          --countdown;
        edgeCursor.Next();
      }
      // Removes the prepended entry edge so chainEdges again holds only chain edges.
      if (!this.singleChain && entryEdge != null)
        chain.chainEdges.PopEdge();
      if (incomingEdges == null)
        return;
      this.shapeGraph.GetGraph().DisposeNodeMap(incomingEdges);
    }

    /// <summary>
    /// Adds an edge from source to target to the embedding's graph, plus a mirror edge. At each
    /// endpoint with a recorded incoming edge, the new edge is ordered next to that edge, turned to
    /// point out of the node. The edge gets a one-symbol shape, is recorded for Reset and gets zero
    /// minimum segment lengths in edgeLayoutMap.
    /// </summary>
    private void CreateAuxiliaryEdge(Node source, Node target, OrthogonalDirection direction, bool clockwise, INodeMap incomingEdges)
    {
      Edge edge = this.embedding.Graph().CreateEdge(source, target);
      if (incomingEdges.Get(source) != null)
      {
        Edge reference = (Edge) incomingEdges.Get(source);
        if (reference.Target == source)
          reference = this.shapeGraph.GetDualEdge(reference);
        TreeLayoutBase.OrderOutEdges(source, edge, reference, clockwise);
      }
      Edge mirror = this.embedding.CreateMirrorEdge(edge);
      if (incomingEdges.Get(target) != null)
      {
        Edge reference = (Edge) incomingEdges.Get(target);
        if (reference.Target == target)
          reference = this.shapeGraph.GetDualEdge(reference);
        TreeLayoutBase.OrderOutEdges(target, mirror, reference, clockwise);
      }
      this.shapeGraph.SetEdgeShape(edge, direction.ToString());
      this.shapeGraph.ReverseEdgeShape(edge);
      if (this.auxiliaryEdges == null)
        this.auxiliaryEdges = new EdgeList();
      this.auxiliaryEdges.Add(edge);
      EdgeLayoutDescriptor layoutDescriptor = new EdgeLayoutDescriptor();
      layoutDescriptor.MinimumFirstSegmentLength = 0.0;
      layoutDescriptor.MinimumLastSegmentLength = 0.0;
      layoutDescriptor.MinimumSegmentLength = 0.0;
      this.edgeLayoutMap.Set(edge, layoutDescriptor);
    }

    /// <summary>
    /// This method restores the layout graph to its original state before the layout algorithm 
    /// was called.
    /// </summary>
    /// <param name="graph">The layout graph to restore.</param>
    public virtual void Reset(LayoutGraph graph)
    {
      // Nulling chains makes the next EnsureChains search again.
      this.RemoveAuxiliaryEdges(graph);
      this.chains = null;
      this.hider = null;
    }

    private void RemoveAuxiliaryEdges(LayoutGraph graph)
    {
      if (this.auxiliaryEdges == null || this.auxiliaryEdges.IsEmpty())
        return;
      IEdgeCursor edgeCursor = this.auxiliaryEdges.Edges();
      while (edgeCursor.Ok)
      {
        graph.RemoveEdge(edgeCursor.Edge);
        edgeCursor.Next();
      }
    }

    /// <summary>Temporarily hides the closing edge of each closed chain.</summary>
    /// <remarks>This method modifies the structure of the graph.</remarks>
    /// <param name="graph">The graph to modify.</param>
    public virtual void HideReversedEdges(LayoutGraph graph)
    {
      if (chains == null || CollectionExtensions.IsEmptyCollection(this.chains))
        return;
      IToggleable iterator = CollectionExtensions.AsIterator(this.chains);
      while (iterator.IsEnabled())
      {
        ChainInfo chain = (ChainInfo) iterator.GetValue();
        // Only closed chains carry a rewired lastEdge.
        if (chain.isClosed)
          graph.Hide(chain.lastEdge);
      }
    }

    /// <summary>
    /// Reverts the changes applied by <see cref="HideReversedEdges" />.
    /// </summary>
    /// <param name="graph">The graph to modify.</param>
    public virtual void UnhideReversedEdges(LayoutGraph graph)
    {
      if (chains == null || CollectionExtensions.IsEmptyCollection(this.chains))
        return;
      IToggleable iterator = CollectionExtensions.AsIterator(this.chains);
      while (iterator.IsEnabled())
      {
        ChainInfo chain = (ChainInfo) iterator.GetValue();
        if (chain.isClosed)
          graph.Unhide(chain.lastEdge);
      }
    }

    /// <summary>
    /// A simple container for the runs of degree-two nodes that form a chain.
    /// </summary>
    private class ChainInfo
    {
      /// <summary>
      /// Chain nodes in walk order. In an open or single chain one end node has been popped off, so
      /// chainEdges holds one edge per node, the first leading from that popped node. In a closed
      /// chain chainEdges has one edge fewer than chainNodes, and the outer edges are firstEdge and
      /// lastEdge.
      /// </summary>
      internal readonly NodeList chainNodes;
      internal readonly EdgeList chainEdges;
      /// <summary>
      /// Chain edges that point against the walk direction, collected in FindChains and read by
      /// AssignChainShapes.
      /// </summary>
      private IObjectSet excludedEdges;
      /// <summary>
      /// For an open chain, startNode is the node outside the chain it hangs from and endNode is
      /// the attached chain node beside it; for the single chain, startNode is the popped first
      /// node.
      /// </summary>
      internal Node startNode;
      internal bool isClosed;
      internal Node endNode;
      /// <summary>
      /// Outer edges of a closed chain from firstAnchor and to lastAnchor; lastEdge is the edge
      /// rewired to join the anchors, and isReversed says whether it originally pointed from
      /// lastAnchor into the chain.
      /// </summary>
      internal Edge firstEdge;
      internal Edge lastEdge;
      internal bool isReversed;

      public ChainInfo(NodeList nodes, EdgeList edges)
      {
        this.chainNodes = nodes;
        this.chainEdges = edges;
      }

      internal virtual void AddExcludedEdge(Edge edge)
      {
        if (excludedEdges == null)
          excludedEdges = new HashSet();
        excludedEdges.TryAdd(edge);
      }

      internal virtual bool IsExcludedEdge(Edge edge)
      {
        if (excludedEdges != null)
          return excludedEdges.Contains(edge);
        return false;
      }
    }
  }
