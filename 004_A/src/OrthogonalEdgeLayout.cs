/*
 * Turns an orthogonal shape graph into node positions. First it splits shape edges and resets edge
 * tags to 1. When a node-size data provider is present, it then refines the flagged faces with
 * dummy nodes, port connections and extra edges, and expands each sized node into out-edge stubs
 * joined by boundary edges whose lengths are grid units taken from the node size. Finally it hands
 * the shape graph to an OrthogonalRouter and scales the router's grid positions by GridSize into
 * node centers. SetOwner must run before Reset, and GridSize, Style, Depth and IsEnabled should be
 * set before it, since Reset reads them.
 */
using System;
using zaldaNia.Layout;

internal class OrthogonalEdgeLayout : IPropertyHolder
{
    /// <summary>
    /// Style values read by Reset: each one selects a different aligner for the router, while all
    /// three use the same EdgeRotationPass placer.
    /// </summary>
    public const short StyleDefault = 0;

    public const short StyleCompact = 1;

    public const short StyleBalanced = 2;

    /// <summary>
    /// Set by SetOwner; every angle, direction symbol, shape, tag and weight that Reset writes is
    /// stored through this object.
    /// </summary>
    private OrthogonalShapeGraph shapeGraph;

    /// <summary>
    /// The shape graph's own graph, cast once in SetOwner; Reset creates nodes and edges in it and
    /// writes the final node centers to it.
    /// </summary>
    private zaldaNia.Layout.LayoutGraph layoutGraph;

    /// <summary>
    /// Assigned inside Reset from shapeGraph.GetBaseGraph(); GetMirrorEdge reads it, so the edge
    /// helpers below only work once Reset has assigned it.
    /// </summary>
    internal PlanarizedEmbedding edgeMapper;

    private short style;

    /// <summary>
    /// Grid spacing: node and face sizes are divided by it to get lengths in grid units, and the
    /// router's grid coordinates are multiplied by it. A zero value makes those float divisions
    /// yield infinity or NaN.
    /// </summary>
    public int GridSize;

    private bool enabled;

    /// <summary>
    /// Starts at 3 and is passed unchanged to the router's SetPostProcessMode.
    /// </summary>
    private int depth = 3;

    public OrthogonalEdgeLayout()
    {
    }

    /// <summary>
    /// Must be called before Reset, which dereferences both fields; the cast throws
    /// InvalidCastException if GetGraph returns something that is not a LayoutGraph.
    /// </summary>
    public virtual void SetOwner(OrthogonalShapeGraph graph)
    {
        shapeGraph = graph;
        layoutGraph = (LayoutGraph) shapeGraph.GetGraph();
    }

    /// <summary>
    /// Same effect as assigning the public GridSize field directly.
    /// </summary>
    public virtual void SetCount(int count)
    {
        GridSize = count;
    }

    public virtual short Style
    {
        // Write-only. A value other than the three Style constants matches no case in Reset's
        // switch, so no aligner or placer is set on the router.
        set { style = value; }
    }

    // ********************* PROPERTIES (PARAMETERS) ******************************

    public virtual int Depth
    {
        // Read only when Reset configures the router's post-process mode.
        get { return depth; }
        set { depth = value; }
    }

    public virtual bool IsEnabled
    {
        // Passed to the router's SetInverted in Reset; not used anywhere else here.
        get { return enabled; }
        set { enabled = value; }
    }

    // ************************ IPropertyHolder (Interface) Implementation *************************

