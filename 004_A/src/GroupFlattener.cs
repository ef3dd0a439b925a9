///
/// Replaces every group node of the graph by a chain of dummy nodes,
/// so that a planar embedding can be computed on the flattened graph.
/// The group insets, group halos and the original group node are kept
/// at the new edges and are restored afterwards.
///
internal class GroupFlattener : IItemCollection
{
	/// <summary>
	/// Supplies the graph, the group tree and the per-node edge lists that the flattening rewires.
	/// </summary>
	private EdgeContext spacingAdapter;
	private zaldaNia.Algorithms.Graph graph;
	private GroupTree layoutTree;
	private zaldaNia.Algorithms.EdgeList hiddenEdges;
	private PlanarizedEmbedding hlayout;
	private zaldaNia.Algorithms.IDataProvider groupInsetsDp;
	private zaldaNia.Algorithms.IDataProvider haloDp;
	private zaldaNia.Algorithms.IEdgeMap groupInsetsMap;
	private zaldaNia.Algorithms.IEdgeMap haloMap;
	private zaldaNia.Algorithms.IEdgeMap originalNodeMap;
	private IEdgeRouter insetsListener;
	private IEdgeRouter haloListener;
	private IEdgeRouter borderInfoListener;
	private OrthogonalParallelEdgeRouter edgeRouter;

	public GroupFlattener(EdgeContext spacingAdapter, zaldaNia.Algorithms.EdgeList hiddenEdges)
	{
		this.spacingAdapter = spacingAdapter;
		this.hiddenEdges = hiddenEdges;
		graph = spacingAdapter.GetGraph();
		
		//facilitates access to the insets of a group
		groupInsetsDp = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
		// The insets map exists only when the graph carries group insets, so later steps test the
		// map or provider for null before use.
		if (groupInsetsDp != null)
		{
			this.groupInsetsMap = graph.CreateEdgeMap();
			graph.AddDataProvider(GroupFlattener.InsetsDpKey, this.groupInsetsMap);
		}
		
		//facilitates access to the halo of a group
		haloDp = graph.GetDataProvider(zaldaNia.Layout.NodeHalo.NodeHaloDpKey);
		if (haloDp != null)
		{
			// A hashed map is used here while the other two maps come from the graph, so only the
			// graph-created maps are disposed in Trim.
			this.haloMap = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			graph.AddDataProvider(GroupFlattener.HaloDpKey, this.haloMap);
		}
		
		// Records for every new cycle edge the group node it replaces; it is always created and
		// always removed in Trim.
		originalNodeMap = graph.CreateEdgeMap();
		graph.AddDataProvider(GroupFlattener.BorderInfoDpKey, originalNodeMap);
		
		layoutTree = spacingAdapter.GetNodeGroups();
	}
	
	public virtual void AddRange(OrthogonalParallelEdgeRouter edgeRouter)
	{
		this.edgeRouter = edgeRouter;
	}
	
	public virtual void AddItem(PlanarizedEmbedding embedding)
	{
	}
	
	public virtual void SetCapacity(int capacity)
	{
	}
	
