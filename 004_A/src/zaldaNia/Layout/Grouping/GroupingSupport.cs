using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Grouping
{
    /// <summary>
    /// Utility class to analyze the structure of (possibly nested) graphs.
    /// This class supports graphs in flat as well as grouped mode.
    ///
    /// <em>
    /// <strong>Children of a node</strong>
    /// </em> Returns the nodes that directly belong to the given
    ///       group node.
    ///
    ///
    /// <em>
    /// <strong>Edges going in or out of a group node</strong>
    /// </em> The lists hold the "barely
    ///       crossing" edges - that is, those edges connecting a descendant of the group node with a
    ///       node that is not a descendant.
    ///
    ///
    /// <em>
    /// <strong>Querying edges between nodes</strong>
    /// </em> This class doesn't provide an iterator
    ///       for the edges between a pair of nodes. However, it offers a predicate to check whether
    ///       a specified edge is "normal", which means that both endpoints of the edge have the
    ///       same parent.
    /// </summary>
    public class GroupingSupport : System.IDisposable
    {
        /// <summary>
        /// Generates group support for the given Graph.
        /// </summary>
        /// <param name="graph">the graph to investigate</param>
        public GroupingSupport(Graph graph)
        {
            // The graph must be assigned before Init runs, since Init and the virtual
            // CreateInfoMap read it.
            this.graph = graph;
            Init();
        }

        /// <summary>
        /// Stores the group relation info of a node.
        /// </summary>
        internal sealed class GroupInfo
        {
            /// <summary>
            /// Creates a new instance of GroupInfo.
            /// </summary>
            internal GroupInfo(Node parent, NodeList children)
            {
                this.Parent = parent;
                this.Children = children;
            }

            /// <summary>
            /// The parent group node or <code>null</code> for top-level nodes.
            /// </summary>
            internal Node Parent;

            /// <summary>
            /// The children of the node or <code>null</code> if it is no group node.
            /// </summary>
            internal NodeList Children;

            /// <summary>
            /// The edges leaving the group.
            /// </summary>
            internal EdgeList OutgoingEdges;

            /// <summary>
            /// The edges entering the group.
            /// </summary>
            internal EdgeList IncomingEdges;
        }
        // Class: GroupInfo

        /// <summary>
        /// Gets the underlying graph as instance of LayoutGraph.
        /// </summary>
        /// <seealso cref="GroupingSupport.Graph">
        /// </seealso>
        internal virtual LayoutGraph LayoutGraph
        {
            get
            {
                return (LayoutGraph) graph;
            }
        }
        // Property: LayoutGraph

        /// <summary>
        /// Returns The underlying graph.
        /// </summary>
        public virtual Graph Graph
        {
            get
            {
                return graph;
            }
        }
        // Property: Graph

        /// <summary>
        /// Instance variable for GroupingSupport.
        /// </summary>
        private Graph graph;

        /// <summary>
        /// Instance variable for GroupingSupport.
        /// </summary>
        private INodeMap infoMap;

        /// <summary>
        /// Instance variable for GroupingSupport.
        /// </summary>
        private GroupingSupport.GroupInfo rootInfo;

        /// <summary>
        /// Add node to "group"
        /// </summary>
        private void AddChild(GroupingSupport.GroupInfo groupInfo, Node node)
        {
            // Children stays null until the first child arrives, so a non-null list is what marks
            // a node as a group.
            if (groupInfo.Children == null)
            {
                groupInfo.Children = new NodeList();
            }
            groupInfo.Children.Add(node);
        }
        // Method: AddChild

        /// <summary>
        /// Instance method for GroupingSupport.
        /// </summary>
        private GroupingSupport.GroupInfo GetInfo(Node node)
        {
            // A null node stands for the virtual root, whose info lives outside the node map.
            if (node == null)
            {
                return rootInfo;
            }
            else
            {
                GroupingSupport.GroupInfo info = (GroupingSupport.GroupInfo) infoMap.Get(node);
                // Nodes seen for the first time get an empty info lazily, so Init can look up a
                // parent before the parent's own turn in the node loop.
                if (info == null)
                {
                    info = new GroupingSupport.GroupInfo(null, null);
                    infoMap.Set(node, info);
                }
                return info;
            }
        }
        // Method: GetInfo

        /// <summary>
        /// Creates the node map that stores the internal group information.
        /// </summary>
        /// <param name="graph">this GroupingSupport's graph</param>
        /// <returns> an NodeMap suitable for storing the group information</returns>
        protected virtual INodeMap CreateInfoMap(Graph graph)
        {
            // Subclasses may return a different map kind; DisposeInfoMap must be able to release
            // whatever is returned here.
            return graph.CreateNodeMap();
        }
        // Method: CreateInfoMap

        /// <summary>
        /// Destroys the internal info map instance, allowing it to perform cleanup operations, if
        /// any are necessary.
        /// </summary>
        /// <param name="graph">the Graph where this GroupInfoMap exists</param>
        /// <param name="infoMap">the InfoMap to be disposed; may be null</param>
        protected virtual void DisposeInfoMap(Graph graph, INodeMap infoMap)
        {
            if (graph != null && infoMap != null)
            {
                graph.DisposeNodeMap(infoMap);
            }
        }
        // Method: DisposeInfoMap

        /// <summary>
        /// Gets the nearest ancestor (group) of the given node.
        /// </summary>
        /// <param name="node">the node to query</param>
        /// <returns> the group node containing the given node or <code>null</code> if the given node
        ///         is an unassigned root</returns>
        public virtual Node GetParent(Node node)
        {
            // Only the virtual root is rejected; a node that belongs to no group yields a null
            // parent.
            if (node == null)
            {
                throw new System.ArgumentException("Given node is the virtual root!");
            }
            else
            {
                // This assumes Init has stored an info for every node of the graph; a node added
                // later has none and the cast result is null.
                return ((GroupingSupport.GroupInfo) infoMap.Get(node)).Parent;
            }
        }
        // Method: GetParent

        /// <summary>
        /// Returns the root group node of this group support's graph, which is always <code>null</code>
        /// and stands for the virtual root.
        /// </summary>
        public virtual Node Root
        {
            get
            {
                return null;
            }
        }
        // Property: Root

        /// <summary>
        /// Gets the nodes group members of the given node.
        /// </summary>
        /// <param name="parent">the node to query or <code>null</code> for root nodes</param>
        /// <returns> NodeList the nodes contained in the given group; 
        ///        if <code>parent</code> is <code>null</code> root nodes are returned</returns>
        public virtual NodeList GetChildren(Node parent)
        {
            // For a leaf node this returns null rather than an empty list.
            NodeList list = 
                parent == null ? rootInfo.Children : ((GroupingSupport.GroupInfo) infoMap.Get(parent)).Children;
            return list;
        }
        // Method: GetChildren

        /// <summary>
        /// Gets the nodes contained in the subgraph of the given node.
        /// </summary>
        /// <param name="parent">the node to query or <code>null</code> for the root node</param>
        /// <returns> NodeList the nodes contained in the subgraph rooted at the given node;
        ///        if <code>parent</code> is <code>null</code> all nodes are returned</returns>
        public virtual NodeList GetDescendants(Node parent)
        {
            NodeList nodeList = new NodeList();
            AddDescendants(parent, nodeList);
            return nodeList;
        }
        // Method: GetDescendants

        /// <summary>
        /// Instance method for GroupingSupport.
        /// </summary>
        private void AddDescendants(Node parent, NodeList addHere)
        {
            // The caller must pass a group node or null; a leaf has null children and the loop
            // would fail on it.
            NodeList children = (parent == null) ? rootInfo.Children : ((GroupingSupport.GroupInfo) infoMap.Get(parent)).Children;

            for (ListCell cell = children.FirstCell; cell != null; cell = cell.Succ())
            {
                Node child = (Node) cell.Info;
                addHere.Add( child);
                // Descendants are listed in pre-order: each group comes before its own contents.
                if (IsGroupNode( child))
                    AddDescendants( child, addHere);
            }
        }
        // Method: AddDescendants

        /// <summary>
        /// Queries whether the given node is a group node.
        /// </summary>
        /// <param name="node">the node to query</param>
        /// <returns> <code>true</code> if the given node is a group node or the virtual root;
        ///         <code>false</code> otherwise</returns>
        public virtual bool IsGroupNode(Node node)
        {
            return (node == null) || (((GroupingSupport.GroupInfo) infoMap.Get(node)).Children != null);
        }
        // Method: IsGroupNode

        /// <summary>
        /// Queries whether the given group node actually has children.
        /// </summary>
        /// <param name="node">the node to query</param>
        /// <returns> <code>true</code> if the given node has children; <code>false</code> otherwise
        /// </returns>
        public virtual bool HasChildren(Node node)
        {
            // IsGroupNode is checked first because GetChildren returns null for leaves.
            return IsGroupNode(node) && !GetChildren(node).IsEmpty();
        }
        // Method: HasChildren

        /// <summary>
        /// Queries whether the given edge connects nodes with the same parent node.
        /// 
        /// </summary>
        public virtual bool IsNormalEdge(Edge edge)
        {
            // Two top-level nodes both have a null parent, so an edge between them counts as
            // normal.
            return (GetParent( edge.Source) == GetParent(  edge.Target));
        }
        // Method: IsNormalEdge

        /// <summary>
        /// Gets the edges entering the given group node.
        /// </summary>
        /// <param name="group">the group node to query</param>
        /// <returns> EdgeList holding the edges starting at a node outside the subtree of the given node
        /// and ending at some descendant of the given node</returns>
        public virtual EdgeList GetEdgesGoingIn(Node group)
        {
            // Null for leaves, since InitEdges assigns these lists only to group nodes and the
            // root.
            return GetInfo(group).IncomingEdges;
        }
        // Method: GetEdgesGoingIn

        /// <summary>
        /// Gets the edges leaving the given group node.
        /// </summary>
        public virtual EdgeList GetEdgesGoingOut(Node group)
        {
            return GetInfo(group).OutgoingEdges;
        }

        /// <summary>
        /// Gets the nearest ancestor of the given node (or the given node itself) whose parent is the
        /// given group node.
        /// 
        /// </summary>
        public virtual Node GetRepresentative(Node node, Node group)
        {
            if (node == null)
            {
                throw new System.ArgumentException("no representative for virtual root!");
            }
            Node parent = GetParent(node);
            // Climbs until the parent is the group; with a null group this stops at the top-level
            // ancestor.
            while (parent != null && !(parent == group))
            {
                node = parent;
                parent = GetParent(node);
            }
            // Reaching the top without meeting a non-null group means the node is outside that
            // group, so there is no representative.
            return parent == null && group != null ? null : node;
        }
        // Method: GetRepresentative

        /// <summary>
        /// Releases any access to the underlying graph and all resources held by this
        /// <code>GroupingSupport</code>.
        /// </summary>
        public virtual void Dispose()
        {
            // The graph is passed before the fields are cleared, because the map must be released
            // on the graph that created it.
            DisposeInfoMap(graph, infoMap);
            graph = null;
            infoMap = null;
            rootInfo = null;
        }
        // Method: Dispose

        /// <summary>
        /// Checks whether the given graph has grouping data providers attached.
        /// </summary>
        /// <param name="graph">the graph to query</param>
        /// <returns> <code>true</code> if the given graph has node grouping related data providers
        /// attached; <code>false</code> otherwise</returns>
        public static bool IsGrouped(Graph graph)
        {
            return graph.GetDataProvider(GroupingKeys.GroupDpKey) != null &&
                   (graph.GetDataProvider(GroupingKeys.NodeIdDpKey) != null) &&
                   (graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey) != null);
        }
        // Method: IsGrouped

        /// <summary>
        /// Checks whether the given graph actually represents a nested/grouped graph structure.
        /// </summary>
        /// <param name="graph">the graph to query</param>
        /// <returns> <code>true</code> if the graph does not represent a nested graph which actually
        /// uses group nodes; <code>false</code> otherwise</returns>
        public static bool IsFlat(Graph graph)
        {
            if (!IsGrouped(graph))
            {
                return true;
            }
            IDataProvider idProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
            IDataProvider parentIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);

            // Collects every id that some node names as its parent; a node whose own id is in the
            // set has children.
            IObjectSet usedIds = new HashSet();
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                usedIds.TryAdd(parentIdProvider.Get(nc.Node));
                // Checks each node against the parent ids gathered so far, catching children seen
                // before their group.
                if (usedIds.Contains(GetIdInternal(nc.Node, idProvider)))
                {
                    return false;
                }
            }

            // Second pass catches groups that appear before any of their children in node order.
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                if (usedIds.Contains(GetIdInternal(nc.Node, idProvider)))
                {
                    return false;
                }
            }
            return true;
        }
        // Method: IsFlat

        /// <summary>
        /// Gets the id of either the given node, if the given id provider is
        /// <code>null</code> or the id that is given by the associated id provider.
        /// </summary>
        /// <param name="node">the node to query</param>
        /// <param name="idProvider">the id provider or <code>null</code>
        /// </param>
        private static object GetIdInternal(Node node, IDataProvider idProvider)
        {
            // Without a provider or a stored id the node itself serves as its id, so parent ids
            // must then be node objects to match.
            object id = idProvider == null ? null : idProvider.Get(node);;
            if (id != null)
            {
                return id;
            }
            else
            {
                return node;
            }
        }
        // Method: GetIdInternal

        /// <summary>
        /// Gets the nearest common ancestor of two given nodes.
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns> the nearest common ancestor of the given nodes or <code>null</code> if one
        /// of the given nodes is not valid</returns>
        public virtual Node GetNearestCommonAncestor(Node node1, Node node2)
        {
            if (node1 != null && node2 != null)
            {
                // Identical nodes return their parent, not the node itself.
                if (node1 == node2)
                {
                    return GetParent(node1);
                }

                // One counter per node index; each ancestor of node1 is marked once.
                int[] pathIndices = new int[node1.Graph.N];
                for (Node n1Parent = GetParent(node1); n1Parent != null; n1Parent = GetParent(n1Parent))
                {
                    ++pathIndices[n1Parent.Index];
                }

                for (Node n2Parent = GetParent(node2); n2Parent != null; n2Parent = GetParent(n2Parent))
                {
                    // The first marked ancestor of node2, walking upward, is the nearest shared
                    // one.
                    if (pathIndices[n2Parent.Index] > 0)
                    {
                        return n2Parent;
                    }
                }
                // No shared group means both trees meet only at the virtual root.
                return Root;
            }

            return null;
        }
        // Method: GetNearestCommonAncestor

        /// <summary>
        /// Initializes the internal structures.
        /// </summary>
        protected virtual void Init()
        {
            IDataProvider idProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
            IDataProvider parentIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
            bool isGrouped = parentIdProvider != null;
            IDataProvider groupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
            bool hasGroupDp = groupDp != null;
            
            infoMap = CreateInfoMap(graph);
            rootInfo = new GroupInfo(null, new NodeList());

            // Ids are compared by reference, so equal but distinct id objects do not match each
            // other.
            IDictionary<object, object> idMap = new ReferenceDictionary();
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node n = nc.Node;
                // A later node with the same id object overwrites an earlier one.
                idMap[GetIdInternal(n, idProvider)] = n;
            }
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                object parentId = isGrouped ? parentIdProvider.Get(node) : null;
                // A missing or unknown parent id yields null, which places the node at the top
                // level.
                Node parent = (Node) idMap[parentId];

                GroupInfo nodeInfo = GetInfo(node);
                GroupInfo parentInfo = GetInfo(parent);

                // The child is added to its parent before its own flags are set, so a group may
                // already hold children here.
                AddChild(parentInfo, node);
                nodeInfo.Parent = parent;

                // Nodes marked as groups get an empty list so they count as group nodes even with
                // no children.
                if (hasGroupDp && groupDp.GetBool(node) && nodeInfo.Children == null)
                {
                    //might have already been created by the "AddChild()" call above
                    nodeInfo.Children = new NodeList();
                }			
            }
            // Starting from the virtual root fills the edge lists of every group in one recursive
            // pass.
            InitEdges(Root, rootInfo);
        }
        // Method: Init

        /// <summary>
        /// Computes the in- and out-edges per group level.
        /// </summary>
        /// <param name="node"> - the group node whose children will share the same in- and out-Edge datastructures.</param>
        private void InitEdges(Node node, GroupInfo glinfo)
        {
            // Leaves have no boundary edge lists; only groups and the root receive them.
            if (glinfo.Children == null) //leaf
            {
                return;
            }

            // These maps link each edge to its cell in the list so it can be removed in constant
            // time.
            IDictionary<object, object> dchildOut = new ReferenceDictionary();
            IDictionary<object, object> dchildInc = new ReferenceDictionary();
            EdgeList childOut = new EdgeList();
            EdgeList childInc = new EdgeList();
            for (ListCell childcell = glinfo.Children.FirstCell; childcell != null; childcell = childcell.Succ())
            {
                Node child = (Node) childcell.Info;

                for (Edge ie = child.FirstInEdge; ie != null; ie = ie.NextInEdge)
                {
                    // Keeps in-edges whose source lies outside this group; edges between siblings
                    // stay internal.
                    if (GetParent(ie.Source) != node)//edge does not go from node to node
                    {
                        dchildInc[ie] = (childInc.AddLast(ie));
                    }
                }
                for (Edge oe = child.FirstOutEdge; oe != null; oe = oe.NextOutEdge)
                {
                    if (GetParent(oe.Target) != node) //edge does not go from node to node
                    {
                        dchildOut[oe] = (childOut.AddLast(oe));
                    }
                }
                GroupInfo childInfo = (GroupInfo) infoMap.Get(child);
                // Recursing here means every child group has its lists ready before the second
                // loop reads them.
                InitEdges(child, childInfo);
            }
            // at this point all in- and out-edges of direct node-children have been computed 
            // in- and out-edges of group-node children are (partially) ignored at this moment, because
            // we know (bottom-up) that we will encounter them later on from the inside
            
            for (ListCell childcell = glinfo.Children.FirstCell; childcell != null; childcell = childcell.Succ())
            {
                Node child = (Node) childcell.Info;
                GroupInfo childInfo = (GroupInfo) infoMap.Get(child);
                // Only group children have non-null lists, since InitEdges leaves leaves
                // untouched.
                if (childInfo.OutgoingEdges != null)
                { //child is group node
                    for (ListCell oecell = childInfo.OutgoingEdges.FirstCell; oecell != null; oecell = oecell.Succ())
                    {
                        Edge oe = (Edge) oecell.Info;

                        // An edge leaving a child group that is already listed as entering another
                        // child starts and ends inside this group, so it is dropped from both
                        // sides.
                        ListCell neighbouring = (ListCell) dchildInc[oe];
                        if (neighbouring != null)
                        {
                            childInc.RemoveCell(neighbouring);
                            dchildInc.Remove(oe);
                        }
                        else
                        {
                            // Otherwise the edge leaves this group too and is passed upward.
                            dchildOut[oe]=(childOut.AddLast(oe));
                        }
                    }
                    
                    for (ListCell iecell = childInfo.IncomingEdges.FirstCell; iecell != null; iecell = iecell.Succ())
                    {
                        Edge ie = (Edge)iecell.Info;
                        // Same matching for edges entering the child group: if already listed as
                        // outgoing they are internal here.
                        ListCell neighbouring = (ListCell)dchildOut[ie];
                        if (neighbouring != null)
                        {
                            childOut.RemoveCell(neighbouring);
                            dchildOut.Remove(ie);
                        }
                        else
                        {
                            dchildInc[(ie)]=(childInc.AddLast(ie));
                        }
                    }
                }
            }
            // For the root both lists end up holding only edges not yet paired; an example is an
            // edge from a group's child to a top-level node, which is cancelled at the root.
            glinfo.IncomingEdges = childInc;
            glinfo.OutgoingEdges = childOut;
        }
        // Method: InitEdges
    }
}
