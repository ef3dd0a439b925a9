using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

// In a namespace of its own, so that it does not hide 003's zaldaNia.Layout.LayoutGraphAdapter from
// code that imports zaldaNia.Layout (a global type is found before any imported one).
namespace zaldaNia.Layout.Circular.Internal;

/// <summary>
/// A layout graph whose nodes represent groups of nodes of an original graph.
/// </summary>
internal class LayoutGraphAdapter : DefaultLayoutGraph
{
    internal const sbyte BiconnectedGroupingMode = 0;
    internal const sbyte BiconnectedComponentsMode = 1;
    internal const sbyte CustomGroupsMode = 2;

    private INodeMap groupMembersMap;
    private INodeMap internalEdgesMap;
    private INodeMap groupNodeMap;
    private INodeMap connectedNodesMap;
    private INodeMap connectedNodesMarker;
    private IEdgeMap parallelEdgesMap;
    private Graph originalGraph;
    private IEdgeMap auxiliaryEdgeMap;

    internal static readonly NodeDpKey<object> CircularCustomGroupsDpKey = new NodeDpKey<object>(typeof(LayoutGraphAdapter), "CircularCustomGroupsDpKey");


    /// <summary>
    /// The root node of this graph when it is directed as a tree.
    /// </summary>
    public virtual Node RootNode => rootNode;
    private Node rootNode;


    /// <summary>
    /// Edges that were temporarily added to the original graph by <see cref="AddCycleEdges"/>.
    /// </summary>
    private IDictionary<object, object> addedEdges;

    private LayoutGraphHider hider;

    private EdgeList hiddenEdges;


    /**
     * GraphPartitionManager used for hiding and unhiding the partitions of the original graph.
     */
    private GraphPartitionManager partitionManager;


    /**
     * The grouping mode the virtual graph was built with:
     * BiconnectedGroupingMode, BiconnectedComponentsMode or CustomGroupsMode.
     */
    internal sbyte currentMode, secondaryMode;

	/// <summary>
	/// Collects for every group node the original edges that run between its members.
	/// </summary>
    public virtual void ComputeInternalEdges()
	{
		if (internalEdgesMap == null)
		{
			internalEdgesMap = CreateNodeMap();
		}
		// Indexed by original node index and filled with the group ordinal, which starts at 1, so
		// the zero default of unvisited slots never matches a group. The extra slot keeps
		// NodeCount valid as an index.
		int[] virtualGraphIsolatedNodeSearchArray = new int[originalGraph.NodeCount + 1];
		int index = 1;
		INodeCursor nodeCursor = GetNodeCursor();
		while (nodeCursor.Ok)
		{
			NodeList virtualGraphNodes = GetGroupMembers(nodeCursor.Node);
			EdgeList virtualGraphSortedEdgeList;
			INodeCursor virtualGraphNodesCursor = virtualGraphNodes.Nodes();
			Node sourceVirtualNode;
			while (virtualGraphNodesCursor.Ok)
			{
				sourceVirtualNode = virtualGraphNodesCursor.Node;
				// Every member is stamped with the current ordinal before edges are scanned, so an
				// edge whose target has the same stamp runs inside this group.
				virtualGraphIsolatedNodeSearchArray[sourceVirtualNode.Index] = index;
				virtualGraphNodesCursor.Next();
			}
			virtualGraphSortedEdgeList = new EdgeList();
			INodeCursor nodeCursor3 = virtualGraphNodes.Nodes();
			while (nodeCursor3.Ok)
			{
				Node node3 = nodeCursor3.Node;
				// Stamps from earlier groups stay in the array; only equality with this group's
				// ordinal counts.
				int num4 = virtualGraphIsolatedNodeSearchArray[node3.Index];
				IEdgeCursor edgeCursor2 = node3.GetOutEdgeCursor(null);
				while (edgeCursor2.Ok)
				{
					Edge edge = edgeCursor2.Edge;
					Node node5 = edge.Target;
					// Only out-edges are scanned, so each internal edge is collected once, from
					// its source.
					if (virtualGraphIsolatedNodeSearchArray[node5.Index] == num4)
					{
						virtualGraphSortedEdgeList.Push(edge);
					}
					edgeCursor2.Next();
				}
				nodeCursor3.Next();
			}
			internalEdgesMap.Set(nodeCursor.Node, virtualGraphSortedEdgeList);
			nodeCursor.Next();
			// The ordinal advances together with the cursor, so every group node gets a distinct
			// stamp.
			index++;
		}
	}