	///
	/// Flattens the groups and builds the planar embedding of the resulting graph.
	public virtual void Clear()
	{
		//restore the original edges
		EdgeRedirector.RestoreOriginalEdges(spacingAdapter, hiddenEdges);
		
		spacingAdapter.ResetNodes();
		
		//iterates through the group-tree while replacing every group-node by dummy nodes
		TreeWalker.VisitDepthFirstOfContainer(new GroupFlattener.GroupEdgeRewirer(this), layoutTree);
		
		spacingAdapter.SortAllNodes();
		
		//make new embedding
		hlayout = new PlanarizedEmbedding(spacingAdapter.GetGraph());
		hlayout.SetCostModel(spacingAdapter.GetFlags().CostModel());
		
		GroupTreeNode firstChild;
		zaldaNia.Algorithms.Edge firstEdge;
		zaldaNia.Algorithms.IEdgeCursor edges = spacingAdapter.GetGraph().GetEdgeCursor();
		zaldaNia.Algorithms.Edge edge, counterpart;
		// Each edge is linked with its counterpart so the embedding treats the pair as the two
		// directions of one edge.
		while (edges.Ok)
		{
			edge = edges.Edge;
			counterpart = spacingAdapter.GetCounterpart(edge);
			hlayout.LinkEdges(edge, counterpart);
			if (spacingAdapter.IsMirrored(edge))
			{
				hlayout.MarkEdge(edge);
			}
			edges.Next();
		}
		
		zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor();
		while (nodes.Ok)
		{
			zaldaNia.Algorithms.Node node = nodes.Node;
			// Nodes already done or still open, including the dummy nodes made during flattening,
			// are marked in the embedding.
			if (spacingAdapter.IsNodeDone(node) || spacingAdapter.IsNodeOpen(node))
			{
				hlayout.Mark(node);
			}
			nodes.Next();
		}
		
		// Faces are traced before the listeners are added, so face tracing itself sends them
		// nothing.
		hlayout.TraceFaces();
		
		if (edgeRouter != null)
		{
			hlayout.AddListener(edgeRouter);
		}
		// The listeners copy insets, halo and original group node onto the edges the embedding
		// splits or joins, so the data survives its edits.
		if (groupInsetsMap != null)
		{
			insetsListener = new GroupFlattener.InsetsEdgeCopier(groupInsetsMap);
			hlayout.AddListener(insetsListener);
		}
		if (haloMap != null)
		{
			haloListener = new GroupFlattener.InsetsEdgeCopier(haloMap);
			hlayout.AddListener(haloListener);
		}
		borderInfoListener = new GroupFlattener.BorderInfoEdgeCopier(originalNodeMap);
		hlayout.AddListener(borderInfoListener);
		
		//the face of the first edge of the first top level node becomes the outer face
		firstChild = (GroupTreeNode) layoutTree.GetIterator().GetCursor().Current;
		firstEdge = spacingAdapter.GetPrimaryEdges(firstChild.GetNode()).Edges().Edge;
		hlayout.OuterFace(hlayout.GetFace(firstEdge));
	}
	
	public virtual PlanarizedEmbedding GetFirst()
	{
		return hlayout;
	}
	
	///
	/// resets the instance for next usage
	public virtual void Trim()
	{
		//reset insets Map
		if (groupInsetsMap != null)
		{
			graph.RemoveDataProvider(GroupFlattener.InsetsDpKey);
			graph.DisposeEdgeMap(groupInsetsMap);
		}
		
		if (insetsListener != null)
		{
			hlayout.RemoveListener(insetsListener);
		}
		
		if (edgeRouter != null)
		{
			hlayout.RemoveListener(edgeRouter);
		}
		
		//reset halo Map
		if (haloMap != null)
		{
			graph.RemoveDataProvider(GroupFlattener.HaloDpKey);
			haloMap = null;
		}
		
		if (haloListener != null)
		{
			hlayout.RemoveListener(haloListener);
		}
		
		if (borderInfoListener != null)
		{
			hlayout.RemoveListener(borderInfoListener);
		}
		graph.RemoveDataProvider(GroupFlattener.BorderInfoDpKey);
		graph.DisposeEdgeMap(originalNodeMap);
		
		//restore embedding
		hlayout.RestoreLayout();
		hlayout.RemoveFlaggedEdges();
		
		EdgeRouteRestorer.Restore(spacingAdapter, hiddenEdges);
	}
	
	///
	/// Data provider keys mapping the new edges to the insets, the halo
	/// and the original group node.
	///
	public static readonly zaldaNia.Algorithms.NodeDpKey<zaldaNia.Algorithms.Geometry.Insets> InsetsDpKey = new zaldaNia.Algorithms.NodeDpKey<zaldaNia.Algorithms.Geometry.Insets>(typeof(GroupFlattener), "InsetsDpKey");
	public static readonly zaldaNia.Algorithms.NodeDpKey<zaldaNia.Layout.NodeHalo> HaloDpKey = new zaldaNia.Algorithms.NodeDpKey<zaldaNia.Layout.NodeHalo>(typeof(GroupFlattener), "HaloDpKey");
    public static readonly zaldaNia.Algorithms.EdgeDpKey<zaldaNia.Algorithms.Node> BorderInfoDpKey = new zaldaNia.Algorithms.EdgeDpKey<zaldaNia.Algorithms.Node>(typeof(GroupFlattener), "BorderInfoDpKey");
    
