/*
 * Builds an orthogonal shape string for every edge from how its edges sit around each node and
 * crossing, gives each edge a weight, and runs a PortAwareEdgeDirector stage whose result map is
 * applied through Graph.AssignShapes. Detach drives one run. It creates temporary flexible and
 * weight maps, fills them through AssignInitialShapes and AssignWeights, computes node groups,
 * configures the stage, and anchors the final assignment on a fixed edge. Shapes are strings over
 * the symbols ^, _, <, > and +, stored per edge in Graph. After the first combining pass, every
 * later edit is followed by ReverseEdgeShape on the same edge. The flexible map is shared by the
 * shaping passes and the helper predicates, which read neighbouring shapes around a node to decide
 * whether an edge end may still drop a turn.
 */
using System;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class EdgeShapeAssigner : IOwnedItem, ITimeLimitedStep
{
    /// <summary>
    /// Same value as the literal weight AssignWeights gives a group edge, meaning an edge that is
    /// set in groupEdgeMap or whose dual is.
    /// </summary>
    public const int SpecialEdgeWeight = 700;

    /// <summary>
    /// Same value as the literal weight AssignWeights gives any edge the classifier places on side
    /// 1 or side 2.
    /// </summary>
    public const int CrossingEdgeWeight = 500;

    /// <summary>
    /// Same value as the literal weight AssignWeights gives an edge when DataProvider reports true
    /// for it or for its dual.
    /// </summary>
    public const int DefaultEdgeWeight = 5;

    public const int ReversedEdgeWeight = 500;

    public const int MaxWeight = 5000;

    public const int ZeroValue = 0;

    public const int OneValue = 1;

    /// <summary>
    /// Set by SetOwner from owner.GetGraph(); every temporary map used in Detach is created on this
    /// graph and disposed on it.
    /// </summary>
    protected LayoutGraph LayoutGraph;

    /// <summary>
    /// Store of all edge shapes; its base graph is cast to PlanarizedEmbedding for target costs,
    /// listeners and the edge order around nodes.
    /// </summary>
    protected OrthogonalShapeGraph Graph;

    /// <summary>
    /// Read per edge in AssignWeights; when it is true for an edge or its dual, that edge gets
    /// weight 5 instead of its target cost.
    /// </summary>
    protected IDataProvider DataProvider;

    protected bool KeepOrientation;

    /// <summary>
    /// Supplies each edge's side (0 none, 1 tested by IsLeftEdge, 2 tested by IsRightEdge) and each
    /// node's first outgoing and first incoming edge, which anchor the cyclic walks in
    /// AssignInitialShapes.
    /// </summary>
    private EmbeddingTracker edgeClassifier;

    /// <summary>
    /// An edge counts as a group edge when this map is true for it or for its dual; the map is also
    /// handed to the listener registered in Detach.
    /// </summary>
    private IEdgeMap groupEdgeMap;

    /// <summary>
    /// An edge set here never counts as fixed, whatever its side; the map is also given to the
    /// listener in Detach.
    /// </summary>
    private IEdgeMap excludedEdgeMap;

    /// <summary>
    /// Marked left or right edges are collected in AssignInitialShapes and become fallback center
    /// candidates when no cost picks a center.
    /// </summary>
    private IEdgeMap markedEdgeMap;

    /// <summary>
    /// When true for a node, its non-center edges get two-symbol shapes without the leading side
    /// symbol. With an even edge count, the center edge also takes that bent form and stays
    /// flexible.
    /// </summary>
    private INodeMap nodeFlagMap;

    /// <summary>
    /// Passed to Graph.AssignShapes at the end of Detach; the constructor sets it to Up.
    /// </summary>
    private OrthogonalDirection orientation;

    /// <summary>
    /// Copied from the director stage's GetIndex after each Detach; it stays 0 before the first
    /// run.
    /// </summary>
    private int resultIndex;

    internal IEdgeMap ShapeMap;

    /// <summary>
    /// Solver handed to the director stage in Detach; the constructor installs a
    /// ChainConflictMinCostFlowSolver until SetSettings replaces it.
    /// </summary>
    protected IEdgeLayoutAlgorithm settings;

    /// <summary>
    /// Forwarded to the director stage as its compaction switch.
    /// </summary>
    private bool isCompact;

    private const double WeightScale = 10.0;

    /// <summary>
    /// Forwarded unchanged to the director stage; long.MaxValue means no limit is set unless
    /// SetTimeLimit is called.
    /// </summary>
    private long timeLimit = long.MaxValue;

    public EdgeShapeAssigner()
    {
        this.orientation = OrthogonalDirection.Up;
        this.ShapeMap = null;
        this.settings = new ChainConflictMinCostFlowSolver();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual long GetTimeLimit()
    {
        return this.timeLimit;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetTimeLimit(long value)
    {
        this.timeLimit = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOrientation(OrthogonalDirection value)
    {
        this.orientation = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool IsCompact()
    {
        return this.isCompact;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetCompact(bool value)
    {
        this.isCompact = value;
    }

    /// <summary>
    /// Detach reads both Graph and LayoutGraph, so this must run before it; the owner's graph is
    /// cast to LayoutGraph.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph owner)
    {
        this.Graph = owner;
        this.LayoutGraph = (LayoutGraph)owner.GetGraph();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetEdgeClassifier(EmbeddingTracker value)
    {
        this.edgeClassifier = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetGroupEdgeMap(IEdgeMap value)
    {
        this.groupEdgeMap = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetNodeFlagMap(INodeMap value)
    {
        this.nodeFlagMap = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetIndex()
    {
        return this.resultIndex;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetDataProvider(IDataProvider value)
    {
        this.DataProvider = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetExcludedEdgeMap(IEdgeMap value)
    {
        this.excludedEdgeMap = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetMarkedEdgeMap(IEdgeMap value)
    {
        this.markedEdgeMap = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetKeepOrientation(bool value)
    {
        this.KeepOrientation = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual IEdgeLayoutAlgorithm GetSettings()
    {
        return this.settings;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetSettings(IEdgeLayoutAlgorithm value)
    {
        this.settings = value;
    }

    /// <summary>
    /// Runs the whole assignment: initial shapes, then weights, then groups, then the director
    /// stage, then the final AssignShapes. On return, the fixed-edge provider, if registered,
    /// reflects IsFixedEdge, and all temporary maps are disposed.
    /// </summary>
    public virtual void Detach()
    {
        // flexibleMap is filled by AssignInitialShapes and weightMap by AssignWeights; both live
        // only for this call and both go to the stage and the listener.
        IEdgeMap flexibleMap = this.LayoutGraph.CreateEdgeMap();
        IEdgeMap weightMap = this.LayoutGraph.CreateEdgeMap();
        PlanarizedEmbedding embedding = (PlanarizedEmbedding)this.Graph.GetBaseGraph();
        // The listener is registered on the embedding for the whole run, so it sees changes made
        // by the shaping passes and by the stage, and it is given the same flexible and weight
        // maps.
        IEdgeRouter router = new EdgeFlagPropagator(embedding, this.groupEdgeMap, this.excludedEdgeMap, flexibleMap, weightMap);
        embedding.AddListener(router);
        // Initial shapes must be in place before the stage runs, because the stage reads the
        // flexible map they fill and the shapes stored in Graph.
        this.AssignInitialShapes(flexibleMap);
        this.AssignWeights(weightMap);
        EdgeGroupBuilderBase groupBuilder = new EdgeGroupBuilderBase();
        groupBuilder.SetGraphData(this.Graph);
        groupBuilder.SetEdgeProvider(this.edgeClassifier);
        // The builder writes a group for each node into this map, which the stage then reads as
        // its group node map.
        INodeMap iNodeMap = this.LayoutGraph.CreateNodeMap();
        groupBuilder.CalculateEdgeGroups(iNodeMap);
        PortAwareEdgeDirector stage = new PortAwareEdgeDirector();
        stage.SetCompactionEnabled(this.isCompact);
        stage.SetOwner(this.Graph);
        stage.SetWeightMap(weightMap);
        stage.SetGroupNodeMap(iNodeMap);
        stage.SetFlexibleEdgeMap(flexibleMap);
        stage.SetKeepOrientation(this.KeepOrientation);
        stage.SetSettings(this.settings);
        stage.SetTimeLimit(this.timeLimit);
        // The stage writes its result into this map, which AssignShapes consumes below.
        IEdgeMap iEdgeMap = this.LayoutGraph.CreateEdgeMap();
        stage.SetResultMap(iEdgeMap);
        stage.Detach();
        // Anchor for AssignShapes: the first fixed edge whose shape is exactly "^", or
        // LayoutGraph.FirstEdge when no edge qualifies.
        Edge edge = this.LayoutGraph.FirstEdge;
        IEdgeCursor edgeCursor = this.LayoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge candidate = edgeCursor.Edge;
            string shape = this.Graph.GetEdgeShape(candidate);
            if (this.IsFixedEdge(candidate) && shape != null && shape.Equals("^"))
            {
                edge = candidate;
                break;
            }
            edgeCursor.Next();
        }

        // Must come after stage.Detach, since it consumes the stage's result map together with the
        // chosen anchor edge and the orientation.
        this.Graph.AssignShapes(iEdgeMap, edge, this.orientation);
        this.Graph.RemoveFlatBends(null);
        this.resultIndex = stage.GetIndex();
        IEdgeMap edgeMap = null;
        // When a provider is registered under FixedEdgesKey, it is treated as an edge map and
        // overwritten so each edge's flag matches IsFixedEdge after shaping.
        if (this.LayoutGraph.GetDataProvider(FixedEdgeKeys.FixedEdgesKey) != null)
        {
            edgeMap = (IEdgeMap)this.LayoutGraph.GetDataProvider(FixedEdgeKeys.FixedEdgesKey);
            IEdgeCursor fixedCursor = this.LayoutGraph.GetEdgeCursor();
            while (fixedCursor.Ok)
            {
                Edge fixedEdge = fixedCursor.Edge;
                edgeMap.SetBool(fixedEdge, this.IsFixedEdge(fixedEdge));
                fixedCursor.Next();
            }
        }

        // The listener, which holds flexibleMap and weightMap, is removed before those maps are
        // disposed.
        embedding.RemoveListener(router);
        this.LayoutGraph.DisposeEdgeMap(iEdgeMap);
        this.LayoutGraph.DisposeEdgeMap(weightMap);
        this.LayoutGraph.DisposeEdgeMap(flexibleMap);
        this.LayoutGraph.DisposeNodeMap(iNodeMap);
    }

    /// <summary>
    /// Fixed means not excluded and placed on any nonzero side by the classifier.
    /// </summary>
    private bool IsFixedEdge(Edge edge)
    {
        return !this.excludedEdgeMap.GetBool(edge) && this.edgeClassifier.GetSide(edge) != 0;
    }

    private bool IsLeftEdge(Edge edge)
    {
        return this.edgeClassifier.GetSide(edge) == 1;
    }

    private bool IsRightEdge(Edge edge)
    {
        return this.edgeClassifier.GetSide(edge) == 2;
    }

    /// <summary>
    /// True only for side 1 or side 2; any other side value counts as no side.
    /// </summary>
    private bool HasSide(Edge edge)
    {
        return this.edgeClassifier.GetSide(edge) == 1 || this.edgeClassifier.GetSide(edge) == 2;
    }

    /// <summary>
    /// Checks both the edge and its dual, so either direction of the pair may carry the group flag.
    /// </summary>
    private bool IsGroupEdge(Edge edge)
    {
        Edge dualEdge = this.Graph.GetDualEdge(edge);
        return this.groupEdgeMap.GetBool(edge) || this.groupEdgeMap.GetBool(dualEdge);
    }

    /// <summary>
    /// Like IsGroupEdge, a mark on either the edge or its dual counts.
    /// </summary>
    private bool IsMarkedEdge(Edge edge)
    {
        Edge dualEdge = this.Graph.GetDualEdge(edge);
        return this.markedEdgeMap.GetBool(edge) || this.markedEdgeMap.GetBool(dualEdge);
    }

    /// <summary>
    /// Weights are chosen in priority order: group 700, then sided 500, then 5 when DataProvider
    /// flags the edge or its dual, otherwise the embedding's target cost. Only the target-cost
    /// edges are collected for the rescaling below.
    /// </summary>
    private void AssignWeights(IEdgeMap weightMap)
    {
        PlanarizedEmbedding embedding = (PlanarizedEmbedding)this.Graph.GetBaseGraph();
        EdgeList edgeList = new EdgeList();
        int maxCost = 0;
        IEdgeCursor edgeCursor = this.LayoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (this.IsGroupEdge(edge))
            {
                weightMap.SetInt(edge, 700);
            }
            else
            {
                if (this.HasSide(edge))
                {
                    weightMap.SetInt(edge, 500);
                }
                else
                {
                    // Both the edge and its dual must be unflagged for the target cost to be used.
                    if (!this.DataProvider.GetBool(edge) && !this.DataProvider.GetBool(this.Graph.GetDualEdge(edge)))
                    {
                        int cost = embedding.TargetCost(edge);
                        weightMap.SetInt(edge, cost);
                        maxCost = Math.Max(maxCost, cost);
                        edgeList.Add(edge);
                    }
                    else
                    {
                        weightMap.SetInt(edge, 5);
                    }
                }
            }

            edgeCursor.Next();
        }

        // Target-cost weights are rescaled so the largest becomes 10. For example, with maxCost
        // 40, a cost of 25 becomes floor(6.25) = 6, 40 becomes 10, and 3 becomes floor(0.75) = 0,
        // which is raised to 1. Weights of 0 or less are left as they are. The 700, 500 and 5
        // weights are never rescaled.
        if (maxCost > 10.0)
        {
            double scale = 10.0 / (double)maxCost;
            IEdgeCursor scaleCursor = edgeList.Edges();
            while (scaleCursor.Ok)
            {
                Edge scaledEdge = scaleCursor.Edge;
                int val = weightMap.GetInt(scaledEdge);
                if (val > 0)
                {
                    int scaled = LangSupport.TruncateToInt(Math.Floor((double)val * scale));
                    weightMap.SetInt(scaledEdge, Math.Max(1, scaled));
                }

                scaleCursor.Next();
            }
        }
    }

    /// <summary>
    /// Fills per-end shape halves in two arrays indexed by edge, combines them into one shape per
    /// edge, checks that each pair of duals is consistent, and then simplifies the shapes in
    /// several passes. It also records in flexibleMap which edge ends may still shed a turn.
    /// </summary>
    private void AssignInitialShapes(IEdgeMap flexibleMap)
    {
        // shapes holds the half seen from an edge's own source node; reverseShapes holds, at the
        // dual's index, ReverseShape of that half, so combining both gives the whole edge.
        string[] shapes = new string[this.LayoutGraph.E];
        string[] reverseShapes = new string[this.LayoutGraph.E];
        PlanarizedEmbedding embedding = (PlanarizedEmbedding)this.Graph.GetBaseGraph();
        INodeCursor nodeCursor = this.LayoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            // Flat nodes are skipped here and handled by the crossing pass below.
            if (!this.Graph.IsFlat(node))
            {
                Edge firstOutgoing = this.edgeClassifier.GetFirstOutgoing(node);
                if (firstOutgoing != null)
                {
                    // Starting the maximum at 1 means a cost must exceed 1 to win outright, while
                    // a group edge wins on a tie, so it can take the center at cost 1.
                    int upperCenter = -1;
                    int upperMaxCost = 1;
                    ObjectArrayList upperMarked = new ObjectArrayList();
                    int upperCount = 0;
                    // The walk goes once around the node, starting at the classifier's first
                    // outgoing edge, and uses positions counted from that edge.
                    IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(firstOutgoing);
                    for (int i = 0; i < outEdgeCursor.Size; i++)
                    {
                        Edge upperEdge = outEdgeCursor.Edge;
                        int cost = embedding.TargetCost(upperEdge);
                        if (this.IsLeftEdge(upperEdge))
                        {
                            // upperCount ends as the position of the last side-1 edge, so the
                            // shaped run covers every edge from the first outgoing edge through
                            // that one, including any non-left edges in between.
                            upperCount = i;
                            if (cost > upperMaxCost)
                            {
                                upperCenter = i;
                                upperMaxCost = cost;
                            }
                            else
                            {
                                // A group edge replaces the center on a cost tie, so with several
                                // equal group edges the last one in the walk wins.
                                if (this.IsGroupEdge(upperEdge) && cost >= upperMaxCost)
                                {
                                    upperCenter = i;
                                    upperMaxCost = cost;
                                }
                            }

                            if (this.IsMarkedEdge(upperEdge))
                            {
                                upperMarked.Add(i);
                            }
                        }

                        outEdgeCursor.CyclicNext();
                    }

                    // Turns the last position into a count. If there are no side-1 edges, the
                    // count becomes 1 and only the first outgoing edge is shaped.
                    upperCount++;
                    // Fallback center: the lower median of the marked positions, or else
                    // upperCount/2. For example, 4 edges give center 2 and 3 edges give center 1.
                    if (upperCenter < 0)
                    {
                        if (upperMarked.Count > 0)
                        {
                            int index = (upperMarked.Count - 1) / 2;
                            upperCenter = LangSupport.ConvertToInt32((IConvertible)upperMarked[index]);
                        }
                        else
                        {
                            upperCenter = upperCount / 2;
                        }
                    }

                    outEdgeCursor = node.GetOutEdgeCursor(firstOutgoing);
                    for (int j = 0; j < upperCount; j++)
                    {
                        Edge shapedEdge = outEdgeCursor.Edge;
                        string text = null;
                        // Edges before the center turn one way and stay flexible. A non-left edge
                        // in the run ends its half with + instead of ^.
                        if (j < upperCenter)
                        {
                            if (!this.nodeFlagMap.GetBool(node))
                            {
                                if (this.IsLeftEdge(shapedEdge))
                                {
                                    text = "^<^";
                                }
                                else
                                {
                                    text = "^<+";
                                }
                            }
                            else
                            {
                                text = "<^";
                            }

                            flexibleMap.SetBool(shapedEdge, true);
                        }

                        // With the node flag set and an even count, such as 4, the center gets the
                        // bent "<^" and stays flexible. Otherwise it gets the straight "^" or "^+"
                        // and is the one non-flexible edge of the run.
                        if (j == upperCenter)
                        {
                            if (this.nodeFlagMap.GetBool(node) && upperCount % 2 != 1)
                            {
                                text = "<^";
                                flexibleMap.SetBool(shapedEdge, true);
                            }
                            else
                            {
                                if (this.IsLeftEdge(shapedEdge))
                                {
                                    text = "^";
                                }
                                else
                                {
                                    text = "^+";
                                }

                                flexibleMap.SetBool(shapedEdge, false);
                            }
                        }

                        if (j > upperCenter)
                        {
                            if (!this.nodeFlagMap.GetBool(node))
                            {
                                if (this.IsLeftEdge(shapedEdge))
                                {
                                    text = "^>^";
                                }
                                else
                                {
                                    text = "^>+";
                                }
                            }
                            else
                            {
                                text = ">^";
                            }

                            flexibleMap.SetBool(shapedEdge, true);
                        }

                        // Each edge's half is stored at its own index, and the reversed half at
                        // its dual's index, so both ends contribute to the combined shape.
                        shapes[shapedEdge.Index] = text;
                        reverseShapes[this.Graph.GetDualEdge(shapedEdge).Index] = OrthogonalShapeGraph.ReverseShape(text);
                        outEdgeCursor.CyclicNext();
                    }
                }

                // Mirrors the outgoing pass using side-2 edges, the symbol _ and opposite turns.
                // It still walks the node's out-edge cursor, starting at the first incoming edge.
                Edge firstIncoming = this.edgeClassifier.GetFirstIncoming(node);
                if (firstIncoming != null)
                {
                    int lowerCenter = -1;
                    int lowerMaxCost = 1;
                    ObjectArrayList lowerMarked = new ObjectArrayList();
                    int lowerCount = 0;
                    int ties = 0;
                    IEdgeCursor inEdgeCursor = node.GetOutEdgeCursor(firstIncoming);
                    for (int k = 0; k < inEdgeCursor.Size; k++)
                    {
                        Edge lowerEdge = inEdgeCursor.Edge;
                        int cost = embedding.TargetCost(lowerEdge);
                        if (this.IsRightEdge(lowerEdge))
                        {
                            lowerCount = k;
                            if (cost > lowerMaxCost)
                            {
                                lowerCenter = k;
                                lowerMaxCost = cost;
                            }
                            else
                            {
                                // Unlike the outgoing pass, a group tie does not raise
                                // lowerMaxCost; it only moves the center and counts the tie.
                                if (this.IsGroupEdge(lowerEdge) && cost >= lowerMaxCost)
                                {
                                    ties++;
                                    lowerCenter = k;
                                }
                            }

                            if (this.IsMarkedEdge(lowerEdge))
                            {
                                lowerMarked.Add(k);
                            }
                        }

                        inEdgeCursor.CyclicNext();
                    }

                    lowerCount++;
                    if (lowerCenter < 0)
                    {
                        // Fallback center is (lowerCount - 1)/2, which differs from the outgoing
                        // side for even counts: 4 edges give 1 here but 2 there. A median marked
                        // position overrides it.
                        lowerCenter = (lowerCount - 1) / 2;
                        if (lowerMarked.Count > 0)
                        {
                            int index2 = (lowerMarked.Count - 1) / 2;
                            lowerCenter = LangSupport.ConvertToInt32((IConvertible)lowerMarked[index2]);
                        }
                    }
                    else
                    {
                        // If no cost ever exceeded 1, the center came only from group ties; with
                        // more than one tie it is reset to the middle position instead of the last
                        // group edge.
                        if (lowerMaxCost <= 1 && ties > 1)
                        {
                            lowerCenter = (lowerCount - 1) / 2;
                        }
                    }

                    inEdgeCursor = node.GetOutEdgeCursor(firstIncoming);
                    for (int l = 0; l < lowerCount; l++)
                    {
                        Edge shapedEdge2 = inEdgeCursor.Edge;
                        string text2 = null;
                        if (l < lowerCenter)
                        {
                            if (!this.nodeFlagMap.GetBool(node))
                            {
                                if (this.IsRightEdge(shapedEdge2))
                                {
                                    text2 = "_>_";
                                }
                                else
                                {
                                    text2 = "_>+";
                                }
                            }
                            else
                            {
                                text2 = ">_";
                            }

                            flexibleMap.SetBool(shapedEdge2, true);
                        }
                        else
                        {
                            if (l == lowerCenter)
                            {
                                // Same even-count rule as the outgoing side: with the flag set and
                                // an even count, the center takes the bent ">_" and stays
                                // flexible.
                                if (this.nodeFlagMap.GetBool(node) && lowerCount % 2 != 1)
                                {
                                    text2 = ">_";
                                    flexibleMap.SetBool(shapedEdge2, true);
                                }
                                else
                                {
                                    if (this.IsRightEdge(shapedEdge2))
                                    {
                                        text2 = "_";
                                    }
                                    else
                                    {
                                        text2 = "_+";
                                    }

                                    flexibleMap.SetBool(shapedEdge2, false);
                                }
                            }
                            else
                            {
                                if (l > lowerCenter)
                                {
                                    if (!this.nodeFlagMap.GetBool(node))
                                    {
                                        if (this.IsRightEdge(shapedEdge2))
                                        {
                                            text2 = "_<_";
                                        }
                                        else
                                        {
                                            text2 = "_<+";
                                        }
                                    }
                                    else
                                    {
                                        text2 = "<_";
                                    }

                                    flexibleMap.SetBool(shapedEdge2, true);
                                }
                            }
                        }

                        shapes[shapedEdge2.Index] = text2;
                        reverseShapes[this.Graph.GetDualEdge(shapedEdge2).Index] = OrthogonalShapeGraph.ReverseShape(text2);
                        inEdgeCursor.CyclicNext();
                    }
                }
            }

            nodeCursor.Next();
        }

        // Flat nodes that have a first outgoing edge are treated as crossings. Their four edges
        // are shaped as fixed pairs, overwriting shapes[] at these edges' indices, and their
        // duals' reverse halves are rewritten to match.
        INodeCursor crossingCursor = this.LayoutGraph.GetNodeCursor();
        while (crossingCursor.Ok)
        {
            Node crossing = crossingCursor.Node;
            Edge firstCrossingEdge = this.edgeClassifier.GetFirstOutgoing(crossing);
            if (this.Graph.IsFlat(crossing) && firstCrossingEdge != null)
            {
                IEdgeCursor crossingEdges = crossing.GetOutEdgeCursor(firstCrossingEdge);
                // A flat node with a classified outgoing edge but any degree other than four stops
                // the layout with an exception.
                if (crossingEdges.Size != 4)
                {
                    throw new Exception("Node " + crossing + " is not a crossing!!");
                }

                Edge first = crossingEdges.Edge;
                // All four crossing edges are made non-flexible, so the later flex pass never
                // shortens them.
                flexibleMap.SetBool(first, false);
                crossingEdges.CyclicNext();
                Edge second = crossingEdges.Edge;
                flexibleMap.SetBool(second, false);
                crossingEdges.CyclicNext();
                Edge third = crossingEdges.Edge;
                flexibleMap.SetBool(third, false);
                crossingEdges.CyclicNext();
                Edge fourth = crossingEdges.Edge;
                flexibleMap.SetBool(fourth, false);
                // When the second edge is on side 1, all four edges get halves. A group edge in
                // that slot takes the straight ^ with its neighbours bent around it; otherwise the
                // first and third edges stay straight.
                if (this.IsLeftEdge(second))
                {
                    if (this.IsGroupEdge(second))
                    {
                        shapes[first.Index] = "<^";
                        shapes[second.Index] = "^";
                        shapes[third.Index] = ">_";
                        shapes[fourth.Index] = "_";
                    }
                    else
                    {
                        shapes[first.Index] = "^";
                        shapes[second.Index] = ">^";
                        shapes[third.Index] = "_";
                        shapes[fourth.Index] = "<_";
                    }

                    reverseShapes[this.Graph.GetDualEdge(first).Index] = OrthogonalShapeGraph.ReverseShape(shapes[first.Index]);
                    reverseShapes[this.Graph.GetDualEdge(second).Index] = OrthogonalShapeGraph.ReverseShape(shapes[second.Index]);
                    reverseShapes[this.Graph.GetDualEdge(third).Index] = OrthogonalShapeGraph.ReverseShape(shapes[third.Index]);
                    reverseShapes[this.Graph.GetDualEdge(fourth).Index] = OrthogonalShapeGraph.ReverseShape(shapes[fourth.Index]);
                }
                else
                {
                    // Otherwise only the first and third edges get straight halves; the second and
                    // fourth keep whatever earlier passes stored for them.
                    shapes[first.Index] = "^";
                    shapes[third.Index] = "_";
                    reverseShapes[this.Graph.GetDualEdge(first).Index] = OrthogonalShapeGraph.ReverseShape(shapes[first.Index]);
                    reverseShapes[this.Graph.GetDualEdge(third).Index] = OrthogonalShapeGraph.ReverseShape(shapes[third.Index]);
                }
            }

            crossingCursor.Next();
        }

        // The combined shape is the own-end half followed by the reversed half from the other end.
        // When only one half exists, that half is used alone. An edge with neither half keeps its
        // previous shape in Graph.
        IEdgeCursor combineCursor = this.LayoutGraph.GetEdgeCursor();
        while (combineCursor.Ok)
        {
            Edge combinedEdge = combineCursor.Edge;
            int index3 = combinedEdge.Index;
            if (shapes[index3] != null && reverseShapes[index3] != null)
            {
                this.Graph.SetEdgeShape(combinedEdge, shapes[index3] + reverseShapes[index3]);
            }
            else
            {
                if (shapes[index3] != null)
                {
                    this.Graph.SetEdgeShape(combinedEdge, shapes[index3]);
                }
                else
                {
                    if (reverseShapes[index3] != null)
                    {
                        this.Graph.SetEdgeShape(combinedEdge, reverseShapes[index3]);
                    }
                }
            }

            combineCursor.Next();
        }

        // Every shaped edge must have a shaped dual whose ReverseShape equals its own shape; a
        // missing or mismatched dual throws, naming the shapes involved.
        IEdgeCursor checkCursor = this.LayoutGraph.GetEdgeCursor();
        while (checkCursor.Ok)
        {
            Edge checkedEdge = checkCursor.Edge;
            if (this.Graph.GetEdgeShape(checkedEdge) != null)
            {
                if (this.Graph.GetEdgeShape(this.Graph.GetDualEdge(checkedEdge)) == null)
                {
                    throw new Exception("Reverse shape of " + checkedEdge + " is null !");
                }

                if (!this.Graph.GetEdgeShape(checkedEdge).Equals(OrthogonalShapeGraph.ReverseShape(this.Graph.GetEdgeShape(this.Graph.GetDualEdge(checkedEdge)))))
                {
                    throw new Exception("Reverse shape of " + checkedEdge + " shape: " + this.Graph.GetEdgeShape(checkedEdge) + " = " + this.Graph.GetEdgeShape(this.Graph.GetDualEdge(checkedEdge)));
                }
            }

            checkCursor.Next();
        }

        // Collapses repeated symbols left by concatenation, for example where the two halves meet
        // on the same symbol, and refreshes each pair through ReverseEdgeShape.
        IEdgeCursor cleanupCursor = this.LayoutGraph.GetEdgeCursor();
        while (cleanupCursor.Ok)
        {
            Edge cleanedEdge = cleanupCursor.Edge;
            string text3 = this.Graph.GetEdgeShape(cleanedEdge);
            if (text3 != null)
            {
                text3 = this.RemoveDuplicateSymbols(text3);
                this.Graph.SetEdgeShape(cleanedEdge, text3);
                this.Graph.ReverseEdgeShape(cleanedEdge);
            }

            cleanupCursor.Next();
        }

        // At a flat node whose four shapes all begin with the same kind of turn (all mode 1 or all
        // mode 0 in HasTurn), each edge drops its first symbol and becomes non-flexible. For
        // example, "^>" becomes ">".
        INodeCursor flatCursor = this.LayoutGraph.GetNodeCursor();
        while (flatCursor.Ok)
        {
            Node flatNode = flatCursor.Node;
            if (this.Graph.IsFlat(flatNode))
            {
                // The four-edge reads assume the flat node has exactly four out edges, as the
                // crossing pass requires for classified flat nodes.
                IEdgeCursor flatEdges = flatNode.GetOutEdgeCursor(null);
                Edge edgeA = flatEdges.Edge;
                string shapeA = this.Graph.GetEdgeShape(edgeA);
                flatEdges.CyclicNext();
                Edge edgeB = flatEdges.Edge;
                string shapeB = this.Graph.GetEdgeShape(edgeB);
                flatEdges.CyclicNext();
                Edge edgeC = flatEdges.Edge;
                string shapeC = this.Graph.GetEdgeShape(edgeC);
                flatEdges.CyclicNext();
                Edge edgeD = flatEdges.Edge;
                string shapeD = this.Graph.GetEdgeShape(edgeD);
                if (this.AllHaveTurn(1, shapeA, shapeB, shapeC, shapeD) || this.AllHaveTurn(0, shapeA, shapeB, shapeC, shapeD))
                {
                    this.Graph.SetEdgeShape(edgeA, LangSupport.SubstringFrom(shapeA, 1));
                    this.Graph.ReverseEdgeShape(edgeA);
                    flexibleMap.SetBool(edgeA, false);
                    this.Graph.SetEdgeShape(edgeB, LangSupport.SubstringFrom(shapeB, 1));
                    this.Graph.ReverseEdgeShape(edgeB);
                    flexibleMap.SetBool(edgeB, false);
                    this.Graph.SetEdgeShape(edgeC, LangSupport.SubstringFrom(shapeC, 1));
                    this.Graph.ReverseEdgeShape(edgeC);
                    flexibleMap.SetBool(edgeC, false);
                    this.Graph.SetEdgeShape(edgeD, LangSupport.SubstringFrom(shapeD, 1));
                    this.Graph.ReverseEdgeShape(edgeD);
                    flexibleMap.SetBool(edgeD, false);
                }
            }

            flatCursor.Next();
        }

        // Shortens shapes that turn twice the same way around a _ segment, but only where the end
        // being removed is free, as IsFreeEnd reports.
        IEdgeCursor replaceCursor = this.LayoutGraph.GetEdgeCursor();
        while (replaceCursor.Ok)
        {
            Edge replacedEdge = replaceCursor.Edge;
            string text4 = this.Graph.GetEdgeShape(replacedEdge);
            int length = (text4 == null) ? 0 : text4.Length;
            if (length > 2)
            {
                bool sourceFree = this.IsFreeEnd(replacedEdge, true);
                bool targetFree = this.IsFreeEnd(replacedEdge, false);
                // With three symbols and both ends free, "<_<" becomes "<" and ">_>" becomes ">".
                // At most one of each pair of patterns can match the unchanged text4.
                if (length == 3 & sourceFree & targetFree)
                {
                    this.ReplaceSymbol(replacedEdge, text4, "<_<", "<");
                    this.ReplaceSymbol(replacedEdge, text4, ">_>", ">");
                }
                else if (length == 4 & sourceFree)
                {
                    // A four-symbol shape is tried only against the source patterns when its
                    // source end is free; the target patterns are reached only when the source end
                    // is not free.
                    this.ReplaceSymbol(replacedEdge, text4, "<_<_", "<_");
                    this.ReplaceSymbol(replacedEdge, text4, ">_>_", ">_");
                }
                else if (length == 4 & targetFree)
                {
                    this.ReplaceSymbol(replacedEdge, text4, "_<_<", "_<");
                    this.ReplaceSymbol(replacedEdge, text4, "_>_>", "_>");
                }
                else if (length == 5)
                {
                    // Five symbols bounded by _ on both ends are shortened without a freeness
                    // test.
                    this.ReplaceSymbol(replacedEdge, text4, "_<_<_", "_<_");
                    this.ReplaceSymbol(replacedEdge, text4, "_>_>_", "_>_");
                }
            }

            replaceCursor.Next();
        }

        // For shapes longer than three symbols, drops a redundant leading or trailing turn when
        // the relevant end is flexible. ApplyShape then passes the freed flexibility on to the
        // neighbours.
        IEdgeCursor flexCursor = this.LayoutGraph.GetEdgeCursor();
        while (flexCursor.Ok)
        {
            Edge flexEdge = flexCursor.Edge;
            string text5 = this.Graph.GetEdgeShape(flexEdge);
            if (((text5 == null) ? 0 : text5.Length) > 3)
            {
                bool flexible = this.IsFlexible(flexEdge, text5, flexibleMap);
                bool reverseFlexible = this.IsReverseFlexible(flexEdge, flexibleMap);
                // For the repeated-turn shapes, the trimmed end is the dual's when the reverse end
                // is flexible (atSource false) and the edge's own otherwise.
                if (flexible | reverseFlexible)
                {
                    if ("_<_<".Equals(text5))
                    {
                        this.ApplyShape(flexEdge, "_<", !reverseFlexible, flexibleMap);
                    }
                    else if ("_>_>".Equals(text5))
                    {
                        this.ApplyShape(flexEdge, "_>", !reverseFlexible, flexibleMap);
                    }
                    else if ("^<^<".Equals(text5))
                    {
                        this.ApplyShape(flexEdge, "^<", !reverseFlexible, flexibleMap);
                    }
                    else if ("^>^>".Equals(text5))
                    {
                        this.ApplyShape(flexEdge, "^>", !reverseFlexible, flexibleMap);
                    }
                    else if (flexible)
                    {
                        // Mixed-turn shapes are shortened only at the source end. For example,
                        // "^>^<" keeps its last two symbols, "^<", and the edge's own flexibility
                        // is updated.
                        if ("^>^<".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "^<", true, flexibleMap);
                        }
                        else if ("^>^<^".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "^<^", true, flexibleMap);
                        }
                        else if ("^<^>".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "^>", true, flexibleMap);
                        }
                        else if ("^<^>^".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "^>^", true, flexibleMap);
                        }
                        else if ("_>_<".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "_<", true, flexibleMap);
                        }
                        else if ("_>_<_".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "_<_", true, flexibleMap);
                        }
                        else if ("_<_>".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "_>", true, flexibleMap);
                        }
                        else if ("_<_>_".Equals(text5))
                        {
                            this.ApplyShape(flexEdge, "_>_", true, flexibleMap);
                        }
                    }
                }
            }

            flexCursor.Next();
        }
    }

    /// <summary>
    /// The order matters: the shape is stored and mirrored first, because UpdateFlexibility reads
    /// the first symbol of the possibly dual edge's new shape.
    /// </summary>
    private void ApplyShape(Edge edge, string shape, bool atSource, IEdgeMap flexibleMap)
    {
        this.Graph.SetEdgeShape(edge, shape);
        this.Graph.ReverseEdgeShape(edge);
        this.UpdateFlexibility(edge, atSource, flexibleMap);
    }

    /// <summary>
    /// An end is free when its node is flat or when no other edge at that node starts with the same
    /// first symbol.
    /// </summary>
    private bool IsFreeEnd(Edge edge, bool atSource)
    {
        Node node = atSource ? edge.Source : edge.Target;
        return this.Graph.IsFlat(node) || this.IsOnlyEdgeInDirection(edge, atSource);
    }

    /// <summary>
    /// The end just shortened becomes fixed. Its previous and next neighbours around the node
    /// become flexible when their shapes start with the same symbol, since they may now take the
    /// turn instead.
    /// </summary>
    private void UpdateFlexibility(Edge edge, bool atSource, IEdgeMap flexibleMap)
    {
        Edge key = atSource ? edge : this.Graph.GetDualEdge(edge);
        flexibleMap.SetBool(key, false);
        char c = this.Graph.GetEdgeShape(key)[0];
        PlanarEmbedding embedding = this.Graph.GetBaseGraph();
        Edge prevEdge = embedding.GetPrevEdgeAroundNode(key);
        string text = this.Graph.GetEdgeShape(prevEdge);
        if (text != null && c == text[0])
        {
            flexibleMap.SetBool(prevEdge, true);
        }

        Edge nextEdge = embedding.GetNextEdgeAroundNode(key);
        string text2 = this.Graph.GetEdgeShape(nextEdge);
        if (text2 != null && c == text2[0])
        {
            flexibleMap.SetBool(nextEdge, true);
        }
    }

    /// <summary>
    /// Applies IsFlexible to the dual, so it judges the other end of the edge with the dual's own
    /// shape.
    /// </summary>
    private bool IsReverseFlexible(Edge edge, IEdgeMap flexibleMap)
    {
        Edge dualEdge = this.Graph.GetDualEdge(edge);
        string shape = this.Graph.GetEdgeShape(dualEdge);
        return this.IsFlexible(dualEdge, shape, flexibleMap);
    }

    /// <summary>
    /// An end is flexible only if flexibleMap allows it and, when its source has more than one out
    /// edge, the neighbours around the node are compatible with it losing a turn.
    /// </summary>
    private bool IsFlexible(Edge edge, string shape, IEdgeMap flexibleMap)
    {
        if (flexibleMap.GetBool(edge))
        {
            if (edge.Source.OutDegree != 1)
            {
                PlanarEmbedding embedding = this.Graph.GetBaseGraph();
                Edge prevEdge = embedding.GetPrevEdgeAroundNode(edge);
                Edge nextEdge = embedding.GetNextEdgeAroundNode(edge);
                // When the previous and next edges are the same edge, only one side is checked. It
                // is the next side when this edge is the classifier's first incoming or first
                // outgoing edge at its source, and the previous side otherwise.
                if (prevEdge == nextEdge)
                {
                    Edge firstIncoming = this.edgeClassifier.GetFirstIncoming(edge.Source);
                    Edge firstOutgoing = this.edgeClassifier.GetFirstOutgoing(edge.Source);
                    if (firstIncoming == edge || firstOutgoing == edge)
                    {
                        return this.AreNeighborsCompatible(shape, null, nextEdge, flexibleMap);
                    }

                    return this.AreNeighborsCompatible(shape, prevEdge, null, flexibleMap);
                }

                return this.AreNeighborsCompatible(shape, prevEdge, nextEdge, flexibleMap);
            }
        }

        // Reached when the map is false, which returns false, or when the source has a single out
        // edge, which returns true.
        return flexibleMap.GetBool(edge);
    }

    /// <summary>
    /// A neighbour starting with the same symbol must already turn away in the matching direction.
    /// For the previous neighbour that is the IsLeftTurnStart pairs such as "^&lt;"; for the next
    /// neighbour it is pairs such as "^&gt;". A two-symbol neighbour must also be able to bend at
    /// its far end. A null or empty shape is never compatible.
    /// </summary>
    private bool AreNeighborsCompatible(string shape, Edge prevEdge, Edge nextEdge, IEdgeMap flexibleMap)
    {
        if (!string.IsNullOrEmpty(shape))
        {
            char c = shape[0];
            if (prevEdge != null)
            {
                string text = this.Graph.GetEdgeShape(prevEdge);
                if (!string.IsNullOrEmpty(text) && c == text[0])
                {
                    // A one-symbol neighbour on the same side has no turn to give, so the edge
                    // cannot lose its turn.
                    if (text.Length == 1)
                    {
                        return false;
                    }

                    char c2 = text[1];
                    if ((c == '^' && c2 != '<') || (c == '_' && c2 != '>') || (c == '<' && c2 != '_') || (c == '>' && c2 != '^'))
                    {
                        return false;
                    }

                    // CanBend with atSource false checks the neighbour's dual, meaning the
                    // neighbour's far end.
                    if (text.Length == 2 && !this.CanBend(prevEdge, false, flexibleMap))
                    {
                        return false;
                    }
                }
            }

            if (nextEdge != null)
            {
                string text2 = this.Graph.GetEdgeShape(nextEdge);
                if (!string.IsNullOrEmpty(text2) && c == text2[0])
                {
                    if (text2.Length == 1)
                    {
                        return false;
                    }

                    char c3 = text2[1];
                    if ((c == '^' && c3 != '>') || (c == '_' && c3 != '<') || (c == '<' && c3 != '^') || (c == '>' && c3 != '_'))
                    {
                        return false;
                    }

                    if (text2.Length == 2 && !this.CanBend(nextEdge, false, flexibleMap))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Matches exactly the pairs for which HasTurn in mode 0 is true: ^ then &lt;, _ then &gt;,
    /// &lt; then _, and &gt; then ^.
    /// </summary>
    private static bool IsLeftTurnStart(string shape)
    {
        if (shape.Length < 2)
        {
            return false;
        }

        char c = shape[0];
        char c2 = shape[1];
        return (c == '^' && c2 == '<') || (c == '_' && c2 == '>') || (c == '<' && c2 == '_') || (c == '>' && c2 == '^');
    }

    /// <summary>
    /// The check applies to the edge itself or its dual, selected by atSource. Ends that are
    /// inflexible or whose source has a single out edge always allow bending. Otherwise the
    /// neighbour on the turning side must not start with the same symbol.
    /// </summary>
    private bool CanBend(Edge edge, bool atSource, IEdgeMap flexibleMap)
    {
        Edge shapedEdge = atSource ? edge : this.Graph.GetDualEdge(edge);
        if (shapedEdge.Source.OutDegree != 1 && flexibleMap.GetBool(shapedEdge))
        {
            string text = this.Graph.GetEdgeShape(shapedEdge);
            // With more than two out edges, the neighbour checked is the next one for a turn of
            // the IsLeftTurnStart kind and the previous one for any other turn.
            if (text != null && text.Length > 1 && shapedEdge.Source.OutDegree > 2)
            {
                char c = text[0];
                if (EdgeShapeAssigner.IsLeftTurnStart(text))
                {
                    Edge nextEdge = this.Graph.GetBaseGraph().GetNextEdgeAroundNode(shapedEdge);
                    string text2 = this.Graph.GetEdgeShape(nextEdge);
                    return text2 == null || text2[0] != c;
                }

                Edge prevEdge = this.Graph.GetBaseGraph().GetPrevEdgeAroundNode(shapedEdge);
                string text3 = this.Graph.GetEdgeShape(prevEdge);
                return text3 == null || text3[0] != c;
            }

            // Degree-2 sources and one-symbol shapes fall back to requiring that no other edge at
            // that end shares the first symbol.
            return this.IsOnlyEdgeInDirection(edge, atSource);
        }

        return true;
    }

    /// <summary>
    /// With atSource false, the target node and the dual's shape are used. Both the edge and its
    /// dual are skipped while scanning the node's out edges, so neither can count against itself.
    /// </summary>
    private bool IsOnlyEdgeInDirection(Edge edge, bool atSource)
    {
        Node node = atSource ? edge.Source : edge.Target;
        if (node.OutDegree == 1)
        {
            return true;
        }

        Edge dualEdge = this.Graph.GetDualEdge(edge);
        string text = atSource ? this.Graph.GetEdgeShape(edge) : this.Graph.GetEdgeShape(dualEdge);
        char c = text[0];
        IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
            Edge other = outEdgeCursor.Edge;
            if (other != edge && other != dualEdge)
            {
                string text2 = this.Graph.GetEdgeShape(other);
                if (text2 != null && text2.Length > 0 && c == text2[0])
                {
                    return false;
                }
            }

            outEdgeCursor.Next();
        }

        return true;
    }

    /// <summary>
    /// Only an exact match is rewritten, so callers can try several patterns against the same
    /// unchanged shape and at most one applies.
    /// </summary>
    protected virtual void ReplaceSymbol(Edge edge, string shape, string pattern, string replacement)
    {
        if (shape.Equals(pattern))
        {
            this.Graph.SetEdgeShape(edge, replacement);
            this.Graph.ReverseEdgeShape(edge);
        }
    }

    /// <summary>
    /// All four shapes must show the same kind of turn; any null or one-symbol shape makes the
    /// result false.
    /// </summary>
    private bool AllHaveTurn(int mode, string shape1, string shape2, string shape3, string shape4)
    {
        return this.HasTurn(mode, shape1) && this.HasTurn(mode, shape2) && this.HasTurn(mode, shape3) && this.HasTurn(mode, shape4);
    }

    /// <summary>
    /// Mode 1 is true when the second symbol follows the first in the cycle, for example "^&gt;" at
    /// positions 0 and 1, a distance of 1. Any other mode is true when the second symbol precedes
    /// it, for example "^&lt;" at positions 0 and 3, a distance of 3. A repeated symbol gives 0 and
    /// fails both tests.
    /// </summary>
    private bool HasTurn(int mode, string shape)
    {
        if (shape != null && shape.Length >= 2)
        {
            char c = shape[0];
            char c2 = shape[1];
            if (c == '+')
            {
                return false;
            }

            // The cycle is written twice, so searching for the second symbol from the first
            // symbol's position always finds a later occurrence and never has to wrap.
            string text = "^>_<^>_<";
            int num = text.IndexOf(c);
            int num2 = text.IndexOf(c2, num);
            if (mode == 1)
            {
                return num2 - num == 1;
            }

            return num2 - num == 3;
        }

        return false;
    }

    /// <summary>
    /// Drops a symbol equal to the one before it, except &lt; and &gt;, which are always kept. For
    /// example, "__&lt;_" becomes "_&lt;_" while "^&gt;&gt;" stays "^&gt;&gt;". The initial space
    /// means the first symbol is always kept.
    /// </summary>
    private string RemoveDuplicateSymbols(string shape)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        char previous = ' ';

        for (int i = 0; i < shape.Length; i++)
        {
            char current = shape[i];
            if (current == '>' || current == '<' || current != previous)
            {
                stringBuilder.Append(current);
            }

            previous = current;
        }

        return stringBuilder.ToString();
    }
}
