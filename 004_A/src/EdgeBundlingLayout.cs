/*
 * Bundles the selected edges of a laid-out tree by routing each one as a smooth curve through the
 * centers of helper nodes built along the tree. ApplyLayout runs a fixed sequence: hide the
 * selected edges, direct the remaining tree, record each node's parent, add one or three helpers
 * per node and link them into forward and sibling chains, then unhide and route the edges. Routing
 * picks a chain mode per edge, walks both endpoints' chains to a meeting node, pulls the collected
 * centers toward a straight line and samples a spline through them. Helpers are removed
 * afterwards, and Bézier fitting runs last where requested.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;

internal class EdgeBundlingLayout : ILayoutAlgorithm
    {
        /// <summary>
        /// Chain modes: GetNext follows the forward link for ModeForward, the left sibling for
        /// ModeLeft and the right sibling for any other value.
        /// </summary>
        private const sbyte ModeForward = 0;
        private const sbyte ModeLeft = 1;
        private const sbyte ModeRight = 2;
        /// <summary>
        /// Maps every node, original and helper, to its EdgeBundlingNodeInfo; it is created and
        /// disposed inside ApplyLayout, so GetInfo only works during a layout run.
        /// </summary>
        private INodeMap nodeInfoMap;
        private LayoutGraph layoutGraph;
        /// <summary>
        /// Holds the tree root from CreateTreeEdgeSet, which AssignParents uses; CreateDummyNodes
        /// then overwrites it with the helper of each node lacking a bundle node, so the last such
        /// node in array order wins, and CalculateControlPoints compares against that helper.
        /// </summary>
        private zaldaNia.Algorithms.Node root;
        /// <summary>
        /// Edge bunbling settings object 
        /// </summary>
        protected EdgeBundling edgeBundling;
        // helper list containing the nodes that should not be drawn
        private NodeList dummyNodes;
        /// <summary>
        /// The edges returned by Trees.DirectTree for the root; CalculateControlPoints switches a
        /// direction-aware edge to left-sibling mode when the edge is in this set.
        /// </summary>
        private HashSet treeEdges;
        /// <summary>
        /// Key under which the graph must hold a data provider returning an EdgeBundling for the
        /// graph itself; ApplyLayout throws without it.
        /// </summary>
        internal static readonly object EdgeBundlingDpKey = "y.layout.tree.EDGE_BUNDLING_DPKEY";
        /// <summary>
        /// Set through EdgeSelector; an edge is bundled when this provider's GetBool is true for
        /// it. While null, no edge is selected and ApplyLayout stops after reading the settings.
        /// </summary>
        private IDataProvider edgeSelection;

        /// <summary>
        /// Throws InvalidOperationException unless an EdgeBundling is registered under
        /// EdgeBundlingDpKey; with no selector or no selected edge it returns without changing the
        /// graph.
        /// </summary>
        public virtual void ApplyLayout(LayoutGraph graph)
        {
            layoutGraph = graph;
            IDataProvider dataProvider = layoutGraph.GetDataProvider(EdgeBundlingDpKey);
            if (dataProvider != null && dataProvider.Get(graph) is EdgeBundling)
            {
                edgeBundling = (EdgeBundling) dataProvider.Get(graph);
                EdgeList edgeList = GetSelectedEdges(graph);
                if (edgeList != null && !edgeList.IsEmpty())
                {
                    nodeInfoMap = graph.CreateNodeMap();
                    // Selected edges are hidden so that the tree, the parents and the helper
                    // chains are built only from the remaining edges.
                    LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                    IEdgeCursor edgeCursor = edgeList.Edges();
                    while (edgeCursor.Ok)
                    {
                        layoutGraphHider.Hide(edgeCursor.Edge);
                        edgeCursor.Next();
                    }
                    // Must run before AssignParents, which clears the bundle node of the root
                    // found here.
                    treeEdges = CreateTreeEdgeSet(layoutGraph);
                    // Each node needs an info entry before AssignParents and CreateDummyNodes call
                    // GetInfo on it.
                    InitNodeInfos();
                    AssignParents();
                    CreateDummyNodes();
                    ConnectDummyNodes();
                    // Edges are unhidden before routing so their layouts can be rewritten; the
                    // helpers must still exist here because their centers become the control
                    // points.
                    layoutGraphHider.UnhideAll();
                    RouteEdges(graph, edgeList);
                    // Removal comes only after routing, which reads helper centers and links.
                    RemoveDummyNodes();
                    // A fresh cursor over the selected edges is passed because ApplyCurveFitting
                    // advances it to the end; 4.0 is the maximum fitting error.
                    ApplyCurveFitting(layoutGraph, edgeList.Edges(), 4.0);
                    graph.DisposeNodeMap(nodeInfoMap);
                }
            }
            else
            {
                throw new InvalidOperationException("No DataProvider holding EdgeBundling instance registered");
            }
        }

        /// <summary>
        /// Returns null when no selector was set; otherwise returns each edge for which the
        /// selector yields true, in edge cursor order.
        /// </summary>
        private EdgeList GetSelectedEdges(Graph graph)
        {
            if (edgeSelection == null)
            {
                return null;
            }
            EdgeList list = new EdgeList();
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                if (edgeSelection.GetBool(edge))
                {
                    list.Add(edge);
                }
                edgeCursor.Next();
            }
            return list;
        }

        /// <summary>
        /// Sets the root field as a side effect, besides filling treeEdges.
        /// </summary>
        private HashSet CreateTreeEdgeSet(Graph graph)
        {
            root = Trees.GetRoot(graph);
            EdgeList directedEdges = Trees.DirectTree(graph, root);
            treeEdges = new HashSet(directedEdges);
            return treeEdges;
        }

        /// <summary>
        /// Deletes each helper created in CreateDummyNodes, including the one now held in root.
        /// </summary>
        private void RemoveDummyNodes()
        {
            for (int i = 0; i < dummyNodes.Count; i++)
            {
                layoutGraph.RemoveNode((zaldaNia.Algorithms.Node) dummyNodes[i]);
            }
        }

        /// <summary>
        /// Self-loops keep their current layout. For other edges the bends are cleared, both ports
        /// are put at the node centers (relative offset 0,0), and every spline point except the
        /// first and last becomes a bend; a spline of two or fewer points leaves the edge straight.
        /// </summary>
        private void RouteEdges(LayoutGraph graph, EdgeList edges)
        {
            IEdgeCursor edgeCursor = edges.Edges();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                if (!edge.SelfLoop)
                {
                    EdgeBundleDescriptor edgeBundleDescriptor =
                        GetBundleDescriptor(graph, edge);
                    IEdgeLayout layout = graph.GetLayout(edge);
                    layout.ClearPoints();
                    graph.SetSourcePointRel(edge, new YPoint(0.0, 0.0));
                    graph.SetTargetPointRel(edge, new YPoint(0.0, 0.0));
                    ObjectArrayList path =
                        CreateSpline(
                            CalculateControlPoints(edge, edgeBundling.BundlingStrength,
                                     edgeBundleDescriptor.ConsiderDirection));
                    for (int i = 1; i < path.Count - 1; i++)
                    {
                        YPoint ypoint = (YPoint) path[i];
                        layout.AddPoint(ypoint.X, ypoint.Y);
                    }
                }
                edgeCursor.Next();
            }
        }

        private YPoint[] CalculateControlPoints(Edge edge, double strength,
                                  bool considerDirection)
        {
            zaldaNia.Algorithms.Node source = edge.Source;
            zaldaNia.Algorithms.Node target = edge.Target;
            // pred starts as the source's owner helper and innerPred as the target's, because
            // CreateDummyNodes set the owner of every original node to one of its helpers.
            zaldaNia.Algorithms.Node pred = GetInfo(source).GetOwner();
            zaldaNia.Algorithms.Node innerPred = GetInfo(target).GetOwner();
            // Together with the check below, this gives three cases: without direction the mode is
            // ModeRight; with direction, a tree edge uses ModeLeft and any other edge uses
            // ModeForward.
            sbyte mode = considerDirection ? ModeForward : ModeRight;
            if (treeEdges.Contains(edge))
            {
                if (mode == ModeForward)
                {
                    mode = ModeLeft;
                }
                else
                {
                    mode = ModeRight;
                }
            }
            // Forward moves only the target side to its left node, Left moves only the source side
            // to its left node, and Right moves both sides to their right nodes.
            if (mode == ModeForward)
            {
                innerPred = GetInfo(innerPred).GetLeftNode();
            }
            else if (mode == ModeLeft)
            {
                pred = GetInfo(pred).GetLeftNode();
            }
            else
            {
                innerPred = GetInfo(innerPred).GetRightNode();
                pred = GetInfo(pred).GetRightNode();
            }
            zaldaNia.Algorithms.Node common = FindCommonNode(pred, innerPred, mode);
            // The source path follows forward links in forward mode and right siblings otherwise,
            // and it ends at the common node, inclusive.
            NodeList list = CollectPathTo(pred, common,
                                      (mode == ModeForward ? ModeForward : ModeRight));
            zaldaNia.Algorithms.Node start = innerPred;
            zaldaNia.Algorithms.Node end;
            // In forward mode, unless the common node is root, the target path stops at the common
            // node's left node instead of the common node itself.
            if ((mode == ModeForward) && (common != root))
            {
                end = GetInfo(common).GetLeftNode();
            }
            else
            {
                end = common;
            }
            // The target path follows left siblings in forward mode and right siblings otherwise.
            NodeList targetPath = CollectPathTo(start, end,
                                       (mode == ModeForward ? ModeLeft : ModeRight));
            HashSet sourcePath = new HashSet(list);
            zaldaNia.Algorithms.Node[] nodeArray = targetPath.ToNodeArray();
            // Walking targetPath backwards appends nodes from the meeting end toward the target,
            // so list runs from the source side over the common node to the target side.
            for (int i = nodeArray.Length - 1; i >= 0; i--)
            {
                zaldaNia.Algorithms.Node pathNode = nodeArray[i];
                EdgeBundlingNodeInfo info = GetInfo(pathNode);
                // This checks whether the set contains the EdgeBundlingNodeInfo object. The set holds nodes,
                // so only the second condition can match.
                if (!sourcePath.Contains(info) && !sourcePath.Contains(info.GetLeftNode()))
                {
                    list.Add(pathNode);
                }
            }
            ObjectArrayList points = new ObjectArrayList();
            for (int j = 0; j < list.Count; j++)
            {
                zaldaNia.Algorithms.Node listNode = (zaldaNia.Algorithms.Node) list[j];
                points.Add(layoutGraph.GetCenter(listNode));
            }
            // The helper centers become control points and are then pulled toward the straight
            // source-to-target line by the strength.
            return ApplyStrength(points, strength);
        }

        /// <summary>
        /// Each node present at this point gets an OriginalKind info; helpers created later get
        /// DummyKind infos in CreateDummyNodes.
        /// </summary>
        private void InitNodeInfos()
        {
            INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                EdgeBundlingNodeInfo info = new EdgeBundlingNodeInfo(this, EdgeBundlingNodeInfo.OriginalKind);
                nodeInfoMap.Set(nodeCursor.Node, info);
                nodeCursor.Next();
            }
        }

        private EdgeBundlingNodeInfo GetInfo(zaldaNia.Algorithms.Node node)
        {
            return (EdgeBundlingNodeInfo) nodeInfoMap.Get(node);
        }

        private void SetInfo(zaldaNia.Algorithms.Node node, EdgeBundlingNodeInfo info)
        {
            nodeInfoMap.Set(node, info);
        }

        /// <summary>
        /// Returns an empty list for fewer than three control points. Three points give a quadratic
        /// Bézier sampled in steps of 0.01, and more points give a uniform cubic B-spline. The
        /// samples then pass through TrimNearEnds with distance 5 and SimplifyPath with tolerance
        /// 1.
        /// </summary>
        private static ObjectArrayList CreateSpline(YPoint[] controlPoints)
        {
            ObjectArrayList result = new ObjectArrayList();
            YPoint value;
            int num = controlPoints.Length;
            if (controlPoints.Length < 3)
            {
                return result;
            }
            if (num == 3)
            {
                value = CalculateQuadraticPoint(controlPoints, 0.0);
                result.Add(value);
                for (double t = 0.01; t <= 1.0; t += 0.01)
                {
                    value = CalculateQuadraticPoint(controlPoints, t);
                    result.Add(value);
                }
            }
            else
            {
                // The four-point window starts with the first control point three times, so the
                // first segment begins exactly on it: the weights at t = 0 are 1, 4 and 1 over 6,
                // which gives (P0 + 4·P0 + P0)/6 = P0.
                YPoint[] pointArray = new YPoint[4];
                for (int i = 0; i < (pointArray.Length - 1); i++)
                {
                    pointArray[i] = controlPoints[0];
                }
                YPoint segmentStart = pointArray[0];
                YPoint segmentPoint = null;
                // Each of the Length + 1 iterations slides the window by one control point, and
                // the last point is repeated once the array runs out, so the final window at t = 1
                // yields that last point. Each segment adds its start plus ten samples at t = 0.1
                // to 1.0, so 4 control points give 5 segments and 55 points.
                for (int j = 1; j < (controlPoints.Length + 2); j++)
                {
                    if (j < num)
                    {
                        pointArray[3] = controlPoints[j];
                    }
                    else
                    {
                        pointArray[3] = controlPoints[num - 1];
                    }
                    result.Add(segmentStart);
                    for (double step = 1.0; step <= 10.0; step += 1.0)
                    {
                        segmentPoint = CalculateSplinePoint(pointArray, step / 10.0);
                        result.Add(segmentPoint);
                    }
                    // The next segment's first point repeats the last sample of this segment.
                    segmentStart = segmentPoint;
                    pointArray[0] = pointArray[1];
                    pointArray[1] = pointArray[2];
                    pointArray[2] = pointArray[3];
                }
            }
            TrimNearEnds(result, 5.0);
            return SimplifyPath(result, 0, result.Count - 1, 1f);
        }

        /// <summary>
        /// Evaluates one uniform cubic B-spline segment as [t³ t² t 1] × basis × points / 6. At t =
        /// 1 the weights are 0, 1, 4 and 1, so the point is (P1 + 4·P2 + P3)/6. Both coordinates
        /// are truncated to whole numbers.
        /// </summary>
        private static YPoint CalculateSplinePoint(YPoint[] controlPoints, double t)
        {
            double[][] powers = {
                               new[]
                                   {
                                       Math.Pow(t, 3.0),
                                       Math.Pow(t, 2.0), t, 1.0
                                   }
                           };
            double[][] basis = {
                                     new[] {-1.0, 3.0, -3.0, 1.0},
                                     new[] {3.0, -6.0, 3.0, 0.0},
                                     new[] {-3.0, 0.0, 3.0, 0.0},
                                     new[] {1.0, 4.0, 1.0, 0.0}
                                 };
            double[][] weights = MultiplyMatrices(powers, basis);
            double[][] xs = {
                                      new[] {controlPoints[0].X},
                                      new[] {controlPoints[1].X},
                                      new[] {controlPoints[2].X},
                                      new[] {controlPoints[3].X}
                                  };
            double[][] ys = {
                                      new[] {controlPoints[0].Y},
                                      new[] {controlPoints[1].Y},
                                      new[] {controlPoints[2].Y},
                                      new[] {controlPoints[3].Y}
                                  };
            double x = MultiplyMatrices(weights, xs)[0][0] / 6.0;
            double y = MultiplyMatrices(weights, ys)[0][0] / 6.0;
            return new YPoint(LangSupport.TruncateToInt(x), LangSupport.TruncateToInt(y));
        }

        /// <summary>
        /// Computes the quadratic Bézier (1−t)²·P0 + 2(1−t)t·P1 + t²·P2; t = 0 gives P0 and t = 1
        /// gives P2.
        /// </summary>
        private static YPoint CalculateQuadraticPoint(YPoint[] controlPoints, double t)
        {
            double x = Math.Pow(1.0 - t, 2.0) * controlPoints[0].X +
                              (2.0 * (1.0 - t)) * t * controlPoints[1].X +
                              Math.Pow(t, 2.0) * controlPoints[2].X;
            double y = Math.Pow(1.0 - t, 2.0) * controlPoints[0].Y +
                              (2.0 * (1.0 - t)) * t * controlPoints[1].Y +
                              Math.Pow(t, 2.0) * controlPoints[2].Y;
            return new YPoint(x, y);
        }

        /// <summary>
        /// Computes a row-by-column product. The column count of left, taken from its first row,
        /// must equal the row count of right, and the result has left's rows and right's columns.
        /// In CalculateSplinePoint, 1×4 by 4×4 gives a row of four weights, and that row by a 4×1
        /// column gives one coordinate.
        /// </summary>
        private static double[][] MultiplyMatrices(double[][] left,
                                            double[][] right)
        {
            double[][] product = (double[][]) LangSupport.NewJaggedArray(typeof (double),
                                                            left.Length,
                                                            right[0].Length);
            for (int i = 0; i < left.Length; i++)
            {
                for (int j = 0; j < right[0].Length; j++)
                {
                    product[i][j] = 0.0;
                    for (int k = 0; k < left[0].Length; k++)
                    {
                        product[i][j] = product[i][j] + (left[i][k] * right[k][j]);
                    }
                }
            }
            return product;
        }

        /// <summary>
        /// Finds the point between start and end that lies farthest from the segment joining them.
        /// If that distance exceeds tolerance, it splits there and simplifies both halves
        /// recursively; otherwise it keeps only the two ends. With tolerance 1, a run of points
        /// that all lie within 1 of their chord collapses to its endpoints.
        /// </summary>
        private static ObjectArrayList SimplifyPath(ObjectArrayList points,
                                           int start, int end, float tolerance)
        {
            float maxDistance = 0f;
            int index = start;
            ObjectArrayList result = new ObjectArrayList();
            for (int i = index + 1; i < end; i++)
            {
                YPoint point = (YPoint) points[i];
                YPoint startPoint = (YPoint) points[start];
                YPoint endPoint = (YPoint) points[end];
                float distance = (float) Geom.DistanceToLineSegment(point.X, point.Y, startPoint.X,
                                                                startPoint.Y, endPoint.X, endPoint.Y);
                if (distance > maxDistance)
                {
                    index = i;
                    maxDistance = distance;
                }
            }
            if (maxDistance > tolerance)
            {
                ObjectArrayList firstPart = SimplifyPath(points, start, index,
                                            tolerance);
                ObjectArrayList secondPart = SimplifyPath(points, index, end,
                                            tolerance);
                result.AddAll(firstPart);
                result.AddAll(secondPart);
                return result;
            }
            result.Add(points[start]);
            result.Add(points[end]);
            return result;
        }

        /// <summary>
        /// Lists with fewer than three points are left unchanged. From the front, it calls Toggle
        /// while the points stay closer than minDistance to the first point, and it stops at the
        /// first point that is at least that far away; the back end is handled the same way
        /// relative to the last point.
        /// </summary>
        private static void TrimNearEnds(ObjectArrayList points,
                                      double minDistance)
        {
            if (points.Count < 3)
            {
                return;
            }
            IToggleable iterator = points.GetIterator();
            YPoint first = (YPoint) iterator.GetValue();
            while (iterator.IsEnabled())
            {
                YPoint next = (YPoint) iterator.GetValue();
                if (!(first.DistanceTo(next) < minDistance))
                {
                    break;
                }
                iterator.Toggle();
            }
            if (points.Count >= 3)
            {
                IListIterator reverseIterator = points.GetListIterator(points.Count);
                for (YPoint last = (YPoint) reverseIterator.Previous();
                     reverseIterator.HasPrevious();) 
                {
                    YPoint previous = (YPoint) reverseIterator.Previous();
                    if (!(last.DistanceTo(previous) < minDistance))
                    {
                        return;
                    }
                    reverseIterator.Toggle();
                }
            }
        }

        /// <summary>
        /// Iterates a snapshot array so helpers created here are not visited. A node with a bundle
        /// node gets a left helper at (−5, −5) from its center, a right helper at (+5, +5) and a
        /// center helper, and its owner becomes the left helper. The left helper's left node is the
        /// right helper and its right node is the center helper. A node without a bundle node gets
        /// one helper at its center that is its own left and right node. Each helper's owner is the
        /// original node.
        /// </summary>
        private void CreateDummyNodes()
        {
            dummyNodes = new NodeList();
            foreach (zaldaNia.Algorithms.Node node in layoutGraph.GetNodeArray())
            {
                double centerX = layoutGraph.GetCenterX(node);
                double centerY = layoutGraph.GetCenterY(node);
                EdgeBundlingNodeInfo nodeInfo = GetInfo(node);
                if (nodeInfo.GetBundleNode() != null)
                {
                    zaldaNia.Algorithms.Node leftDummy = layoutGraph.CreateNode();
                    zaldaNia.Algorithms.Node rightDummy = layoutGraph.CreateNode();
                    zaldaNia.Algorithms.Node centerDummy = layoutGraph.CreateNode();
                    dummyNodes.Add(leftDummy);
                    dummyNodes.Add(rightDummy);
                    dummyNodes.Add(centerDummy);
                    EdgeBundlingNodeInfo leftInfo = new EdgeBundlingNodeInfo(this, EdgeBundlingNodeInfo.DummyKind);
                    leftInfo.SetLeftNode(rightDummy);
                    leftInfo.SetRightNode(centerDummy);
                    leftInfo.SetOwner(node);
                    nodeInfo.SetOwner(leftDummy);
                    EdgeBundlingNodeInfo rightInfo = new EdgeBundlingNodeInfo(this, EdgeBundlingNodeInfo.DummyKind);
                    rightInfo.SetLeftNode(leftDummy);
                    rightInfo.SetRightNode(centerDummy);
                    rightInfo.SetOwner(node);
                    EdgeBundlingNodeInfo centerInfo = new EdgeBundlingNodeInfo(this, EdgeBundlingNodeInfo.DummyKind);
                    centerInfo.SetLeftNode(centerDummy);
                    centerInfo.SetRightNode(centerDummy);
                    centerInfo.SetOwner(node);
                    SetInfo(leftDummy, leftInfo);
                    SetInfo(rightDummy, rightInfo);
                    SetInfo(centerDummy, centerInfo);
                    double offset = 5.0;
                    layoutGraph.SetCenter(centerDummy, new YPoint(centerX, centerY));
                    layoutGraph.SetCenter(leftDummy, new YPoint(centerX - offset, centerY - offset));
                    layoutGraph.SetCenter(rightDummy, new YPoint(centerX + offset, centerY + offset));
                }
                else
                {
                    root = layoutGraph.CreateNode();
                    dummyNodes.Add(root);
                    EdgeBundlingNodeInfo rootInfo = new EdgeBundlingNodeInfo(this, EdgeBundlingNodeInfo.DummyKind);
                    rootInfo.SetLeftNode(root);
                    rootInfo.SetRightNode(root);
                    rootInfo.SetOwner(node);
                    nodeInfo.SetOwner(root);
                    SetInfo(root, rootInfo);
                    layoutGraph.SetCenter(root, new YPoint(centerX, centerY));
                }
            }
        }

        /// <summary>
        /// Records, for each node, the source of an incoming visible edge; a node with several
        /// incoming edges keeps the source of the last one in cursor order. The root's bundle node
        /// is then cleared, so CreateDummyNodes gives it a single helper.
        /// </summary>
        private void AssignParents()
        {
            IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                zaldaNia.Algorithms.Node source = edge.Source;
                zaldaNia.Algorithms.Node target = edge.Target;
                GetInfo(target).SetBundleNode(source);
                edgeCursor.Next();
            }
            GetInfo(root).SetBundleNode(null);
        }

        /// <summary>
        /// For each original node with a bundle node, this links the node's owner helper forward to
        /// the parent's owner helper and adds sibling links and graph edges between their left and
        /// right nodes. Since the owner is the left helper, the left sibling goes on the right
        /// helper and the right sibling on the center helper. Forward links therefore chain up to
        /// the helper of a node without a bundle node, whose forward link stays null and ends
        /// CollectPath.
        /// </summary>
        private void ConnectDummyNodes()
        {
            INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                if (!IsDummy(node))
                {
                    EdgeBundlingNodeInfo nodeInfo = GetInfo(node);
                    zaldaNia.Algorithms.Node parent = nodeInfo.GetBundleNode();
                    if (parent != null)
                    {
                        zaldaNia.Algorithms.Node parentDummy = GetInfo(parent).GetOwner();
                        zaldaNia.Algorithms.Node parentLeft = GetInfo(parentDummy).GetLeftNode();
                        zaldaNia.Algorithms.Node parentRight = GetInfo(parentDummy).GetRightNode();
                        zaldaNia.Algorithms.Node dummy = nodeInfo.GetOwner();
                        EdgeBundlingNodeInfo dummyInfo = GetInfo(dummy);
                        zaldaNia.Algorithms.Node dummyLeft = dummyInfo.GetLeftNode();
                        zaldaNia.Algorithms.Node dummyRight = dummyInfo.GetRightNode();
                        dummyInfo.SetForwardNode(parentDummy);
                        GetInfo(dummyLeft).SetLeftSibling(parentLeft);
                        GetInfo(dummyRight).SetRightSibling(parentRight);
                        layoutGraph.CreateEdge(dummy, parentDummy);
                        layoutGraph.CreateEdge(parentLeft, dummyLeft);
                        layoutGraph.CreateEdge(dummyRight, parentRight);
                    }
                }
                nodeCursor.Next();
            }
        }

        /// <summary>
        /// Gathers a path from each start node: forward and left-sibling chains in forward mode,
        /// right-sibling chains otherwise. If either path holds only its start node, that start
        /// node is returned. Otherwise a candidate from the first path matches when it lies on the
        /// second path or, in forward mode, when its left node does.
        /// </summary>
        private zaldaNia.Algorithms.Node FindCommonNode(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second, sbyte mode)
        {
            zaldaNia.Algorithms.Node node = null;
            NodeList list;
            NodeList list2;
            if (mode == ModeForward)
            {
                list = CollectPath(first, ModeForward);
                list2 = CollectPath(second, ModeLeft);
            }
            else
            {
                list = CollectPath(first, ModeRight);
                list2 = CollectPath(second, ModeRight);
            }
            HashSet secondPath = new HashSet(list2);
            if (list.Count == 1)
            {
                node = first;
            }
            else if (list2.Count == 1)
            {
                node = second;
            }
            else
            {
                IToggleable iterator = list.GetForwardIterator();
                while (iterator.IsEnabled())
                {
                    zaldaNia.Algorithms.Node candidate = (zaldaNia.Algorithms.Node) iterator.GetValue();
                    if (mode == ModeForward)
                    {
                        if (secondPath.Contains(GetInfo(candidate).GetLeftNode()))
                        {
                            node = candidate;
                            break;
                        }
                        if (secondPath.Contains(candidate))
                        {
                            node = candidate;
                            break;
                        }
                        continue;
                    }
                    if (secondPath.Contains(candidate))
                    {
                        node = candidate;
                        break;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Returns start followed by each node reached through GetNext until a link is null; a
        /// start without a link in this mode yields a one-element list.
        /// </summary>
        private NodeList CollectPath(zaldaNia.Algorithms.Node start, sbyte mode)
        {
            NodeList list = new NodeList();
            list.Add(start);
            for (zaldaNia.Algorithms.Node node = GetNext(start, mode); node != null; node = GetNext(node, mode))
            {
                list.Add(node);
            }
            return list;
        }

        private zaldaNia.Algorithms.Node GetNext(zaldaNia.Algorithms.Node node, sbyte mode)
        {
            EdgeBundlingNodeInfo info = GetInfo(node);
            if (mode == ModeForward)
            {
                return info.GetForwardNode();
            }
            if (mode == ModeLeft)
            {
                return info.GetLeftSibling();
            }
            return info.GetRightSibling();
        }

        /// <summary>
        /// Works like CollectPath but stops at end, inclusive, so end must be reachable from start
        /// through the chosen links; when start equals end the list holds only start.
        /// </summary>
        private NodeList CollectPathTo(zaldaNia.Algorithms.Node start, zaldaNia.Algorithms.Node end, sbyte mode)
        {
            NodeList list = new NodeList();
            bool flag = false;
            zaldaNia.Algorithms.Node node = start;
            while (!flag)
            {
                list.Add(node);
                if (!node.Equals(end))
                {
                    node = GetNext(node, mode);
                }
                else
                {
                    flag = true;
                }
            }
            return list;
        }

        /// <summary>
        /// Apply Bezier fitting for edges that are selected for that option.
        /// </summary>
        /// <param name="layoutGraph">the graph whose edges are fitted</param>
        /// <param name="edgeCursor">the edges to check</param>
        /// <param name="bezierMaxError">the maximum error of the curve fitting</param>
        protected virtual void ApplyCurveFitting(LayoutGraph layoutGraph, IEdgeCursor edgeCursor, double bezierMaxError)
        {
            // The stage affects only the edges marked true in the map registered under its
            // AffectedEdgesDpKey. The provider is removed again after the run, and the stage does
            // not run at all when no edge asks for fitting.
            var curvedAlgo = new CurveFittingLayoutStage(null);
            curvedAlgo.MaximumError = bezierMaxError;
            object dp = curvedAlgo.AffectedEdgesDpKey;

            IEdgeMap selectionDp = Maps.CreateHashedEdgeMap();
            bool haveSelectedEdges = false;
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                EdgeBundleDescriptor descriptor = GetBundleDescriptor(layoutGraph, edge);           
                if (descriptor.BezierFitting)
                {
                    selectionDp.SetBool(edge, true);
                    haveSelectedEdges = true;
                }
                edgeCursor.Next();
            }
            if (haveSelectedEdges)
            {              
                layoutGraph.AddDataProvider(dp, selectionDp);
                curvedAlgo.ApplyLayout(layoutGraph);
                layoutGraph.RemoveDataProvider(dp);
            }
        }

        /// <summary>
        /// Uses the per-edge descriptor when a provider is registered and returns a non-null value;
        /// otherwise it builds a new descriptor from DefaultBundleDescriptor.
        /// </summary>
        private EdgeBundleDescriptor GetBundleDescriptor(LayoutGraph graph, Edge edge)
        {
            IDataProvider dataProvider = graph.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
            if(dataProvider != null)
            {
                object o = dataProvider.Get(edge);
                if(o != null)
                    return (EdgeBundleDescriptor) o;
            }

           return new EdgeBundleDescriptor(edgeBundling.DefaultBundleDescriptor);
        }

        /// <summary>
        /// Keeps the first and last points and moves each interior point i toward the point at
        /// fraction i/(n−1) on the straight line between them: result = strength·p + (1 −
        /// strength)·linePoint. With first (0,0), last (100,0), middle (50,40) and strength 0.8,
        /// the line point is (50,0) and the result is (50,32). Strength 1 keeps the points as they
        /// are, and 0 puts them on the line.
        /// </summary>
        private static YPoint[] ApplyStrength(ObjectArrayList points,
                                          double strength)
        {
            YPoint[] pointArray = new YPoint[points.Count];
            int index = points.Count - 1;
            pointArray[0] = (YPoint) points[0];
            pointArray[index] = (YPoint) points[index];
            for (int i = 1; i < index; i++)
            {
                YPoint point = (YPoint) points[i];
                double x = (strength*point.X) +
                           ((1.0 - strength)*
                            (pointArray[0].X +
                             ((((double) i/index)*(pointArray[index].X - pointArray[0].X)))));
                double y = (strength*point.Y) +
                           ((1.0 - strength)*
                            (pointArray[0].Y +
                             ((((double) i/index)*(pointArray[index].Y - pointArray[0].Y)))));
                pointArray[i] = new YPoint(x, y);
            }
            return pointArray;
        }

        /// <summary>
        /// Kind 0 is DummyKind; a node without an info entry counts as an original.
        /// </summary>
        private bool IsDummy(zaldaNia.Algorithms.Node node)
        {
            return (GetInfo(node) != null) && (GetInfo(node).GetKind() == 0);
        }

        public virtual IDataProvider EdgeSelector
        {
            set
            {
                this.edgeSelection = value;
            }
        }

        /// <summary>
        /// Holds the links for one node. For an original node, owner is its primary helper and
        /// bundleNode is its parent. For a helper, owner is the original node, leftNode and
        /// rightNode name its partner helpers, and forwardNode, leftSibling and rightSibling are
        /// the chain links that GetNext follows.
        /// </summary>
        internal class EdgeBundlingNodeInfo
        {
            public const int DummyKind = 0;
            public const int OriginalKind = 1;
            private int kind;
            private int level;
            private zaldaNia.Algorithms.Node owner;
            private zaldaNia.Algorithms.Node leftNode;
            private zaldaNia.Algorithms.Node rightNode;
            private zaldaNia.Algorithms.Node forwardNode;
            private zaldaNia.Algorithms.Node leftSibling;
            private zaldaNia.Algorithms.Node rightSibling;
            private zaldaNia.Algorithms.Node bundleNode;
            private readonly EdgeBundlingLayout layout;

            public EdgeBundlingNodeInfo(EdgeBundlingLayout layout, int kind)
            {
                this.layout = layout;
                this.kind = kind;
            }

            internal virtual zaldaNia.Algorithms.Node GetLeftNode()
            {
                return this.leftNode;
            }

            internal virtual void SetLeftNode(zaldaNia.Algorithms.Node node)
            {
                this.leftNode = node;
            }

            internal virtual void SetRightNode(zaldaNia.Algorithms.Node node)
            {
                this.rightNode = node;
            }

            internal virtual zaldaNia.Algorithms.Node GetRightNode()
            {
                return this.rightNode;
            }

            internal virtual zaldaNia.Algorithms.Node GetRightSibling()
            {
                return this.rightSibling;
            }

            internal virtual void SetRightSibling(zaldaNia.Algorithms.Node node)
            {
                this.rightSibling = node;
            }

            internal virtual zaldaNia.Algorithms.Node GetLeftSibling()
            {
                return this.leftSibling;
            }

            internal virtual void SetLeftSibling(zaldaNia.Algorithms.Node node)
            {
                this.leftSibling = node;
            }

            internal virtual zaldaNia.Algorithms.Node GetForwardNode()
            {
                return this.forwardNode;
            }

            internal virtual void SetForwardNode(zaldaNia.Algorithms.Node node)
            {
                this.forwardNode = node;
            }

            internal virtual zaldaNia.Algorithms.Node GetBundleNode()
            {
                return this.bundleNode;
            }

            internal virtual void SetBundleNode(zaldaNia.Algorithms.Node node)
            {
                this.bundleNode = node;
            }

            internal virtual zaldaNia.Algorithms.Node GetOwner()
            {
                return this.owner;
            }

            internal virtual void SetOwner(zaldaNia.Algorithms.Node node)
            {
                this.owner = node;
            }

            internal virtual int GetLevel()
            {
                return this.level;
            }

            internal virtual void SetLevel(int value)
            {
                this.level = value;
            }

            internal virtual int GetKind()
            {
                return this.kind;
            }
        }
    }