    public virtual void Reset()
    {
        // Runs in fixed order: split shape edges, tag all edges 1, then (only if a node-size
        // provider exists) two face passes and a node pass, then set every weight to 1 and route.
        // Each pass reads angles written by the one before it, so their order matters.
        zaldaNia.Algorithms.IDataProvider iDataProvider;
        zaldaNia.Algorithms.IDataProvider iDataProvider2;

        // The loop walks an array built before any split, so edges created by SplitShapeEdge are
        // not revisited in this loop.
        foreach(zaldaNia.Algorithms.Edge edge in layoutGraph.GetEdgeArray())
        {
            if (!shapeGraph.IsInserted(edge))
                shapeGraph.SplitShapeEdge(edge);
        }

        // Face flag provider; GetBool on a face decides whether both face passes process it. The
        // variable is overwritten in the node pass, after the face passes have finished with it.
        iDataProvider = layoutGraph.GetDataProvider(NodeFaceKeys.NodeFacesDpKey);

        {
            edgeMapper = (PlanarizedEmbedding) shapeGraph.GetBaseGraph();

            zaldaNia.Algorithms.Node[] arrayNodes;
            zaldaNia.Algorithms.IEdgeCursor ec;
            zaldaNia.Algorithms.Edge ec_e_cur;
            zaldaNia.Algorithms.Edge e2;

            int[] nodeSizes;
            zaldaNia.Algorithms.IEdgeCursor inEdges;
            zaldaNia.Algorithms.Edge inEdge;

            {
                // Baseline tag of 1 on every edge; later passes overwrite tags only on the edges
                // they create or resize.
                zaldaNia.Algorithms.IEdgeCursor allEdges = shapeGraph.GetGraph().GetEdgeCursor();
                while (allEdges.Ok)
                {
                    shapeGraph.SetEdgeTag(allEdges.Edge, 1);
                    allEdges.Next();
                }
            }

            // When this provider is null, the face and node passes are skipped entirely and Reset
            // goes straight to weights and routing.
            iDataProvider2 = layoutGraph.GetDataProvider(FixedSizeDegreeReducer.NodeSizeDpKey);

            if (iDataProvider2 != null)
            {
                zaldaNia.Algorithms.ICursor bCursor = shapeGraph.GetFaceCursor();
                Face block;

                // First face pass: for each flagged face, insert a dummy node at qualifying
                // corners, then attach two PortConnection shapes sized from the face's entry in
                // the node-size provider.
                while (bCursor.Ok)
                {
                    block = (Face)bCursor.Current;

                    if (iDataProvider.GetBool(block))
                    {
                        ec = block.GetEdgeCursor();
                        while (ec.Ok)
                        {
                            ec_e_cur = ec.Edge;
                            // Qualifying edge: its angle is 1 and its source has more than two out
                            // edges.
                            if (shapeGraph.GetEdgeAngle(ec_e_cur) == 1 && ec_e_cur.Source.OutDegree > 2)
                            {
                                OrthogonalDirection nextDirection;
                                OrthogonalDirection edgeDirection;
                                zaldaNia.Algorithms.Edge key;
                                OrthogonalDirection value;

                                // e2 is the next out edge around the same source, wrapping to the
                                // first. If e2 and the current edge differ in verticality, the
                                // dummy goes on the mirror of the previous out edge instead of the
                                // current edge.
                                e2 = GetCyclicNextOutEdge(ec_e_cur);
                                nextDirection = shapeGraph.GetEdgeDirectionSymbol(e2);
                                edgeDirection = shapeGraph.GetEdgeDirectionSymbol(ec_e_cur);
                                key = ec_e_cur;
                                if (shapeGraph.GetEdgeDirectionSymbol(ec_e_cur).IsVertical() != nextDirection.IsVertical())
                                    key = GetMirrorEdge(GetCyclicPrevOutEdge(ec_e_cur));

                                // The dummy splits key into bel2 (key.Source to the dummy) and
                                // bel3 (the dummy to key.Target); the shape, angle and tag lines
                                // below are written on these halves.
                                edgeMapper.MarkAsOriginal(key);
                                zaldaNia.Algorithms.Node bel = edgeMapper.InsertDummyNode(key);
                                zaldaNia.Algorithms.Edge bel2 = bel.GetEdgeFrom(key.Source);
                                zaldaNia.Algorithms.Edge bel3 = bel.GetEdgeTo(key.Target);

                                value = shapeGraph.GetEdgeDirectionSymbol(key);

                                int dirSource, dirTarget;

                                // Both old angles are read before any rewrite, because the
                                // branches below copy one of them onto a half edge.
                                dirSource = shapeGraph.GetEdgeAngle(key);
                                dirTarget = shapeGraph.GetEdgeAngle(GetMirrorEdge(key));

                                // The two branches mirror each other: the rotated direction and
                                // the inherited old angle move to whichever half sits on the
                                // corner side.
                                if (key == ec_e_cur)
                                {
                                    shapeGraph.SetEdgeShapeSymbol(bel2, value.RotateClockwise());
                                    shapeGraph.SetEdgeShapeSymbol(bel3, value);
                                    shapeGraph.ReverseEdgeShape(bel2);
                                    shapeGraph.ReverseEdgeShape(bel3);

                                    shapeGraph.SetEdgeAngle(bel3, 1);
                                    shapeGraph.SetEdgeAngle(bel2, 2);
                                    shapeGraph.SetEdgeAngle(GetMirrorEdge(bel2), 3);
                                    // The mirror of bel3 keeps key's former mirror angle, so the
                                    // angle at key.Target is unchanged by the split.
                                    shapeGraph.SetEdgeAngle(GetMirrorEdge(bel3), dirTarget);

                                    shapeGraph.SetEdgeAngle(e2, 1);
                                }
                                else
                                {
                                    shapeGraph.SetEdgeShapeSymbol(bel2, value);
                                    shapeGraph.SetEdgeShapeSymbol(bel3, value.RotateCounterclockwise());
                                    shapeGraph.ReverseEdgeShape(bel2);
                                    shapeGraph.ReverseEdgeShape(bel3);

                                    shapeGraph.SetEdgeAngle(bel3, 1);
                                    // Here bel2 keeps key's former source angle, and the current
                                    // edge's angle is raised to 2 to match the new corner.
                                    shapeGraph.SetEdgeAngle(bel2, dirSource);
                                    shapeGraph.SetEdgeAngle(GetMirrorEdge(bel2), 3);
                                    shapeGraph.SetEdgeAngle(GetMirrorEdge(bel3), 1);
                                    shapeGraph.SetEdgeAngle(ec_e_cur, 2);
                                }

                                // The four new half edges get the baseline tag 1, the same as
                                // every edge got before this pass.
                                shapeGraph.SetEdgeTag(bel2, 1);
                                shapeGraph.SetEdgeTag(bel3, 1);
                                shapeGraph.SetEdgeTag(GetMirrorEdge(bel2), 1);
                                shapeGraph.SetEdgeTag(GetMirrorEdge(bel3), 1);
                            }
                            ec.Next();
                        }

                        // Four slots indexed by direction, so GetIndex must return 0 to 3. A slot
                        // stays null if no angle-1 edge has that direction; if several do, the
                        // last one visited wins.
                        arrayNodes = new zaldaNia.Algorithms.Node[4];
                        inEdges = block.GetEdgeCursor();
                        while (inEdges.Ok)
                        {
                            inEdge = inEdges.Edge;
                            if (shapeGraph.GetEdgeAngle(inEdge) == 1)
                            {
                                arrayNodes[shapeGraph.GetEdgeDirectionSymbol(inEdge).GetIndex()] = (inEdge.Source);
                            }
                            inEdges.Next();
                        }

                        // The node-size provider is queried with the face itself and read as an
                        // int array; faces with no entry get no port connections.
                        nodeSizes = (int[]) iDataProvider2.Get(block);
                        if (nodeSizes != null)
                        {
                            // Example: nodeSizes[0] = 45 with GridSize 10 gives floor(4.5) = 4,
                            // plus 1, so left = 5.
                            int left = LangSupport.TruncateToInt(Math.Floor((float) nodeSizes [0] / (float) GridSize)) + 1;
                            int right = LangSupport.TruncateToInt(Math.Floor((float) nodeSizes [1] / (float) GridSize)) + 1;

                            // Uses only slots 1, 0 and 2; a null slot is passed straight into the
                            // PortConnection constructor.
                            PortConnection topLeft = new PortConnection(arrayNodes [1], arrayNodes [0], left, 1, OrthogonalDirection.Right);
                            shapeGraph.AddShape(topLeft);

                            PortConnection bottomRight = new PortConnection(arrayNodes [2], arrayNodes [1], right, 1, OrthogonalDirection.Down);
                            shapeGraph.AddShape(bottomRight);
                        }
                    }

                    bCursor.Next();
                }

                // Second face pass: for flagged faces, add an edge across qualifying corner pairs,
                // splitting the neighboring face.
                zaldaNia.Algorithms.ICursor blockCursor = shapeGraph.GetFaceCursor();
                Face block2;
                zaldaNia.Algorithms.IEdgeCursor inEdges2;
                int noOfInEdges;
                zaldaNia.Algorithms.Edge EdgesOfBlock;
                int k22;
                zaldaNia.Algorithms.Edge edge2;
                zaldaNia.Algorithms.Edge edge3;
                zaldaNia.Algorithms.Edge edge44;
                zaldaNia.Algorithms.Edge edge45;
                Face block1;
                zaldaNia.Algorithms.Edge edge4;

                while (blockCursor.Ok)
                {
                    block2 = (Face)blockCursor.Current;
                    if (iDataProvider.GetBool(block2))
                    {
                        inEdges2 = block2.GetEdgeCursor();
                        // The size is read before scanning, so the later loop covers each edge of
                        // the face exactly once, however far the scan below advanced.
                        noOfInEdges = inEdges2.Size;
                        while (inEdges2.Ok)
                        {
                            // Moves the cursor to the first angle-1 edge of the face; the loop
                            // below starts there.
                            if (shapeGraph.GetEdgeAngle(inEdges2.Edge) == 1)
                                break;
                            inEdges2.Next();
                        }
                        // Holds the mirror of the last edge44 that received a new edge, so the
                        // next edge can chain onto it. It is cleared whenever the direction test
                        // fails.
                        EdgesOfBlock = null;
                        // CyclicNext wraps past the last face edge, so noOfInEdges steps visit
                        // every edge once starting from the angle-1 edge.
                        for (k22 = 0; k22 < noOfInEdges; k22++)
                        {
                            edge2 = inEdges2.Edge;
                            // edge44 is the mirror of the edge before edge2's mirror around its
                            // source; edge45 follows edge2 around edge2's source.
                            edge3 = edgeMapper.GetLinkedEdge(edge2);
                            edge44 = GetMirrorEdge(GetCyclicPrevOutEdge(edge3));
                            edge45 = GetCyclicNextOutEdge(edge2);

                            // A new edge is considered only where edge44 and edge45 point in
                            // opposite directions.
                            if (shapeGraph.GetEdgeDirectionSymbol(edge44).Opposite().IsSameDirection(shapeGraph.GetEdgeDirectionSymbol(edge45)))
                            {
                                block1 = edgeMapper.GetFace(edge44);

                                // Proceed if edge44's source has degree 2 and either no chain is
                                // open and edge45's target has degree 2, or edge45 is exactly the
                                // edge left by the previous insertion.
                                if (((EdgesOfBlock == null && edge45.Target.Degree == 2) || EdgesOfBlock == edge45) &&
                                    edge44.Source.Degree == 2)
                                {
                                    EdgesOfBlock = GetMirrorEdge(edge44);
                                    // The new edge runs from edge45's target to edge44's source
                                    // and splits the face that holds edge44.
                                    edge4 = layoutGraph.CreateEdge(edge45.Target, edge44.Source);
                                    edgeMapper.MarkAsOriginal(edge4);
                                    edgeMapper.SplitFace(block1, edge4);
                                    shapeGraph.SetEdgeAngle(edge4, 1);
                                    shapeGraph.SetEdgeAngle(GetMirrorEdge(edge4), 3);
                                    shapeGraph.SetEdgeAngle(edge44, 1);
                                    // The out edge after edge4 gives up one unit of angle to the
                                    // new edge; for example 3 becomes 2.
                                    shapeGraph.SetEdgeAngle(GetCyclicNextOutEdge(edge4), shapeGraph.GetEdgeAngle(GetCyclicNextOutEdge(edge4)) - 1);
                                    // edge4 and its mirror copy edge2's direction symbols, so the
                                    // new edge runs parallel to edge2.
                                    shapeGraph.SetEdgeShapeSymbol(edge4, shapeGraph.GetEdgeDirectionSymbol(edge2));
                                    shapeGraph.SetEdgeShapeSymbol(GetMirrorEdge(edge4), shapeGraph.GetEdgeDirectionSymbol(GetMirrorEdge(edge2)));
                                    shapeGraph.SetEdgeTag(edge4, 1);
                                    shapeGraph.SetEdgeTag(GetMirrorEdge(edge4), 1);

                                    // The shape graph's angle, planarity and shape checks run
                                    // after every single insertion, not once at the end of the
                                    // pass.
                                    shapeGraph.CheckAngleSums();
                                    shapeGraph.RequirePlanar();
                                    shapeGraph.CheckShapes();
                                }
                            }
                            else
                                EdgesOfBlock = null;
                            inEdges2.CyclicNext();
                        }
                    }
                    blockCursor.Next();
                }

                // Node pass: each node with a size entry gets a dummy on every out edge, plus an
                // extra stub if it has exactly one out edge, then edges joining the ends of
                // consecutive out edges.
                zaldaNia.Algorithms.INodeCursor nc = layoutGraph.GetNodeCursor();
                while (nc.Ok)
                {
                    zaldaNia.Algorithms.Node node = nc.Node;
                    // The same node-size provider, now read with a node as the key and cast to
                    // YDimension; nodes without an entry are left unchanged.
                    iDataProvider = layoutGraph.GetDataProvider(FixedSizeDegreeReducer.NodeSizeDpKey);
                    zaldaNia.Algorithms.Geometry.YDimension nodeDimension = (zaldaNia.Algorithms.Geometry.YDimension) iDataProvider.Get(node);
                    if (nodeDimension != null)
                    {
                        // Out edges are copied into a list first, so the dummies inserted below do
                        // not alter the sequence this loop walks.
                        zaldaNia.Algorithms.EdgeList outEdges = new zaldaNia.Algorithms.EdgeList(node.GetOutEdgeCursor(null));
                        zaldaNia.Algorithms.Edge firstEdgeOfList;
                        zaldaNia.Algorithms.IEdgeCursor edges = outEdges.Edges();
                        zaldaNia.Algorithms.Edge edge;
                        OrthogonalDirection edgeDescriptor;
                        int dirSource, edgeMainType;
                        string edgeLabel;
                        zaldaNia.Algorithms.Edge outTerminal;
                        zaldaNia.Algorithms.Edge inTerminal;
                        double lengthSource;
                        while (edges.Ok)
                        {
                            edge = edges.Edge;
                            // Direction, both angles and shape string are captured before the
                            // split, because the two resulting halves inherit them.
                            edgeDescriptor = shapeGraph.GetEdgeDirectionSymbol(edge);
                            dirSource = shapeGraph.GetEdgeAngle(edge);
                            edgeMainType = shapeGraph.GetEdgeAngle(edgeMapper.GetLinkedEdge(edge));
                            edgeLabel = shapeGraph.GetEdgeShape(edge);

                            // If the edge is flagged, the dummy is inserted on its linked edge
                            // rather than on the edge itself.
                            zaldaNia.Algorithms.Node opposite = edgeMapper.InsertDummyNode(edgeMapper.IsEdgeFlagged(edge) ? edgeMapper.GetLinkedEdge(edge) : edge);
                            outTerminal = opposite.GetEdgeFrom(edge.Source);
                            inTerminal = opposite.GetEdgeTo(edge.Target);

                            // The half at the node becomes a straight run in the edge's direction;
                            // the far half keeps the original shape string.
                            shapeGraph.SetEdgeShape(outTerminal, edgeDescriptor.ToString());
                            shapeGraph.ReverseEdgeShape(outTerminal);

                            shapeGraph.SetEdgeShape(inTerminal, edgeLabel);
                            shapeGraph.ReverseEdgeShape(inTerminal);

                            // The outer ends keep the old angles, while the two angles at the
                            // dummy are set to 2.
                            shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(inTerminal), edgeMainType);
                            shapeGraph.SetEdgeAngle(outTerminal, dirSource);

                            shapeGraph.SetEdgeAngle(inTerminal, 2);
                            shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(outTerminal), 2);

                            // All four halves get weight 1.0; every edge weight is set to 1 again
                            // just before routing.
                            shapeGraph.SetEdgeWeight(outTerminal, 1.0);
                            shapeGraph.SetEdgeWeight(edgeMapper.GetLinkedEdge(outTerminal), 1.0);
                            shapeGraph.SetEdgeWeight(inTerminal, 1.0);
                            shapeGraph.SetEdgeWeight(edgeMapper.GetLinkedEdge(inTerminal), 1.0);

                            // Stub length is half the node's extent along the edge's axis, plus 1.
                            // Example: width 50, GridSize 10 gives floor(2.5) = 2, plus 1, so a
                            // tag of 3.
                            lengthSource = 1;
                            if (edgeDescriptor.IsHorizontal())
                                lengthSource = Math.Floor(.5 * nodeDimension.WidthValue / (float) GridSize) + 1;
                            else
                                lengthSource = Math.Floor(.5 * nodeDimension.HeightValue / (float) GridSize) + 1;

                            // The stub half and its mirror both carry the half-size length; the
                            // far halves get tag 1.
                            shapeGraph.SetEdgeTag(outTerminal, LangSupport.TruncateToInt(lengthSource));
                            shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(outTerminal), LangSupport.TruncateToInt(lengthSource));

                            shapeGraph.SetEdgeTag(inTerminal, 1);
                            shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(inTerminal), 1);
                            edges.Next();
                        }
                        // A node with a single out edge gets a second stub pointing the opposite
                        // way, inserted into the face of the first.
                        if (node.OutDegree == 1)
                        {
                            zaldaNia.Algorithms.Edge singleOutEdge;
                            Face block3;
                            OrthogonalDirection edgeDescriptor3;
                            zaldaNia.Algorithms.Node auxNode;
                            zaldaNia.Algorithms.Edge newEdge;

                            int lowLeft, topRight;

                            singleOutEdge = node.FirstOutEdge;
                            block3 = edgeMapper.GetFace(singleOutEdge);
                            edgeDescriptor3 = shapeGraph.GetEdgeDirectionSymbol(singleOutEdge);
                            // The auxiliary node and edge are new; the edge is marked original and
                            // placed into block3 beside the existing out edge.
                            auxNode = layoutGraph.CreateNode();
                            newEdge = layoutGraph.CreateEdge(node, auxNode);
                            edgeMapper.MarkAsOriginal(newEdge);
                            edgeMapper.AssignEdgeToFace(newEdge, auxNode, block3);
                            shapeGraph.SetEdgeAngle(newEdge, 2);
                            shapeGraph.SetEdgeAngle(GetMirrorEdge(newEdge), 4);
                            shapeGraph.SetEdgeAngle(singleOutEdge, 2);

                            // The new stub points opposite the existing out edge, so it lies on
                            // the same axis.
                            shapeGraph.SetEdgeShapeSymbol(newEdge, edgeDescriptor3.Opposite());
                            shapeGraph.ReverseEdgeShape(newEdge);


                            // Half-size lengths as above; with width 40, height 20 and GridSize 10
                            // these are 3 and 2.
                            lowLeft = LangSupport.TruncateToInt(Math.Floor(.5 * nodeDimension.WidthValue / (float) GridSize)) + 1;
                            topRight = LangSupport.TruncateToInt(Math.Floor(.5 * nodeDimension.HeightValue / (float) GridSize)) + 1;

                            // A vertical stub takes the height-based length and a horizontal one
                            // the width-based length.
                            if (edgeDescriptor3.IsVertical())
                            {
                                shapeGraph.SetEdgeTag(newEdge, topRight);
                                shapeGraph.SetEdgeTag(GetMirrorEdge(newEdge), topRight);
                            }
                            else
                            {
                                shapeGraph.SetEdgeTag(newEdge, lowLeft);
                                shapeGraph.SetEdgeTag(GetMirrorEdge(newEdge), lowLeft);
                            }
                        }

                        // Seeded with the last out edge, so the first loop step pairs the last
                        // edge with the first, making the pairing cyclic.
                        firstEdgeOfList = node.LastOutEdge;

                        // A fresh snapshot, which now includes the auxiliary stub if one was
                        // added.
                        zaldaNia.Algorithms.IEdgeCursor allEdges2 = new zaldaNia.Algorithms.EdgeList(node.GetOutEdgeCursor(null)).Edges();
                        while (allEdges2.Ok)
                        {
                            zaldaNia.Algorithms.Edge edge1 = allEdges2.Edge;
                            OrthogonalDirection edgeDescriptor1 = shapeGraph.GetEdgeDirectionSymbol(edge1);
                            int edgeMainType1 = shapeGraph.GetEdgeAngle(edge1);
                            string edgeLabel1 = shapeGraph.GetEdgeShape(edge1);
                            zaldaNia.Algorithms.Node node11 = edge1.Target;
                            zaldaNia.Algorithms.Node node22 = firstEdgeOfList.Target;
                            Face block6 = edgeMapper.GetFace(edge1);
                            zaldaNia.Algorithms.Edge edge5 = edgeMapper.GetLinkedEdge(firstEdgeOfList);
                            // prevEdge and nextEdge fix where edge6 enters the face at each end
                            // when the face is split.
                            zaldaNia.Algorithms.Edge prevEdge = GetMirrorEdge(GetCyclicPrevOutEdge(GetMirrorEdge(firstEdgeOfList)));
                            zaldaNia.Algorithms.Edge nextEdge = edge1;
                            zaldaNia.Algorithms.Edge turnEdge = GetCyclicNextOutEdge(GetMirrorEdge(edge1));
                            // Both angles are read before the split, because the angle-2 case sets
                            // turnEdge and source to these values minus 1.
                            int startRight = shapeGraph.GetEdgeAngle(turnEdge);
                            zaldaNia.Algorithms.Edge edge7 = GetMirrorEdge(firstEdgeOfList);
                            int dirTarget = shapeGraph.GetEdgeAngle(edge7);

                            zaldaNia.Algorithms.Edge edge6 = null;

                            // edge6 joins the far end of the previous stub to the far end of
                            // edge1.
                            edge6 = layoutGraph.CreateEdge(node22, node11);

                            edgeMapper.MarkAsOriginal(edge6);
                            edgeMapper.SplitFaceWithEdges(block6, edge6, prevEdge, nextEdge);


                            // edge1's angle picks how edge6 is bent: value 1 inserts one dummy
                            // node, 2 and 3 call SplitEdgeIntoSegments with that count. Other
                            // values leave edge6 as a single edge with no angles or tags set here.
                            if (edgeMainType1 == 1)
                            {
                                // One bend: the first half follows edge1's direction and the
                                // second half runs rotated clockwise from it.
                                zaldaNia.Algorithms.Node opposite = edgeMapper.InsertDummyNode(edge6);
                                zaldaNia.Algorithms.Edge newOutTerminal = opposite.GetEdgeFrom(edge6.Source);
                                zaldaNia.Algorithms.Edge newInTerminal = opposite.GetEdgeTo(edge6.Target);

                                shapeGraph.SetEdgeShape(newOutTerminal, edgeDescriptor1.ToString());
                                shapeGraph.ReverseEdgeShape(newOutTerminal);

                                shapeGraph.SetEdgeShape(newInTerminal, edgeDescriptor1.RotateClockwise().ToString());
                                shapeGraph.ReverseEdgeShape(newInTerminal);

                                shapeGraph.SetEdgeAngle(turnEdge, 1);
                                shapeGraph.SetEdgeAngle(newOutTerminal, 1);
                                shapeGraph.SetEdgeAngle(GetMirrorEdge(newOutTerminal), 1);
                                shapeGraph.SetEdgeAngle(newInTerminal, 3);
                                shapeGraph.SetEdgeAngle(GetMirrorEdge(newInTerminal), 1);
                                shapeGraph.SetEdgeAngle(GetMirrorEdge(firstEdgeOfList), 1);

                                // The bent halves copy the lengths of the two stubs they connect,
                                // so the corner lines up with both stub ends.
                                shapeGraph.SetEdgeTag(newOutTerminal, shapeGraph.GetEdgeTag(firstEdgeOfList));
                                shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(newOutTerminal), shapeGraph.GetEdgeTag(newOutTerminal));

                                shapeGraph.SetEdgeTag(newInTerminal, shapeGraph.GetEdgeTag(edge1));
                                shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(newInTerminal), shapeGraph.GetEdgeTag(newInTerminal));
                            }
                            else if (edgeMainType1 == 2)
                            {
                                // Three pieces are popped from the split result; the names follow
                                // pop order.
                                zaldaNia.Algorithms.EdgeList newEdges_ = edgeMapper.SplitEdgeIntoSegments(edge6, 2);
                                zaldaNia.Algorithms.Edge source = newEdges_.PopEdge();
                                zaldaNia.Algorithms.Edge dummyEdge = newEdges_.PopEdge();
                                zaldaNia.Algorithms.Edge target = newEdges_.PopEdge();

                                shapeGraph.SetEdgeShape(source, edgeDescriptor1.RotateCounterclockwise().ToString());
                                shapeGraph.ReverseEdgeShape(source);

                                shapeGraph.SetEdgeShape(dummyEdge, edgeDescriptor1.ToString());
                                shapeGraph.ReverseEdgeShape(dummyEdge);

                                shapeGraph.SetEdgeShape(target, edgeDescriptor1.RotateClockwise().ToString());
                                shapeGraph.ReverseEdgeShape(target);

                                shapeGraph.SetEdgeAngle(turnEdge, startRight - 1);
                                shapeGraph.SetEdgeAngle(source, dirTarget - 1);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(source), 1);
                                shapeGraph.SetEdgeAngle(dummyEdge, 3);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(dummyEdge), 1);
                                shapeGraph.SetEdgeAngle(target, 3);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(target), 1);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(firstEdgeOfList), 1);

                                // Full node extents in grid units, plus 1. Example: width 40,
                                // height 20, GridSize 10 gives 5 and 3.
                                int lowLeft = LangSupport.TruncateToInt(Math.Floor(nodeDimension.WidthValue / (float) GridSize)) + 1;
                                int topRight = LangSupport.TruncateToInt(Math.Floor(nodeDimension.HeightValue / (float) GridSize)) + 1;

                                // For a horizontal edge1 the two lengths swap, so lowLeft is
                                // always the extent across edge1's axis.
                                if (edgeDescriptor1.IsHorizontal())
                                {
                                    int swap;
                                    swap = lowLeft;
                                        lowLeft = topRight;
                                            topRight = swap;
                                }

                                // With the example numbers and a vertical edge1: the outer pieces
                                // get 5/2 + 1 = 3 and the middle piece gets 3.
                                shapeGraph.SetEdgeTag(source, lowLeft / 2 + 1);
                                    shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(source), shapeGraph.GetEdgeTag(source));

                                shapeGraph.SetEdgeTag(dummyEdge, topRight);
                                shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(dummyEdge), shapeGraph.GetEdgeTag(dummyEdge));

                                shapeGraph.SetEdgeTag(target, lowLeft / 2 + 1);
                                shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(target), shapeGraph.GetEdgeTag(target));
                            }
                            else if (edgeMainType1 == 3)
                            {
                                // Four pieces are popped here, one for each straight run of the
                                // split edge.
                                zaldaNia.Algorithms.EdgeList newEdges_ = edgeMapper.SplitEdgeIntoSegments(edge6, 3);

                                zaldaNia.Algorithms.Edge source = newEdges_.PopEdge();
                                zaldaNia.Algorithms.Edge target = newEdges_.PopEdge();
                                zaldaNia.Algorithms.Edge lastedge = newEdges_.PopEdge();
                                zaldaNia.Algorithms.Edge dummyEdge = newEdges_.PopEdge();

                                shapeGraph.SetEdgeShape(source, edgeDescriptor1.Opposite().ToString());
                                shapeGraph.ReverseEdgeShape(source);

                                shapeGraph.SetEdgeShape(target, edgeDescriptor1.RotateCounterclockwise().ToString());
                                shapeGraph.ReverseEdgeShape(target);

                                shapeGraph.SetEdgeShape(lastedge, edgeDescriptor1.ToString());
                                shapeGraph.ReverseEdgeShape(lastedge);

                                shapeGraph.SetEdgeShapeSymbol(dummyEdge, edgeDescriptor1.RotateClockwise());
                                shapeGraph.ReverseEdgeShape(dummyEdge);

                                // turnEdge and the mirror of the previous stub are set to 1, and
                                // every piece gets 1 on its linked side and 3 on the other, except
                                // source, which gets 1 on both sides.
                                shapeGraph.SetEdgeAngle(turnEdge, 1);
                                shapeGraph.SetEdgeAngle(source, 1);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(source), 1);
                                shapeGraph.SetEdgeAngle(target, 3);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(target), 1);
                                shapeGraph.SetEdgeAngle(lastedge, 3);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(lastedge), 1);
                                shapeGraph.SetEdgeAngle(dummyEdge, 3);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(dummyEdge), 1);
                                shapeGraph.SetEdgeAngle(edgeMapper.GetLinkedEdge(firstEdgeOfList), 1);

                                int lowLeft = LangSupport.TruncateToInt(Math.Floor(nodeDimension.WidthValue / (float) GridSize)) + 1;
                                int topRight = LangSupport.TruncateToInt(Math.Floor(nodeDimension.HeightValue / (float) GridSize)) + 1;

                                if (edgeDescriptor1.IsHorizontal())
                                {
                                    int swap;
                                    swap = lowLeft;
                                        lowLeft = topRight;
                                            topRight = swap;
                                }

                                // With width 40, height 20, GridSize 10 and a vertical edge1, the
                                // tags are source 2, target 6, lastedge 4 and dummyEdge 3.
                                shapeGraph.SetEdgeTag(source, topRight / 2 + 1);
                                    shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(source), shapeGraph.GetEdgeTag(source));

                                shapeGraph.SetEdgeTag(target, lowLeft + 1);
                                    shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(target), (shapeGraph.GetEdgeTag(target)));

                                shapeGraph.SetEdgeTag(lastedge, topRight + 1);
                                    shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(lastedge), shapeGraph.GetEdgeTag(lastedge));

                                shapeGraph.SetEdgeTag(dummyEdge, lowLeft / 2 + 1);
                                    shapeGraph.SetEdgeTag(edgeMapper.GetLinkedEdge(dummyEdge), shapeGraph.GetEdgeTag(dummyEdge));
                            }
                            // The current edge becomes the predecessor for the next pair.
                            firstEdgeOfList = edge1;
                            allEdges2.Next();
                        }
                    }
                    nc.Next();
                }
            }

            {
                {
                    // Every edge weight is set to 1 before routing, replacing any weight set
                    // earlier.
                    zaldaNia.Algorithms.IEdgeCursor edges = shapeGraph.GetGraph().GetEdgeCursor();
                    while (edges.Ok)
                    {
                        shapeGraph.SetEdgeWeight(edges.Edge, 1);
                        edges.Next();
                    }
                }

                {
                    // The router is configured from depth, style and enabled, then reads the
                    // prepared shape graph.
                    OrthogonalRouter orthogonalLayouter = new OrthogonalRouter();
                    zaldaNia.Algorithms.INodeMap nodeMapOfOldOrigins;
                    int oldRasterWidth;
                    int oldRasterHeight;

                    orthogonalLayouter.SetPostProcessMode(depth);

                    // Only the aligner depends on the style; all three cases use EdgeRotationPass
                    // as the placer.
                    switch (style)
                    {
                        case OrthogonalEdgeLayout.StyleDefault:
                            orthogonalLayouter.SetAligner(new CompactionRanker());
                            orthogonalLayouter.SetPlacer(new EdgeRotationPass());
                            break;
                        case OrthogonalEdgeLayout.StyleCompact:
                            orthogonalLayouter.SetAligner(new SimplePlacer());
                            orthogonalLayouter.SetPlacer(new EdgeRotationPass());
                            break;
                        case OrthogonalEdgeLayout.StyleBalanced:
                            orthogonalLayouter.SetAligner(new SimplexRanker());
                            orthogonalLayouter.SetPlacer(new EdgeRotationPass());
                            break;
                    }

                    // The router writes into this map; the loop below reads each node's entry as a
                    // grid-unit point.
                    nodeMapOfOldOrigins = layoutGraph.CreateNodeMap();

                    orthogonalLayouter.SetShapeGraph(shapeGraph);
                    orthogonalLayouter.SetInverted(enabled);
                    orthogonalLayouter.ComputePositions(nodeMapOfOldOrigins);
                    // Grid points are scaled by GridSize on both axes; for example (3, 7) with
                    // GridSize 10 gives the center (30, 70).
                    oldRasterWidth = GridSize;
                    oldRasterHeight = GridSize;
                    {
                        zaldaNia.Algorithms.INodeCursor iNodeCursor = layoutGraph.GetNodeCursor();
                        while (iNodeCursor.Ok)
                        {
                            zaldaNia.Algorithms.Node node = iNodeCursor.Node;
                            zaldaNia.Algorithms.Geometry.YPoint oldPoint = (zaldaNia.Algorithms.Geometry.YPoint) nodeMapOfOldOrigins.Get(node);

                            zaldaNia.Algorithms.Geometry.YPoint newPoint = new zaldaNia.Algorithms.Geometry.YPoint(oldPoint.X * oldRasterWidth, oldPoint.Y * oldRasterHeight);
                                nodeMapOfOldOrigins.Set(node, newPoint);

                                layoutGraph.SetCenter(node, newPoint.X, newPoint.Y);

                            iNodeCursor.Next();
                        }
                        // Disposed only after every node has been read and its center set.
                        layoutGraph.DisposeNodeMap(nodeMapOfOldOrigins);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows the out-edge order around the edge's source and wraps to the first out edge; on a
    /// node with one out edge it returns that edge.
    /// </summary>
    internal virtual zaldaNia.Algorithms.Edge GetCyclicNextOutEdge(zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Algorithms.Edge next = edge.NextOutEdge;
        if (next != null)
        {
            return next;
        }
        return edge.Source.FirstOutEdge;
    }

    /// <summary>
    /// Reverse counterpart of GetCyclicNextOutEdge: wraps to the last out edge at the start of the
    /// order.
    /// </summary>
    internal virtual zaldaNia.Algorithms.Edge GetCyclicPrevOutEdge(zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Algorithms.Edge prev = edge.PrevOutEdge;
        if (prev != null)
        {
            return prev;
        }
        return edge.Source.LastOutEdge;
    }

    /// <summary>
    /// Returns the edge paired with this one in edgeMapper, which Reset uses for the opposite side
    /// of every split or inserted edge.
    /// </summary>
    internal virtual zaldaNia.Algorithms.Edge GetMirrorEdge(zaldaNia.Algorithms.Edge edge)
    {
        return edgeMapper.GetLinkedEdge(edge);
    }
}
