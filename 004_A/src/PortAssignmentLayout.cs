/*
 * Picks an orthogonal orientation for the owner's shape graph that best matches the edge angles in
 * the current drawing. Detach drives the run. BuildPortSegments measures each unfiltered edge's
 * angle against (0, 1) and splits each node's outgoing edges into PortSegments at the gaps between
 * consecutive unfiltered edges. MarkBendEdges flags the dual edges next to bends, and a
 * PortAwareEdgeDirector turns these maps and a uniform edge weight into a result map.
 * ChooseOrientation then tries all four directions on the first edge and keeps the one with the
 * least total angular deviation. SetOwner must be called before Detach, and every map Detach
 * creates is disposed before it returns.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class PortAssignmentLayout : IOwnedItem, ITimeLimitedStep {
    /// <summary>
    /// Default edge filter: it reports false for every edge, so no edge is excluded until
    /// SetEdgeFilter replaces it.
    /// </summary>
    private sealed class NullDataProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
    {
        public override bool GetBool(object dataHolder)
        {
            return false;
        }
    }

    /// <summary>
    /// Static and never assigned in this class, so Detach passes its default false to
    /// SetKeepOrientation for every instance.
    /// </summary>
    private static bool flag;

    protected zaldaNia.Algorithms.Graph graph;

    protected OrthogonalShapeGraph model;

    protected zaldaNia.Algorithms.IDataProvider edgeFilter;

    /// <summary>
    /// Holds the director's GetIndex result from the last Detach; it is 0 before any run.
    /// </summary>
    private int index;

    /// <summary>
    /// The three spacings set segment spacing in BuildPortSegments; primary and secondary spacing
    /// also set the per-edge weight in Detach.
    /// </summary>
    private int defaultSpacing = 10;

    private int primarySpacing = 5;

    private int secondarySpacing = 2;
    /// <summary>
    /// Passed to the director as its time limit; long.MaxValue by default.
    /// </summary>
    private long maxLength = long.MaxValue;

    public PortAssignmentLayout()
    {
        this.edgeFilter = new NullDataProvider();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual long MaxLength()
    {
        return this.maxLength;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetTimeLimit(long value)
    {
        this.maxLength = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph owner)
    {
        this.model = owner;
        // Detach casts this graph to LayoutGraph, so the owner's graph must be one.
        this.graph = owner.GetGraph();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetIndex()
    {
        return this.index;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetEdgeFilter(zaldaNia.Algorithms.IEdgeMap filter)
    {
        this.edgeFilter = filter;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int DefaultSpacing()
    {
        return this.defaultSpacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetDefaultSpacing(int value)
    {
        this.defaultSpacing = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int PrimarySpacing()
    {
        return this.primarySpacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetPrimarySpacing(int value)
    {
        this.primarySpacing = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int SecondarySpacing()
    {
        return this.secondarySpacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetSecondarySpacing(int value)
    {
        this.secondarySpacing = value;
    }

    public virtual void Detach()
    {
        LayoutGraph layoutGraph = (LayoutGraph)this.graph;
        INodeMap inodeMap = this.graph.CreateNodeMap();
        IEdgeMap iedgeMap = this.graph.CreateEdgeMap();
        // Fills the edge angle map and the per-node segment lists that the director and
        // ChooseOrientation use below.
        this.BuildPortSegments(layoutGraph, iedgeMap, this.edgeFilter, inodeMap);
        IEdgeMap iedgeMap2 = this.graph.CreateEdgeMap();
        this.MarkBendEdges(iedgeMap2);
        // Every edge gets the same weight; with the defaults 5 and 2 it is 2 * (5 + 2) = 14.
        int num = 2 * (this.primarySpacing + this.secondarySpacing);
        IEdgeMap iedgeMap3 = layoutGraph.CreateEdgeMap();
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            iedgeMap3.SetInt(edgeCursor.Edge, num);
            edgeCursor.Next();
        }
        PortAwareEdgeDirector stage = new PortAwareEdgeDirector();
        stage.SetOwner(this.model);
        stage.SetGroupNodeMap(inodeMap);
        stage.SetTimeLimit(this.maxLength);
        stage.SetFlexibleEdgeMap(iedgeMap2);
        stage.SetWeightMap(iedgeMap3);
        stage.SetKeepOrientation(flag);
        IEdgeMap iedgeMap4 = this.graph.CreateEdgeMap();
        stage.SetResultMap(iedgeMap4);
        // The director fills iedgeMap4, which ChooseOrientation then reads as the shapes map,
        // together with the measured angles.
        stage.Detach();
        this.ChooseOrientation(iedgeMap4, iedgeMap);
        this.model.RemoveFlatBends(null);
        // Maps created through layoutGraph are disposed through it and the rest through graph; the
        // index is read from the director before the last disposal.
        this.graph.DisposeEdgeMap(iedgeMap4);
        this.graph.DisposeEdgeMap(iedgeMap);
        this.graph.DisposeNodeMap(inodeMap);
        this.graph.DisposeEdgeMap(iedgeMap2);
        this.index = stage.GetIndex();
        layoutGraph.DisposeEdgeMap(iedgeMap3);
    }

    private void MarkBendEdges(IEdgeMap marked)
    {
        INodeCursor nodeCursor = this.graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            // Only out edges of bend nodes whose target is neither flat nor a bend are flagged,
            // and the flag goes on the edge's dual, not on the edge itself.
            if (this.model.IsBend(node))
            {
                IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
                while (outEdgeCursor.Ok)
                {
                    Edge edge = outEdgeCursor.Edge;
                    if (!this.IsFlatOrBend(edge.Target))
                    {
                        marked.SetBool(this.model.GetDualEdge(edge), true);
                    }
                    outEdgeCursor.Next();
                }
            }
            nodeCursor.Next();
        }
    }

    private void ChooseOrientation(IEdgeMap shapes, IEdgeMap angles)
    {
        OrthogonalDirection best = null;
        double num = double.MaxValue;
        // The graph's first edge is the edge handed to AssignShapes for every candidate direction.
        zaldaNia.Algorithms.Edge edge = this.graph.GetEdgeCursor().Edge;
        for (int i = 0; i < 4; i++)
        {
            // Codes 0 through 3 are tried, one per orthogonal direction.
            OrthogonalDirection direction = OrthogonalDirection.FromCode(i);
            this.model.AssignShapes(shapes, edge, direction);
            double num2 = 0.0;
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge2 = edgeCursor.Edge;
                // Edges excluded by the filter, either directly or through their dual, add nothing
                // to the score.
                if (!this.edgeFilter.GetBool(edge2) && !this.edgeFilter.GetBool(this.model.GetDualEdge(edge2)))
                {
                    // Expected angle in radians: the index of the direction symbol rotated by 2
                    // steps, times pi/2; index 3 gives 3pi/2.
                    double num3 = this.model.GetEdgeDirectionSymbol(edge2).RotateClockwiseBy(2).GetIndex() * 3.1415926535897931 / 2.0;
                    double num4 = angles.GetDouble(edge2);
                    // Edges whose stored angle is NaN add nothing to the score.
                    if (!double.IsNaN(num4))
                    {
                        double num5 = YVector.AddAngle(num3, -num4);
                        // Takes the shorter way round: a raw difference of 5.0 becomes 2pi - 5.0,
                        // about 1.28.
                        if (num5 > 3.1415926535897931)
                        {
                            num5 = 6.2831853071795862 - num5;
                        }
                        num2 += num5;
                    }
                }
                edgeCursor.Next();
            }
            // The comparison is strict, so on a tie the lower direction code wins.
            if (num2 < num)
            {
                num = num2;
                best = direction;
            }
        }
        // Reapplies the winner, because the loop leaves the last tried direction assigned.
        this.model.AssignShapes(shapes, edge, best);
    }

    private bool IsFlatOrBend(Node node)
    {
        return this.model.IsFlat(node) || this.model.IsBend(node);
    }

    private void BuildPortSegments(LayoutGraph layoutGraph, IEdgeMap angleMap, IDataProvider filter, INodeMap segmentMap)
    {
        // Per-edge angles indexed by edge.Index, so every index must be below EdgeCount; filtered
        // edges keep 0 here and get no angleMap entry.
        double[] array = new double[layoutGraph.EdgeCount];
        YVector yVector = new YVector(0.0, 1.0);
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            if (!filter.GetBool(edge))
            {
                YVector yVector2 = new YVector(layoutGraph.GetTargetPointAbs(edge), layoutGraph.GetSourcePointAbs(edge));
                // Angle of the vector built from the target and source points, measured against
                // (0, 1); it is stored both in the local array and in angleMap for
                // ChooseOrientation.
                double num = YVector.Angle(yVector, yVector2);
                array[edge.Index] = num;
                angleMap.SetDouble(edge, num);
            }
            edgeCursor.Next();
        }
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            YList yList = new YList();
            // Counts unfiltered out edges; a node with fewer than two of them gets an empty
            // segment list.
            int num2 = 0;
            IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
            while (outEdgeCursor.Ok)
            {
                if (!filter.GetBool(outEdgeCursor.Edge))
                {
                    num2++;
                }
                outEdgeCursor.Next();
            }
            if (num2 >= 2)
            {
                IEdgeCursor outEdgeCursor2 = node.GetOutEdgeCursor();
                // Skips to the first unfiltered out edge, which exists because at least two do.
                while (filter.GetBool(outEdgeCursor2.Edge))
                {
                    outEdgeCursor2.Next();
                }
                PortSegment segment = new PortSegment();
                segment.AddEdge(outEdgeCursor2.Edge);
                // Slot 0 holds the unfiltered edge that opened the current segment, and slot 1
                // holds the edge being visited.
                zaldaNia.Algorithms.Edge[] array2 = new zaldaNia.Algorithms.Edge[2];
                array2[0] = outEdgeCursor2.Edge;
                outEdgeCursor2.Next();
                int num3 = 0;
                // Runs OutDegree steps with CyclicNext, so the walk wraps round and ends on the
                // starting edge, which closes the last gap. With unfiltered edges e0, e1 and e2 it
                // visits e1, e2, e0 and makes three segments. Filtered edges join the open segment
                // without closing it.
                while (num3 < node.OutDegree)
                {
                    array2[1] = outEdgeCursor2.Edge;
                    segment.AddEdge(array2[1]);
                    if (!filter.GetBool(array2[1]))
                    {
                        int num4;
                        // Angular gap from the previous unfiltered edge to this one.
                        double num5 = YVector.AddAngle(array[array2[1].Index], -array[array2[0].Index]);
                        // When the two angles are equal, the order of the two relative source
                        // points decides between side -1 and side 3.
                        if (num5 == 0.0)
                        {
                            YVector yVector3 = new YVector(layoutGraph.GetSourcePointRel(array2[0]), null);
                            YVector yVector4 = new YVector(layoutGraph.GetSourcePointRel(array2[1]), null);
                            if (YVector.RightOf(yVector3, yVector4))
                            {
                                num4 = -1;
                            }
                            else
                            {
                                num4 = 3;
                            }
                        }
                        else
                        {
                            // Rounds the gap to whole quarter turns and subtracts 1: pi/2 gives 0,
                            // pi gives 1, 3pi/2 gives 2, and a gap under pi/4 gives -1.
                            num4 = LangSupport.TruncateToInt(Math.Floor(2.0 * num5 / 3.1415926535897931 + 0.5)) - 1;
                        }
                        segment.SetSide(num4);
                        // At bend nodes spacing depends on the side. With the defaults, side 0
                        // gets max(0, 2 * (5 - 2)) = 6, side 2 gets max(0, 2 * (2 - 5)) = 0, and
                        // any other side gets 10.
                        if (this.model.IsBend( node))
                        {
                            if (num4 == 0)
                            {
                                segment.SetSpacing( (int?)Math.Max(0, 2 * (this.primarySpacing - this.secondarySpacing)));
                            }
                            else if (num4 == 2)
                            {
                                segment.SetSpacing( (int?)Math.Max(0, 2 * (this.secondarySpacing - this.primarySpacing)));
                            }
                            else
                            {
                                segment.SetSpacing( (int?)this.defaultSpacing);
                            }
                        }
                        else
                        {
                            segment.SetSpacing((int?)this.defaultSpacing);
                        }
                        // The closed segment is stored and a new one starts with the same edge, so
                        // neighbouring segments share their bounding edge.
                        yList.Add(segment);
                        segment = new PortSegment();
                        segment.AddEdge(array2[1]);
                        array2[0] = array2[1];
                    }
                    num3++;
                    outEdgeCursor2.CyclicNext();
                }
            }
            // Every node gets a list, possibly an empty one.
            segmentMap.Set(node, yList);
            nodeCursor.Next();
        }
    }
}