    #region GroupEdgeRewirer
    /// <summary>
    /// Replaces one group node by a cycle of dummy nodes, one per secondary edge, rewired so the
    /// outside edges end at the dummies.
    /// </summary>
    private class GroupEdgeRewirer : IVisitor
    {
    	internal GroupEdgeRewirer(GroupFlattener owner)
    	{
    		this.owner = owner;
    	}
    	
    	public virtual void Visit(IIterator node)
    	{
    		// The root and leaves are skipped: only inner tree nodes, which stand for group nodes,
    		// are flattened.
    		if (node.HasNext())
    		{
    			return ;
    		}
    		if (node.IsAtEnd())
    		{
    			return ;
    		}
    		
    		//get node of group-node
    		zaldaNia.Algorithms.Node groupNode = ((GroupTreeNode) node).GetNode();
    		
    		//get its edges
    		zaldaNia.Algorithms.EdgeList groupEdges = owner.spacingAdapter.GetSecondaryEdges(groupNode);
    		// A group node without secondary edges is left untouched and stays visible.
    		if (groupEdges.Count == 0)
    		{
    			return ;
    		}
    		
    		zaldaNia.Algorithms.Edge genEdge, e, edgeA, edgeB;
    		
    		zaldaNia.Algorithms.NodeList partNodes = new zaldaNia.Algorithms.NodeList();

    		//iterate over edges
    		zaldaNia.Algorithms.IEdgeCursor edges = groupEdges.Edges();
    		// Edges are walked from last to first, so partNodes lists the dummy nodes in reverse
    		// edge order.
    		edges.ToLast();

    		while (edges.Ok)
    		{
    			e = edges.Edge;
    			genEdge = owner.spacingAdapter.GetCounterpart(e);
    			
    			edgeA = owner.spacingAdapter.GetAlternate(e);
    			
    			//swap order of endpoints if node is the target-node of the edgeA
    			if (edgeA.Target == groupNode)
    			{
    				edgeB = edgeA;
    				edgeA = owner.spacingAdapter.GetCounterpart(edgeA);
    			}
    			else
    			{
    				edgeB = owner.spacingAdapter.GetCounterpart(edgeA);
    			}
    			
    			zaldaNia.Algorithms.Node dummyNode = owner.graph.CreateNode();
				owner.spacingAdapter.SetNodeDone(dummyNode);
				// e and edgeA now start at the dummy, genEdge and edgeB end at it, so the dummy
				// takes the group node's place on this edge.
				owner.graph.ChangeEdge(e, dummyNode, e.Target);
    			owner.graph.ChangeEdge(edgeA, dummyNode, edgeA.Target);
    			owner.graph.ChangeEdge(genEdge, genEdge.Source, dummyNode);
    			owner.graph.ChangeEdge(edgeB, edgeB.Source, dummyNode);
    			
    			zaldaNia.Algorithms.EdgeList dummyEdges = owner.spacingAdapter.GetPrimaryEdges(dummyNode);
    			dummyEdges.AddLast(e);
    			dummyEdges.AddLast(edgeA);
    			
    			partNodes.AddLast(dummyNode);
    			edges.Prev();
    		}

    		//- Insets: take the inset of the group node
    		zaldaNia.Algorithms.Geometry.Insets insets = null;
    		if (owner.groupInsetsDp != null)
    		{
    			insets = LangSupport.ToInsets(owner.groupInsetsDp.Get(groupNode));
    		}

    		//- Halo : take the halo of the group node
    		zaldaNia.Layout.NodeHalo halo = null;
    		if (owner.haloDp != null)
    		{
    			halo = (zaldaNia.Layout.NodeHalo) owner.haloDp.Get(groupNode);
    		}
    		
    		//create new edgeList
    		zaldaNia.Algorithms.EdgeList sg = new zaldaNia.Algorithms.EdgeList();
    		
    		//connect the dummy nodes to a cycle
    		zaldaNia.Algorithms.Node pS = partNodes.LastNode();
    		zaldaNia.Algorithms.INodeCursor pSS = partNodes.Nodes();
    		while (pSS.Ok)
    		{
    			zaldaNia.Algorithms.Node originalNode = pSS.Node;

    			zaldaNia.Algorithms.Edge edgeAB1 = owner.graph.CreateEdge(pS, originalNode);

    			if (owner.groupInsetsDp != null)
    			{
    				// Every cycle edge of one group gets the same insets and halo, so any part of
    				// the boundary reports the group's values.
    				owner.groupInsetsMap.Set(edgeAB1, insets);
    			}

    			if (owner.haloDp != null)
    			{
    				owner.haloMap.Set(edgeAB1, halo);
    			}
    			
    			owner.spacingAdapter.SetHidden(edgeAB1);
				owner.originalNodeMap.Set(edgeAB1, groupNode);
    			// The mirror is the reverse partner; both are hidden and both map to the group
    			// node, but only the mirror is flagged.
    			zaldaNia.Algorithms.Edge edgeAB2 = owner.spacingAdapter.CreateMirror(edgeAB1);
				owner.spacingAdapter.SetHidden(edgeAB2);
				owner.originalNodeMap.Set(edgeAB2, groupNode);
    			
    			owner.spacingAdapter.GetFlags().MarkEdge(edgeAB2);
    			
    			sg.AddLast(edgeAB1);
    			
    			//connect new edges with the old topology
    			zaldaNia.Algorithms.EdgeList nodeEdges = owner.spacingAdapter.GetPrimaryEdges(pS);
    			// The forward edge goes last in pS's list and the mirror right after the first
    			// edge of the next dummy, fixing the cyclic order.
    			owner.spacingAdapter.InsertPrimaryAfter(pS, nodeEdges.LastEdge(), edgeAB1);
    			nodeEdges = owner.spacingAdapter.GetPrimaryEdges(originalNode);
    			owner.spacingAdapter.InsertPrimaryAfter(originalNode, nodeEdges.FirstEdge(), edgeAB2);
    			
    			pS = originalNode;
    			pSS.Next();
    		}
    		
    		//new edgelist to node
    		owner.spacingAdapter.SetSortedEdges(groupNode, sg);
    		
    		// disable group node
    		owner.graph.Hide(groupNode);
    	}

