/*
 * Computes an orthogonal shape for every edge of a planar embedding: a string of '<' and '>' bends
 * along the edge and an angle at its source. SetOwner must supply the shape graph first. Detach
 * then records the start time and abort handler that IsWithinTimeLimit reads, runs RunRoutingPass,
 * hands the result to the shape graph and applies optional compaction and degree-one bends.
 * RunRoutingPass builds a flow network of vertex, face and hub nodes in BuildFlowNetwork, then
 * solves it and reads bends and angles back in ComputeRoutingCost; the two share copy and partner
 * maps held in fields. ApplyRefinement can then reshape large trees and move angles and bends
 * around faces, doing less once the time limit is reached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

/// <summary>
/// Holds the owner's shape graph and graph from SetOwner onward. The map fields from
/// OriginalToCopyEdges to RightPartnerEdges are filled by BuildFlowNetwork and disposed at the end
/// of ComputeRoutingCost, so they are only usable between those two calls.
/// </summary>
internal class OrthogonalEdgeDirector : IOwnedItem, ITimeLimitedStep
{
    /// <summary>
    /// Graph of the owning shape graph, taken in SetOwner. Node and edge walks and the
    /// original-edge maps all use it.
    /// </summary>
    protected Graph graph;

    /// <summary>
    /// Shape graph set by SetOwner. Faces, duals, flat and bend flags are read from it, and angles
    /// and shapes are written to it.
    /// </summary>
    protected OrthogonalShapeGraph RoutingState;

    /// <summary>
    /// Boxed zero stored as the cost of every flow edge meant to be free: supply, demand, angle and
    /// hub edges.
    /// </summary>
    protected static readonly Nullable<int> DefaultEdgeData = new Nullable<int>(0);

    /// <summary>
    /// Maps an original edge to its face-to-face edge in the flow graph. Flow on that edge becomes
    /// '&lt;' bends on the edge and '&gt;' bends on its dual.
    /// </summary>
    protected IEdgeMap OriginalToCopyEdges;

    /// <summary>
    /// Maps an original edge, taken as the earlier of a consecutive pair around a non-flat node, to
    /// the flow edge from its own face to the next edge's hub. Flow there adds '&lt;' bends.
    /// </summary>
    protected IEdgeMap LeftCopyEdges;

    /// <summary>
    /// Maps an original edge to the flow edge from the next edge's face to its own hub, created in
    /// the same step as its left copy. Flow there adds '&gt;' bends.
    /// </summary>
    protected IEdgeMap RightCopyEdges;

    /// <summary>
    /// Maps an edge to its vertex-to-face flow edge. Flow on it raises the edge's angle above 1 in
    /// ComputeRoutingCost.
    /// </summary>
    protected IEdgeMap SourceFlowEdges;

    /// <summary>
    /// Maps an out-edge of a non-flat node to its hub-to-vertex flow edge. Flow on it lowers the
    /// edge's angle.
    /// </summary>
    protected IEdgeMap TargetFlowEdges;

    /// <summary>
    /// Flow-graph map from a copy edge to its neighbour on one side, in the cyclic order around a
    /// node. Together with RightPartnerEdges it closes the copies of each node into rings, and both
    /// maps are passed to the solver.
    /// </summary>
    protected IEdgeMap LeftPartnerEdges;

    /// <summary>
    /// Counterpart of LeftPartnerEdges in the other direction. Right copies link forward through it
    /// and left copies link backward.
    /// </summary>
    protected IEdgeMap RightPartnerEdges;

    /// <summary>
    /// Sum of the lengths of all shape strings built in ComputeRoutingCost, halved there. GetIndex
    /// returns it.
    /// </summary>
    protected int CrossingCount;

    /// <summary>
    /// When true, hub structures are built only for non-flat nodes whose InDegree is above 4.
    /// </summary>
    protected bool UseDegreeThreshold;

    /// <summary>
    /// Solver used while still within the time limit. The constructor sets it to a
    /// ChainConflictMinCostFlowSolver.
    /// </summary>
    protected IEdgeLayoutAlgorithm routingStrategy;

    /// <summary>
    /// When true, RunRoutingPass calls ApplyRefinement after the flow, provided time remains.
    /// </summary>
    private bool applyPostProcessing;

    /// <summary>
    /// When true, Detach runs PathCompactor.Compact after shapes are assigned, provided time
    /// remains.
    /// </summary>
    private bool compactionEnabled;

    /// <summary>
    /// When true, Detach adds a bend to the in-edge of each node whose single out-edge has a
    /// one-symbol shape.
    /// </summary>
    private bool adjustDegreeOneNodes;

    /// <summary>
    /// Milliseconds from LangSupport.GetFixedTimeMillis, taken at the start of Detach.
    /// IsWithinTimeLimit measures elapsed time from this value.
    /// </summary>
    protected long StartTime;

    /// <summary>
    /// Abort handler read from the graph in Detach. Once it reports an abort, IsWithinTimeLimit
    /// answers false.
    /// </summary>
    protected AbortHandler AbortMonitor;

    /// <summary>
    /// Optional. When set, GetEdgeCost multiplies each base cost by bundle size plus one.
    /// </summary>
    private OrthogonalParallelEdgeRouter edgeWeighting;

    /// <summary>
    /// In ApplyRefinement, trees with fewer nodes than this keep the shapes from the flow.
    /// </summary>
    private const int MinTreeSize = 5;

    /// <summary>
    /// long.MaxValue stands for no limit; IsWithinTimeLimit then returns without reading the clock.
    /// </summary>
    private long timeLimit = 9223372036854775807L;

    [System.Runtime.CompilerServices.SpecialName]
    public virtual OrthogonalParallelEdgeRouter EdgeWeighting()
    {
        return edgeWeighting;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void EdgeWeighting(OrthogonalParallelEdgeRouter value)
    {
        edgeWeighting = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual long TimeLimit()
    {
        return timeLimit;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetTimeLimit(long value)
    {
        timeLimit = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool GetAdjustDegreeOneNodes()
    {
        return adjustDegreeOneNodes;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetAdjustDegreeOneNodes(bool value)
    {
        adjustDegreeOneNodes = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool IsCompactionEnabled()
    {
        return compactionEnabled;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetCompactionEnabled(bool value)
    {
        compactionEnabled = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph shapeGraph)
    {
        // SetOwner must run before Detach, because every other method reads RoutingState and the
        // graph taken from it.
        RoutingState = shapeGraph;
        graph = shapeGraph.GetGraph();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool GetUseDegreeThreshold()
    {
        return UseDegreeThreshold;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetUseDegreeThreshold(bool value)
    {
        UseDegreeThreshold = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool GetApplyPostProcessing()
    {
        return applyPostProcessing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetApplyPostProcessing(bool value)
    {
        applyPostProcessing = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void RoutingStrategy(IEdgeLayoutAlgorithm strategy)
    {
        routingStrategy = strategy;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetIndex()
    {
        return CrossingCount;
    }

    public OrthogonalEdgeDirector()
    {
        // ChainConflictMinCostFlowSolver is the default; RoutingStrategy can replace it.
        routingStrategy = new ChainConflictMinCostFlowSolver();
    }

    /// <summary>
    /// The checks run in this order. An abort always returns false, graphs with fewer than 20 edges
    /// always pass, and long.MaxValue passes without the clock. Otherwise the milliseconds elapsed
    /// since StartTime must stay below timeLimit: with a limit of 500, 499 ms passes and 500 ms
    /// fails. AbortMonitor and StartTime must already be set, which Detach does first.
    /// </summary>
    protected virtual bool IsWithinTimeLimit(Graph checkedGraph)
    {
        if (AbortMonitor.Check())
        {
            return false;
        }
        if (checkedGraph.EdgeCount < 20)
        {
            return true;
        }
        if (timeLimit == long.MaxValue)
        {
            return true;
        }
        long now = LangSupport.GetFixedTimeMillis();
        return timeLimit > now - StartTime;
    }

    /// <summary>
    /// Entry point of the pass, run after SetOwner. StartTime and AbortMonitor are set before
    /// RunRoutingPass because IsWithinTimeLimit reads both during the solve and refinement. The
    /// filled shape map goes to AssignShapes together with the graph's first edge and
    /// OrthogonalDirection.Up. Compaction and degree-one bends follow, and CheckShapes runs last so
    /// it sees the final shapes.
    /// </summary>
    public virtual void Detach()
    {
        StartTime = LangSupport.GetFixedTimeMillis();
        AbortMonitor = AbortHandler.GetFromGraph(graph);
        IEdgeMap shapeMap = graph.CreateEdgeMap();
        RunRoutingPass(shapeMap);
        RoutingState.AssignShapes(shapeMap, graph.GetEdgeCursor().Edge, OrthogonalDirection.Up);
        // Even when compaction is enabled, it is skipped once the time limit is passed or an abort
        // is signalled.
        if (IsCompactionEnabled() && IsWithinTimeLimit(graph))
        {
            PathCompactor.Compact(RoutingState);
        }
        // The post-pass targets nodes whose only out-edge has a one-symbol shape and does not end
        // at a bend. The node's first in-edge is bent toward one side, chosen by counting the
        // neighbour's edges leaving in the same direction.
        if (adjustDegreeOneNodes)
        {
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                // Requires exactly one out-edge, a shape of length 1 on it and a target that is
                // not a bend. All other nodes are left alone.
                if (node.OutDegree == 1 && RoutingState.GetEdgeShape(node.FirstOutEdge).Length == 1 && !RoutingState.IsBend(node.FirstOutEdge.Target))
                {
                    Edge firstInEdge = node.FirstInEdge;
                    Node source = firstInEdge.Source;
                    OrthogonalDirection direction = RoutingState.GetEdgeDirectionSymbol(firstInEdge);
                    EdgePartition partition = EdgePartition.Partition(source, direction, RoutingState);
                    // More forward than backward edges gives a non-reversed bend, more backward
                    // gives a reversed one, and a tie leaves the in-edge unchanged.
                    if (partition.ForwardEdges.Count > partition.BackwardEdges.Count)
                    {
                        AddBendToEdge(firstInEdge, false, RoutingState);
                    }
                    else if (partition.ForwardEdges.Count < partition.BackwardEdges.Count)
                    {
                        AddBendToEdge(firstInEdge, true, RoutingState);
                    }
                }
                nodeCursor.Next();
            }
        }
        // CheckShapes runs after both compaction and the degree-one bends, so it checks the final
        // state.
        RoutingState.CheckShapes();
        graph.DisposeEdgeMap(shapeMap);
    }

    /// <summary>
    /// Replaces a one-symbol shape with a two-symbol shape that keeps the first direction and adds
    /// a turn, then applies ReverseEdgeShape. Any shape whose length is not 1 throws
    /// InvalidOperationException. For example, a shape matching Up becomes "^&gt;" with reversed
    /// false and "^&lt;" with reversed true, before the reversal. A direction matching none of Up,
    /// Down or Left falls to the last branch.
    /// </summary>
    private static void AddBendToEdge(Edge edge, bool reversed, OrthogonalShapeGraph shapeGraph)
    {
        string text = shapeGraph.GetEdgeShape(edge);
        if (text.Length != 1)
        {
            throw new InvalidOperationException();
        }
        OrthogonalDirection value = OrthogonalDirection.FromSymbol(text[0]);
        string shape;
        if (OrthogonalDirection.Up.IsSameDirection(value))
        {
            shape = (reversed ? "^<" : "^>");
        }
        else if (OrthogonalDirection.Down.IsSameDirection(value))
        {
            shape = (reversed ? "_>" : "_<");
        }
        else if (OrthogonalDirection.Left.IsSameDirection(value))
        {
            shape = (reversed ? "<_" : "<^");
        }
        else
        {
            shape = (reversed ? ">^" : ">_");
        }
        shapeGraph.SetEdgeShape(edge, shape);
        shapeGraph.ReverseEdgeShape(edge);
    }

    /// <summary>
    /// Walks the layers from deepest to root, so each child's size is stored before its parent
    /// reads it. A node's size is 1 plus the sizes of the targets of its tree edges. A root with
    /// two leaf children gets 1 + 1 + 1 = 3. Edges pointing back toward the parent are not tree
    /// edges, so no child is counted twice.
    /// </summary>
    private static void ComputeSubtreeSizes(NodeList[] layers, IDataProvider layerIndex, INodeMap subtreeSizes)
    {
        for (int layer = layers.Length - 1; layer >= 0; layer--)
        {
            INodeCursor nodeCursor = layers[layer].Nodes();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                int size = 1;
                for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                {
                    if (IsTreeEdge(edge, layerIndex))
                    {
                        size += subtreeSizes.GetInt(edge.Target);
                    }
                }
                subtreeSizes.SetInt(node, size);
                nodeCursor.Next();
            }
        }
    }

    /// <summary>
    /// For each node, counts the pairs of other nodes whose tree path passes through it: the
    /// products of sizes for each pair of child subtrees, plus descendants times the nodes outside
    /// its subtree. The first node in deepest-first order with the highest count is returned. For
    /// the path a-b-c rooted at a, c scores 0, b scores 1·(3-1-1) = 1 and a scores 2·0 = 0, so b
    /// wins.
    /// </summary>
    private static Node FindCentralNode(Graph treeGraph, PlanarEmbedding embedding)
    {
        int bestValue = -1;
        Node root = treeGraph.FirstNode;
        Node best = root;
        int n = treeGraph.N;
        INodeMap subtreeSizes = Maps.CreateIndexNodeMap(new int[n]);
        INodeMap layerIndex = Maps.CreateIndexNodeMap(new int[n]);
        // Breadth-first layers from the graph's first node give the parent-child direction that
        // IsTreeEdge relies on.
        NodeList[] layers = Bfs.GetLayers(treeGraph, new NodeList(root), layerIndex);
        for (int layer = layers.Length - 1; layer >= 0; layer--)
        {
            INodeCursor nodeCursor = layers[layer].Nodes();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                int pairCount = 0;
                int descendants = 0;
                for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                {
                    if (!IsTreeEdge(edge, layerIndex))
                    {
                        continue;
                    }
                    descendants += subtreeSizes.GetInt(edge.Target);
                    for (Edge other = edge.NextOutEdge; other != null; other = other.NextOutEdge)
                    {
                        if (IsTreeEdge(other, layerIndex))
                        {
                            pairCount += subtreeSizes.GetInt(edge.Target) * subtreeSizes.GetInt(other.Target);
                        }
                    }
                }
                // Counts pairs with one end below the node and the other outside its subtree; the
                // n - 1 excludes the node itself.
                pairCount += descendants * (n - 1 - descendants);
                // Stored now so the parent, in a shallower layer processed later, can read the
                // size.
                subtreeSizes.SetInt(node, descendants + 1);
                // The strict comparison keeps the earliest node on ties. Since bestValue starts at
                // -1, the first node visited is always taken, even with score 0.
                if (pairCount > bestValue)
                {
                    bestValue = pairCount;
                    best = node;
                }
                nodeCursor.Next();
            }
        }
        return best;
    }

    /// <summary>
    /// True only when both ends have a layer and the target is exactly one layer deeper; a layer of
    /// -1 counts as no layer. This keeps edges from a node to its breadth-first children and
    /// rejects the twins pointing back up and edges inside one layer.
    /// </summary>
    private static bool IsTreeEdge(Edge edge, IDataProvider layerIndex)
    {
        int sourceLayer = layerIndex.GetInt(edge.Source);
        int targetLayer = layerIndex.GetInt(edge.Target);
        if (sourceLayer != -1 && targetLayer != -1)
        {
            return sourceLayer == targetLayer - 1;
        }
        return false;
    }

    /// <summary>
    /// Returns the first out-edge that leads to a node with a layer but is not a tree edge. In a
    /// tree laid out by LayoutTree that is the edge back to the parent, and the root yields null.
    /// When several edges qualify, cursor order decides.
    /// </summary>
    private static Edge FindNonTreeEdge(Node node, IDataProvider layerIndex)
    {
        IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
            Edge edge = outEdgeCursor.Edge;
            if (layerIndex.GetInt(edge.Target) != -1 && !IsTreeEdge(edge, layerIndex))
            {
                return edge;
            }
            outEdgeCursor.Next();
        }
        return null;
    }

    /// <summary>
    /// Collects a node's out-edges to children one layer deeper, in cursor order.
    /// </summary>
    private static EdgeList GetTreeEdges(Node node, IDataProvider layerIndex)
    {
        EdgeList edgeList = new EdgeList();
        IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
            Edge edge = outEdgeCursor.Edge;
            if (IsTreeEdge(edge, layerIndex))
            {
                edgeList.Add(edge);
            }
            outEdgeCursor.Next();
        }
        return edgeList;
    }

    /// <summary>
    /// Breadth-first layering from root over nodes whose includedNodes value is true; the root is
    /// used whether or not it is included. Each reached node gets its layer number in layerIndex,
    /// while unreached nodes keep whatever the map held. An empty graph returns an empty array.
    /// </summary>
    private static NodeList[] GetLayers(Graph treeGraph, Node root, IDataProvider includedNodes, INodeMap layerIndex)
    {
        YList layers = new YList();
        if (treeGraph.Empty)
        {
            return new NodeList[0];
        }
        int layer = 0;
        layerIndex.SetInt(root, 0);
        NodeList currentLayer = new NodeList(root);
        // The visited set puts each node in the first layer where it is reached, so it is never
        // repeated in a deeper layer.
        IObjectSet visited = new HashSet();
        visited.TryAdd(root);
        while (!currentLayer.IsEmpty())
        {
            NodeList lastLayer = currentLayer;
            layers.AddLast(lastLayer);
            currentLayer = new NodeList();
            layer++;
            INodeCursor nodeCursor = lastLayer.Nodes();
            while (nodeCursor.Ok)
            {
                INodeCursor neighborCursor = nodeCursor.Node.GetNeighborCursor();
                while (neighborCursor.Ok)
                {
                    Node neighbor = neighborCursor.Node;
                    if (includedNodes.GetBool(neighbor) && CollectionExtensions.TryAdd<object>(visited, neighbor))
                    {
                        layerIndex.SetInt(neighbor, layer);
                        currentLayer.AddLast(neighbor);
                    }
                    neighborCursor.Next();
                }
                nodeCursor.Next();
            }
        }
        return (NodeList[])layers.ToArray(new NodeList[layers.Count]);
    }

    /// <summary>
    /// Gives one tree a fixed local shape. Nodes are processed from the root, and each node's child
    /// edges are reordered around it and given shapes and angles. In every case traced below the
    /// angles at a node add up to 4. Because SortOutEdges changes the cyclic order, the faces are
    /// retraced at the end.
    /// </summary>
    private static void LayoutTree(Graph treeGraph, IDataProvider includedNodes, Node root, OrthogonalShapeGraph shapeGraph, IEdgeMap shapes)
    {
        INodeMap layerIndex = Maps.CreateIndexNodeMap(new int[treeGraph.N]);
        NodeList[] layers = GetLayers(treeGraph, root, includedNodes, layerIndex);
        INodeMap subtreeSizes = Maps.CreateIndexNodeMap(new int[treeGraph.NodeCount]);
        ComputeSubtreeSizes(layers, layerIndex, subtreeSizes);
        PlanarEmbedding embedding = shapeGraph.GetBaseGraph();
        IEdgeMap edgeOrder = Maps.CreateIndexEdgeMap(new int[treeGraph.EdgeCount]);
        NodeList queue = new NodeList();
        queue.Add(root);
        while (!queue.IsEmpty())
        {
            Node node = queue.PopNode();
            EdgeList treeEdges = GetTreeEdges(node, layerIndex);
            // If the root has out-edges that are not tree edges, such as edges to nodes outside
            // includedNodes, it only starts the walk. Its children are queued and its own edges
            // keep their current shapes and angles.
            if (node == root && treeEdges.Count != node.OutDegree)
            {
                IEdgeCursor childCursor = treeEdges.Edges();
                while (childCursor.Ok)
                {
                    queue.Add(childCursor.Edge.Target);
                    childCursor.Next();
                }
                continue;
            }
            // Sorts the largest subtree first; see TargetLayerComparer.
            treeEdges.Sort(new TargetLayerComparer(subtreeSizes));
            // Every node except the root has an edge back to its parent. For the root, PopEdge
            // takes one child edge to act as its parent edge. Both directions of that edge get an
            // empty shape, and its target is queued here because it is no longer in treeEdges.
            Edge parentEdge = FindNonTreeEdge(node, layerIndex);
            if (parentEdge == null)
            {
                parentEdge = treeEdges.PopEdge();
                shapes.Set(parentEdge, string.Empty);
                shapes.Set(embedding.GetLinkedEdge(parentEdge), string.Empty);
                queue.Add(parentEdge.Target);
            }
            // The parent edge gets EdgeCount, which is above every child order, so it sorts last
            // around the node.
            edgeOrder.SetInt(parentEdge, treeGraph.EdgeCount);
            int position = 0;
            IEdgeCursor orderCursor = treeEdges.Edges();
            while (orderCursor.Ok)
            {
                // Children get 0, -1, 2, -3, 4, … in size order. Sorting then puts the largest
                // subtree in the middle with the others alternating outward: sizes 5, 4, 3, 2 get
                // 0, -1, 2, -3 and end up ordered 2, 4, 5, 3, then the parent edge.
                int order = ((position % 2 != 1) ? position : (-position));
                edgeOrder.SetInt(orderCursor.Edge, order);
                position++;
                orderCursor.Next();
            }
            // The node's cyclic out-edge order and the children array both follow edgeOrder, so
            // children[i] is the i-th child edge in the new order around the node.
            node.SortOutEdges(Comparers.CreateIntDataComparer(edgeOrder));
            treeEdges.Sort(Comparers.CreateIntDataComparer(edgeOrder));
            Edge[] children = treeEdges.ToEdgeArray();
            // Example with three children (OutDegree 4): orders 0, -1, 2 sort to -1, 0, 2. They
            // get angles 1 (first negative), 1 (order 0 at i 1) and 1 (last positive), and the
            // parent below gets 1, for a total of 4.
            for (int i = 0; i < children.Length; i++)
            {
                Edge child = children[i];
                queue.Add(child.Target);
                int childOrder = edgeOrder.GetInt(child);
                // A negative order in first place stays straight with angle 1. Later negatives get
                // a '<' bend, with '>' on the reverse twin, and angle 1 in second place or 0 after
                // that.
                if (childOrder < 0)
                {
                    if (i == 0)
                    {
                        shapes.Set(child, string.Empty);
                        shapes.Set(embedding.GetLinkedEdge(child), string.Empty);
                        shapeGraph.SetEdgeAngle(child, 1);
                    }
                    else
                    {
                        shapes.Set(child, "<");
                        shapes.Set(embedding.GetLinkedEdge(child), ">");
                        shapeGraph.SetEdgeAngle(child, (i == 1) ? 1 : 0);
                    }
                }
                else if (childOrder > 0)
                {
                    // The last positive stays straight with angle 1. Earlier positives get a '>'
                    // bend, with '<' on the twin, and angle 0.
                    if (i == children.Length - 1)
                    {
                        shapes.Set(child, string.Empty);
                        shapes.Set(embedding.GetLinkedEdge(child), string.Empty);
                        shapeGraph.SetEdgeAngle(child, 1);
                    }
                    else
                    {
                        shapes.Set(child, ">");
                        shapes.Set(embedding.GetLinkedEdge(child), "<");
                        shapeGraph.SetEdgeAngle(child, 0);
                    }
                }
                else
                {
                    // Order 0 marks the largest subtree, which never gets a bend. Its angle is 2
                    // if it is first, 1 if second and 0 otherwise.
                    shapes.Set(child, string.Empty);
                    shapes.Set(embedding.GetLinkedEdge(child), string.Empty);
                    shapeGraph.SetEdgeAngle(child, (i != 0) ? ((i != 1) ? 0 : 1) : 2);
                }
            }
            // The parent edge takes the remainder. It gets 4 with no children and 2 with one
            // child, whose own angle is 2. With two children it gets 2 or 1 depending on the first
            // child's angle, and with three or more children it gets 1.
            if (node.OutDegree == 1)
            {
                shapeGraph.SetEdgeAngle(parentEdge, 4);
            }
            else if (node.OutDegree == 2)
            {
                shapeGraph.SetEdgeAngle(parentEdge, 2);
            }
            else if (node.OutDegree == 3)
            {
                shapeGraph.SetEdgeAngle(parentEdge, (shapeGraph.GetEdgeAngle(children[0]) == 1) ? 2 : 1);
            }
            else if (node.OutDegree >= 4)
            {
                shapeGraph.SetEdgeAngle(parentEdge, 1);
            }
        }
        // One edge of the outer face is saved before TraceFaces rebuilds the faces for the new
        // edge orders. The outer face is then set to the face now holding that edge.
        Edge outerEdge = embedding.OuterFace().GetEdgeCursor()
            .Edge;
        embedding.TraceFaces();
        embedding.OuterFace(embedding.GetFace(outerEdge));
    }

    /// <summary>
    /// If the embedding has a single face, the whole graph is laid out from its most central node
    /// and every edge is marked in fixedEdges. Otherwise, GetFilteredTreeNodes finds trees over
    /// edges not flagged in the embedding. Each tree of at least MinTreeSize nodes is laid out from
    /// its first node, and the out-edges of all its nodes except that root are marked. The angle
    /// pass in ApplyRefinement skips marked edges.
    /// </summary>
    private static void LayoutTrees(Graph treeGraph, OrthogonalShapeGraph shapeGraph, IEdgeMap shapes, IEdgeMap fixedEdges)
    {
        PlanarEmbedding embedding = shapeGraph.GetBaseGraph();
        if (embedding.CountFaces() == 1)
        {
            Node center = FindCentralNode(treeGraph, embedding);
            // The constant true provider includes every node, so GetLayers reaches the whole
            // graph.
            LayoutTree(treeGraph, DataProviders.CreateConstantDataProvider(true), center, shapeGraph, shapes);
            IEdgeCursor edgeCursor = treeGraph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                fixedEdges.SetBool(edgeCursor.Edge, true);
                edgeCursor.Next();
            }
            return;
        }
        NodeList[] trees = Trees.GetFilteredTreeNodes(treeGraph, new EdgeNotOnRouteProvider(embedding));
        for (int i = 0; i < trees.Length; i++)
        {
            NodeList tree = trees[i];
            if (tree.Count < MinTreeSize)
            {
                continue;
            }
            INodeMap included = Maps.CreateIndexNodeMap(new bool[treeGraph.NodeCount]);
            INodeCursor nodeCursor = tree.Nodes();
            while (nodeCursor.Ok)
            {
                included.SetBool(nodeCursor.Node, true);
                nodeCursor.Next();
            }
            Node root = tree.FirstNode();
            LayoutTree(treeGraph, included, root, shapeGraph, shapes);
            nodeCursor = tree.Nodes();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                // The root's out-edges may lead outside the tree, so they stay unmarked and remain
                // adjustable.
                if (node != root)
                {
                    IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
                    while (outEdgeCursor.Ok)
                    {
                        fixedEdges.SetBool(outEdgeCursor.Edge, true);
                        outEdgeCursor.Next();
                    }
                }
                nodeCursor.Next();
            }
            nodeCursor = tree.Nodes();
            while (nodeCursor.Ok)
            {
                included.SetBool(nodeCursor.Node, false);
                nodeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Builds the flow network in a fresh graph and lends it graph's abort handler for the solve.
    /// It then solves, writes shapes and angles, and removes the handler again. Refinement runs
    /// only if enabled and time remains. costs and nodeLabels belong to flowGraph and are disposed
    /// here; the remaining maps are disposed in ComputeRoutingCost.
    /// </summary>
    public virtual void RunRoutingPass(IEdgeMap shapes)
    {
        Graph flowGraph = new Graph();
        IEdgeMap costs = flowGraph.CreateEdgeMap();
        ObjectArrayList chains = new ObjectArrayList();
        ObjectArrayList nodeChains = new ObjectArrayList();
        INodeMap nodeLabels = flowGraph.CreateNodeMap();
        // BuildFlowNetwork puts the source S at index 0 and the sink T at index 1.
        Node[] terminals = new Node[2];
        int supply = BuildFlowNetwork(flowGraph, costs, chains, terminals, nodeLabels, nodeChains);
        AbortHandler.CopyHandler(graph, flowGraph);
        ComputeRoutingCost(flowGraph, supply, costs, terminals, chains, nodeChains, shapes, nodeLabels);
        AbortHandler.RemoveFromGraph(flowGraph);
        if (applyPostProcessing && IsWithinTimeLimit(graph))
        {
            ApplyRefinement(shapes);
        }
        flowGraph.DisposeEdgeMap(costs);
        flowGraph.DisposeNodeMap(nodeLabels);
    }

    /// <summary>
    /// Post-pass over the flow result. It normalizes shapes, lays out large trees, then walks each
    /// face: angles are first moved between neighbouring edges that have the face on both sides,
    /// and in inner faces with more than four edges bend segments are shifted to lower
    /// ComputeShiftCost. Faces with at most 30 edges are always handled, larger ones only while
    /// within the time limit. The turn-based branches and ShiftSegment move angle between two edges
    /// at one node and keep their sum.
    /// </summary>
    protected virtual void ApplyRefinement(IEdgeMap shapes)
    {
        PrepareEdgeLabels(RoutingState, shapes);
        IEdgeMap fixedEdges = Maps.CreateIndexEdgeMap(new bool[graph.EdgeCount]);
        LayoutTrees(graph, RoutingState, shapes, fixedEdges);
        IEdgeMap faceIndices = Maps.CreateIndexEdgeMap(new int[graph.EdgeCount]);
        PlanarEmbedding embedding = RoutingState.GetBaseGraph();
        IBendCursor faceCursor = embedding.GetFaceCursor();
        while (faceCursor.Ok)
        {
            Face face = faceCursor.GetBend();
            if (face.GetCount() <= 30 || IsWithinTimeLimit(graph))
            {
                // See FindStartEdge: it prefers an edge with this face on both sides that leaves a
                // degree-2 node.
                Edge startEdge = FindStartEdge(face, embedding);
                // The angle pass runs only when the start edge has this face on both sides. If no
                // edge of the face does, FindStartEdge returns the face's first edge and this test
                // fails.
                if (HasSameFaceOnBothSides(startEdge, embedding))
                {
                    NumberFaceEdges(startEdge, faceIndices, embedding);
                    // turn starts with the bend turn of the start edge. Each visited edge then
                    // adds its angle turn and bend turn, giving the rotation walked so far along
                    // the face.
                    int turn = GetBendTurn(startEdge, shapes);
                    Edge edge = GetNextFaceEdge(startEdge, embedding);
                    // Visits face.GetCount() - 2 edges, starting from the edge after the start
                    // edge.
                    for (int i = 0; i < face.GetCount() - 2; i++)
                    {
                        int angle = RoutingState.GetEdgeAngle(edge);
                        Edge nextEdge = embedding.GetNextEdgeAroundNode(edge);
                        int nextAngle = RoutingState.GetEdgeAngle(nextEdge);
                        // angle + nextAngle - 1 is what one edge can hold if the other keeps angle
                        // 1; angles 2 and 1 give 2.
                        int angleSum = angle + nextAngle - 1;
                        Node source = edge.Source;
                        // Acts only on an edge with the face on both sides, at a node that has
                        // more than one out-edge, where some angle exceeds 1 or the node has
                        // degree 3, and where neither edge is marked in fixedEdges.
                        if (HasSameFaceOnBothSides(edge, embedding) && (angle > 1 || nextAngle > 1 || source.OutDegree == 3) && nextEdge != edge && !fixedEdges.GetBool(edge) && !fixedEdges.GetBool(nextEdge))
                        {
                            // At a degree-2 node with room, both angles become 2; angles 3 and 1
                            // become 2 and 2.
                            if (source.OutDegree == 2 && angleSum >= 2)
                            {
                                RoutingState.SetEdgeAngle(edge, 2);
                                RoutingState.SetEdgeAngle(nextEdge, 2);
                                fixedEdges.SetBool(edge, true);
                                fixedEdges.SetBool(nextEdge, true);
                            }
                            else if (source.OutDegree == 3 && CountAngledEdges(source, RoutingState) == 3 && HasSameFaceOnBothSides(nextEdge, embedding))
                            {
                                // At a degree-3 node whose three out-edges all have positive
                                // angles, the index distance between an edge and its reverse twin
                                // decides where the angle 2 goes. If edge's distance is larger,
                                // (1,2) becomes (2,1), and (1,1) gives edge 2 and the third edge
                                // 1. Otherwise (1,2) gives nextEdge 1 and the third edge 2, and
                                // (2,1) gives edge 1 and the third edge 2. All three edges are
                                // then marked.
                                if (GetIndexDistance(edge, faceIndices, embedding) - GetIndexDistance(nextEdge, faceIndices, embedding) > 0)
                                {
                                    if (angle == 1 && nextAngle == 2)
                                    {
                                        RoutingState.SetEdgeAngle(edge, 2);
                                        RoutingState.SetEdgeAngle(nextEdge, 1);
                                    }
                                    else if (angle == 1 && nextAngle == 1)
                                    {
                                        RoutingState.SetEdgeAngle(edge, 2);
                                        RoutingState.SetEdgeAngle(embedding.GetNextEdgeAroundNode(nextEdge), 1);
                                    }
                                }
                                else if (angle == 1 && nextAngle == 2)
                                {
                                    RoutingState.SetEdgeAngle(nextEdge, 1);
                                    RoutingState.SetEdgeAngle(embedding.GetNextEdgeAroundNode(nextEdge), 2);
                                }
                                else if (angle == 2 && nextAngle == 1)
                                {
                                    RoutingState.SetEdgeAngle(edge, 1);
                                    RoutingState.SetEdgeAngle(embedding.GetNextEdgeAroundNode(nextEdge), 2);
                                }
                                fixedEdges.SetBool(edge, true);
                                fixedEdges.SetBool(nextEdge, true);
                                fixedEdges.SetBool(embedding.GetNextEdgeAroundNode(nextEdge), true);
                            }
                            else if (turn > 0)
                            {
                                // With a positive turn so far, edge drops to angle 1 and nextEdge
                                // takes the rest, so angles 2 and 2 become 1 and 3.
                                if (angleSum >= 1)
                                {
                                    RoutingState.SetEdgeAngle(edge, 1);
                                    RoutingState.SetEdgeAngle(nextEdge, nextAngle + angle - 1);
                                    fixedEdges.SetBool(edge, true);
                                    fixedEdges.SetBool(nextEdge, true);
                                }
                            }
                            else if (turn < 0)
                            {
                                // With a negative turn, edge takes 3 if angleSum is at least 3, or
                                // 2 if angleSum is exactly 2, and nextEdge takes the rest. Angles
                                // 2 and 2 become 3 and 1, and angles 2 and 1 become 2 and 1,
                                // unchanged.
                                if (angleSum >= 3)
                                {
                                    RoutingState.SetEdgeAngle(edge, 3);
                                    RoutingState.SetEdgeAngle(nextEdge, nextAngle + angle - 3);
                                    fixedEdges.SetBool(edge, true);
                                    fixedEdges.SetBool(nextEdge, true);
                                }
                                else if (angleSum == 2)
                                {
                                    RoutingState.SetEdgeAngle(edge, 2);
                                    RoutingState.SetEdgeAngle(nextEdge, nextAngle + angle - 2);
                                    fixedEdges.SetBool(edge, true);
                                    fixedEdges.SetBool(nextEdge, true);
                                }
                            }
                            else if (angleSum >= 2)
                            {
                                // With zero turn, edge becomes 2 and nextEdge takes the rest, so
                                // angles 1 and 3 become 2 and 2.
                                RoutingState.SetEdgeAngle(edge, 2);
                                RoutingState.SetEdgeAngle(nextEdge, nextAngle + angle - 2);
                                fixedEdges.SetBool(edge, true);
                                fixedEdges.SetBool(nextEdge, true);
                            }
                        }
                        // GetAngleTurn gives angle minus 2 and GetBendTurn gives '>' count minus
                        // '<' count. Edges the pass did not touch still add to turn.
                        turn += GetAngleTurn(edge, RoutingState);
                        turn += GetBendTurn(edge, shapes);
                        // At a node where all four out-edges have positive angles, turn starts
                        // over at 0.
                        if (CountAngledEdges(source, RoutingState) == 4)
                        {
                            turn = 0;
                        }
                        edge = GetNextFaceEdge(edge, embedding);
                    }
                }
                // The bend-segment phase applies only to inner faces with more than four edges.
                if (face.GetCount() > 4 && face != embedding.OuterFace())
                {
                    IList<object> neighborFaces = new ObjectArrayList();
                    IDictionary<object, object> segmentsByFace = new HashMap();
                    IList<object> segments = new ObjectArrayList();
                    Edge current = startEdge;
                    int position = 0;
                    int index = 0;
                    int count = 0;
                    // Each face edge yields two segments with consecutive indexes. The source side
                    // sits at the position reached before the edge's bends, the target side after
                    // them. Position adds the angle turn of every edge but the first, so a first
                    // edge with shape "<" gives segments at 0 and -1. Segments are grouped by the
                    // face across the edge.
                    while (count < face.GetCount())
                    {
                        if (count > 0)
                        {
                            position += GetAngleTurn(current, RoutingState);
                        }
                        BendSegment sourceSegment = new BendSegment(current, position, index++, RoutingState, true);
                        segments.Add(sourceSegment);
                        Face neighborFace = embedding.GetFace(embedding.GetLinkedEdge(current));
                        IList<object> faceSegments = (IList<object>)segmentsByFace[neighborFace];
                        if (faceSegments == null)
                        {
                            faceSegments = new ObjectArrayList();
                            segmentsByFace[neighborFace] = faceSegments;
                            neighborFaces.Add(neighborFace);
                        }
                        faceSegments.Add(sourceSegment);
                        position += GetBendTurn(current, shapes);
                        BendSegment targetSegment = new BendSegment(current, position, index++, RoutingState, false);
                        segments.Add(targetSegment);
                        faceSegments.Add(targetSegment);
                        count++;
                        current = GetNextFaceEdge(current, embedding);
                    }
                    // allSegments is in index order, so allSegments[s.Index] is s itself, which
                    // ComputeShiftCost relies on.
                    BendSegment[] allSegments = (BendSegment[])CollectionExtensions.CopyToArray<object>(segments, new BendSegment[segments.Count]);
                    IToggleable faceIterator = CollectionExtensions.AsIterator<object>(neighborFaces);
                    while (faceIterator.IsEnabled())
                    {
                        Face otherFace = (Face)faceIterator.GetValue();
                        // Segments whose opposite side is this same face are not paired.
                        if (otherFace == face)
                        {
                            continue;
                        }
                        IList<object> otherSegments = (IList<object>)segmentsByFace[otherFace];
                        bool changed = true;
                        // Runs at most 10 rounds per neighbouring face and stops early after a
                        // round in which no pair moved.
                        for (int round = 0; round < 10 && changed; round++)
                        {
                            changed = false;
                            BendPair[] pairs = FindOverlappingPairs(otherSegments);
                            for (int k = 0; k < pairs.Length; k++)
                            {
                                BendSegment first = pairs[k].First;
                                BendSegment second = pairs[k].Second;
                                int bestShift = 0;
                                // Shift 0 is the baseline. Other shifts are tried only if it costs
                                // more than 0, and only a strictly lower cost replaces it, so ties
                                // keep the earlier shift.
                                int bestCost = ComputeShiftCost(first, second, allSegments, 0);
                                if (bestCost > 0)
                                {
                                    // The first segment may move from -MinShift to MaxShift. A
                                    // shift is tried only if the second segment can take the
                                    // opposite shift within its own range.
                                    for (int shift = -first.MinShift; shift <= first.MaxShift; shift++)
                                    {
                                        if ((shift < 0 && second.MaxShift >= -shift) || (shift > 0 && second.MinShift >= shift))
                                        {
                                            int cost = ComputeShiftCost(first, second, allSegments, shift);
                                            if (cost < bestCost)
                                            {
                                                bestCost = cost;
                                                bestShift = shift;
                                            }
                                        }
                                    }
                                }
                                // A shift changes angles, and so every later position, so all
                                // positions and ranges are recomputed in index order from the
                                // first segment's position.
                                if (bestShift != 0)
                                {
                                    ShiftSegment(first, bestShift, RoutingState);
                                    ShiftSegment(second, -bestShift, RoutingState);
                                    position = allSegments[0].Position;
                                    for (int m = 0; m < allSegments.Length; m++)
                                    {
                                        BendSegment segment = allSegments[m];
                                        if (m > 0)
                                        {
                                            position += GetAngleTurn(segment.Edge, RoutingState);
                                        }
                                        segment.Position = position;
                                        segment.UpdateRange();
                                        position += GetBendTurn(segment.Edge, shapes);
                                        // ++m takes the target segment that follows each source
                                        // segment, which relies on segments having been added in
                                        // source-target pairs.
                                        BendSegment partner = allSegments[++m];
                                        partner.Position = position;
                                        partner.UpdateRange();
                                    }
                                    changed = true;
                                }
                            }
                        }
                    }
                }
            }
            faceCursor.Next();
        }
    }

    /// <summary>
    /// Moves shift units of angle between two neighbouring edges at one node and keeps their sum.
    /// On the source side a positive shift moves angle from nextEdge to edge; on the target side it
    /// moves from the reverse twin to the edge after it. On the source side, angles 1 and 3 with
    /// shift 1 become 2 and 2. BendSegment ranges keep every angle touched here at least 1.
    /// </summary>
    private static void ShiftSegment(BendSegment segment, int shift, OrthogonalShapeGraph shapeGraph)
    {
        PlanarEmbedding embedding = shapeGraph.GetBaseGraph();
        if (segment.IsSourceSide())
        {
            shapeGraph.SetEdgeAngle(segment.Edge, shapeGraph.GetEdgeAngle(segment.Edge) + shift);
            Edge nextEdge = embedding.GetNextEdgeAroundNode(segment.Edge);
            shapeGraph.SetEdgeAngle(nextEdge, shapeGraph.GetEdgeAngle(nextEdge) - shift);
            return;
        }
        Edge reverseEdge = embedding.GetLinkedEdge(segment.Edge);
        shapeGraph.SetEdgeAngle(reverseEdge, shapeGraph.GetEdgeAngle(reverseEdge) - shift);
        Edge followingEdge = embedding.GetNextEdgeAroundNode(reverseEdge);
        shapeGraph.SetEdgeAngle(followingEdge, shapeGraph.GetEdgeAngle(followingEdge) + shift);
    }

    /// <summary>
    /// Builds pairs (i &lt; j in list order) of segments on different edges for which IsOverlapping
    /// holds. A segment is skipped as first of a pair when neither its MinShift nor its MaxShift is
    /// above 0. The number of checks grows with the square of the list length.
    /// </summary>
    private BendPair[] FindOverlappingPairs(IList<object> segments)
    {
        IList<object> pairs = new ObjectArrayList();
        BendSegment[] array = (BendSegment[])CollectionExtensions.CopyToArray<object>(segments, new BendSegment[segments.Count]);
        for (int i = 0; i < array.Length - 1; i++)
        {
            BendSegment first = array[i];
            if (first.MinShift <= 0 && first.MaxShift <= 0)
            {
                continue;
            }
            for (int j = i + 1; j < array.Length; j++)
            {
                BendSegment second = array[j];
                if (BendSegment.IsOverlapping(first, second))
                {
                    pairs.Add(new BendPair(first, second));
                }
            }
        }
        return (BendPair[])CollectionExtensions.CopyToArray<object>(pairs, new BendPair[pairs.Count]);
    }

    /// <summary>
    /// Scores a shift by walking the segments after first up to and including second. Each step
    /// costs 1 if the value rises over the previous one, plus the value if it is positive, plus how
    /// far it falls below -4, plus how far it leaves the range of the two original positions. With
    /// first at 0 (index 0), index 1 at 1 and second at -1, shift 0 costs 1 + 1 + 1 = 3 for index 1
    /// and nothing for index 2.
    /// </summary>
    private static int ComputeShiftCost(BendSegment first, BendSegment second, BendSegment[] allSegments, int shift)
    {
        int min = Math.Min(first.Position, second.Position);
        int max = Math.Max(first.Position, second.Position);
        // allSegments[first.Index] is first itself; its position counts as shifted only on a
        // source side.
        int previous = allSegments[first.Index].Position;
        if (first.IsSourceSide())
        {
            previous += shift;
        }
        int cost = 0;
        for (int i = first.Index + 1; i <= second.Index; i++)
        {
            BendSegment segment = allSegments[i];
            // Segments strictly between the pair move with the shift. The second segment stays
            // unshifted when it is on a source side.
            int value = ((i != second.Index || !second.IsSourceSide()) ? (segment.Position + shift) : segment.Position);
            if (value > previous)
            {
                cost++;
            }
            if (value > 0)
            {
                cost += value;
            }
            else if (value < -4)
            {
                cost += Math.Abs(value + 4);
            }
            if (value < min)
            {
                cost += min - value;
            }
            else if (value > max)
            {
                cost += value - max;
            }
            previous = value;
        }
        return cost;
    }

    /// <summary>
    /// Distance between the face numbers of an edge and its reverse twin; indices 2 and 7 give 5.
    /// It only means something when both lie on the face last numbered by NumberFaceEdges.
    /// </summary>
    private static int GetIndexDistance(Edge edge, IEdgeMap indices, PlanarEmbedding embedding)
    {
        Edge reverseEdge = embedding.GetLinkedEdge(edge);
        return Math.Abs(indices.GetInt(edge) - indices.GetInt(reverseEdge));
    }

    /// <summary>
    /// Counts out-edges of node whose angle is above 0.
    /// </summary>
    private static int CountAngledEdges(Node node, OrthogonalShapeGraph shapeGraph)
    {
        int count = 0;
        IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
            if (shapeGraph.GetEdgeAngle(outEdgeCursor.Edge) > 0)
            {
                count++;
            }
            outEdgeCursor.Next();
        }
        return count;
    }

    /// <summary>
    /// Numbers the face's edges from 0 at startEdge, then 1, 2, … along GetNextFaceEdge until the
    /// walk returns to startEdge.
    /// </summary>
    private static void NumberFaceEdges(Edge startEdge, IEdgeMap indices, PlanarEmbedding embedding)
    {
        int index = 1;
        indices.SetInt(startEdge, 0);
        Edge edge = GetNextFaceEdge(startEdge, embedding);
        while (edge != startEdge)
        {
            indices.SetInt(edge, index++);
            edge = GetNextFaceEdge(edge, embedding);
        }
    }

    /// <summary>
    /// Returns angle minus 2 for angles 0 to 4 (0 → -2, 1 → -1, 2 → 0, 3 → 1, 4 → 2) and 0 for any
    /// other value.
    /// </summary>
    private static int GetAngleTurn(Edge edge, OrthogonalShapeGraph shapeGraph)
    {
        switch (shapeGraph.GetEdgeAngle(edge))
        {
            case 1:
                return -1;
            case 3:
                return 1;
            case 4:
                return 2;
            case 0:
                return -2;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns the count of '&gt;' minus the count of '&lt;' and ignores other characters. A null
    /// or empty string gives 0, and "&lt;&lt;&gt;" gives -1.
    /// </summary>
    private static int GetBendTurn(Edge edge, IEdgeMap shapes)
    {
        string text = (string)shapes.Get(edge);
        if (text != null && text.Length != 0)
        {
            int result = 0;
            for (int i = 0; i < text.Length; i++)
            {
                switch (text[i])
                {
                    case '<':
                        result--;
                        break;
                    case '>':
                        result++;
                        break;
                }
            }
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Moves to the reverse twin and takes the next edge around its source, the far end of edge.
    /// Repeated calls walk the edges of one face.
    /// </summary>
    private static Edge GetNextFaceEdge(Edge edge, PlanarEmbedding embedding)
    {
        return embedding.GetNextEdgeAroundNode(embedding.GetLinkedEdge(edge));
    }

    /// <summary>
    /// Returns the first edge with the same face on both sides whose source has degree 2. Failing
    /// that, it returns the last edge with the same face on both sides, and if there is none, the
    /// face's first edge.
    /// </summary>
    private static Edge FindStartEdge(Face face, PlanarEmbedding embedding)
    {
        Edge result = face.GetEdgeCursor().Edge;
        IEdgeCursor edgeCursor = face.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (HasSameFaceOnBothSides(edge, embedding))
            {
                if (edge.Source.Degree == 2)
                {
                    return edge;
                }
                result = edge;
            }
            edgeCursor.Next();
        }
        return result;
    }

    /// <summary>
    /// True when an edge and its linked twin border the same face.
    /// </summary>
    private static bool HasSameFaceOnBothSides(Edge edge, PlanarEmbedding embedding)
    {
        return embedding.GetFace(edge) == embedding.GetFace(embedding.GetLinkedEdge(edge));
    }

    /// <summary>
    /// Base cost comes from PlanarizedEmbedding.TargetCost, so the base graph must be a
    /// PlanarizedEmbedding or the cast throws. With edgeWeighting set, a base cost of 3 and a
    /// bundle size of 2 give (2 + 1)·3 = 9.
    /// </summary>
    protected virtual int GetEdgeCost(Edge edge)
    {
        int cost = ((PlanarizedEmbedding)RoutingState.GetBaseGraph()).TargetCost(edge);
        if (edgeWeighting == null)
        {
            return cost;
        }
        // For an inserted edge, the bundle is looked up on its dual edge instead.
        Edge key = (RoutingState.IsInserted(edge) ? RoutingState.GetDualEdge(edge) : edge);
        return (edgeWeighting.GetBundleSize(key) + 1) * cost;
    }

    /// <summary>
    /// Builds flowGraph with terminals S and T, one node per graph node, one per face, and for
    /// qualifying non-flat nodes one hub per out-edge. Every flow edge goes into chains with a
    /// number, and supply adds the numbers of the edges leaving S. nodeLabels only receives text.
    /// The copy and partner fields filled here are read and disposed by ComputeRoutingCost.
    /// </summary>
    protected virtual int BuildFlowNetwork(Graph flowGraph, IEdgeMap costs, ObjectArrayList chains, Node[] terminals, INodeMap nodeLabels, ObjectArrayList nodeChains)
    {
        SourceFlowEdges = graph.CreateEdgeMap();
        TargetFlowEdges = graph.CreateEdgeMap();
        OriginalToCopyEdges = graph.CreateEdgeMap();
        LeftCopyEdges = graph.CreateEdgeMap();
        RightCopyEdges = graph.CreateEdgeMap();
        INodeMap vertexNodes = graph.CreateNodeMap();
        IBendDataProvider faceNodes = RoutingState.GetIndexMap();
        RightPartnerEdges = flowGraph.CreateEdgeMap();
        LeftPartnerEdges = flowGraph.CreateEdgeMap();
        Node source = flowGraph.CreateNode();
        nodeLabels.Set(source, "S");
        Node sink = flowGraph.CreateNode();
        nodeLabels.Set(sink, "T");
        terminals[0] = source;
        terminals[1] = sink;
        int supply = 0;
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            Node vertexNode = flowGraph.CreateNode();
            nodeLabels.Set(vertexNode, "V(" + node + ")");
            vertexNodes.Set(node, vertexNode);
            // A node with InDegree below 4 gets an edge from S with 4 - InDegree, which is also
            // added to supply; one above 4 gets an edge to T with InDegree - 4. InDegree 1 yields
            // 3, and InDegree 4 yields neither.
            if (node.InDegree < 4)
            {
                Edge supplyEdge = flowGraph.CreateEdge(source, vertexNode);
                costs.Set(supplyEdge, DefaultEdgeData);
                chains.Add(new FlowEdgeChain(supplyEdge, 4 - node.InDegree));
                supply += 4 - node.InDegree;
            }
            if (node.InDegree > 4)
            {
                Edge demandEdge = flowGraph.CreateEdge(vertexNode, sink);
                costs.Set(demandEdge, DefaultEdgeData);
                chains.Add(new FlowEdgeChain(demandEdge, node.InDegree - 4));
            }
            nodeCursor.Next();
        }
        int faceIndex = 0;
        IBendCursor faceCursor = RoutingState.GetFaceCursor();
        while (faceCursor.Ok)
        {
            Face face = faceCursor.GetBend();
            Node faceNode = flowGraph.CreateNode();
            nodeLabels.Set(faceNode, "F(" + faceIndex++ + ")");
            // Face sizes are edge counts. An inner face of 3 edges gets an S edge with 1, an inner
            // face of 6 edges gets a T edge with 2, and an outer face of 6 edges gets a T edge
            // with 10.
            if (face.GetEdgeCursor().Size < 4 && RoutingState.GetOuterFace() != face)
            {
                Edge supplyEdge = flowGraph.CreateEdge(source, faceNode);
                costs.Set(supplyEdge, DefaultEdgeData);
                chains.Add(new FlowEdgeChain(supplyEdge, 4 - face.GetEdgeCursor().Size));
                supply += 4 - face.GetEdgeCursor().Size;
            }
            if (face.GetEdgeCursor().Size > 4 && RoutingState.GetOuterFace() != face)
            {
                Edge demandEdge = flowGraph.CreateEdge(faceNode, sink);
                costs.Set(demandEdge, DefaultEdgeData);
                chains.Add(new FlowEdgeChain(demandEdge, face.GetEdgeCursor().Size - 4));
            }
            if (RoutingState.GetOuterFace() == face)
            {
                Edge outerEdge = flowGraph.CreateEdge(faceNode, sink);
                costs.Set(outerEdge, DefaultEdgeData);
                chains.Add(new FlowEdgeChain(outerEdge, face.GetEdgeCursor().Size + 4));
            }
            faceNodes.SetBendData(face, faceNode);
            faceCursor.Next();
        }
        IBendCursor edgeFaceCursor = RoutingState.GetFaceCursor();
        while (edgeFaceCursor.Ok)
        {
            Face face = edgeFaceCursor.GetBend();
            Node faceNode = (Node)faceNodes.Get(face);
            IEdgeCursor edgeCursor = face.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                Node vertexNode = (Node)vertexNodes.Get(edge.Source);
                // For each face edge whose source has at most 4 out-edges, adds an edge from the
                // source's vertex node to this face node. Its number is 0 at a flat node and 3
                // otherwise, and its flow later adds to the edge's angle.
                if (edge.Source.OutDegree <= 4)
                {
                    Edge angleEdge = flowGraph.CreateEdge(vertexNode, faceNode);
                    costs.Set(angleEdge, DefaultEdgeData);
                    if (RoutingState.IsFlat(edge.Source))
                    {
                        chains.Add(new FlowEdgeChain(angleEdge, 0));
                    }
                    else
                    {
                        chains.Add(new FlowEdgeChain(angleEdge, 3));
                    }
                    SourceFlowEdges.Set(edge, angleEdge);
                }
                // Adds an edge from this face to the face of the dual edge, with the GetEdgeCost
                // cost and number 10000. Its flow becomes bends on the edge.
                Face oppositeFace = RoutingState.GetFaceOf(RoutingState.GetDualEdge(edge));
                Node oppositeNode = (Node)faceNodes.Get(oppositeFace);
                Edge bendEdge = flowGraph.CreateEdge(faceNode, oppositeNode);
                costs.SetInt(bendEdge, GetEdgeCost(edge));
                OriginalToCopyEdges.Set(edge, bendEdge);
                chains.Add(new FlowEdgeChain(bendEdge, 10000));
                edgeCursor.Next();
            }
            edgeFaceCursor.Next();
        }
        IEdgeMap hubNodes = graph.CreateEdgeMap();
        INodeCursor crossingCursor = graph.GetNodeCursor();
        while (crossingCursor.Ok)
        {
            Node node = crossingCursor.Node;
            // Hub structures are built only at non-flat nodes, and with UseDegreeThreshold only
            // where InDegree exceeds 4.
            if (!RoutingState.IsFlat(node) && (!UseDegreeThreshold || node.InDegree > 4))
            {
                Node vertexNode = (Node)vertexNodes.Get(node);
                IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
                while (outEdgeCursor.Ok)
                {
                    // One hub per out-edge, with a hub-to-vertex edge numbered 1. Its flow is
                    // subtracted from that edge's angle in ComputeRoutingCost.
                    Node hubNode = flowGraph.CreateNode();
                    nodeLabels.Set(hubNode, "H(" + node + "," + nodeLabels.Get(faceNodes.Get(RoutingState.GetFaceOf(outEdgeCursor.Edge))) + ")");
                    hubNodes.Set(outEdgeCursor.Edge, hubNode);
                    Edge hubEdge = flowGraph.CreateEdge(hubNode, vertexNode);
                    costs.Set(hubEdge, DefaultEdgeData);
                    chains.Add(new FlowEdgeChain(hubEdge, 1));
                    TargetFlowEdges.Set(outEdgeCursor.Edge, hubEdge);
                    outEdgeCursor.Next();
                }
                // Walks once around the node starting after the first edge, so each consecutive
                // pair (previousEdge, currentEdge) is seen once and the last pair wraps to the
                // first edge.
                outEdgeCursor.ToFirst();
                Edge currentEdge = outEdgeCursor.Edge;
                Edge previousEdge = null;
                Edge firstRight = null;
                Edge lastRight = null;
                Edge lastLeft = null;
                Edge firstLeft = null;
                ObjectArrayList nodeChain = new ObjectArrayList();
                for (int i = 0; i < node.OutDegree; i++)
                {
                    outEdgeCursor.CyclicNext();
                    previousEdge = currentEdge;
                    currentEdge = outEdgeCursor.Edge;
                    Face currentFace = RoutingState.GetFaceOf(currentEdge);
                    Face previousFace = RoutingState.GetFaceOf(previousEdge);
                    Node leftNode = flowGraph.CreateNode();
                    Node rightNode = flowGraph.CreateNode();
                    nodeLabels.Set(leftNode, "NC-L (" + previousEdge.Target + "," + node + ")");
                    nodeLabels.Set(rightNode, "NC-R (" + previousEdge.Target + "," + node + ")");
                    // The right copy runs from currentEdge's face to previousEdge's hub, and the
                    // left copy from previousEdge's face to currentEdge's hub. Both use
                    // previousEdge's cost and are stored under previousEdge.
                    int cost = GetEdgeCost(previousEdge);
                    Edge rightEdge = flowGraph.CreateEdge((Node)faceNodes.Get(currentFace), (Node)hubNodes.Get(previousEdge));
                    costs.SetInt(rightEdge, cost);
                    RightCopyEdges.Set(previousEdge, rightEdge);
                    Edge leftEdge = flowGraph.CreateEdge((Node)faceNodes.Get(previousFace), (Node)hubNodes.Get(currentEdge));
                    costs.SetInt(leftEdge, cost);
                    LeftCopyEdges.Set(previousEdge, leftEdge);
                    // Links each new right copy backward to the previous right copy, and each new
                    // left copy forward from the previous left copy.
                    if (lastRight != null)
                    {
                        LeftPartnerEdges.Set(rightEdge, lastRight);
                        RightPartnerEdges.Set(lastRight, rightEdge);
                    }
                    if (lastLeft != null)
                    {
                        RightPartnerEdges.Set(leftEdge, lastLeft);
                        LeftPartnerEdges.Set(lastLeft, leftEdge);
                    }
                    lastLeft = leftEdge;
                    lastRight = rightEdge;
                    if (firstLeft == null)
                    {
                        firstLeft = lastLeft;
                    }
                    if (firstRight == null)
                    {
                        firstRight = lastRight;
                    }
                    // One chain numbered 1 holds both copies of this pair. It is also added to
                    // nodeChain, so the solver gets every pair of this node as a group.
                    FlowEdgeChain chain = new FlowEdgeChain(1);
                    chain.AddEdge(leftEdge);
                    chain.AddEdge(rightEdge);
                    chains.Add(chain);
                    nodeChain.Add(chain);
                }
                nodeChains.Add(nodeChain);
                // Joins the first and last copies, closing both partner chains of this node into
                // rings.
                LeftPartnerEdges.Set(firstRight, lastRight);
                RightPartnerEdges.Set(lastRight, firstRight);
                RightPartnerEdges.Set(firstLeft, lastLeft);
                LeftPartnerEdges.Set(lastLeft, firstLeft);
            }
            crossingCursor.Next();
        }
        // Only the local maps are released here; the copy and flow-edge fields stay alive for
        // ComputeRoutingCost.
        graph.DisposeEdgeMap(hubNodes);
        graph.DisposeNodeMap(vertexNodes);
        return supply;
    }

    /// <summary>
    /// Solves the flow and turns it into per-edge shapes. The configured solver runs only while
    /// within the time limit; otherwise a ChainReducingMinCostFlowSolver is used. Each original edge gets a
    /// shape string of '&lt;' and '&gt;' bends and an angle at its source; all copy and partner
    /// maps built by BuildFlowNetwork are disposed here, so this must run once per
    /// BuildFlowNetwork.
    /// </summary>
    protected virtual double ComputeRoutingCost(Graph flowGraph, int supply, IEdgeMap costs, Node[] terminals, ObjectArrayList chains, ObjectArrayList nodeChains, IEdgeMap shapes, INodeMap nodeLabels)
    {
        IEdgeMap flow = flowGraph.CreateEdgeMap();
        double result = -1.0;
        // Once the limit is already passed, a ChainReducingMinCostFlowSolver runs regardless of
        // routingStrategy.
        if (IsWithinTimeLimit(graph))
        {
            result = routingStrategy.ComputeEdgePath(flowGraph, terminals[0], terminals[1], costs, flow, supply, chains, nodeChains, LeftPartnerEdges, RightPartnerEdges);
        }
        else
        {
            result = new ChainReducingMinCostFlowSolver().ComputeEdgePath(flowGraph, terminals[0], terminals[1], costs, flow, supply, chains, nodeChains, LeftPartnerEdges, RightPartnerEdges);
        }
        StringBuilder shape = new StringBuilder(12);
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            Edge dualEdge = RoutingState.GetDualEdge(edgeCursor.Edge);
            shape.Length = 0;
            // A missing copy edge, as at nodes without hubs, counts as zero flow.
            object rightCopy = RightCopyEdges.Get(edge);
            int rightFlow = ((rightCopy != null) ? flow.GetInt(rightCopy) : 0);
            object leftCopy = LeftCopyEdges.Get(edge);
            int leftFlow = ((leftCopy != null) ? flow.GetInt(leftCopy) : 0);
            // Symbol order is: this edge's left then right copies, the dual's bend edge as '>' and
            // this edge's as '<', then the dual's copies with symbols swapped. A left flow of 1
            // and a forward flow of 2, with everything else 0, give "<<<".
            AppendRepeated(shape, leftFlow, '<');
            AppendRepeated(shape, rightFlow, '>');
            int forwardFlow = flow.GetInt(OriginalToCopyEdges.Get(edge));
            int backwardFlow = flow.GetInt(OriginalToCopyEdges.Get(dualEdge));
            AppendRepeated(shape, backwardFlow, '>');
            AppendRepeated(shape, forwardFlow, '<');
            object dualRightCopy = RightCopyEdges.Get(dualEdge);
            int dualRightFlow = ((dualRightCopy != null) ? flow.GetInt(dualRightCopy) : 0);
            object dualLeftCopy = LeftCopyEdges.Get(dualEdge);
            int dualLeftFlow = ((dualLeftCopy != null) ? flow.GetInt(dualLeftCopy) : 0);
            AppendRepeated(shape, dualRightFlow, '<');
            AppendRepeated(shape, dualLeftFlow, '>');
            // The dual's string is built from the same flows with mirrored symbols, so when both
            // an edge and its dual are visited each unit is counted twice; the total is halved
            // afterward.
            CrossingCount += shape.Length;
            shapes.Set(edge, shape.ToString());
            object sourceFlowEdge = SourceFlowEdges.Get(edge);
            int sourceFlow = ((sourceFlowEdge != null) ? flow.GetInt(sourceFlowEdge) : 0);
            object targetFlowEdge = TargetFlowEdges.Get(edge);
            int targetFlow = ((targetFlowEdge != null) ? flow.GetInt(targetFlowEdge) : 0);
            // Angle is 1 plus the flow on the source-side angle edge minus the flow through the
            // edge's hub. Source flow 1 with hub flow 0 gives 2, and no angle edge with hub flow 1
            // gives 0.
            RoutingState.SetEdgeAngle(edge, sourceFlow - targetFlow + 1);
            edgeCursor.Next();
        }
        CrossingCount /= 2;
        graph.DisposeEdgeMap(SourceFlowEdges);
        graph.DisposeEdgeMap(TargetFlowEdges);
        graph.DisposeEdgeMap(OriginalToCopyEdges);
        graph.DisposeEdgeMap(LeftCopyEdges);
        graph.DisposeEdgeMap(RightCopyEdges);
        flowGraph.DisposeEdgeMap(flow);
        flowGraph.DisposeEdgeMap(LeftPartnerEdges);
        flowGraph.DisposeEdgeMap(RightPartnerEdges);
        return result;
    }

    /// <summary>
    /// Normalizes shapes with OrthogonalNormalizer; EdgeLabelProvider marks the edges whose shape
    /// string is not empty.
    /// </summary>
    protected virtual void PrepareEdgeLabels(OrthogonalShapeGraph shapeGraph, IEdgeMap shapes)
    {
        OrthogonalNormalizer.Normalize(graph, shapeGraph, new EdgeLabelProvider(shapes), shapes);
    }

    /// <summary>
    /// A count of zero or less appends nothing.
    /// </summary>
    protected static void AppendRepeated(StringBuilder builder, int count, char symbol)
    {
        for (int i = 0; i < count; i++)
        {
            builder.Append(symbol);
        }
    }

    /// <summary>
    /// Splits a node's out-edges that point in one direction into ForwardEdges, whose next turn
    /// passes IsCounterclockwiseTurn, and BackwardEdges for the rest. At most one edge with a
    /// one-symbol shape not ending at a bend is kept apart as SingleEdge.
    /// </summary>
    private class EdgePartition
    {
        internal readonly EdgeList ForwardEdges;

        internal readonly EdgeList BackwardEdges;

        internal readonly Edge SingleEdge;

        private EdgePartition(EdgeList forwardEdges, EdgeList backwardEdges, Edge singleEdge)
        {
            ForwardEdges = forwardEdges;
            BackwardEdges = backwardEdges;
            SingleEdge = singleEdge;
        }

        /// <summary>
        /// Edges ending at a bend are judged by the turn onto the edge leaving that bend. Other
        /// edges with two or more symbols are judged by their first two symbols. A second
        /// one-symbol edge throws InvalidOperationException.
        /// </summary>
        internal static EdgePartition Partition(Node node, OrthogonalDirection direction, OrthogonalShapeGraph shapeGraph)
        {
            Edge singleEdge = null;
            EdgeList forwardEdges = new EdgeList();
            EdgeList backwardEdges = new EdgeList();
            PlanarEmbedding embedding = shapeGraph.GetBaseGraph();
            IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
            while (outEdgeCursor.Ok)
            {
                Edge edge = outEdgeCursor.Edge;
                if (shapeGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(direction))
                {
                    string shape = shapeGraph.GetEdgeShape(edge);
                    if (shapeGraph.IsBend(edge.Target))
                    {
                        Edge reverseEdge = embedding.GetLinkedEdge(edge);
                        // The next edge around the reverse twin leaves the bend, so the pair shows
                        // the turn taken there.
                        if (TurnsCounterclockwiseAtBend(edge, embedding.GetNextEdgeAroundNode(reverseEdge), shapeGraph))
                        {
                            forwardEdges.Add(edge);
                        }
                        else
                        {
                            backwardEdges.Add(edge);
                        }
                    }
                    else if (shape.Length == 1)
                    {
                        if (singleEdge != null)
                        {
                            throw new InvalidOperationException();
                        }
                        singleEdge = edge;
                    }
                    else if (ShapeTurnsCounterclockwise(shape))
                    {
                        forwardEdges.Add(edge);
                    }
                    else
                    {
                        backwardEdges.Add(edge);
                    }
                }
                outEdgeCursor.Next();
            }
            return new EdgePartition(forwardEdges, backwardEdges, singleEdge);
        }

        /// <summary>
        /// Requires a bend target, a one-symbol shape and nextEdge starting where edge ends;
        /// anything else throws InvalidOperationException.
        /// </summary>
        private static bool TurnsCounterclockwiseAtBend(Edge edge, Edge nextEdge, OrthogonalShapeGraph shapeGraph)
        {
            if (!shapeGraph.IsBend(edge.Target) || shapeGraph.GetEdgeShape(edge).Length != 1 || edge.Target != nextEdge.Source)
            {
                throw new InvalidOperationException();
            }
            return IsCounterclockwiseTurn(shapeGraph.GetEdgeDirectionSymbol(edge), shapeGraph.GetEdgeDirectionSymbol(nextEdge));
        }

        /// <summary>
        /// Shapes shorter than two symbols throw; only the first two symbols are compared.
        /// </summary>
        private static bool ShapeTurnsCounterclockwise(string shape)
        {
            if (shape.Length < 2)
            {
                throw new InvalidOperationException();
            }
            return IsCounterclockwiseTurn(OrthogonalDirection.FromSymbol(shape[0]), OrthogonalDirection.FromSymbol(shape[1]));
        }

        /// <summary>
        /// True only for Up→Left, Down→Right and Left→Down, or, for any other first direction, a
        /// turn to Up.
        /// </summary>
        private static bool IsCounterclockwiseTurn(OrthogonalDirection from, OrthogonalDirection to)
        {
            if (OrthogonalDirection.Up.IsSameDirection(from))
            {
                return OrthogonalDirection.Left.IsSameDirection(to);
            }
            if (OrthogonalDirection.Down.IsSameDirection(from))
            {
                return OrthogonalDirection.Right.IsSameDirection(to);
            }
            if (OrthogonalDirection.Left.IsSameDirection(from))
            {
                return OrthogonalDirection.Down.IsSameDirection(to);
            }
            return OrthogonalDirection.Up.IsSameDirection(to);
        }
    }

    /// <summary>
    /// Orders edges by descending subtree size of their targets. Sizes 3 and 5 compare as 5 - 3 =
    /// 2, so the edge to the size-5 subtree sorts first.
    /// </summary>
    private sealed class TargetLayerComparer : IComparer<object>
    {
        private readonly INodeMap subtreeSizes;

        public TargetLayerComparer(INodeMap subtreeSizes)
        {
            this.subtreeSizes = subtreeSizes;
        }

        public int Compare(object edge1, object edge2)
        {
            Edge first = (Edge)edge1;
            Edge second = (Edge)edge2;
            return subtreeSizes.GetInt(second.Target) - subtreeSizes.GetInt(first.Target);
        }
    }

    /// <summary>
    /// IDataProvider that evaluates to true for edges that are not flagged in the embedding,
    /// and false for flagged edges and all other entities.
    /// </summary>
    private sealed class EdgeNotOnRouteProvider : DataProviderAdapter
    {
        private readonly PlanarEmbedding embedding;

        public EdgeNotOnRouteProvider(PlanarEmbedding embedding)
        {
            this.embedding = embedding;
        }

        public override bool GetBool(object dataHolder)
        {
            if (dataHolder is Edge)
            {
                return !embedding.IsEdgeFlagged((Edge)dataHolder);
            }
            return false;
        }
    }

    /// <summary>
    /// Two segments from FindOverlappingPairs, with First earlier in list order than Second.
    /// </summary>
    private class BendPair
    {
        internal readonly BendSegment First;

        internal readonly BendSegment Second;

        internal BendPair(BendSegment first, BendSegment second)
        {
            First = first;
            Second = second;
        }
    }

    /// <summary>
    /// One end of a face edge in the refinement. Position is the accumulated turn at that end and
    /// Index is its place in allSegments. MinShift and MaxShift bound how far ShiftSegment may move
    /// angle down or up there while keeping both affected angles at least 1.
    /// </summary>
    private class BendSegment
    {
        internal readonly Edge Edge;

        internal int Position;

        internal int MinShift;

        internal int MaxShift;

        internal readonly int Index;

        private readonly bool isSourceSide;

        private readonly OrthogonalShapeGraph shapeGraph;

        internal BendSegment(Edge edge, int position, int index, OrthogonalShapeGraph shapeGraph, bool isSourceSide)
        {
            Edge = edge;
            Position = position;
            Index = index;
            this.shapeGraph = shapeGraph;
            this.isSourceSide = isSourceSide;
            UpdateRange();
        }

        /// <summary>
        /// Never true for two ends of the same edge. Otherwise true when first can move down while
        /// second can move up, or first up while second down.
        /// </summary>
        internal static bool IsOverlapping(BendSegment first, BendSegment second)
        {
            if (first.Edge != second.Edge)
            {
                if (first.MinShift > 0 && second.MaxShift > 0)
                {
                    return true;
                }
                return first.MaxShift > 0 && second.MinShift > 0;
            }
            return false;
        }

        internal virtual bool IsSourceSide()
        {
            return isSourceSide;
        }

        /// <summary>
        /// On a source side, MinShift is the edge's angle minus 1 and MaxShift is the next angle
        /// minus 1, so angles 3 and 1 give 2 and 0. On a target side the reverse twin's angle
        /// bounds MaxShift and the following edge's angle bounds MinShift.
        /// </summary>
        internal virtual void UpdateRange()
        {
            if (IsSourceSide())
            {
                int angle = shapeGraph.GetEdgeAngle(Edge);
                Edge nextEdge = shapeGraph.GetBaseGraph().GetNextEdgeAroundNode(Edge);
                int nextAngle = shapeGraph.GetEdgeAngle(nextEdge);
                MinShift = angle - 1;
                MaxShift = nextAngle - 1;
                return;
            }
            Edge reverseEdge = shapeGraph.GetBaseGraph().GetLinkedEdge(Edge);
            int reverseAngle = shapeGraph.GetEdgeAngle(reverseEdge);
            Edge followingEdge = shapeGraph.GetBaseGraph().GetNextEdgeAroundNode(reverseEdge);
            int followingAngle = shapeGraph.GetEdgeAngle(followingEdge);
            MaxShift = reverseAngle - 1;
            MinShift = followingAngle - 1;
        }
    }

    /// <summary>
    /// Reports true only for edges whose entry in shapes is a non-empty string.
    /// </summary>
    private class EdgeLabelProvider : DataProviderAdapter
    {
        private readonly IEdgeMap shapes;

        internal EdgeLabelProvider(IEdgeMap shapes)
        {
            this.shapes = shapes;
        }

        public override bool GetBool(object dataHolder)
        {
            object value = shapes.Get(dataHolder);
            if (value is string)
            {
                return ((string)value).Length > 0;
            }
            return false;
        }
    }
}
