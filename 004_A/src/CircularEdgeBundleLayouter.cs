/*
 * Lays out edge bundles around a circle by building helper trees inside it. Each node in the
 * supplied list gets a proxy node, and proxies are grouped by the integer level the provider gives
 * them. Three parallel trees of helper nodes are then built over the proxies, each hanging from
 * one root at the circle center, with helper rings at shrinking distances from the center. Tree
 * nodes at the same position in the three trees are linked as parent and anchor, and
 * ComputeBendPoints walks these links to route each edge through tree-node centers. Positions are
 * planned in positionMap, copied onto free nodes, edges are routed, the free nodes are removed,
 * and curves are fitted, in that order.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;
using Edge = zaldaNia.Algorithms.Edge;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using Node = zaldaNia.Algorithms.Node;
using NodeList = zaldaNia.Algorithms.NodeList;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using EdgeBundling = zaldaNia.Layout.EdgeBundling;
using LayoutGraph = zaldaNia.Layout.LayoutGraph;
using InvalidOperationException = System.InvalidOperationException;

internal class CircularEdgeBundleLayouter : BundlingLayoutBase
{
    /// <summary>
    /// Outer radius; level offsets and both intermediate rings are measured inward from it.
    /// </summary>
    private double radius;
    private YPoint center;
    /// <summary>
    /// Planned positions of the root, the proxies and the tree nodes, held apart from the graph
    /// until PlaceFreeNodes copies them onto free nodes.
    /// </summary>
    private INodeMap positionMap;
    private Node rootNode;
    private NodeList nodes;
    /// <summary>
    /// Levels it returns are used as array indexes and list keys from 0 up to the level count minus
    /// 1.
    /// </summary>
    private IDataProvider levelProvider;

    public CircularEdgeBundleLayouter(double radius, INodeCursor nodeCursor, IDataProvider levelProvider)
    {
        this.radius = radius;
        this.nodes = new NodeList(nodeCursor);
        this.levelProvider = levelProvider;
    }

    public override void ApplyLayout(LayoutGraph graph)
    {
        // Fails with InvalidOperationException unless the provider exists and its value for the
        // graph is an EdgeBundling.
        IDataProvider idataProvider = graph.GetDataProvider(BundlingLayoutBase.EdgeBundlingDpKey);
        if (idataProvider != null && idataProvider.Get(graph) is EdgeBundling)
        {
            this.Bundling = (EdgeBundling)idataProvider.Get(graph);
            this.NodeInfoMap = graph.CreateNodeMap();
            this.Graph = graph;
            this.center = BundlingLayoutBase.ComputeCenterIntersection(graph.GetNodeCursor(), graph);
            this.positionMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            // Taken before any proxy or helper node is created, so BuildTree's angular shares
            // divide by the graph's node count at entry.
            int n = graph.N;
            this.InitNodeInfos();
            NodeList nodeList = this.CreateProxyNodes(this.nodes, this.levelProvider);
            // Maps each level to the list of proxies on that level.
            IDictionary<object, object> dictionary = new RedBlackTreeMap();
            IToggleable iterator = nodeList.GetForwardIterator();
            while (iterator.IsEnabled())
            {
                Node node = (Node)iterator.GetValue();
                int? key = (int?)this.GetNodeInfo(node).GetLevel();
                // The first proxy seen on a level creates that level's list.
                if (dictionary[key] == null)
                {
                    dictionary[key] = new ObjectArrayList();
                }
                ((ObjectArrayList)dictionary[key]).Add(node);
            }
            // Example: radius 100 and average distances [50, 25] give offsets [25, 12.5], so the
            // tree nodes of those levels sit at 75 and 87.5 from the center.
            double[] array = this.ComputeAverageDistances(dictionary);
            double[] offsets = this.ComputeLevelOffsets(array, dictionary.Keys.Count);
            this.rootNode = graph.CreateNode();
            BundlingLayoutBase.BundlingNodeInfo rootInfo = new BundlingLayoutBase.BundlingNodeInfo(0);
            this.NodeInfoMap.Set(this.rootNode, rootInfo);
            // The root keeps the center as its planned position.
            this.positionMap.Set(this.rootNode, new YPoint(this.center.X, this.center.Y));

            // Each proxy starts at the center of the original node it stands for.
            IToggleable iterator2 = nodeList.GetForwardIterator();
            while (iterator2.IsEnabled())
            {
                Node node2 = (Node)iterator2.GetValue();
                Node node3 = this.GetNodeInfo(node2).GetOrigin();
                double centerX = graph.GetCenterX(node3);
                double centerY = graph.GetCenterY(node3);
                this.positionMap.Set(node2, new YPoint(centerX, centerY));
            }
            // Three trees over the same proxies; in trees 0 and 2 edges point toward the root, in
            // tree 1 away from it (see Connect).
            NodeList nodeList2 = this.BuildTree(dictionary, nodeList, offsets, 0, this.rootNode, n);
            NodeList nodeList3 = this.BuildTree(dictionary, nodeList, offsets, 1, this.rootNode, n);
            NodeList nodeList4 = this.BuildTree(dictionary, nodeList, offsets, 2, this.rootNode, n);
            // Pairs nodes by creation index, which relies on all three BuildTree calls creating
            // the same number of nodes in the same order; the two twins become each other's parent
            // and share the tree-2 node as anchor.
            for (int i = 0; i < nodeList2.Count; i++)
            {
                Node node4 = (Node)nodeList2[i];
                Node node5 = (Node)nodeList3[i];
                Node node6 = (Node)nodeList4[i];
                BundlingLayoutBase.BundlingNodeInfo info2 = this.GetNodeInfo(node5);
                BundlingLayoutBase.BundlingNodeInfo info3 = this.GetNodeInfo(node4);
                info3.SetParent(node5);
                info2.SetParent(node4);

                info3.SetAnchor(node6);
                info2.SetAnchor(node6);

            }
        }
        else
        {
            throw new InvalidOperationException("No DataProvider holding EdgeBundling instance registered");
        }

        // The root is its own parent and anchor, which gives upward walks a fixed end.
        BundlingLayoutBase.BundlingNodeInfo rootNodeInfo = this.GetNodeInfo(this.rootNode);
        rootNodeInfo.SetParent(this.rootNode);
        rootNodeInfo.SetAnchor(this.rootNode);
        // Free nodes need their planned centers before routing, because ComputeBendPoints reads
        // graph centers; they are removed only after routing.
        this.PlaceFreeNodes();
        this.RouteBundledEdges(graph, this.GetRoutableEdges());
        this.RemoveFreeNodes();
        this.ApplyCurveFitting(graph, graph.GetEdgeCursor(), 4.0);
        graph.DisposeNodeMap(this.NodeInfoMap);
    }

    /// <summary>
    /// Collects every edge for which IsSourceLeaf is false, keeping graph edge order.
    /// </summary>
    private EdgeList GetRoutableEdges()
    {
        EdgeList result = new EdgeList();
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.Graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (!this.IsSourceLeaf(edge))
            {
                result.Add(edge);
            }
            edgeCursor.Next();
        }
        return result;
    }

    private void RemoveFreeNodes()
    {
        INodeCursor nodeCursor = this.Graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            if (this.IsFreeNode(node))
            {
                this.Graph.RemoveNode(node);
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Copies planned positions from positionMap onto every free node.
    /// </summary>
    private void PlaceFreeNodes()
    {
        INodeCursor nodeCursor = this.Graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            if (this.IsFreeNode(node))
            {
                this.Graph.SetCenter(node, (YPoint)this.positionMap.Get(node));
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Builds one tree for the given direction and returns all nodes it created, in creation order.
    /// Proxies of each level are cut into groups, each group gets a parent node, and two
    /// intermediate rings are added before joining the root.
    /// </summary>
    private NodeList BuildTree(IDictionary<object, object> levelLists, NodeList proxyNodes, double[] levelOffsets, sbyte direction, Node root, int nodeCount)
    {
        NodeList nodeList = new NodeList();
        int count = levelLists.Keys.Count;
        double[] array = new double[count];
        // Angular share of a level is 2π times its proxy count over nodeCount; for example, 10
        // proxies out of 20 nodes give π.
        for (int i = 0; i < array.Length; i++)
        {
            int count2 = ((ObjectArrayList)levelLists[i]).Count;
            array[i] = 6.283185307179586 * (double)count2 / (double)nodeCount;
        }
        NodeList nodeList2 = new NodeList();
        INodeMap nodeMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        IToggleable iterator = proxyNodes.GetForwardIterator();
        while (iterator.IsEnabled())
        {
            Node node = (Node)iterator.GetValue();
            // All nodes in one level list share this level, so the comparer rates them as equal.
            int level = this.GetNodeInfo(node).GetLevel();
            nodeMap.SetInt(node, level);
        }
        for (int i = 0; i < count; i++)
        {
            ObjectArrayList levelList = (ObjectArrayList)levelLists[i];
            ListUtilities.SortWithComparer(levelList, new NodeLevelComparer(nodeMap));
            double num = array[i];
            // This is 2π/5, the angular span one group parent should cover.
            double num2 = 1.2566370614359172;
            int num3 = levelList.Count;
            // Number of groups is the share divided by 2π/5, rounded up; example: share π gives
            // 2.5, so 3 groups for 10 proxies, and a group size of 10 / 3 = 3.
            int num4 = (num3 == 1) ? 1 : LangSupport.TruncateToInt(Math.Ceiling(num / num2));
            // Because the size is an integer quotient, the loop can make more groups than planned;
            // with 10 proxies and size 3, it makes groups of 3, 3, 3 and 1.
            int num5 = (num3 < num4) ? num3 : (num3 / num4);
            for (int j = 0; j < num3; j += num5)
            {
                // SubList takes an end index here, clamped to the list length so the last group
                // may be short.
                int count3 = ((j + num5) < num3) ? (j + num5) : num3;
                IList<object> list = levelList.SubList(j, count3);
                Node node2 = this.Graph.CreateNode();
                nodeList2.Add(node2);
                nodeList.Add(node2);
                BundlingLayoutBase.BundlingNodeInfo info = new BundlingLayoutBase.BundlingNodeInfo(0);
                this.NodeInfoMap.Set(node2, info);

                Node node3 = null;
                Node node4 = null;
                int num6 = 0;
                IToggleable iterator2 = CollectionExtensions.AsIterator<object>(list);
                while (iterator2.IsEnabled())
                {
                    Node node5 = (Node)iterator2.GetValue();
                    this.Connect(node2, node5, direction);
                    node4 = node5;
                    if (num6 == 0)
                    {
                        node3 = node5;
                    }
                    num6++;
                }
                // A group of two or more sits on the bisector of its first and last member; a
                // single member gives a point on its own ray.
                if (list.Count > 1)
                {
                    this.PlaceNode(node2, node3, node4, this.radius - levelOffsets[i], direction);
                }
                else
                {
                    this.PlaceNode(node2, node3, null, this.radius - levelOffsets[i], direction);
                }
            }
        }
        // Two inner rings at radius minus radius/2 and radius minus 5/6 of the radius; for radius
        // 90, that is 45 and 15 from the center.
        NodeList nodeList3 = this.CreateIntermediateLevel(nodeList2, this.radius - 1.5 * this.radius / 3.0, direction, nodeList);
        IToggleable iterator3 = this.CreateIntermediateLevel(nodeList3, this.radius - 2.5 * this.radius / 3.0, direction, nodeList).GetForwardIterator();
        while (iterator3.IsEnabled())
        {
            Node node6 = (Node)iterator3.GetValue();
            // Only the innermost ring connects directly to the root.
            this.Connect(root, node6, direction);
        }
        return nodeList;
    }

    /// <summary>
    /// Stores the position of node in positionMap at the given distance from the center. The angle
    /// value passed to ComputeBisector depends on the direction: -3 for tree 0, 3 for tree 1, 0 for
    /// tree 2.
    /// </summary>
    private void PlaceNode(Node node, Node first, Node last, double distance, sbyte direction)
    {
        double angle = (double)((direction == 0) ? -3 : ((direction == 1) ? 3 : 0));
        YPoint ypoint = (YPoint)this.positionMap.Get(first);
        YVector a = new YVector(ypoint.X, ypoint.Y, this.center.X, this.center.Y);
        if (last != null)
        {

            YPoint ypoint2 = (YPoint)this.positionMap.Get(last);
            YVector b = new YVector(ypoint2.X, ypoint2.Y, this.center.X, this.center.Y);
            YVector yVector = BundlingLayoutBase.ComputeBisector(a, b, angle);
            yVector.Scale(distance);
            this.positionMap.Set(node, new YPoint(this.center.X + yVector.X, this.center.Y + yVector.Y));
        }
        else
        {
            // With no second node, the vector from first and the center is normalized, so node
            // lands at exactly the given distance on that line.
            a.Norm();
            a.Scale(distance);
            this.positionMap.Set(node, new YPoint(this.center.X + a.X, this.center.Y + a.Y));
        }
    }

    /// <summary>
    /// Gives each node of levelNodes that has no upward edge yet a new parent placed at the given
    /// distance. That parent also adopts the next node in the list, and the next node then counts
    /// as connected and is skipped. The new parents are returned in order and also appended to
    /// createdNodes.
    /// </summary>
    private NodeList CreateIntermediateLevel(NodeList levelNodes, double distance, sbyte direction, NodeList createdNodes)
    {
        NodeList nodeList = new NodeList();
        int num = 0;
        zaldaNia.Algorithms.ListCell firstCell = levelNodes.FirstCell;
        while (firstCell != null)
        {
            Node node = (Node)firstCell.Info;
            // In trees 0 and 2, the edge to a parent leaves the child, and in tree 1 it enters it,
            // so zero out- or in-degree means the node has no parent yet.
            if ((direction == 0 && node.OutDegree < 1) || (direction == 1 && node.InDegree < 1) || (direction == 2 && node.OutDegree < 1))
            {
                Node node2 = this.Graph.CreateNode();
                createdNodes.Add(node2);
                nodeList.Add(node2);
                BundlingLayoutBase.BundlingNodeInfo info = new BundlingLayoutBase.BundlingNodeInfo(0);
                this.Connect(node2, node, direction);
                this.NodeInfoMap.Set(node2, info);

                Node node3;
                if (num != levelNodes.Count - 1)
                {
                    node3 = (Node)levelNodes[num + 1];
                }
                else
                {
                    Node node4 = (Node)levelNodes[0];
                    int num2 = node4.OutDegree;
                    // For the last node, this condition as written can select the first node only
                    // in direction 2, and only if that node still has no out-edge; otherwise the
                    // new parent keeps one child.
                    if ((num != levelNodes.Count - 1 && ((direction == 0 && num2 < 1) || (direction == 1 && node4.InDegree < 1))) || (direction == 2 && num2 < 1))
                    {
                        node3 = node4;
                    }
                    else
                    {
                        node3 = null;
                    }
                }
                if (node3 != null)
                {
                    this.Connect(node2, node3, direction);
                }
                // A null node3 makes PlaceNode use only the child's ray.
                this.PlaceNode(node2, node, node3, distance, direction);
            }
            firstCell = firstCell.Succ();
            num++;
        }
        return nodeList;
    }

    /// <summary>
    /// Records upper in lower's node info and adds one graph edge between them. In direction 0,
    /// upper is the successor and the edge runs lower to upper; in direction 1, upper is the
    /// predecessor and the edge runs upper to lower; in any other direction, upper is the sibling
    /// and the edge runs lower to upper.
    /// </summary>
    private void Connect(Node upper, Node lower, sbyte direction)
    {
        BundlingLayoutBase.BundlingNodeInfo info = this.GetNodeInfo(lower);
        if (direction == 0)
        {
            info.SetSuccessor(upper);
            this.Graph.CreateEdge(lower, upper);
        }
        else if (direction == 1)
        {
            info.SetPredecessor(upper);
            this.Graph.CreateEdge(upper, lower);
        }
        else
        {
            info.SetSibling(upper);
            this.Graph.CreateEdge(lower, upper);
        }
    }

    /// <summary>
    /// Builds an edge's bend points from the tree-node centers on the path between its endpoints'
    /// proxies. Primary edges use trees 0 and 1, others use tree 2 on both sides.
    /// </summary>
    protected override YPoint[] ComputeBendPoints(Edge edge, double tension, bool primary)
    {
        Node node = this.GetNodeInfo(edge.Source).GetOrigin();
        Node node2 = this.GetNodeInfo(edge.Target).GetOrigin();
        sbyte direction = (sbyte)(primary ? 0 : 2);
        Node node3 = this.FindMeetingNode(node, node2, direction);
        // The source side climbs from the source proxy to the node where the two sides meet.
        NodeList nodeList = this.CollectPath(node, node3, (direction == 0) ? (sbyte)0 : (sbyte)2);
        Node node4 = node2;
        Node node5;
        // In tree 0, below the root, the target side stops at the meeting node's parent, its
        // tree-1 twin, unless the meeting node is the target itself.
        if ((direction == 0) && (node3 != this.rootNode))
        {
            if (node3 != node2)
            {
                node5 = this.GetNodeInfo(node3).GetParent();
            }
            else
            {
                node5 = node3;
            }
        }
        else
        {
            node5 = node3;
        }
        NodeList nodeList2 = this.CollectPath(node4, node5, (direction == 0) ? (sbyte)1 : (sbyte)2);
        HashSet pathSet = new HashSet(nodeList);
        Node[] array = nodeList2.ToNodeArray();
        // Target-side nodes are appended from the end of the list backward, skipping any node
        // already on the source side or whose parent is, so a node and its twin are not both used.
        for (int i = array.Length - 1; i >= 0; i--)
        {
            if (!pathSet.Contains(array[i]) && !pathSet.Contains(this.GetNodeInfo(array[i]).GetParent()))
            {
                nodeList.Add(array[i]);
            }
        }
        // The root is dropped so paths do not pass through the circle center.
        if (pathSet.Contains(this.rootNode))
        {
            nodeList.Remove(this.rootNode);
        }
        ObjectArrayList points = new ObjectArrayList();
        for (int j = 0; j < nodeList.Count; j++)
        {
            Node node6 = (Node)nodeList[j];
            points.Add(this.Graph.GetCenter(node6));
        }
        return BundlingLayoutBase.StraightenPoints(points, tension);
    }

    /// <summary>
    /// Creates one proxy per original node, stores the original's level on it, and links the two
    /// both ways: the proxy's origin and parent are the original, and the original's origin is the
    /// proxy.
    /// </summary>
    private NodeList CreateProxyNodes(NodeList originals, IDataProvider levels)
    {
        NodeList nodeList = new NodeList();
        INodeCursor nodeCursor = originals.Nodes();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            Node node2 = this.Graph.CreateNode();
            BundlingLayoutBase.BundlingNodeInfo info = new BundlingLayoutBase.BundlingNodeInfo(0);
            info.SetLevel(levels.GetInt(node));
            info.SetOrigin(node);
            info.SetParent(node);
            this.NodeInfoMap.Set(node2, info);
            this.GetNodeInfo(node).SetOrigin(node2);
            nodeList.Add(node2);
            nodeCursor.Next();
        }
        return nodeList;
    }

    /// <summary>
    /// Scales each level's average distance against the largest one into an inward offset of up to
    /// a quarter of the radius.
    /// </summary>
    private double[] ComputeLevelOffsets(double[] averageDistances, int levelCount)
    {
        double[] array = new double[levelCount];
        double num = -2.147483648E+09;
        for (int i = 0; i < averageDistances.Length; i++)
        {
            num = Math.Max(num, averageDistances[i]);
        }
        for (int j = 0; j < averageDistances.Length; j++)
        {
            double num2 = averageDistances[j];
            // A level whose average is 0, such as a level with one proxy, gets the full quarter
            // radius.
            if (num2 != 0.0)
            {
                array[j] = this.radius / 4.0 * num2 / num;
            }
            else
            {
                array[j] = this.radius / 4.0;
            }
        }
        return array;
    }

    /// <summary>
    /// Averages the distance between graph centers over every pair of nodes in each level, storing
    /// the result at the level's index.
    /// </summary>
    private double[] ComputeAverageDistances(IDictionary<object, object> levelLists)
    {
        double[] result = new double[levelLists.Keys.Count];
        IToggleable iterator = CollectionExtensions.AsIterator<object>(levelLists.Keys);
        while (iterator.IsEnabled())
        {
            int num = LangSupport.ConvertToInt32((IConvertible)(int?)iterator.GetValue());
            int? nullable = (int?)num;
            ObjectArrayList levelList = (ObjectArrayList)levelLists[nullable];
            double num2 = 0.0;
            int count = levelList.Count;
            for (int i = 0; i < count; i++)
            {
                Node point = (Node)levelList[i];
                for (int j = i + 1; j < count; j++)
                {
                    Node point2 = (Node)levelList[j];
                    YPoint center = this.Graph.GetCenter(point);
                    YPoint center2 = this.Graph.GetCenter(point2);
                    num2 += center.DistanceTo(center2);
                }
            }
            if (count > 1)
            {
                // The divisor is the number of pairs; 4 nodes give 6 pairs, so a summed distance
                // of 60 averages to 10.
                result[num] = num2 / (count * (count - 1) / 2);
            }
            else
            {
                result[num] = 0.0;
            }
        }
        return result;
    }

    /// <summary>
    /// Orders nodes by the integer stored for them in orderMap, in ascending order; equal values
    /// compare as 0.
    /// </summary>
    private sealed class NodeLevelComparer : System.Collections.Generic.IComparer<object>
    {
        private readonly INodeMap orderMap;

        public NodeLevelComparer(INodeMap orderMap)
        {
            this.orderMap = orderMap;
        }

        public int Compare(object edge1, object edge2)
        {
            Node node = (Node)edge1;
            Node node2 = (Node)edge2;
            if (this.orderMap.GetInt(node) < this.orderMap.GetInt(node2))
            {
                return -1;
            }
            if (this.orderMap.GetInt(node) == this.orderMap.GetInt(node2))
            {
                return 0;
            }
            return 1;
        }
    }
}