    	private readonly GroupFlattener owner;
    }
    #endregion

    #region InsetsEdgeCopier
    internal class InsetsEdgeCopier : IEdgeRouter
    {
    	internal InsetsEdgeCopier(zaldaNia.Algorithms.IEdgeMap map)
    	{
    		this.map = map;
    	}
    	
    	/// <summary>
    	/// On a split, every piece inherits the value of the edge being split.
    	/// </summary>
    	public virtual void RouteToEdges(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.Edge[] edgesToJoin)
    	{
    		for (int i = 0; i < edgesToJoin.Length; i++)
    		{
    			map.Set(edgesToJoin[i], map.Get(edge));
    		}
    	}
    	
    	public virtual void RouteFromEdges(zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge fullEdge)
    	{
    		//arbitrarily choose the first edge to get the edgeData
    		map.Set(fullEdge, map.Get(edges[0]));
    	}
    	
    	public virtual void ApplyBends(zaldaNia.Algorithms.Edge edge, Face[] mutableSource, Face[] mutableTarget)
    	{
    	}
    	
    	public virtual void ApplyPorts(zaldaNia.Algorithms.Edge edge, Face[] mutableSource, Face[] mutableTarget)
    	{
    	}
    	
    	internal zaldaNia.Algorithms.IEdgeMap map;
    }
    #endregion

