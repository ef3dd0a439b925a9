/*
 * Bends the edges of a radially laid-out graph into bundles. ApplyLayout reads the EdgeBundling
 * settings and each node's radial parent from data providers. It then gives each node a
 * BundleNodeInfo and adds dummy nodes whose contour links form chains from every node back to a
 * center dummy. Each edge that does not start at a dummy is routed through the dummy centers
 * between its endpoints and their common ancestor, pulled toward a straight line by the bundling
 * strength, turned into a spline and thinned. The dummies are then removed, and edges whose
 * descriptor asks for Bezier fitting go through a curve fitting stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Radial;

class RadialEdgeBundler : ILayoutAlgorithm
{

    //Internal variables
    private INodeMap nodeInfoMap;
    private LayoutGraph layoutGraph;
    /// <summary>
    /// Dummy made for a node that has no radial parent; if several such nodes exist, it holds the
    /// last one created. Its contours are never set, so every contour walk ends here.
    /// </summary>
    private Node centerNode;
    private EdgeBundling edgeBundling;
    /// <summary>
    /// Every dummy created by CreateDummyNodes, kept so RemoveDummyNodes can delete them once the
    /// bends are computed.
    /// </summary>
    private NodeList dummyNodes;

    /// <summary>
    /// Key under which the graph must offer an EdgeBundling instance; ApplyLayout queries the
    /// provider with the graph itself as the lookup object.
    /// </summary>
    internal static readonly object EdgeBundlingDpKey = "y.layout.radial.EDGE_BUNDLING_DPKEY";

    /// <summary>
    /// The steps depend on each other in order: infos must exist before radial parents are stored,
    /// dummies before they are connected, and bends are computed while dummies still exist because
    /// their centers become the control points.
    /// </summary>
    public virtual void ApplyLayout(LayoutGraph graph)
    {
        layoutGraph = graph;
        // A missing provider and a provider returning something other than EdgeBundling both end
        // in the exception below, before any node map is created.
        IDataProvider dataProvider = layoutGraph.GetDataProvider(EdgeBundlingDpKey);
        if (dataProvider == null || !((dataProvider.Get(graph)) is EdgeBundling))
        {
            throw new System.InvalidOperationException("No DataProvider holding EdgeBundling instance registered");
        }
        edgeBundling = ((EdgeBundling)dataProvider.Get(graph));
        nodeInfoMap = graph.CreateNodeMap();
        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
        InitNodeInfos();
        AssignRadialParents();
        // Each node with a radial parent gets three dummies around its center; the node without
        // one gets the center dummy.
        CreateDummyNodes();//Add dummy nodes
        // Links each node's dummies to its radial parent's dummies with contour references and
        // real edges.
        ConnectDummyNodes();//Edges from Center
        layoutGraphHider.UnhideAll();
        //Apply the Bundle
        BendEdges(graph, GetNonCenterEdges());
        //Remove the dummy nodes added
        RemoveDummyNodes();
        // Runs after the dummies are gone, so only original edges are considered; 4 is the maximum
        // error handed to the fitting stage.
        ApplyCurveFitting(layoutGraph, graph.GetEdgeCursor(), 4d);
        graph.DisposeNodeMap(nodeInfoMap);
    }

    //Returns the EdgeList wihtout edges exiting the center
    private EdgeList GetNonCenterEdges()
    {
        EdgeList edgeList = new EdgeList();
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (!IsFromDummy(edge))
            {
                edgeList.Add(edge);
            }
            edgeCursor.Next();
        }
        return edgeList;
    }

    //Checks if an edge is exiting from a dummy center node
    private bool IsFromDummy(Edge edge)
    {
        return IsDummy(edge.Source);
    }

    //Removes all dummy nodes added to the graph
    private void RemoveDummyNodes()
    {
        for (int i = 0; i < dummyNodes.Count; i++)
        {
            layoutGraph.RemoveNode((Node)dummyNodes[i]);
        }
    }

    /// <summary>
    /// Marks the edges whose bundle descriptor has BezierFitting set in a hashed edge map and runs
    /// a CurveFittingLayoutStage on them with the given maximum error.
    /// </summary>
    private void ApplyCurveFitting(LayoutGraph graph, IEdgeCursor edgeCursor, double maximumError)
    {
        CurveFittingLayoutStage curveFittingLayoutStage = new CurveFittingLayoutStage(null);
        curveFittingLayoutStage.MaximumError = maximumError;
        object affectedEdgesDpKey = curveFittingLayoutStage.AffectedEdgesDpKey;
        IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
        bool hasAffectedEdges = false;
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (GetBundleDescriptor(graph, edge).BezierFitting)
            {
                edgeMap.SetBool(edge, true);
                hasAffectedEdges = true;
            }
            edgeCursor.Next();
        }
        // The stage is run only when at least one edge is marked; otherwise no provider is added
        // at all.
        if (hasAffectedEdges)
        {
            graph.AddDataProvider(affectedEdgesDpKey, edgeMap);
            curveFittingLayoutStage.ApplyLayout(graph);
            // The provider is removed right after the stage so the marking map does not stay
            // registered on the graph.
            graph.RemoveDataProvider(affectedEdgesDpKey);
        }
    }

    //Apply Bend to all edges in the graph
    private void BendEdges(LayoutGraph graph, EdgeList edges)
    {
        IEdgeCursor edgeCursor = edges.Edges();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            EdgeBundleDescriptor edgeBundleDescriptor = GetBundleDescriptor(graph, edge);
            IEdgeLayout edgeLayout = graph.GetLayout(edge);
            edgeLayout.ClearPoints();
            // Both ports are set to the node centers because the curve runs between dummy centers
            // placed at those positions.
            graph.SetSourcePointRel(edge, new YPoint(0.0, 0.0));//reset
            graph.SetTargetPointRel(edge, new YPoint(0.0, 0.0));//reset
            // Strength is global from EdgeBundling, while ConsiderDirection comes from the
            // per-edge descriptor.
            ObjectArrayList points = CreateCurvePoints(ComputeControlPoints(edge, edgeBundling.BundlingStrength, edgeBundleDescriptor.ConsiderDirection));
            // The first and last curve points lie near the endpoints, so only the points between
            // them become bends; when fewer than 3 control points exist the list is empty and the
            // edge stays straight.
            for (int i = 1; i < points.Count - 1; i++)
            {
                YPoint yPoint = (YPoint)points[i];
                edgeLayout.AddPoint(yPoint.X, yPoint.Y);
            }
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Turns control points into a dense point list, then drops points close to either end and
    /// simplifies the rest with tolerance 1.
    /// </summary>
    private static ObjectArrayList CreateCurvePoints(YPoint[] controlPoints)
    {
        ObjectArrayList result = new ObjectArrayList();
        YPoint yPoint;
        int count = controlPoints.Length;
        // Fewer than 3 control points give an empty list, and the thinning steps below are
        // skipped.
        if (controlPoints.Length < 3)
        {
            return result;
        }
        // Exactly 3 control points form one quadratic Bezier sampled in steps of 0.01 from t = 0,
        // giving about 101 points.
        if (count == 3)
        {
            yPoint = EvaluateQuadraticBezier(controlPoints, 0.0);
            result.Add(yPoint);
            for (double t = 0.01; t <= 1.0; t += 0.01)
            {
                yPoint = EvaluateQuadraticBezier(controlPoints, t);
                result.Add(yPoint);
            }
        }
        else
        {
            //Initialize
            YPoint[] segment = new YPoint[4];//4 control
            for (int i = 0; i < segment.Length - 1; i++)
            { segment[i] = controlPoints[0]; }

            YPoint segmentStart = segment[0];
            YPoint segmentEnd = null;

            // Runs count + 1 times; once j reaches count, the last control point is repeated, so
            // the final window is p[n-2], p[n-1], p[n-1], p[n-1]. At t = 1 the weights (0, 1, 4,
            // 1)/6 then give exactly p[n-1]. For 4 control points, this makes 5 windows of 11
            // points each, 55 in all.
            for (int j = 1; j < controlPoints.Length + 2; j++)
            {
                segment[3] = j < count ? controlPoints[j] : controlPoints[count - 1];
                // Each window's first point repeats the previous window's last sample.
                result.Add(segmentStart);
                for (double step = 1.0; step <= 10.0; step += 1.0)
                {
                    segmentEnd = EvaluateCubicBSpline(segment, step / 10.0);
                    result.Add(segmentEnd);
                }
                // The window slides by one control point, so consecutive segments share three
                // points.
                segmentStart = segmentEnd;
                segment[0] = segment[1];
                segment[1] = segment[2];
                segment[2] = segment[3];
            }
        }
        RemoveClosePoints(result, 5.0);
        return SimplifyPolyline(result, 0, result.Count - 1, 1f);
    }

    /// <summary>
    /// Evaluates one uniform cubic B-spline segment as [t³ t² t 1] · M · P / 6, where M is the
    /// basis matrix below and P holds the four x or y coordinates.
    /// </summary>
    private static YPoint EvaluateCubicBSpline(YPoint[] points, double t)
    {
        double[][] powers = new double[][]
        {
            new double[]
            {
                Math.Pow(t, 3.0),
                Math.Pow(t, 2.0),
                t,
                1.0
            }
        };
        double[][] basis = new double[][]
        {
            new double[]
            {
                -1.0,
                3.0,
                -3.0,
                1.0
            },
            new double[]
            {
                3.0,
                -6.0,
                3.0,
                0.0
            },
            new double[]
            {
                -3.0,
                0.0,
                3.0,
                0.0
            },
            new double[]
            {
                1.0,
                4.0,
                1.0,
                0.0
            }
        };
        // Reduces the basis to a 1×4 row of weights for this t, which then multiplies the x and y
        // columns.
        basis = MultiplyMatrices(powers, basis);
        double[][] xs = new double[][]
        {
            new double[]
            {
                points[0].X
            },
            new double[]
            {
                points[1].X
            },
            new double[]
            {
                points[2].X
            },
            new double[]
            {
                points[3].X
            }
        };
        double[][] ys = new double[][]
        {
            new double[]
            {
                points[0].Y
            },
            new double[]
            {
                points[1].Y
            },
            new double[]
            {
                points[2].Y
            },
            new double[]
            {
                points[3].Y
            }
        };
        double x = ((MultiplyMatrices(basis, xs))[0][0]) / 6.0;
        double y = ((MultiplyMatrices(basis, ys))[0][0]) / 6.0;
        // Both coordinates are passed through LangSupport.TruncateToInt, so spline samples land on
        // whole numbers, unlike the quadratic Bezier samples.
        return new YPoint((double)LangSupport.TruncateToInt(x), (double)LangSupport.TruncateToInt(y));
    }

    /// <summary>
    /// Standard quadratic Bezier: (1−t)²·p0 + 2(1−t)t·p1 + t²·p2; t = 0.5 with p0 = (0,0), p1 =
    /// (50,50), p2 = (100,0) gives (50,25).
    /// </summary>
    private static YPoint EvaluateQuadraticBezier(YPoint[] points, double t)
    {
        double x = Math.Pow(1.0 - t, 2.0) * points[0].X + 2.0 * (1.0 - t) *
        t * points[1].X + Math.Pow(t, 2.0) * points[2].X;
        double y = Math.Pow(1.0 - t, 2.0) * points[0].Y + 2.0 * (1.0 - t) *
        t * points[1].Y + Math.Pow(t, 2.0) * points[2].Y;
        return new YPoint(x, y);
    }


    //Multiply two matrices
    private static double[][] MultiplyMatrices(double[][] left, double[][] right)
    {
        var product = (double[][])(object)(LangSupport.NewJaggedArray(typeof(double), left.Length, right[0].Length));
        for (int i = 0; i < left.Length; i++)
        {
            for (int j = 0; j < right[0].Length; j++)
            {
                product[i][j] = 0.0;
                for (int k = 0; k < left[0].Length; k++)
                {
                    product[i][j] += left[i][k] * right[k][j];
                }
            }
        }
        return product;
    }

    //Calculate a fitted curve using polylines
    private static ObjectArrayList SimplifyPolyline(ObjectArrayList points, int first, int last, float tolerance)
    {
        float maxDistance = 0f;
        int splitIndex = first;
        ObjectArrayList result = new ObjectArrayList();
        for (int i = splitIndex + 1; i < last; i++)
        {
            YPoint yPoint = (YPoint)points[i];
            YPoint firstPoint = (YPoint)points[first];
            YPoint lastPoint = (YPoint)points[last];
            float distance = (float)Geom.DistanceToLineSegment(yPoint.X, yPoint.Y, firstPoint.X, firstPoint.Y, lastPoint.X, lastPoint.Y);
            if (distance > maxDistance)
            {
                splitIndex = i;
                maxDistance = distance;
            }
        }
        if (maxDistance > tolerance)
        {
            ObjectArrayList leftPart = SimplifyPolyline(points, first, splitIndex, tolerance);
            ObjectArrayList rightPart = SimplifyPolyline(points, splitIndex, last, tolerance);
            result.AddAll(leftPart);
            result.AddAll(rightPart);
        }
        else
        {
            result.Add(points[first]);
            result.Add(points[last]);
        }
        return result;
    }

    //Reduce the number of points in the bend
    private static void RemoveClosePoints(ObjectArrayList points, double minDistance)
    {
        //Initial check
        if (points.Count < 3)
        {
            return;
        }

        //Remove points from the beginning
        IToggleable icursorCleanInitialPoints = points.GetIterator();
        YPoint beginningInitialPoint = (YPoint)icursorCleanInitialPoints.GetValue();
        while (icursorCleanInitialPoints.IsEnabled())
        {
            YPoint yPoint = (YPoint)icursorCleanInitialPoints.GetValue();
            if (beginningInitialPoint.DistanceTo(yPoint) < minDistance)
            {
                icursorCleanInitialPoints.Toggle();
            }
            else
            {
                break;
            }
        }

        //Final check
        if (points.Count < 3)
        {
            return;
        }
        //Remove points from end
        IListIterator icursorCleanEndPoints = points.GetListIterator(points.Count);
        YPoint endInitialPoint = (YPoint)icursorCleanEndPoints.Previous();
        while (icursorCleanEndPoints.HasPrevious())
        {
            YPoint yPoint2 = (YPoint)icursorCleanEndPoints.Previous();
            if (endInitialPoint.DistanceTo(yPoint2) < minDistance)
            {
                icursorCleanEndPoints.Toggle();
            }
            else
            {
                break;
            }
        }
        return;
    }

    //Compute the control points along the bundle path
    private YPoint[] ComputeControlPoints(Edge edge, double strength, bool considerDirection)
    {
        Node source = edge.Source;
        Node target = edge.Target;

        //Adjust edge depending on its nature
        Node sourceNode = GetInfo(source).GetParent();
        Node targetNode = GetInfo(target).GetParent();
        // With direction 0, the source climbs the link chain and the target the sibling chain,
        // which is offset by 5 in each coordinate, so opposite directions run on separate tracks.
        // With direction 2, both climb the anchor chain through node centers.
        sbyte direction = considerDirection ? (sbyte)0 : (sbyte)2;
        if (direction == 0)
            targetNode = GetInfo(targetNode).GetLeftThread();
        else
        {
            targetNode = GetInfo(targetNode).GetRightThread();
            sourceNode = GetInfo(sourceNode).GetRightThread();
        }

        //Calculate the candidate paths
        Node lcaNode = FindCommonAncestor(sourceNode, targetNode, direction);
        NodeList candidatePath = null;

        if (lcaNode == null)//not found
        {
            candidatePath = CollectPath(sourceNode, (direction == 0) ? (sbyte)0 : (sbyte)2);
            Node[] reversedTargetNodes = CollectPath(targetNode, (direction == 0) ? (sbyte)0 : (sbyte)2).ToNodeArray();
            // The target chain is appended in reverse so the path runs from source toward target.
            for (int i = reversedTargetNodes.Length - 1; i >= 0; i--)
                candidatePath.Add(reversedTargetNodes[i]);
        }
        else
        {
            // The source leg is skipped when the ancestor already is the target-side start node or
            // its left thread.
            if (lcaNode != targetNode && lcaNode != GetInfo(targetNode).GetLeftThread())
                candidatePath = CollectPathTo(sourceNode, lcaNode, (direction == 0) ? (sbyte)0 : (sbyte)2);

            if (lcaNode != sourceNode && lcaNode != GetInfo(sourceNode).GetLeftThread())
            {

                // With direction 0, the target leg climbs the sibling chain, so it must stop at
                // the ancestor's sibling dummy (its left thread) rather than at the link dummy;
                // the center has no separate sibling.
                Node pathEnd = (direction == 0) ? ((lcaNode == centerNode) ? lcaNode : ((RadialEdgeBundler.BundleNodeInfo)nodeInfoMap.Get(lcaNode)).GetLeftThread()) : (lcaNode);
                // CollectPathTo needs pathEnd to lie on this chain, because its loop has no other
                // exit.
                NodeList fromLcaToTarget = CollectPathTo(targetNode, pathEnd, (direction == 0) ? (sbyte)1 : (sbyte)2);
                if (candidatePath == null)
                    candidatePath = new NodeList();
                HashSet presentInCandidatePath = new HashSet(candidatePath);
                Node[] reversedFromLCAToTarget = fromLcaToTarget.ToNodeArray();

                //Clean the candidate path to avoid including nodes in the middle of two edges
                for (int i = reversedFromLCAToTarget.Length - 1; i >= 0; i--)
                {
                    Node n = reversedFromLCAToTarget[i];
                    RadialEdgeBundler.BundleNodeInfo info = GetInfo(n);
                    if (!presentInCandidatePath.Contains(info) && !presentInCandidatePath.Contains(info.GetLeftThread()))
                        candidatePath.Add(n);
                }
            }
        }

        ObjectArrayList resultList = new ObjectArrayList();

        //Final result
        for (int i = 0; i < candidatePath.Count; i++)
        {
            Node node = (Node)candidatePath[i];
            // Control points are the current centers of the path's nodes, which is why this must
            // run before the dummies are removed.
            resultList.Add(layoutGraph.GetCenter(node));
        }

        //Apply filters and return
        return ApplyBundlingStrength(resultList, strength);
    }

    /// <summary>
    /// Walks the first chain from its start and returns the first node that is on, or whose left
    /// thread is on, the second chain; a chain of length 1 means its start has no successor, and
    /// that start is returned directly.
    /// </summary>
    private Node FindCommonAncestor(Node first, Node second, sbyte direction)
    {
        Node result = null;

        NodeList firstPath, secondPath;
        // Direction 0 pairs the link chain (0) with the sibling chain (1); any other direction
        // uses the anchor chain (2) for both.
        if (direction == 0)
        {
            firstPath = CollectPath(first, 0);
            secondPath = CollectPath(second, 1);
        }
        else
        {
            firstPath = CollectPath(first, 2);
            secondPath = CollectPath(second, 2);
        }
        HashSet presentInTarget = new HashSet(secondPath);
        if (firstPath.Count == 1)
        {
            result = first;
        }
        else if (secondPath.Count == 1)
        {
            result = second;
        }
        else
        {
            IToggleable icursor = firstPath.GetForwardIterator();
            Node node;
            while (icursor.IsEnabled())
            {
                node = (Node)icursor.GetValue();
                if (direction == 0)
                {
                    // A link dummy matches when its sibling lies on the target chain, since the
                    // two chains differ only by that pairing.
                    if (presentInTarget.Contains(GetInfo(node).GetLeftThread()))
                    {
                        result = node;
                        break;
                    }
                    else if (presentInTarget.Contains(node))
                    {
                        result = node;
                        break;
                    }
                }
                else
                {
                    if (presentInTarget.Contains(node))
                    {
                        result = node;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns start followed by every node reached through GetNext until a null contour, which
    /// happens at the center dummy.
    /// </summary>
    private NodeList CollectPath(Node start, sbyte direction)
    {
        NodeList nodeList = new NodeList();
        nodeList.Add(start);
        for (Node node = GetNext(start, direction)
        ; node != null
        ; node = GetNext(node, direction))
        {
            nodeList.Add(node);
        }
        return nodeList;
    }

    /// <summary>
    /// Inclusive path from start to end along one chain; end is compared by Equals.
    /// </summary>
    private NodeList CollectPathTo(Node start, Node end, sbyte direction)
    {
        NodeList nodeList = new NodeList();
        bool reached = false;
        Node node = start;
        while (!reached)
        {
            nodeList.Add(node);
            if (!node.Equals(end))
            {
                node = GetNext(node, direction);
            }
            else
            {
                reached = true;
            }
        }
        return nodeList;
    }

    /// <summary>
    /// Direction 0 follows leftContour (link chain), 1 follows rightContour (sibling chain), and
    /// any other value follows outerContour (anchor chain).
    /// </summary>
    private Node GetNext(Node node, sbyte direction)
    {
        RadialEdgeBundler.BundleNodeInfo info = GetInfo(node);
        if (direction == 0)
        {
            return info.GetLeftContour();
        }
        if (direction == 1)
        {
            return info.GetRightContour();
        }
        return info.GetOuterContour();
    }

    /// <summary>
    /// Uses the per-edge descriptor if one is registered and non-null; otherwise returns a new
    /// descriptor built from the EdgeBundling default.
    /// </summary>
    private EdgeBundleDescriptor GetBundleDescriptor(LayoutGraph graph, Edge edge)
    {
        IDataProvider dataProvider = graph.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
        if (dataProvider != null)
        {
            object obj = dataProvider.Get(edge);
            if (obj != null)
                return (EdgeBundleDescriptor)obj;
        }
        return new EdgeBundleDescriptor(edgeBundling.DefaultBundleDescriptor);
    }

    //Smoothen the curves based on the bundle strength.
    private static YPoint[] ApplyBundlingStrength(ObjectArrayList points, double strength)
    {
        YPoint[] result = new YPoint[points.Count];
        int last = points.Count - 1;
        result[0] = (YPoint)points[0];
        result[last] = (YPoint)points[last];
        //the first and last point are not changed
        for (int i = 1; i < last; i++)
        {
            YPoint yPoint = (YPoint)points[i];
            double x = strength * yPoint.X + (1.0 - strength) * (result[0].X + (double)i / (double)last * (result[last].X - result[0].X));
            double y = strength * yPoint.Y + (1.0 - strength) * (result[0].Y + (double)i / (double)last * (result[last].Y - result[0].Y));
            result[i] = new YPoint(x, y);
        }
        return result;
    }

    /// <summary>
    /// Nodes with a kind-0 info are dummies; a node with no info counts as original.
    /// </summary>
    private bool IsDummy(Node node)
    {
        return GetInfo(node) != null && GetInfo(node).GetKind() == 0;
    }

    //Create edges from a support center to node parent
    private void ConnectDummyNodes()
    {
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            if (!IsDummy(node))
            {
                RadialEdgeBundler.BundleNodeInfo info = GetInfo(node);
                Node radialParent = info.GetRadialNode();
                if (radialParent != null)
                {
                    Node parentDummy = GetInfo(radialParent).GetParent();
                    Node parentLeft = GetInfo(parentDummy).GetLeftThread();
                    Node parentRight = GetInfo(parentDummy).GetRightThread();
                    Node dummy = info.GetParent();
                    RadialEdgeBundler.BundleNodeInfo dummyInfo = GetInfo(dummy);
                    Node left = dummyInfo.GetLeftThread();
                    Node right = dummyInfo.GetRightThread();
                    dummyInfo.SetLeftContour(parentDummy);
                    GetInfo(left).SetRightContour(parentLeft);
                    GetInfo(right).SetOuterContour(parentRight);
                    layoutGraph.CreateEdge(dummy, parentDummy);
                    layoutGraph.CreateEdge(parentLeft, left);
                    layoutGraph.CreateEdge(right, parentRight);
                }
            }
            nodeCursor.Next();
        }
    }

    //Add dummy nodes to keep track of the path of the bundles
    private void CreateDummyNodes()
    {
        dummyNodes = new NodeList();
        // Iterates over an array taken before any dummy is created, so new dummies are never
        // visited.
        foreach (Node node in layoutGraph.GetNodeArray())
        {
            double centerX = layoutGraph.GetCenterX(node);
            double centerY = layoutGraph.GetCenterY(node);
            RadialEdgeBundler.BundleNodeInfo info = GetInfo(node);
            if (info.GetRadialNode() != null)
            {
                Node linkDummy = layoutGraph.CreateNode();
                Node siblingDummy = layoutGraph.CreateNode();
                Node anchorDummy = layoutGraph.CreateNode();
                dummyNodes.Add(linkDummy);
                dummyNodes.Add(siblingDummy);
                dummyNodes.Add(anchorDummy);

                RadialEdgeBundler.BundleNodeInfo linkInfo = new RadialEdgeBundler.BundleNodeInfo(this, 0);
                // Threads tie the three dummies of one node together: link and sibling point to
                // each other, and all three point to the anchor as right thread.
                linkInfo.SetLeftThread(siblingDummy);
                linkInfo.SetRightThread(anchorDummy);
                linkInfo.SetParent(node);
                info.SetParent(linkDummy);

                RadialEdgeBundler.BundleNodeInfo siblingInfo = new RadialEdgeBundler.BundleNodeInfo(this, 0);
                siblingInfo.SetLeftThread(linkDummy);
                siblingInfo.SetRightThread(anchorDummy);
                siblingInfo.SetParent(node);

                RadialEdgeBundler.BundleNodeInfo anchorInfo = new RadialEdgeBundler.BundleNodeInfo(this, 0);
                anchorInfo.SetLeftThread(anchorDummy);
                anchorInfo.SetRightThread(anchorDummy);
                anchorInfo.SetParent(node);

                SetInfo(linkDummy, linkInfo);
                SetInfo(siblingDummy, siblingInfo);
                SetInfo(anchorDummy, anchorInfo);

                double offset = 5.0;
                layoutGraph.SetCenter(anchorDummy, new YPoint(centerX, centerY));
                layoutGraph.SetCenter(linkDummy, new YPoint(centerX - offset, centerY - offset));
                layoutGraph.SetCenter(siblingDummy, new YPoint(centerX + offset, centerY + offset));
            }
            else
            {
                // A node without a radial parent is treated as the root; its single center dummy
                // stands for all three chains.
                centerNode = layoutGraph.CreateNode();
                dummyNodes.Add(centerNode);
                RadialEdgeBundler.BundleNodeInfo centerInfo = new RadialEdgeBundler.BundleNodeInfo(this, 0);
                centerInfo.SetLeftThread(centerNode);
                centerInfo.SetRightThread(centerNode);
                centerInfo.SetParent(node);
                info.SetParent(centerNode);
                SetInfo(centerNode, centerInfo);
                layoutGraph.SetCenter(centerNode, new YPoint(centerX, centerY));
            }
        }
    }

    /// <summary>
    /// Runs before any dummy exists, so every node gets a kind-1 (original) info.
    /// </summary>
    private void InitNodeInfos()
    {
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            RadialEdgeBundler.BundleNodeInfo info = new RadialEdgeBundler.BundleNodeInfo(this, 1);
            nodeInfoMap.Set(nodeCursor.Node, info);
            nodeCursor.Next();
        }
    }

    //Store the radial parent of each node
    private void AssignRadialParents()
    {
        // Stores, for each node, the node that the bundle-parent provider supplies; root nodes are
        // expected to map to null.
        IDataProvider dataProvider = layoutGraph.GetDataProvider(RadialLayout.bundleParentsDataKey);
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            GetInfo(node).SetRadialNode((Node)dataProvider.Get(node));
            nodeCursor.Next();
        }
    }

    private RadialEdgeBundler.BundleNodeInfo GetInfo(Node node)
    {
        return (RadialEdgeBundler.BundleNodeInfo)(nodeInfoMap.Get(node));
    }

    private void SetInfo(Node node, RadialEdgeBundler.BundleNodeInfo info)
    {
        nodeInfoMap.Set(node, info);
    }

    //Intenral Class
    internal class BundleNodeInfo
    {
        public const int KindLink = 0;
        public const int KindOriginal = 1;
        private int kind;
        private int layer;
        private Node parent;
        private Node leftThread;
        private Node rightThread;
        private Node leftContour;
        private Node rightContour;
        private Node outerContour;
        private Node radialNode;
        private readonly RadialEdgeBundler owner;

        public BundleNodeInfo(RadialEdgeBundler owner, int kind)
        {
            this.owner = owner;
            this.kind = kind;
        }

        internal virtual Node GetLeftThread()
        {
            return leftThread;
        }

        internal virtual void SetLeftThread(Node node)
        {
            leftThread = node;
        }

        internal virtual void SetRightThread(Node node)
        {
            rightThread = node;
        }

        internal virtual Node GetRightThread()
        {
            return rightThread;
        }

        internal virtual Node GetOuterContour()
        {
            return outerContour;
        }

        internal virtual void SetOuterContour(Node node)
        {
            outerContour = node;
        }

        internal virtual Node GetRightContour()
        {
            return rightContour;
        }

        internal virtual void SetRightContour(Node node)
        {
            rightContour = node;
        }

        internal virtual Node GetLeftContour()
        {
            return leftContour;
        }

        internal virtual void SetLeftContour(Node node)
        {
            leftContour = node;
        }

        internal virtual Node GetRadialNode()
        {
            return radialNode;
        }

        internal virtual void SetRadialNode(Node node)
        {
            radialNode = node;
        }

        internal virtual Node GetParent()
        {
            return parent;
        }

        internal virtual void SetParent(Node node)
        {
            parent = node;
        }

        internal virtual int GetLayer()
        {
            return layer;
        }

        internal virtual void SetLayer(int value)
        {
            layer = value;
        }

        internal virtual int GetKind()
        {
            return kind;
        }
    }


}