	/// <summary>
	/// Returns the stored member node list for the specified group node.
	/// </summary>
	/// <param name="groupNode">the group node whose members are returned</param>
	/// <returns>the stored member node list for the specified group node</returns>
    internal virtual NodeList GetGroupMembers(Node groupNode)
	{
		return (NodeList) groupMembersMap.Get(groupNode);
	}

	/// <summary>
	/// Stores the member node list of a specified group node.
	/// </summary>
	/// <param name="groupNode">the specified node the node list is associated with</param>
	/// <param name="members">the list to store</param>
	/// <seealso cref="LayoutGraphAdapter.GetGroupMembers"/>
    internal virtual void SetGroupMembers(Node groupNode, NodeList members)
	{
		groupMembersMap.Set(groupNode, members);
	}

    internal virtual NodeList GetConnectedNodes(Node groupNode)
	{
		return (NodeList) connectedNodesMap.Get(groupNode);
	}

	/// <summary>
	/// Collects for every group node the original nodes that are end points of edges between groups.
	/// </summary>
	/// <seealso cref="LayoutGraphAdapter.GetConnectedNodes"/>
    internal virtual void ComputeConnectedNodes()
	{
		// Rebuilt on every call; the marker map lives on the original graph and is disposed in
		// Cleanup.
		connectedNodesMap = CreateNodeMap();
		connectedNodesMarker = originalGraph.CreateNodeMap();
		INodeCursor nodeCursor = GetNodeCursor();
		Node virtualNode;
		while (nodeCursor.Ok)
		{
			virtualNode = nodeCursor.Node;
			connectedNodesMap.Set(virtualNode, new NodeList());
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			// Each edge of this graph stands for one or more original edges; their end points are
			// the connected nodes of the two groups involved.
			IEdgeCursor edges = GetParallelEdges(edge).Edges();
			while (edges.Ok)
			{
				Edge e = edges.Edge;
				Node source = e.Source;
				Node target = e.Target;
				// The marker ensures each original node is added to its group's list once, even
				// when it ends several edges.
				if (!connectedNodesMarker.GetBool(source))
				{
					Node node3 = (Node) groupNodeMap.Get(source);
					GetConnectedNodes(node3).Add(source);
					connectedNodesMarker.SetBool(source, true);
				}
				if (!connectedNodesMarker.GetBool(target))
				{
					Node node4 = (Node) groupNodeMap.Get(target);
					GetConnectedNodes(node4).Add(target);
					connectedNodesMarker.SetBool(target, true);
				}
				edges.Next();
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Returns the stored graph edge list for the specified node.
	/// </summary>
	/// <param name="groupNode">the node for which the edge list shall be returned</param>
	/// <returns>the stored graph edge list for the specified node</returns>
    internal virtual EdgeList GetInternalEdges(Node groupNode)
	{
		return (EdgeList) internalEdgesMap.Get(groupNode);
	}

	/// <summary>
	/// Returns the stored original edge list for the specified edge.
	/// </summary>
	/// <param name="edge">the edge for which the edge list shall be returned</param>
	/// <returns>the stored original edge list for the specified edge</returns>
	/// <seealso cref="LayoutGraphAdapter.SetParallelEdges"/>
    internal virtual EdgeList GetParallelEdges(Edge edge)
	{
		return (EdgeList) parallelEdgesMap.Get(edge);
	}

	/// <summary>
	/// Stores the edge list of a specified edge.
	/// </summary>
	/// <param name="edge">the specified edge the edge list is associated with</param>
	/// <param name="edges">the list to store</param>
	/// <seealso cref="LayoutGraphAdapter.GetParallelEdges"/>
    internal virtual void SetParallelEdges(Edge edge, EdgeList edges)
	{
		parallelEdgesMap.Set(edge, edges);
	}

	/// <summary>
	/// Builds the virtual graph for the given grouping mode and prepares the partitions of the original graph.
	/// </summary>
	/// <param name="mode">determines how the virtual graph instance shall be calculated</param>
	/// <seealso cref="LayoutGraphAdapter.CreateGroupsFromProvider"/>
	/// <seealso cref="LayoutGraphAdapter.BuildBiconnectedGroups"/>
    public virtual void ApplyGroupingMode(sbyte mode)
	{
		// The mode must be set first, because AddCycleEdges reads it.
		currentMode = mode;
		// A fresh map on the original graph; the group builders fill it and Cleanup disposes it.
		groupNodeMap = originalGraph.CreateNodeMap();
		switch (mode)
		{
			// Mode 0 uses biconnected component grouping as group data, so it goes through the
			// same path as custom groups, including the spanning tree reduction.
			case 0:
			{
				INodeMap groupMap = originalGraph.CreateNodeMap();
				Groups.BiconnectedComponentGrouping(originalGraph, groupMap);
				CreateGroupsFromProvider(groupMap);
				originalGraph.DisposeNodeMap(groupMap);
			    break;
			}
			case 1:
				BuildBiconnectedGroups();
				break;
			case 2:
				CreateGroupsFromProvider(originalGraph.GetDataProvider(CircularCustomGroupsDpKey));
				break;
		}
		// The partition manager needs the filled group map, so it is created only after the groups
		// exist.
		partitionManager = new GraphPartitionManager(originalGraph, groupNodeMap);
		ComputeConnectedNodes();
		// AddCycleEdges changes the original graph, so ComputeInternalEdges has to run after it to
		// pick up the added edges.
		AddCycleEdges();
		ComputeInternalEdges();
		// Root selection counts group members, so it runs last, when all groups are complete.
		LayoutAsTree();
	}

	/// <summary>
	/// Creates the groups given by the data provider and reduces the virtual graph to a spanning tree.
	/// </summary>
	/// <param name="dataProvider">determines the group that shall be applied</param>
	/// <seealso cref="LayoutGraphAdapter.BuildGroupsFromData"/>
	/// <seealso cref="LayoutGraphAdapter.HideRedundantEdges"/>
    protected virtual void CreateGroupsFromProvider(IDataProvider dataProvider)
	{
		// Edges are hidden only after all groups and their linking edges exist, because the
		// spanning tree needs the full graph.
		BuildGroupsFromData(dataProvider);
		HideRedundantEdges();
	}

	/// <summary>
	/// Creates a group node for every group given by the node grouping information and connects groups
	/// whose members are connected in the original graph.
	/// </summary>
	/// <param name="dataProvider">provides the node grouping information</param>
    internal virtual void BuildGroupsFromData(IDataProvider dataProvider)
	{
		HashMap hashtable = new HashMap();
		INodeCursor nodeCursor = originalGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			object obj2 = dataProvider.Get(node);
			NodeList nodeList;
			// A node with no group value gets a group node of its own, so every original node
			// always maps to some group node.
			if (obj2 != null)
			{
				// The first node seen with a value creates the group node; later nodes with an
				// equal value join that group.
				if (!hashtable.ContainsKey(obj2))
				{
					Node node2 = CreateNode();
					hashtable[obj2] = node2;
					nodeList = new NodeList();
					groupMembersMap.Set(node2, nodeList);
					nodeList.Add(node);
					groupNodeMap.Set(node, node2);
				}
				else
				{
					object obj3 = hashtable[obj2];
					nodeList = (NodeList) groupMembersMap.Get(obj3);
					nodeList.Add(node);
					groupNodeMap.Set(node, obj3);
				}
			}
			else
			{
				Node node3 = CreateNode();
				nodeList = new NodeList();
				groupMembersMap.Set(node3, nodeList);
				nodeList.Add(node);
				groupNodeMap.Set(node, node3);
			}
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = originalGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			Node source = (Node) groupNodeMap.Get(edge.Source);
			Node target = (Node) groupNodeMap.Get(edge.Target);
			// Edges inside one group create no edge here; they are found later by
			// ComputeInternalEdges.
			if (source != target)
			{
				// At most one edge joins two group nodes in the direction found; further original
				// edges between them are added to that edge's parallel list.
				Edge edge2 = source.GetEdge(target);
				if (edge2 == null)
				{
					edge2 = CreateEdge(source, target);
					EdgeList edgeList = new EdgeList();
					edgeList.Add(edge);
					SetParallelEdges(edge2, edgeList);
				}
				else
				{
					EdgeList edgeList2 = GetParallelEdges(edge2);
					edgeList2.Add(edge);
				}
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Calculates a spanning tree for virtual graph instance and hides edges not contained in it.
	/// </summary>
    protected virtual void HideRedundantEdges()
	{
		IEdgeMap r = CreateEdgeMap();
		IEdgeCursor edgeCursor = GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			int count = GetParallelEdges(edge).Count;
			// The weight is the inverse square of the number of original edges represented, so the
			// minimum spanning tree favours edges that stand for many. Example: 1 edge gives 1.0,
			// 2 give 0.25, 4 give 0.0625.
			r.SetDouble(edge, 1d / (count * count));
			edgeCursor.Next();
		}
		EdgeList list = SpanningTrees.Minimum(this, r);
		// Marks tree edges by index; every unmarked edge is hidden.
		bool[] flagArray = new bool[E];
		hiddenEdges = new EdgeList();
		IEdgeCursor cursor2 = list.Edges();
		while (cursor2.Ok)
		{
			flagArray[cursor2.Edge.Index] = true;
			cursor2.Next();
		}
		IEdgeCursor cursor3 = GetEdgeCursor();
		while (cursor3.Ok)
		{
			Edge item = cursor3.Edge;
			if (!flagArray[item.Index])
			{
				hiddenEdges.Add(item);
			}
			cursor3.Next();
		}
		// Non-tree edges are hidden through the hider rather than removed.
		hider = new LayoutGraphHider(this);
		hider.Hide(hiddenEdges);
		DisposeEdgeMap(r);
	}

	/// <summary>
	/// Builds the virtual graph from the biconnected components of the original graph.
	/// </summary>
	/// <remarks>
	/// Each articulation point gets a group node of its own; every other group node represents a bi-connected component.
	/// </remarks>
    internal virtual void BuildBiconnectedGroups()
	{
		INodeMap bool_map = originalGraph.CreateNodeMap();
		IEdgeMap index_map = Maps.CreateIndexEdgeMap(new int[originalGraph.E]);
		// The node map is true for articulation points; the edge map receives a component index
		// for each original edge.
		int num = GraphConnectivity.BiconnectedComponents(originalGraph, index_map, bool_map);
		EdgeList[] listArray = GraphConnectivity.ToEdgeListArray(originalGraph, index_map, num);
		HashMap hashtable = new HashMap();
		bool[] isInVirtualNodeNodeList = new bool[originalGraph.NodeCount];
		INodeCursor cursor = originalGraph.GetNodeCursor();
		while (cursor.Ok)
		{
			Node node = cursor.Node;
			// Each articulation point becomes a group with itself as its only member, and is
			// recorded so component groups can link to it.
			if (bool_map.GetBool(node))
			{
				Node key = CreateNode();
				NodeList list = new NodeList();
				list.Add(node);
				groupMembersMap.Set(key, list);
				hashtable[node] = key;
				groupNodeMap.Set(node, key);
			}
			cursor.Next();
		}
		Node[] nodeArray = new Node[listArray.Length];
		for (int i = 0; i < listArray.Length; i++)
		{
			EdgeList edges = listArray[i];
			// A component made of one edge between two articulation points gets no group node; it
			// becomes a direct edge between their groups, and its slot in the node array stays
			// null.
			if (edges.Count == 1)
			{
				Edge item = edges.FirstEdge();
				if (bool_map.GetBool(item.Source) && bool_map.GetBool(item.Target))
				{
					Edge edge2 = CreateEdge((Node) hashtable[item.Source], (Node) hashtable[item.Target]);
					EdgeList list2 = new EdgeList();
					list2.Add(item);
					SetParallelEdges(edge2, list2);
					continue;
				}
			}
			Node node3 = CreateNode();
			NodeList list3 = new NodeList();
			IEdgeCursor cursor2 = edges.Edges();
			while (cursor2.Ok)
			{
				Node source = cursor2.Edge.Source;
				// Articulation points are left out of component groups, and the flag array keeps a
				// node that appears in several edges from being added twice.
				if (!isInVirtualNodeNodeList[source.Index] && !bool_map.GetBool(source))
				{
					list3.Add(source);
					isInVirtualNodeNodeList[source.Index] = true;
					groupNodeMap.Set(source, node3);
				}
				source = cursor2.Edge.Target;
				if (!isInVirtualNodeNodeList[source.Index] && !bool_map.GetBool(source))
				{
					list3.Add(source);
					isInVirtualNodeNodeList[source.Index] = true;
					groupNodeMap.Set(source, node3);
				}
				cursor2.Next();
			}
			groupMembersMap.Set(node3, list3);
			nodeArray[i] = node3;
		}
		EdgeList[] listArray2 = new EdgeList[originalGraph.EdgeCount];
		Node[] nodeArray2 = new Node[2];
		for (int j = 0; j < listArray.Length; j++)
		{
			EdgeList list4 = listArray[j];
			Node v = nodeArray[j];
			// Skips components that were turned into direct edges above.
			if (v == null)
			{
				continue;
			}
			IEdgeCursor cursor3 = list4.Edges();
			while (cursor3.Ok)
			{
				// Records for each original edge the component list it belongs to, so edges of the
				// current component can be told apart by reference.
				listArray2[cursor3.Edge.Index] = list4;
				cursor3.Next();
			}
			IEdgeCursor cursor4 = list4.Edges();
			while (cursor4.Ok)
			{
				nodeArray2[0] = cursor4.Edge.Source;
				nodeArray2[1] = cursor4.Edge.Target;
				for (int i = 0; i < 2; i++)
				{
					Node node4 = nodeArray2[i];
					Node node5 = (Node) hashtable[node4];
					// Links the component group to each of its articulation points once; the
					// GetEdge test prevents duplicates when the point appears in several edges of
					// the component.
					if (bool_map.GetBool(node4) && node5.GetEdge(v) == null)
					{
						EdgeList list5 = new EdgeList();
						IEdgeCursor cursor5 = node4.GetEdgeCursor();
						while (cursor5.Ok)
						{
							Edge e = cursor5.Edge;
							Node node6 = e.Opposite(node4);
							// Collects the articulation point's edges into this component whose
							// other end is not an articulation point; these become the parallel
							// edges of the link.
							if (!bool_map.GetBool(node6) && listArray2[e.Index] == list4)
							{
								list5.Add(e);
							}
							cursor5.Next();
						}
						Edge edge3 = CreateEdge(v, node5);
						SetParallelEdges(edge3, list5);
					}
				}
				cursor4.Next();
			}
		}
		originalGraph.DisposeNodeMap(bool_map);
	}

	/// <summary>
	/// Adds edges to the original graph that are necessary for calculating a cyclic sorting order of the group members.
	/// </summary>
	/// <remarks>
	/// In bi-connected components mode, adds a chain of edges between the end points of the original edges
	/// that an edge of this graph represents, if it represents more than one.
	/// </remarks>
    internal virtual void AddCycleEdges()
	{
		addedEdges = new HashMap();
		// Only mode 1 adds edges; in other modes the map stays empty and nothing is removed later.
		if (currentMode == 1)
		{
			IEdgeCursor edgeCursor = GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				EdgeList list = GetParallelEdges(edge);
				if (list.Count > 1)
				{
					IEdgeCursor edgeCursor1 = list.Edges();
					// The target group's first member serves as the shared end point; the opposite
					// ends of the parallel edges are then chained in list order.
					Node node2 = GetGroupMembers(edge.Target).FirstNode();
					Node node3 = edgeCursor1.Edge.Opposite(node2);
					edgeCursor1.Next();
					while (edgeCursor1.Ok)
					{
						Node node4 = edgeCursor1.Edge.Opposite(node2);
						// An edge is added only where none exists from node3 to node4, and every
						// added edge is recorded so RemoveAddedEdges can take it out again.
						if (node3.GetEdge(node4) == null)
						{
							Edge edge2 = originalGraph.CreateEdge(node3, node4);
							addedEdges[edge2] = true;
						}
						node3 = node4;
						edgeCursor1.Next();
					}
				}
				edgeCursor.Next();
			}
		}
		// Partitions are set up after edges are added, so the added edges are part of them.
		partitionManager.InitPartitions(groupNodeMap);
	}

	/// <summary>
	/// Removes the edges that were added to the original graph by <see cref="AddCycleEdges"/>.
	/// </summary>
    internal virtual void RemoveAddedEdges()
	{
		IEdgeCursor edgeCursor = originalGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			if (addedEdges.ContainsKey(edgeCursor.Edge))
			{
				// Removes only the edges recorded by AddCycleEdges and leaves all other edges of
				// the original graph in place.
				originalGraph.RemoveEdge(edgeCursor.Edge);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Returns one of the biggest edge lists from the specified set of edge lists.
	/// </summary>
	/// <param name="map">not used</param>
	/// <param name="edgeLists">is searched for one of the biggest edge lists</param>
    internal virtual EdgeList FindLargestEdgeList(INodeMap map, EdgeList[] edgeLists)
	{
		EdgeList list = null;
		int num = -1;
		for (int i = 0; i < edgeLists.Length; i++)
		{
			EdgeList list2 = edgeLists[i];
			// The strict comparison keeps the first list when sizes tie. An empty array returns
			// null.
			if (list2.Count > num)
			{
				list = list2;
				num = list2.Count;
			}
		}
		return list;
	}

	/// <summary>
	/// Removes the added edges and disposes the node maps created on the original graph.
	/// </summary>
    internal virtual void Cleanup()
	{
		RemoveAddedEdges();
		originalGraph.DisposeNodeMap(groupNodeMap);
		originalGraph.DisposeNodeMap(connectedNodesMarker);
	}

	/// <summary>
	/// Sets the root node of a representation of <c>this</c> as a directed tree. 
	/// </summary>
	/// <remarks>
	/// The root node is the group node with the most members.
	/// </remarks>
    protected virtual void FindRootNode()
	{
		int num = -1;
		Node node = null;
		INodeCursor nodeCursor = GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node2 = nodeCursor.Node;
			// The strict comparison keeps the first node found on ties. An empty graph leaves the
			// root null.
			if (GetGroupMembers(node2).Count > num)
			{
				node = node2;
				num = GetGroupMembers(node2).Count;
			}
			nodeCursor.Next();
		}
		rootNode = node;
	}
	/// <summary>
	/// Determines the root node and directs the edges of <c>this</c> away from it.
	/// </summary>
	/// <seealso cref="LayoutGraphAdapter.FindRootNode()"/>
    internal virtual void LayoutAsTree()
	{
		FindRootNode();
		zaldaNia.Algorithms.Trees.DirectTree(this, rootNode);
	}

	/// <summary>
	/// Actually hides all partitions of the original graph.
	/// </summary>
	/// <seealso cref="LayoutGraphAdapter.UnhideAllPartitions"/>
	/// <seealso cref="LayoutGraphAdapter.HidePartition"/>
    public virtual void HideAllPartitions()
	{
		partitionManager.HideAll();
	}

	/// <summary>
	/// Actually restores all partitions of the original graph.
	/// </summary>
	/// <seealso cref="LayoutGraphAdapter.HideAllPartitions"/>
	/// <seealso cref="LayoutGraphAdapter.UnhidePartition"/>
    public virtual void UnhideAllPartitions()
	{
		partitionManager.UnhideAll();
	}

	/// <summary>
	/// Actually restores a specified partition of the original graph.
	/// </summary>
	/// <seealso cref="LayoutGraphAdapter.UnhideAllPartitions"/>
	/// <seealso cref="LayoutGraphAdapter.HidePartition"/>
    public virtual void UnhidePartition(Node groupNode)
	{
		partitionManager.UnhidePartition(groupNode);
	}

	/// <summary>
	/// Hides a specified partition of the original graph.
	/// </summary>
	/// <seealso cref="LayoutGraphAdapter.HideAllPartitions"/>
	/// <seealso cref="LayoutGraphAdapter.UnhidePartition"/>
    public virtual void HidePartition(Node groupNode)
	{
		partitionManager.HidePartition(groupNode);
	}

	/// <summary>
	/// Returns the virtual graph node that represents the partition the specified original graph node belongs to.
	/// </summary>
	/// <param name="node">the specified original graph node</param>
	/// <returns>the virtual graph node that represents the partition the specified original graph node belongs to</returns>
	/// <seealso cref="LayoutGraphAdapter.BuildGroupsFromData"/>
	/// <seealso cref="LayoutGraphAdapter.BuildBiconnectedGroups"/>
    public virtual Node GetGroupNode(Node node)
	{
		return (Node) groupNodeMap.Get(node);
	}

    public LayoutGraphAdapter(Graph graph)
    {
        originalGraph = graph;
        groupMembersMap = CreateNodeMap();
        parallelEdgesMap = CreateEdgeMap();
    }
}
