/*
 * Assigns hierarchic layers to a graph's nodes while honouring user layer constraints:
 * predecessor, successor, same-layer, top and bottom. AssignNodeLayer drives the steps in order.
 * SetupLayerer builds a separate constraint graph with one node per original node, and merges
 * same-layer, top and bottom groups into a single node each. AssignConstraints gets a first
 * layering from the inner layerer. CreateLayoutGraph turns original edges into weighted proxy
 * structures. ApplyLayering runs network simplex per component. OptimizeConstraints can replace
 * the proxies with fixed edges for a second pass. All steps share the constraint graph and its
 * maps through instance fields, so calls are not reentrant.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Layerer for the hierarchic layout style that respects layer constraints.
/// </summary>
internal class ConstrainedLayerer : INodeLayerAssigner, ILayerer
{
	/// <summary>
	/// Data provider key that is used to pass the layer constraints
	/// with the graph to the <see cref="ConstrainedLayerer"/>.
	/// </summary>
	public static readonly GraphDpKey<object> LayerConstraintsMementoKey = new GraphDpKey<object>(typeof(ConstrainedLayerer), "LayerConstraintsMementoDpKey");

	/// <summary>
	/// Data provider key that is used to provide the weight of an edge.
	/// </summary>
	public static readonly EdgeDpKey<int> EdgeWeightsKey = new EdgeDpKey<int>(typeof(ConstrainedLayerer), "EdgeWeightsDpKey");

	/// <summary>
	/// Constraint nodes that hold every top-constrained and every bottom-constrained node after
	/// merging. Top is pinned to layer -1 and bottom below everything else, and each other node
	/// gets a zero-weight edge from or to them.
	/// </summary>
	private Node topNode = null;
	private Node bottomNode = null;
	/// <summary>
	/// Helper nodes made by CreateProxy, one per original edge that got a proxy.
	/// OptimizeConstraints reads their two neighbours and then removes them from the constraint
	/// graph.
	/// </summary>
	private NodeList proxyNodes = null;

	/// <summary>
	/// Starts true and is cleared by SetupLayerer as soon as any node has a constraint list.
	/// AssignNodeLayer reads it to decide whether plain StaticLayering is enough.
	/// </summary>
	bool noConstraints = true;

	/// <summary>
	/// Inner layerer used both by StaticLayering and by AssignConstraints for the initial layering
	/// of the constraint graph.
	/// </summary>
	internal virtual INodeLayerAssigner Layerer
	{
		get
		{
			return layerer;
		}
		set
		{
			layerer = value;
		}
	}

	INodeLayerAssigner layerer = null;

	/// <summary>
	/// Creates instance.
	/// </summary>
	/// <param name="innerLayerer">
	/// the layerer that should be used for the actual layering.
	/// </param>
	internal ConstrainedLayerer(INodeLayerAssigner innerLayerer)
	{
		layerer = innerLayerer;
	}

	/// <summary>
	/// Creates instance.
	/// </summary>
	public ConstrainedLayerer()
		: this(new TopologicalLayerer())
	{
		((TopologicalLayerer)layerer).RankingPolicy = RankingPolicy.TightTree;
	}

	/// <summary>
	/// When true, AssignNodeLayer keeps the result of the first ApplyLayering and does not run
	/// OptimizeConstraints.
	/// </summary>
	bool disableOrdering = false;

	/// <summary>
	/// Specifies whether the additional optimization pass
	/// after the first layering is skipped.
	/// </summary>
	public virtual bool DisableOrdering
	{
		get
		{
			return disableOrdering;
		}
		set
		{
			disableOrdering = value;
		}
	}

	/// <summary>
	/// Per constraint-graph edge: the simplex cost factor (weight) and the minimum layer difference
	/// target minus source (length).
	/// </summary>
	IEdgeMap edgeWeights;
	IEdgeMap edgeLengths;
	/// <summary>
	/// Maps each constraint node to the NodeList of original nodes it stands for. Proxy nodes have
	/// no entry, so ApplyLayering skips them.
	/// </summary>
	INodeMap originalNodes;
	/// <summary>
	/// Layers that the inner layerer gives the constraint graph. CreateEdge uses them to choose
	/// proxy orientation.
	/// </summary>
	INodeMap initialLayers;
	/// <summary>
	/// Maps each original node to its current constraint node. SetupLayerer redirects entries when
	/// nodes are merged.
	/// </summary>
	INodeMap nodeToConstraintNode;
	IDataProvider constraintData = null;
	IDataProvider edgeWeightProvider;

	LayoutGraph constraintGraph = null;

	/// <summary>
	/// Resolves ConstraintEntry.Reference to an original node. The keys are node IDs when a
	/// NodeIdDpKey provider exists, otherwise the nodes themselves.
	/// </summary>
	HashMap idToNode;

	/// <summary>
	/// Cost large enough to dominate ordinary edge weights. It counts the predecessor/successor
	/// constraints, then gets E + 10 added in CreateLayoutGraph.
	/// </summary>
	int heavyWeight = 0;

	/// <summary>
	/// Original edges split by whether their end constraint nodes were in different components
	/// before original edges were added. CreateLayoutGraph processes the intra list first.
	/// </summary>
	EdgeList crossComponentEdges;
	EdgeList intraComponentEdges;

	/// <summary>
	/// Writes layers into layerID and returns the value from the layering call that produced them.
	/// With no constraints and no edge weights, each component is layered by the inner layerer
	/// alone. Otherwise it runs the full constraint pipeline and then adds reversed back edges to
	/// reversedEdges.
	/// </summary>
	internal virtual int AssignNodeLayer(LayoutGraph graph,
							 INodeMap layerID,
							 EdgeList reversedEdges)
	{
		constraintGraph = new DefaultLayoutGraph();

		AbortHandler.CopyHandler(graph, constraintGraph);
		// The provider's value for the key itself is the constraint map; ConstraintCollector
		// registers a constant provider that returns it.
		IDataProvider dp = graph.GetDataProvider(LayerConstraintsMementoKey);
		if (dp != null)
			constraintData = (IDataProvider)dp.Get(LayerConstraintsMementoKey);
		else
			constraintData = null;

		IDataProvider nodeIdProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);

		idToNode = new HashMap();

		edgeWeightProvider = graph.GetDataProvider(EdgeWeightsKey);

		nodeToConstraintNode = graph.CreateNodeMap();
		originalNodes = constraintGraph.CreateNodeMap();

		heavyWeight = 0;

		// Must be filled before SetupLayerer, which looks up constraint references through
		// idToNode.
		if (nodeIdProvider != null)
		{
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node n = nc.Node;
				object id = nodeIdProvider.Get(n);
				idToNode[id] = n;
				nc.Next();
			}
		}
		else
		{
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node n = nc.Node;
				idToNode[n] = n;
				nc.Next();
			}
		}

		// Builds the constraint graph and sets noConstraints, so the test below depends on this
		// call coming first.
		SetupLayerer(graph);

		if (noConstraints && edgeWeightProvider == null)
		{
			// no constraints given: layer each component
			// with the inner layerer...
			graph.DisposeNodeMap(nodeToConstraintNode);
			return StaticLayering(graph, layerID, reversedEdges);
		}
		else
		{
			// Throws ArgumentException on cyclic constraints before any layering is attempted.
			CheckAcyclic();

			AssignConstraints(graph);

			CreateLayoutGraph(graph);

			int ret = ApplyLayering(graph, layerID);

			if (!disableOrdering)
			{
				// Second pass: proxies become fixed-length edges derived from the first result,
				// then simplex runs again.
				OptimizeConstraints(graph, layerID);
				ret = ApplyLayering(graph, layerID);
			}

			UpdateEdgelist(graph, layerID, reversedEdges);

			graph.DisposeNodeMap(nodeToConstraintNode);
			idToNode.Clear();
			return ret;
		}
	}

	int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph,
							 INodeMap layerID,
							 EdgeList reversedEdges)
	{
		return AssignNodeLayer(graph, layerID, reversedEdges);
	}

	/// <summary>
	/// Replaces each proxy by a direct constraint edge that keeps the layer distance found by the
	/// first ApplyLayering. For example, if n1 is on layer 2 and n2 on layer 5, the new edge
	/// n1-&gt;n2 has length 3 and weight 1. Pairs that ended on the same layer get an edge of
	/// length 1 and weight 100, directed by topological order.
	/// </summary>
	private void OptimizeConstraints(LayoutGraph graph, INodeMap layerID)
	{
		NodeList proxies = new NodeList();

		HashMap n1toProxy = new HashMap();
		HashMap n2toProxy = new HashMap();
		INodeCursor ncproxies = proxyNodes.Nodes();
		// Neighbours are recorded before removal, because removing a proxy also removes its edges.
		while (ncproxies.Ok)
		{
			Node proxyn = ncproxies.Node;
			INodeCursor nc = proxyn.GetNeighborCursor();
			Node n1 = nc.Node;
			nc.Next();
			Node n2 = nc.Node;
			n1toProxy[proxyn] = n1;
			n2toProxy[proxyn] = n2;
			ncproxies.Next();
		}

		// remove proxy nodes from the constraint graph...
		INodeCursor ncproxies3 = proxyNodes.Nodes();
		while (ncproxies3.Ok)
		{
			Node proxy = ncproxies3.Node;
			constraintGraph.RemoveNode(proxy);
			ncproxies3.Next();
		}

		INodeCursor ncproxies2 = proxyNodes.Nodes();
		while (ncproxies2.Ok)
		{
			Node proxy2 = ncproxies2.Node;

			Node n1 = (Node)n1toProxy[proxy2];
			Node n2 = (Node)n2toProxy[proxy2];
			// Any original node of a merged constraint node works, since all of them received the
			// same layer.
			int l1 = layerID.GetInt(((NodeList)originalNodes.Get(n1)).FirstNode());
			int l2 = layerID.GetInt(((NodeList)originalNodes.Get(n2)).FirstNode());
			if (n1 != n2)
			{
				if (l1 == l2)
				{
					// same layer: handled below using the topological order
					proxies.Add(proxy2);
				}
				else if (l1 < l2)
				{
					// different layers -> add new proxied edge...
					if (n1.GetEdgeTo(n2) == null)
					{
						// An edge is only added if none already points this way, so existing
						// constraint edges keep their own length and weight.
						Edge opte = constraintGraph.CreateEdge(n1, n2);
						edgeLengths.SetInt(opte, l2 - l1);
						edgeWeights.SetInt(opte, 1);
					}
				}
				else
				{
					if (n1.GetEdgeFrom(n2) == null)
					{
						Edge opte = constraintGraph.CreateEdge(n2, n1);
						edgeLengths.SetInt(opte, l1 - l2);
						edgeWeights.SetInt(opte, 1);
					}
				}
			}

			ncproxies2.Next();
		}

		// order the same-layer pairs by the topological order
		INodeMap tord = constraintGraph.CreateNodeMap();
		// The order is computed after the different-layer edges are added, and every new edge
		// below follows it, so the edges added in this loop keep that order valid.
		NodeOrders.ToNodeMap(NodeOrders.Topological(constraintGraph), tord);

		INodeCursor proxymoved = proxies.Nodes();
		while (proxymoved.Ok)
		{
			Node proxy = proxymoved.Node;
			Node n1 = (Node)n1toProxy[proxy];
			int p1 = tord.GetInt(n1);
			Node n2 = (Node)n2toProxy[proxy];
			int p2 = tord.GetInt(n2);
			if (p1 <= p2)
			{
				// edge direction corresponds to order...
				if (n1.GetEdgeTo(n2) == null)
				{
					Edge opte = constraintGraph.CreateEdge(n1, n2);
					edgeLengths.SetInt(opte, 1);
					// Weight 100 strongly favours keeping these two nodes exactly one layer apart.
					edgeWeights.SetInt(opte, 100);
				}
			}
			else
			{
				// wrong direction...
				if (n1.GetEdgeFrom(n2) == null)
				{
					Edge opte = constraintGraph.CreateEdge(n2, n1);
					edgeLengths.SetInt(opte, 1);
					edgeWeights.SetInt(opte, 100);
				}
			}

			proxymoved.Next();
		}

		constraintGraph.DisposeNodeMap(tord);

	}

	/// <summary>
	/// Original edges that point upward in the final layering are reversed and reported to the
	/// caller.
	/// </summary>
	private void UpdateEdgelist(LayoutGraph graph,
							 INodeMap layerID,
							 EdgeList reversedEdges)
	{
		reversedEdges.AddAll(BackEdgeReverser.ReverseBackEdges(graph, layerID));
	}

	/// <summary>
	/// Gives every original edge whose ends lie in different constraint nodes either a proxy or a
	/// stronger weight on an existing constraint edge. Edges inside one merged node are skipped.
	/// </summary>
	private void CreateLayoutGraph(LayoutGraph graph)
	{
		proxyNodes = new NodeList();
		// Example: 3 predecessor/successor constraints and 20 edges give heavyWeight 3 + 20 + 10 =
		// 33.
		heavyWeight += graph.E + 10;

		// add a proxy for each edge of the graph...
		IEdgeCursor ec = intraComponentEdges.Edges();
		while (ec.Ok)
		{
			Edge e = ec.Edge;
			Node s = (Node)nodeToConstraintNode.Get(e.Source);
			Node t = (Node)nodeToConstraintNode.Get(e.Target);
			CreateEdge(s, t, e, false);

			ec.Next();
		}

		ec = crossComponentEdges.Edges();
		while (ec.Ok)
		{
			Edge e = ec.Edge;
			Node s = (Node)nodeToConstraintNode.Get(e.Source);
			Node t = (Node)nodeToConstraintNode.Get(e.Target);
			CreateEdge(s, t, e, true);

			ec.Next();
		}

	}

	/// <summary>
	/// If a constraint edge already joins n1 and n2, its weight is raised to at least the edge's
	/// weight (1 if there is no provider). Otherwise the proxy is oriented by initial layers: the
	/// higher node becomes the tail, and equal layers get a same-layer proxy.
	/// </summary>
	void CreateEdge(Node n1, Node n2, Edge e, bool relcomp)
	{
		int layer1 = initialLayers.GetInt(n1);
		int layer2 = initialLayers.GetInt(n2);

		// check whether an edge is already existing...
		Edge existing = n1.GetEdge(n2);
		if (existing != null)
		{
			int edgelen = Math.Max(edgeWeightProvider == null ? 1 : edgeWeightProvider.GetInt(e), edgeWeights.GetInt(existing));
			edgeWeights.SetInt(existing, edgelen);
		}
		else
		{
			if (n1 != n2)
			{
				if (layer1 < layer2)
					CreateProxy(n1, n2, e, false, false);
				else if (layer1 == layer2)
					CreateProxy(n1, n2, e, true, true);
				else
					CreateProxy(n2, n1, e, false, true);
			}
		}
	}

	/// <summary>
	/// np has a length-0 heavy edge to n1 and an edge to n2 of length 1 with weight el. Simplex
	/// therefore pays about el per layer that n2 lies below n1. Placing n2 at or above n1 forces np
	/// above n2 and costs heavyWeight per layer, which makes edge direction a strong preference
	/// rather than a hard rule. When tailcomp is true, both edges are heavy with length 0, so the
	/// cost is heavyWeight times the layer difference, pulling both nodes onto one layer.
	/// </summary>
	void CreateProxy(Node n1, Node n2, Edge e, bool tailcomp, bool headcomp)
	{
		Node np = constraintGraph.CreateNode();
		proxyNodes.Add(np);
		Edge e1 = constraintGraph.CreateEdge(np, n1);
		int el = edgeWeightProvider == null ? 1 : edgeWeightProvider.GetInt(e);
		edgeWeights.SetInt(e1, heavyWeight);
		edgeLengths.SetInt(e1, 0);
		Edge e2 = constraintGraph.CreateEdge(np, n2);
		edgeWeights.SetInt(e2, tailcomp ? heavyWeight : el);
		edgeLengths.SetInt(e2, tailcomp ? 0 : 1);
	}

	void AssignConstraints(Graph graph)
	{
		// use the inner layerer to layer the constraint graph...
		initialLayers = constraintGraph.CreateNodeMap();

		// edges that connect different components of the constraint graph...
		crossComponentEdges = new EdgeList();

		// edges within a single component of the constraint graph...
		intraComponentEdges = new EdgeList();

		// just temporary...
		EdgeList tmp0Edges = new EdgeList();
		EdgeList addEdges = new EdgeList();

		// Top and bottom edges are hidden so that components reflect only user constraints and not
		// the connectivity fixes.
		LayoutGraphHider hider = new LayoutGraphHider(constraintGraph);
		if (topNode != null)
			hider.Hide(topNode.GetEdgeCursor());
		if (bottomNode != null)
			hider.Hide(bottomNode.GetEdgeCursor());
		INodeMap cc = constraintGraph.CreateNodeMap();
		GraphConnectivity.ConnectedComponents(constraintGraph, cc);

		IEdgeCursor ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			Edge e = ec.Edge;
			Node s = (Node)nodeToConstraintNode.Get(e.Source);
			Node t = (Node)nodeToConstraintNode.Get(e.Target);
			// Edges inside one merged constraint node produce no constraint edge.
			if (s != t)
			{
				int scc = cc.GetInt(s);
				int tcc = cc.GetInt(t);
				Edge ne = constraintGraph.CreateEdge(s, t);
				addEdges.Add(ne);
				if (scc != tcc)
					crossComponentEdges.Add(e);
				else
					intraComponentEdges.Add(e);
			}
			ec.Next();
		}

		// The temporary original and connecting edges let the inner layerer see the whole graph,
		// and all of them are removed again below.
		addEdges.AddAll(GraphConnectivity.MakeConnected(constraintGraph));

		int minl = layerer.AssignNodeLayer(constraintGraph, initialLayers, tmp0Edges);

		// Edges the inner layerer reported in tmp0Edges are reversed again to restore their
		// direction in the constraint graph.
		IEdgeCursor ec2 = tmp0Edges.Edges();
		while (ec2.Ok)
		{
			Edge e = ec2.Edge;
			constraintGraph.ReverseEdge(e);
			ec2.Next();
		}

		IEdgeCursor ec3 = addEdges.Edges();
		while (ec3.Ok)
		{
			Edge e = ec3.Edge;
			constraintGraph.RemoveEdge(e);
			ec3.Next();
		}

		// After unhiding, top is forced to -1 and bottom to one more than the inner layerer's
		// return value, so they lie outside the range of the other initial layers.
		hider.UnhideAll();

		// set minimum value
		if (topNode != null)
			initialLayers.SetInt(topNode, -1);

		// set maximum value
		if (bottomNode != null)
			initialLayers.SetInt(bottomNode, minl + 1);

		constraintGraph.DisposeNodeMap(cc);

	}

	/// <summary>
	/// Runs simplex separately on each connected component of the constraint graph. It copies each
	/// constraint node's rank to all of its original nodes, then normalizes those ranks through
	/// GivenLayersLayerer into layerID, and returns the result of Normalize.
	/// </summary>
	private int ApplyLayering(LayoutGraph graph,
						  INodeMap layerID)
	{
		INodeMap realLayerID = constraintGraph.CreateNodeMap();
		INodeMap proxyLayerID = graph.CreateNodeMap();

		INodeMap comp = constraintGraph.CreateNodeMap();
		int numc = GraphConnectivity.ConnectedComponents(constraintGraph, comp);

		GraphPartitionManager gpm = new GraphPartitionManager(constraintGraph, comp);
		for (int i = 0; i < numc; i++)
		{
			// Shows only component i, so Simplex ranks one component at a time. Ranks are
			// comparable only within a component until Normalize.
			gpm.DisplayPartition(i);

			RankAssignments.Simplex(constraintGraph, realLayerID, edgeWeights, edgeLengths, long.MaxValue);
			INodeCursor nc = constraintGraph.GetNodeCursor();
			while (nc.Ok)
			{
				Node n = nc.Node;
				int l = realLayerID.GetInt(n);
				NodeList nl = (NodeList)originalNodes.Get(n);
				// Proxy nodes have no original-node list and are skipped.
				if (nl != null)
				{
					INodeCursor nc2 = nl.Nodes();
					while (nc2.Ok)
					{
						Node n2 = nc2.Node;
						proxyLayerID.SetInt(n2, l);
						nc2.Next();
					}
				}
				nc.Next();
			}
		}

		int ret = new GivenLayersLayerer().Normalize(graph, proxyLayerID, layerID);

		graph.DisposeNodeMap(proxyLayerID);
		constraintGraph.DisposeNodeMap(realLayerID);
		constraintGraph.DisposeNodeMap(comp);
		gpm.UnhideAll();
		return ret;
	}

	/// <summary>
	/// Layers each connected component of the original graph with the inner layerer, sharing
	/// layerID and reversedEdges, and returns the largest value returned.
	/// </summary>
	int StaticLayering(LayoutGraph graph,
				   INodeMap layerID,
				   EdgeList reversedEdges)
	{
		INodeMap comp = graph.CreateNodeMap();
		int numc = GraphConnectivity.ConnectedComponents(graph, comp);
		GraphPartitionManager gpm = new GraphPartitionManager(graph, comp);
		int ret = 0;

		for (int i = 0; i < numc; i++)
		{
			gpm.DisplayPartition(i);
			ret = Math.Max(ret, layerer.AssignNodeLayer(graph, layerID, reversedEdges));
		}
		gpm.UnhideAll();
		graph.DisposeNodeMap(comp);
		return ret;
	}

	/// <summary>
	/// Makes sure there are no cycles in the constraints.
	/// </summary>
	protected virtual void CheckAcyclic()
	{
		// need to check for cycles!!
		if (!GraphChecker.IsAcyclic(constraintGraph))
		{
			// Any cycle among constraint edges, for example A predecessor of B and B predecessor
			// of A, makes the constraints unsatisfiable.
			throw new ArgumentException("Circular constraints detected");
		}
	}

	/// <summary>
	/// Creates a constraint node for every original node and turns each ConstraintEntry into an
	/// edge. Same-layer, extra top and extra bottom entries become temporary edges, and the later
	/// loop merges their ends into one node. It then links every other node below top and above
	/// bottom with zero-cost edges of length 1.
	/// </summary>
	private void SetupLayerer(LayoutGraph graph)
	{
		// marks the temporary edges whose end nodes are merged later...
		IEdgeMap back = constraintGraph.CreateEdgeMap();

		// edge weights
		edgeWeights = constraintGraph.CreateEdgeMap();

		// minimum layer distances
		edgeLengths = constraintGraph.CreateEdgeMap();

		// nodeid of original node
		IDataProvider nodeIdProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);

		EdgeList tmpEdges = new EdgeList();

		// we need to create an artificial layer constraint between
		// the node which has to have first layer and one that has
		// to have the last layer; all other nodes need a path to this node

		// marks the nodes that are constrained to the bottom layer
		INodeMap mindummy = constraintGraph.CreateNodeMap();

		// marks the nodes that are constrained to the top layer
		INodeMap maxdummy = constraintGraph.CreateNodeMap();

		// checking whether a node is connected to the dummy
		INodeMap rooted = constraintGraph.CreateNodeMap();

		topNode = null;
		bottomNode = null;

		// build constraint graph...
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node n = nc.Node;
			Node m = CreateNodePair(n);

			if (constraintData != null)
			{
				// Constraints are looked up by node ID when a NodeIdDpKey provider exists, so the
				// collector's keys must match.
				YList list = (YList)constraintData.Get(nodeIdProvider != null ? nodeIdProvider.Get(n) : n);
				if (list != null)
				{
					noConstraints = false;

					ICursor ic = list.Cursor();
					while (ic.Ok)
					{
						object o = ic.Current;

						if (o is ConstraintEntry)
						{
							ConstraintEntry co = (ConstraintEntry)o;
							Node nm = null;
							object id = co.Reference;
							// The referenced node also gets a constraint node here if it does not
							// have one yet.
							Node n2 = (Node)idToNode[id];
							nm = CreateNodePair(n2);

							int distance = 0;

							switch (co.Kind)
							{
								case ConstraintEntry.BottomKind:
									if (m != null)
									{
										if (bottomNode == null)
										{
											bottomNode = m;
										}
										else
										{
											// this is a special edge; used to create
											// a path to the end...
											Edge e = constraintGraph.CreateEdge(m, bottomNode);
											// A temporary edge to the existing bottom node; the
											// merge loop below folds both into one node.
											tmpEdges.Add(e);
											back.SetBool(e, true);
										}
										mindummy.SetBool(m, true);
									}
									break;
								case ConstraintEntry.PredecessorKind:
									if (m != null && nm != null)
									{
										distance = co.Distance;
										// m is the node carrying the entry, so the edge m->nm
										// places it at least distance layers above its reference.
										// The 3-argument collector methods give range 0, which
										// makes this edge cost nothing in simplex.
										Edge e = constraintGraph.CreateEdge(m, nm);
										edgeLengths.SetInt(e, distance);
										// Predecessor edges, like successor edges, use the
										// entry's range as weight.
										edgeWeights.SetInt(e, co.Range);
										// One more hard edge raises the weight that proxies must
										// exceed.
										heavyWeight++;
									}
									break;
								case ConstraintEntry.SameLayerKind:
									if (m != null && nm != null)
									{
										Edge e = constraintGraph.CreateEdge(m, nm);
										tmpEdges.Add(e);
										back.SetBool(e, true);
									}
									break;
								case ConstraintEntry.SuccessorKind:
									if (m != null && nm != null)
									{
										distance = co.Distance;
										// Opposite direction to the predecessor case: the
										// reference nm goes at least distance layers above m.
										Edge e = constraintGraph.CreateEdge(nm, m);
										edgeLengths.SetInt(e, distance);
										edgeWeights.SetInt(e, co.Range);
										heavyWeight++;
									}
									break;
								case ConstraintEntry.TopKind:
									if (m != null)
									{
										if (topNode == null)
										{
											topNode = m;
										}
										else
										{
											// this is a special edge; used to create
											// a path to the start ...
											Edge e = constraintGraph.CreateEdge(m, topNode);
											tmpEdges.Add(e);
											back.SetBool(e, true);
										}

										maxdummy.SetBool(m, true);
									}
									break;
							}
						}

						ic.Next();
					}
				}
			}
			nc.Next();
		}

		// ----------------
		// fix connectivity

		if (topNode != null)
		{
			// edges from the top node...
			INodeCursor nc2 = constraintGraph.GetNodeCursor();
			// Each node not marked as top-constrained gets an edge from topNode with length 1 and
			// weight 0. This forces it strictly below top without adding simplex cost.
			while (nc2.Ok)
			{
				Node n = nc2.Node;
				if (maxdummy.GetBool(n) == false &&
					rooted.GetBool(n) == false)
				{
					Edge bedge = constraintGraph.CreateEdge(topNode, n);
					edgeLengths.SetInt(bedge, 1);
					edgeWeights.SetInt(bedge, 0);
				}
				nc2.Next();
			}
		}

		if (bottomNode != null)
		{
			// edges to the bottom node...
			INodeCursor nc2 = constraintGraph.GetNodeCursor();
			while (nc2.Ok)
			{
				Node n = nc2.Node;
				if (mindummy.GetBool(n) == false &&
					rooted.GetBool(n) == false)
				{
					Edge bedge = constraintGraph.CreateEdge(n, bottomNode);
					edgeLengths.SetInt(bedge, 1);
					edgeWeights.SetInt(bedge, 0);
				}
				nc2.Next();
			}
		}

		// ---------------
		// remove proxies

		// first, we need to remove all proxy edges...

		IEdgeCursor ecproxy = tmpEdges.Edges();
		// Merging follows edge updates: ChangeEdge also moves temporary edges still to be
		// processed, so chains such as A~B and B~C end up as one node. An edge that by then joins
		// a node to itself is just removed.
		while (ecproxy.Ok)
		{
			Edge pedge = ecproxy.Edge;
			Node s = pedge.Source;
			Node t = pedge.Target;
			constraintGraph.RemoveEdge(pedge);
			if (s != t || !back.GetBool(pedge))
			{
				// move the outgoing edges of t to s...

				EdgeList tadj = new EdgeList(t.GetOutEdgeCursor(null));
				IEdgeCursor ecadj = tadj.Edges();
				while (ecadj.Ok)
				{
					Edge e = ecadj.Edge;
					// Both loops iterate over copied lists, because ChangeEdge modifies t's
					// adjacency while iterating.
					constraintGraph.ChangeEdge(e, s, e.Target);
					ecadj.Next();
				}

				// move the incoming edges of t to s...

				EdgeList tadjin = new EdgeList(t.GetInEdgeCursor(null));
				IEdgeCursor ecadjin = tadjin.Edges();
				while (ecadjin.Ok)
				{
					Edge e = ecadjin.Edge;
					constraintGraph.ChangeEdge(e, e.Source, s);
					ecadjin.Next();
				}

				// s always has a list, because every constraint node from CreateNodePair gets one.
				NodeList tl = (NodeList)originalNodes.Get(t);
				NodeList sl = (NodeList)originalNodes.Get(s);
				if (tl != null)
				{
					INodeCursor ncl = tl.Nodes();
					while (ncl.Ok)
					{
						Node bag = ncl.Node;
						sl.Add(bag);
						nodeToConstraintNode.Set(bag, s);
						ncl.Next();
					}
				}

				// Keeps topNode and bottomNode pointing at live nodes after their group is merged.
				if (t == bottomNode)
					bottomNode = s;

				if (t == topNode)
					topNode = s;

				constraintGraph.RemoveNode(t);
			}
			ecproxy.Next();
		}

		constraintGraph.DisposeEdgeMap(back);

		constraintGraph.DisposeNodeMap(mindummy);
		constraintGraph.DisposeNodeMap(rooted);
		constraintGraph.DisposeNodeMap(maxdummy);
	}

	/// <summary>
	/// Returns null for null input. Otherwise it returns the node's constraint node, creating it
	/// lazily together with a one-element original-node list, so repeated calls give the same node.
	/// </summary>
	private Node CreateNodePair(Node n)
	{
		if (n == null)
			return null;

		Node m = (Node)nodeToConstraintNode.Get(n);
		if (m == null)
		{
			m = constraintGraph.CreateNode();
			nodeToConstraintNode.Set(n, m);
			NodeList l = new NodeList();
			l.Add(n);
			originalNodes.Set(m, l);
		}

		return m;
	}

	/// <summary>
	/// Assigns the layers with respect to the layer constraints.
	/// </summary>
	public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
	{
		(new DelegatingLayerer(this)).AssignLayers(graph, layers, ldp);
	}

	#region Constraint map implementation

	/// <summary>
	///  Creates a constraint collector that can be used
	///  with this layerer.
	/// </summary>
	/// <param name="graph">
	/// the graph.
	/// </param>
	/// <returns>
	/// an <see cref="IConstraintCollector"/> that can be used with this layerer.
	/// </returns>
	public static ConstrainedLayerer.IConstraintCollector CreateCollector(Graph graph)
	{
		// The collector registers its map on the graph right away; Detach unregisters it.
		return new ConstraintCollector(graph);
	}

	/// <summary>
	/// Collects constraint entries in a hashed map keyed by the constrained node or its ID. It
	/// publishes the map as a constant data provider under LayerConstraintsMementoKey, which is
	/// where AssignNodeLayer reads it.
	/// </summary>
	private class ConstraintCollector : ConstrainedLayerer.IConstraintCollector
	{
		Graph graph;
		IDataMap result;

		#region IConstraintCollector Members

		public ConstraintCollector(Graph graph)
		{
			this.graph = graph;
			this.result = Maps.CreateHashedDataMap();
			if (graph != null)
				graph.AddDataProvider(ConstrainedLayerer.LayerConstraintsMementoKey, DataProviders.CreateConstantDataProvider(result));
		}

		public virtual object ConstraintMap()
		{
			return this.result;
		}

		public virtual void Detach()
		{
			if (this.graph != null)
			{
				this.graph.RemoveDataProvider(ConstrainedLayerer.LayerConstraintsMementoKey);
				this.graph = null;
			}
			// After Detach, the collector's map is null and the graph no longer exposes it.
			this.result = null;
		}

		public virtual void AddSuccessor(object reference, object successor)
		{
			// Stored under the successor with distance 1 and range 0, which means a weight-0 edge
			// from the reference to the successor.
			AddEntry(successor, new ConstraintEntry(1, reference, 1));
		}

		public virtual void AddSuccessorWithDistance(object reference, object successor, int distance)
		{
			AddEntry(successor, new ConstraintEntry(1, reference, distance));
		}

		public virtual void AddSuccessorWithRange(object reference, object successor, int distance, int range)
		{
			AddEntry(successor, new ConstraintEntry(1, reference, distance, range));
		}

		public virtual void AddPredecessor(object reference, object predecessor)
		{
			// Stored under the predecessor; SetupLayerer turns it into an edge from the
			// predecessor to the reference.
			AddEntry(predecessor, new ConstraintEntry(-1, reference, 1));
		}

		public virtual void AddPredecessorWithDistance(object reference, object predecessor, int distance)
		{
			AddEntry(predecessor, new ConstraintEntry(-1, reference, distance));
		}

		public virtual void AddPredecessorWithRange(object reference, object predecessor, int distance, int range)
		{
			AddEntry(predecessor, new ConstraintEntry(-1, reference, distance, range));
		}

		public virtual void AddSameLayer(object reference, object node)
		{
			// Same-layer entries cause the two constraint nodes to be merged, so distance is
			// ignored.
			AddEntry(node, new ConstraintEntry(0, reference, 0));
		}

		public virtual void AddTopLayer(object node)
		{
			// Top and bottom entries carry no reference.
			AddEntry(node, new ConstraintEntry(2, null, 0));
		}

		public virtual void AddBottomLayer(object node)
		{
			AddEntry(node, new ConstraintEntry(-2, null, 0));
		}

		/// <summary>
		/// Appends to the node's list, so several constraints on one node accumulate in insertion
		/// order.
		/// </summary>
		private void AddEntry(object node, ConstraintEntry entry)
		{
			YList list = (YList)this.result.Get(node);
			if (list == null)
			{
				list = new YList();
				this.result.Set(node, list);
			}
			list.Add(entry);
		}

		public virtual void ClearConstraints(object node)
		{
			// Setting null makes SetupLayerer treat the node as unconstrained.
			this.result.Set(node, null);
		}

		#endregion
	}

	/// <summary>
	/// Immutable record of one constraint: kind, referenced node or ID, minimum layer distance, and
	/// range. Range becomes the simplex weight of predecessor and successor edges.
	/// </summary>
	private class ConstraintEntry
	{
		object reference;
		int distance;
		sbyte kind;
		int range;

		/// <summary>
		/// The kind values match the literals the collector passes: 1 successor, -1 predecessor, 0
		/// same layer, 2 top, -2 bottom.
		/// </summary>
		internal const sbyte SameLayerKind = 0;
		internal const sbyte PredecessorKind = -1;
		internal const sbyte SuccessorKind = 1;
		internal const sbyte TopKind = 2;
		internal const sbyte BottomKind = -2;


		public virtual int Range
		{
			get
			{
				return this.range;
			}
		}

		public virtual sbyte Kind
		{
			get
			{
				return this.kind;
			}
		}

		/// <summary>
		/// Range defaults to 0, which makes predecessor and successor constraints weight 0.
		/// </summary>
		public ConstraintEntry(sbyte kind, object reference, int distance) : this(kind,
			reference,
			distance, 0)
		{ }

		public ConstraintEntry(sbyte kind, object reference, int distance, int range)
		{
			this.reference = reference;
			this.distance = distance;
			this.kind = kind;
			this.range = range;
		}

		public virtual object Reference
		{
			get
			{
				return this.reference;
			}
		}

		public virtual int Distance
		{
			get
			{
				return this.distance;
			}
		}

	}

	#endregion

	/// <summary>
	/// Way for callers to add constraints that a ConstrainedLayerer reads from the graph. Node
	/// arguments must be the same keys AssignNodeLayer uses, either node IDs or nodes.
	/// </summary>
	public interface IConstraintCollector
	{
		object ConstraintMap();

		void Detach();
		void AddSuccessor(object reference, object successor);
		void AddSuccessorWithDistance(object reference, object successor, int distance);
		void AddSuccessorWithRange(object reference, object successor, int distance, int range);
		void AddPredecessor(object reference, object predecessor);
		void AddPredecessorWithDistance(object reference, object predecessor, int distance);
		void AddPredecessorWithRange(object reference, object predecessor, int distance, int range);
		void AddSameLayer(object reference, object node);
		void AddTopLayer(object node);
		void AddBottomLayer(object node);
		void ClearConstraints(object node);
	}
}
