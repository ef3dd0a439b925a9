/*
 * Routes bundled edges through three helper copies of the graph's tree. A node with a partner gets
 * a first helper, a second helper and an anchor, each joined to the partner's matching helper,
 * with second helpers linked in the opposite direction. A partnerless node gets one shared helper.
 * ApplyLayout needs an EdgeBundling on the original graph and runs partner setup, helper creation,
 * linking, routing, helper removal and curve fitting in that order. ComputeBendPoints picks each
 * end's helper tree by edge direction, joins two paths at a meeting node and turns helper
 * positions into bend points.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Circular.Internal;

internal class EdgeBundlingRouter : BundlingLayoutBase
{
	/// <summary>
	/// Edges flagged true under this key go into markedEdges, where they swap the start trees of a
	/// directed edge in ComputeBendPoints.
	/// </summary>
	internal static readonly EdgeDpKey<bool> MarkedEdgeKey = zaldaNia.Layout.Tree.BalloonLayout.ReversedEdgesDpKey;

	/// <summary>
	/// Set in AssignPartners to the tree root, then replaced in CreateHelperNodes by the helper
	/// made for a partnerless node; ComputeBendPoints compares against that helper.
	/// </summary>
	private Node rootNode;

	private HashSet markedEdges;

	private NodeList helperNodes;

	private LayoutGraph originalGraph;

	private IEdgeMap excludedEdges;

	internal EdgeBundlingRouter(LayoutGraph graph, IEdgeMap excluded)
	{
		originalGraph = graph;
		excludedEdges = excluded;
	}

	/// <summary>
	/// Returns an empty set when no provider is registered, so no edge counts as marked.
	/// </summary>
	private static HashSet CollectMarkedEdges(Graph graph)
	{
		HashSet result = new HashSet();
		IDataProvider dataProvider = graph.GetDataProvider(MarkedEdgeKey);
		if (dataProvider == null)
		{
			return result;
		}
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (dataProvider.GetBool(edge))
			{
				result.TryAdd(edge);
			}
			edgeCursor.Next();
		}
		return result;
	}

	/// <summary>
	/// Keeps edges whose descriptor is bundled and that are not in excludedEdges; a null map
	/// excludes nothing.
	/// </summary>
	private EdgeList CollectBundledEdges(Graph graph)
	{
		EdgeBundleDescriptor defaultDescriptor = Bundling.DefaultBundleDescriptor;
		IDataProvider dataProvider = graph.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
		EdgeList edgeList = new EdgeList();
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (GetDescriptor(edge, dataProvider, defaultDescriptor).Bundled && (excludedEdges == null || !excludedEdges.GetBool(edge)))
			{
				edgeList.Add(edge);
			}
			edgeCursor.Next();
		}
		return edgeList;
	}

	/// <summary>
	/// Falls back to the default descriptor both when there is no provider and when the provider
	/// holds no value for the edge.
	/// </summary>
	private EdgeBundleDescriptor GetDescriptor(Edge edge, IDataProvider provider, EdgeBundleDescriptor defaultDescriptor)
	{
		if (provider == null)
		{
			return defaultDescriptor;
		}
		EdgeBundleDescriptor descriptor = (EdgeBundleDescriptor)provider.Get(edge);
		if (descriptor != null)
		{
			return descriptor;
		}
		return defaultDescriptor;
	}

	/// <summary>
	/// Builds a limit by turning the vector between loopPoint and center by 45 degrees, scaling it
	/// to radius and adding it to center; point counts as close when it is nearer to loopPoint than
	/// that limit.
	/// </summary>
	private static bool IsCloserThanOffset(YPoint point, YPoint center, YPoint loopPoint, double radius)
	{
		YVector offset = new YVector(loopPoint, center).Rotate(Math.PI / 4.0);
		offset.Norm();
		offset.Scale(radius);
		double limit = loopPoint.DistanceTo(center.X + offset.X, center.Y + offset.Y);
		return point.DistanceTo(loopPoint) < limit;
	}

	public override void ApplyLayout(LayoutGraph graph)
	{
		IDataProvider dataProvider = originalGraph.GetDataProvider(BundlingLayoutBase.EdgeBundlingDpKey);
		// Throws when the provider is missing or holds no EdgeBundling for the graph; an empty
		// bundled-edge list leaves the graph untouched.
		if (dataProvider != null && dataProvider.Get(originalGraph) is EdgeBundling)
		{
			Bundling = (EdgeBundling)dataProvider.Get(originalGraph);
			EdgeList edgeList = CollectBundledEdges(originalGraph);
			if (!edgeList.IsEmpty())
			{
				Graph = graph;
				NodeInfoMap = graph.CreateNodeMap();
				markedEdges = CollectMarkedEdges(graph);
				// Order matters: partners decide which nodes get three helpers, helper origins are
				// needed for linking, and the helpers stay until routing has used their positions.
				InitNodeInfos();
				AssignPartners();
				CreateHelperNodes();
				ConnectHelperNodes();
				RouteBundledEdges(originalGraph, edgeList);
				RemoveHelperNodes();
				ApplyCurveFitting(originalGraph, edgeList.Edges(), 4.0);
				graph.DisposeNodeMap(NodeInfoMap);
			}
		}
		else
		{
			throw new InvalidOperationException("No DataProvider holding EdgeBundling instance registered");
		}
	}

	/// <summary>
	/// Removing each helper node also removes the edges ConnectHelperNodes attached to it.
	/// </summary>
	private void RemoveHelperNodes()
	{
		for (int i = 0; i < helperNodes.Count; i++)
		{
			Graph.RemoveNode((Node)helperNodes[i]);
		}
	}

	protected override YPoint[] ComputeBendPoints(Edge edge, double tolerance, bool directed)
	{
		Node source = edge.Source;
		Node target = edge.Target;
		LayoutGraphAdapter adapter = (LayoutGraphAdapter)Graph;
		Node sourceStart = GetNodeInfo(adapter.GetGroupNode(source)).GetOrigin();
		Node targetStart = GetNodeInfo(adapter.GetGroupNode(target)).GetOrigin();
		// Mode 0 starts at the source's first helper and ends in the target's second tree, mode 1
		// swaps the trees, and mode 2 uses anchors at both ends; a marked edge turns directed mode
		// 0 into 1 and leaves undirected mode 2 as is.
		sbyte mode = (directed ? ((sbyte)0) : ((sbyte)2));
		if (markedEdges.Contains(edge))
		{
			if (mode == 0)
			{
				mode = 1;
			}
			else
			{
				mode = 2;
			}
		}
		if (mode == 0)
		{
			targetStart = GetNodeInfo(targetStart).GetParent();
		}
		else if (mode == 1)
		{
			sourceStart = GetNodeInfo(sourceStart).GetParent();
		}
		else
		{
			targetStart = GetNodeInfo(targetStart).GetAnchor();
			sourceStart = GetNodeInfo(sourceStart).GetAnchor();
		}
		Node meetingNode = FindMeetingNode(sourceStart, targetStart, mode);
		NodeList path = CollectPath(sourceStart, meetingNode, (mode == 0) ? ((sbyte)0) : ((sbyte)2));
		Node pathEnd = meetingNode;
		// In mode 0 the target half must end in the other tree, so it stops at the meeting node's
		// parent, its twin helper, unless the meeting node is the root helper, which is its own
		// parent.
		if (mode == 0 && meetingNode != rootNode)
		{
			pathEnd = GetNodeInfo(meetingNode).GetParent();
		}
		NodeList targetPath = CollectPath(targetStart, pathEnd, (mode == 0) ? ((sbyte)1) : ((sbyte)2));
		HashSet pathSet = new HashSet(path);
		Node[] targetNodes = targetPath.ToNodeArray();
		// The target half is appended from its far end; nodes whose parent lies on the source half
		// are skipped, which for anchors, being their own parent, drops the shared meeting node,
		// and for first and second helpers drops the twin of a node already visited.
		for (int k = targetNodes.Length - 1; k >= 0; k--)
		{
			Node pathNode = targetNodes[k];
			BundlingNodeInfo pathInfo = GetNodeInfo(pathNode);
			if (!pathSet.Contains(pathInfo.GetParent()))
			{
				path.Add(pathNode);
			}
		}
		ObjectArrayList points = new ObjectArrayList();
		YPoint sourceCenter = originalGraph.GetCenter(source);
		points.Add(sourceCenter);
		for (int i = 0; i < path.Count; i++)
		{
			Node current = (Node)path[i];
			Node origin = GetNodeInfo(current).GetOrigin();
			// The radius comes from the original node behind the helper; e.g. a 40 by 20 node
			// gives 20.
			double width = Graph.GetSize(origin).Width;
			double height = Graph.GetSize(origin).Height;
			double radius = Math.Max(width, height) / 2.0;
			YPoint center = adapter.GetCenter(current);
			// At the ends, gap is the clear distance to the adjacent path node, and the loop
			// offset is a quarter of it when that exceeds radius, else 1.01 times radius; centers
			// 100 apart with radii 10 and 10 give gap 80 and offset 20.
			if (i == 0 || i == path.Count - 1)
			{
				Node neighbor;
				Node endNode;
				if (i == 0)
				{
					neighbor = (Node)path[i + 1];
					endNode = source;
				}
				else
				{
					neighbor = (Node)path[i - 1];
					endNode = target;
				}
				Node neighborOrigin = GetNodeInfo(neighbor).GetOrigin();
				double neighborWidth = Graph.GetSize(neighborOrigin).Width;
				double neighborHeight = Graph.GetSize(neighborOrigin).Height;
				double neighborRadius = Math.Max(neighborWidth, neighborHeight) / 2.0;
				double gap = Graph.GetCenter(current).DistanceTo(Graph.GetCenter(neighbor)) - radius - neighborRadius;
				double offset = ((gap / 4.0 > radius) ? (gap / 4.0) : (1.01 * radius));
				YPoint loopPoint = BundlingLayoutBase.ComputeSelfLoopPoint(Graph, current, neighbor, width, height, offset);
				// When the edge's end node is not close to the loop point, the helper center is
				// added as well, before the loop point at the start and after it at the end; loop
				// points are used only when gap exceeds 50.
				if (!IsCloserThanOffset(originalGraph.GetCenter(endNode), Graph.GetCenter(current), loopPoint, radius))
				{
					if (i == 0)
					{
						points.Add(center);
						if (gap > 50.0)
						{
							points.Add(loopPoint);
						}
					}
					else
					{
						if (gap > 50.0)
						{
							points.Add(loopPoint);
						}
						points.Add(center);
					}
				}
				else if (gap > 50.0)
				{
					points.Add(loopPoint);
				}
			}
			else
			{
				// An interior node gets one point on the bisector of the angle between the vectors
				// to its neighbors, on the side where that angle is at most pi, at 1.3 times
				// radius from the center; radius 10 gives 13.
				Node previous = (Node)path[i - 1];
				Node next = (Node)path[i + 1];
				YPoint previousCenter = adapter.GetCenter(previous);
				YPoint currentCenter = adapter.GetCenter(current);
				YPoint nextCenter = adapter.GetCenter(next);
				YVector toPrevious = new YVector(previousCenter, currentCenter);
				YVector toNext = new YVector(nextCenter, currentCenter);
				double angle;
				YVector baseVector;
				if (YVector.Angle(toPrevious, toNext) <= Math.PI)
				{
					angle = YVector.Angle(toPrevious, toNext);
					baseVector = toPrevious;
				}
				else
				{
					angle = YVector.Angle(toNext, toPrevious);
					baseVector = toNext;
				}
				YVector bisector = baseVector.Rotate(angle / 2.0);
				bisector.Norm();
				bisector.Scale(1.3 * radius);
				points.Add(new YPoint(currentCenter.X + bisector.X, currentCenter.Y + bisector.Y));
			}
			// Between consecutive nodes the midpoint is used if it lies outside both radii,
			// otherwise a loop point at radius plus half the clear distance; e.g. centers 18 apart
			// with radii 10 and 6 give 9 <= 10, then offset 10 + 2 * 0.5 = 11.
			if (i != path.Count - 1)
			{
				Node following = (Node)path[i + 1];
				YPoint followingCenter = Graph.GetCenter(following);
				YPoint middle = new YPoint((center.X + followingCenter.X) / 2.0, (center.Y + followingCenter.Y) / 2.0);
				Node followingOrigin = GetNodeInfo(following).GetOrigin();
				double followingWidth = Graph.GetSize(followingOrigin).Width;
				double followingHeight = Graph.GetSize(followingOrigin).Height;
				double followingRadius = Math.Max(followingWidth, followingHeight) / 2.0;
				if (!(middle.DistanceTo(center) <= radius) && middle.DistanceTo(center) > followingRadius)
				{
					points.Add(middle);
				}
				else
				{
					double distance = center.DistanceTo(followingCenter) - radius - followingRadius;
					YPoint loopPoint = BundlingLayoutBase.ComputeSelfLoopPoint(Graph, current, following, width, height, radius + distance * 0.5);
					points.Add(loopPoint);
				}
			}
		}
		// The route runs from the original source center to the original target center, and
		// StraightenPoints then applies tolerance.
		points.Add(originalGraph.GetCenter(edge.Target));
		return BundlingLayoutBase.StraightenPoints(points, tolerance);
	}

	/// <summary>
	/// Iterates a snapshot array, so the helpers created here are not visited themselves.
	/// </summary>
	private void CreateHelperNodes()
	{
		helperNodes = new NodeList();
		foreach (Node node in Graph.GetNodeArray())
		{
			double centerX = Graph.GetCenterX(node);
			double centerY = Graph.GetCenterY(node);
			BundlingNodeInfo info = GetNodeInfo(node);
			if (info.GetPartner() != null)
			{
				Node first = Graph.CreateNode();
				Node second = Graph.CreateNode();
				Node anchor = Graph.CreateNode();
				helperNodes.Add(first);
				helperNodes.Add(second);
				helperNodes.Add(anchor);
				// first and second name each other as parent, making each the other's twin, and
				// share the anchor; all three point back to the original node, whose own origin
				// becomes first.
				BundlingNodeInfo firstInfo = new BundlingNodeInfo(0);
				firstInfo.SetParent(second);
				firstInfo.SetAnchor(anchor);
				firstInfo.SetOrigin(node);
				info.SetOrigin(first);
				BundlingNodeInfo secondInfo = new BundlingNodeInfo(0);
				secondInfo.SetParent(first);
				secondInfo.SetAnchor(anchor);
				secondInfo.SetOrigin(node);
				BundlingNodeInfo anchorInfo = new BundlingNodeInfo(0);
				anchorInfo.SetParent(anchor);
				anchorInfo.SetAnchor(anchor);
				anchorInfo.SetOrigin(node);
				SetNodeInfo(first, firstInfo);
				SetNodeInfo(second, secondInfo);
				SetNodeInfo(anchor, anchorInfo);
				double offset = 10.0;
				Graph.SetCenter(anchor, new YPoint(centerX, centerY));
				Graph.SetCenter(first, new YPoint(centerX - offset, centerY - offset));
				Graph.SetCenter(second, new YPoint(centerX + offset, centerY + offset));
			}
			else
			{
				// A partnerless node gets one helper that is its own parent and anchor, so all
				// three helper trees meet in it.
				rootNode = Graph.CreateNode();
				helperNodes.Add(rootNode);
				BundlingNodeInfo rootInfo = new BundlingNodeInfo(0);
				rootInfo.SetParent(rootNode);
				rootInfo.SetAnchor(rootNode);
				rootInfo.SetOrigin(node);
				info.SetOrigin(rootNode);
				SetNodeInfo(rootNode, rootInfo);
				Graph.SetCenter(rootNode, new YPoint(centerX, centerY));
			}
		}
	}

	private void AssignPartners()
	{
		// Each edge makes its source the partner of its target, so with several incoming edges the
		// last one wins; the root's partner is then cleared so it counts as partnerless.
		rootNode = Trees.GetRoot(Graph);
		IEdgeCursor edgeCursor = Graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			Node source = edge.Source;
			Node target = edge.Target;
			GetNodeInfo(target).SetPartner(source);
			edgeCursor.Next();
		}
		GetNodeInfo(rootNode).SetPartner(null);
	}

	private void ConnectHelperNodes()
	{
		INodeCursor nodeCursor = Graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (!IsFreeNode(node))
			{
				BundlingNodeInfo info = GetNodeInfo(node);
				Node partner = info.GetPartner();
				if (partner != null)
				{
					// When the partner is partnerless, partnerCopy is its single helper, so
					// partnerParent and partnerAnchor are that same helper and all three edges end
					// there.
					Node partnerCopy = GetNodeInfo(partner).GetOrigin();
					BundlingNodeInfo partnerCopyInfo = GetNodeInfo(partnerCopy);
					Node partnerParent = partnerCopyInfo.GetParent();
					Node partnerAnchor = partnerCopyInfo.GetAnchor();
					Node copy = info.GetOrigin();
					BundlingNodeInfo copyInfo = GetNodeInfo(copy);
					Node copyParent = copyInfo.GetParent();
					Node copyAnchor = copyInfo.GetAnchor();
					// The first helper gets the partner's first helper as successor and an edge to
					// it, the partner's second helper gets an edge to this node's second helper in
					// the opposite direction, and the anchors are joined as siblings.
					copyInfo.SetSuccessor(partnerCopy);
					GetNodeInfo(copyParent).SetPredecessor(partnerParent);
					GetNodeInfo(copyAnchor).SetSibling(partnerAnchor);
					Graph.CreateEdge(copy, partnerCopy);
					Graph.CreateEdge(partnerParent, copyParent);
					Graph.CreateEdge(copyAnchor, partnerAnchor);
				}
			}
			nodeCursor.Next();
		}
	}
}