    #region BorderInfoEdgeCopier
    internal class BorderInfoEdgeCopier : IEdgeRouter
    {
    	internal BorderInfoEdgeCopier(zaldaNia.Algorithms.IEdgeMap map)
    	{
    		this.map = map;
    	}
    	
    	public virtual void RouteToEdges(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.Edge[] edgesToJoin)
    	{
    		for (int i = 0; i < edgesToJoin.Length; i++)
    		{
    			map.Set(edgesToJoin[i], map.Get(edge));
    		}
    	}
    	
    	public virtual void RouteFromEdges(zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge fullEdge)
    	{
    		// Same rule as the insets copier: the joined edge takes the first piece's group node.
    		this.map.Set(fullEdge, this.map.Get(edges[0]));
    	}
    	
    	public virtual void ApplyBends(zaldaNia.Algorithms.Edge edge, Face[] mutableSource, Face[] mutableTarget)
    	{
    	}
    	
    	public virtual void ApplyPorts(zaldaNia.Algorithms.Edge edge, Face[] mutableSource, Face[] mutableTarget)
    	{
    	}
    	
    	internal zaldaNia.Algorithms.IEdgeMap map;
    }
    #endregion
}

///
/// Tree of the group structure of a graph; maps the nodes of the graph
/// to the tree nodes wrapping them.
///
internal class GroupTree : TreeBase
{
	protected zaldaNia.Algorithms.Graph graph;
	protected System.Collections.Generic.IDictionary<object, object> nodeToItem;

	public GroupTree()
	{
		// Filled by CreateItem, so every wrapped graph node can be found from its tree node.
		nodeToItem = new HashMap();
	}
	public GroupTree(zaldaNia.Algorithms.Graph graph) : this()
	{
		SetGraph(graph);
	}
	
	public virtual void OnInitialize()
	{
	}
	
	///
	/// Creates a new tree node wrapping the given node.
	public virtual GroupTreeNode AddChild(GroupTreeNode parent, zaldaNia.Algorithms.Node n)
	{
		return CreateItem(parent, null, n);
	}
	
	///
	/// Creates a new tree node wrapping the given node with the given children.
	public virtual GroupTreeNode CreateItem(GroupTreeNode parent, zaldaNia.Algorithms.YList sons, zaldaNia.Algorithms.Node n)
	{
		GroupTreeNode result = new GroupTreeNode(parent, sons, n);
		// A tree node without a graph node, such as the empty root, is not put into the map.
		if (n != null)
		{
			//put the new node also into the map
			MapNode(n, result);
		}
		return result;
	}
	
	///
	/// Sets the hierarchy structure to empty.
	public virtual void ClearRoot()
	{
		root = null;
	}

	public virtual void OnReset()
	{
	}

	public virtual void SetGraph(zaldaNia.Algorithms.Graph g)
	{
		graph = g;
	}
	
	///
	/// Sets the root of the hierarchy; a new empty root is created for null.
	public virtual void SetRoot(GroupTreeNode r)
	{
		if (r == null)
		{
			// The created root wraps no graph node and is not mapped.
			root = CreateItem(null, null, null);
			return ;
		}
		root = r;
	}
	
	///
	/// Associates a tree node to a node of the graph.
	public virtual void MapNode(zaldaNia.Algorithms.Node n, GroupTreeNode ln)
	{
		nodeToItem[n] = ln;
	}
	
	///
	/// Returns the tree node containing the given node of the graph.
	public virtual GroupTreeNode GetItem(zaldaNia.Algorithms.Node n)
	{
		// The cast of the looked-up value to GroupTreeNode ties this to the map filled only by
		// MapNode.
		return (GroupTreeNode) nodeToItem[n];
	}
	
	///
	/// Returns the node of the graph wrapped by the tree node.
	public virtual zaldaNia.Algorithms.Node GetNode(GroupTreeNode ln)
	{
		return ln.GetNode();
	}
	
	///
	/// Returns a depiction of the tree.
	public override string ToString()
	{
		return TreeUtil.BuildTextFromContainer(this);
	}
}
