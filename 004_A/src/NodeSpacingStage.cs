/*
 * Prepares an owning OrthogonalShapeGraph for placement, runs an OrthogonalRouter on it, and
 * writes scaled integer positions back as node centers on the layout graph. SetOwner has to run
 * first, because it sets both graphs that Reset uses. Reset splits edges not yet marked as
 * inserted and resets every edge's tag and weight. In ModeAlternate balance mode it adds two port
 * connections per flagged face. It then configures the router from the style mode, pass count and
 * invert flag, and scales the computed positions by ScaleFactor.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class NodeSpacingStage: IPropertyHolder
{
    public const short ModeDefault = 0;
    public const short ModeAlternate = 1;
    public const short ModeCompact = 2;
    /// <summary>
    /// Only ModeAlternate changes behaviour here; any other value skips the port-connection step.
    /// </summary>
    private short balanceMode;
    private short styleMode;

    public NodeSpacingStage()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph owner)
    {
        shapeGraph = owner;
        // The cast requires the owner's graph to be a LayoutGraph, since Reset sets node centers
        // through it.
        layoutGraph = (zaldaNia.Layout.LayoutGraph) shapeGraph.GetGraph();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetCount(int value)
    {
        // This is the only setter for ScaleFactor. Until it is called the field stays 0, and Reset
        // then sets every node center to (0, 0).
        ScaleFactor = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetBalanceMode(short mode)
    {
        balanceMode = mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetStyleMode(short mode)
    {
        styleMode = mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetPassCount()
    {
        return passCount;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetPassCount(int value)
    {
        passCount = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool GetInvertLayout()
    {
        return invertLayout;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetInvertLayout(bool value)
    {
        invertLayout = value;
    }

    public virtual void Reset()
    {
        {
            {
                // Every edge not yet marked as inserted is split, and this happens before tags and
                // weights are reset below.
                foreach (zaldaNia.Algorithms.Edge edge in layoutGraph.GetEdgeArray())
                {
                    if (!shapeGraph.IsInserted(edge))
                    {
                        shapeGraph.SplitShapeEdge(edge);
                    }
                }
            }
        }

        {
            {
                {
                    {
                        {
                            {
                                // This walks the shape graph's own edge list, so edges created by
                                // the splits above also get tag 1 and weight 1.0.
                                IEdgeCursor iedgeCursor = shapeGraph.GetGraph().GetEdgeCursor();
                                while (iedgeCursor.Ok)
                                {
                                    shapeGraph.SetEdgeTag(iedgeCursor.Edge, 1);
                                    shapeGraph.SetEdgeWeight(iedgeCursor.Edge, 1.0);
                                    iedgeCursor.Next();
                                }

                                IDataProvider idataProvider =
                                    layoutGraph.GetDataProvider(NodeFaceKeys.NodeFacesDpKey);
                                if (balanceMode == ModeAlternate)
                                {
                                    ICursor cursor = shapeGraph.GetFaceCursor();
                                    while (cursor.Ok)
                                    {
                                        Face face = (Face) cursor.Current;
                                        if (idataProvider.GetBool(face))
                                        {
                                            // Each slot is indexed by the direction symbol of a
                                            // face edge whose angle is 1, and holds that edge's
                                            // source node. A later edge with the same direction
                                            // overwrites an earlier one.
                                            Node[] sideNodes = new Node[4];
                                            IEdgeCursor faceEdgeCursor = face.GetEdgeCursor();
                                            while (faceEdgeCursor.Ok)
                                            {
                                                Edge faceEdge = faceEdgeCursor.Edge;
                                                if (shapeGraph.GetEdgeAngle(faceEdge) == 1)
                                                {
                                                    int directionIndex = shapeGraph.GetEdgeDirectionSymbol(faceEdge).GetIndex();
                                                    sideNodes[directionIndex] = faceEdge.Source;
                                                }

                                                faceEdgeCursor.Next();
                                            }

                                            // The two connections link slot 1 to slot 0 going
                                            // Right and slot 2 to slot 1 going Down, both with the
                                            // arguments 2 and 1.
                                            PortConnection firstConnection =
                                                new PortConnection(sideNodes[1], sideNodes[0], 2, 1, OrthogonalDirection.Right);
                                            shapeGraph.AddShape(firstConnection);
                                            PortConnection secondConnection =
                                                new PortConnection(sideNodes[2], sideNodes[1], 2, 1, OrthogonalDirection.Down);
                                            shapeGraph.AddShape(secondConnection);
                                        }

                                        cursor.Next();
                                    }
                                }

                                OrthogonalRouter router = new OrthogonalRouter();
                                // passCount defaults to 3 and is passed straight through as the
                                // router's post-process mode.
                                router.SetPostProcessMode(passCount);
                                // Every handled style mode uses EdgeRotationPass as the placer;
                                // only the aligner changes. Any other styleMode value sets
                                // neither.
                                switch (styleMode)
                                {
                                    case ModeDefault:
                                        router.SetAligner(new CompactionRanker());
                                        router.SetPlacer(new EdgeRotationPass());
                                        break;
                                    case ModeAlternate:
                                        router.SetAligner(new SimplePlacer());
                                        router.SetPlacer(new EdgeRotationPass());
                                        break;
                                    case ModeCompact:
                                        router.SetAligner(new SimplexRanker());
                                        router.SetPlacer(new EdgeRotationPass());
                                        break;
                                }

                                INodeMap positions = layoutGraph.CreateNodeMap();
                                router.SetShapeGraph(shapeGraph);
                                router.SetInverted(invertLayout);
                                router.ComputePositions(positions);
                                // The same factor scales both axes. For example, with ScaleFactor
                                // 20 a computed point (3, 2) becomes the center (60, 40).
                                int scaleX = ScaleFactor;
                                int scaleY = ScaleFactor;
                                {
                                    {
                                        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();

                                        while (nodeCursor.Ok)
                                        {
                                            Node node = nodeCursor.Node;

                                            // Every layout node is expected to have a point after
                                            // routing; the cast reads whatever ComputePositions stored.
                                            YPoint point = (YPoint) positions.Get(node);
                                            YPoint point2 = new YPoint(point.X * scaleX, point.Y * scaleY);
                                            positions.Set(node, point2);
                                            layoutGraph.SetCenter(node, point2.X, point2.Y);
                                            nodeCursor.Next();
                                        }

                                        {
                                            // The positions map is disposed only after every node
                                            // has been read, scaled and written.
                                            layoutGraph.DisposeNodeMap(positions);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    #region Fields

    private OrthogonalShapeGraph shapeGraph;
    private LayoutGraph layoutGraph;
    public int ScaleFactor;
    private bool invertLayout;
    /// <summary>
    /// This default of 3 applies until SetPassCount is called.
    /// </summary>
    private int passCount = 3;
    #endregion
}
