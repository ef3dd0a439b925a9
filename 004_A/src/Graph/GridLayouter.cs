/*
 * Builds an auxiliary grid graph from a source graph whose edges already carry side assignments,
 * then maps grid coordinates back to node boxes and edge end points. BuildLayout creates port
 * nodes for each source node, then a port node for each edge end. It chains the ports around every
 * node with paired grid edges, builds and normalizes faces, and adds size and spacing constraints
 * to LayoutWrapper. PositionNodes must run afterwards with coordinates for every grid node. It
 * scales by GridDistance, writes node sizes, positions and edge end points into the layout, and
 * then releases the maps. The legacy flag and the connector cost are static, so they are shared by
 * all instances.
 */
using System;

namespace Graph
{
	internal sealed partial class GridLayouter
	{
		/// <summary>
		/// Cost given to every port-chain edge made by ConnectPorts; SetLegacyMode sets it to 1
		/// when on and 0 when off.
		/// </summary>
		private static int gridSupport;
		/// <summary>
		/// When set, BuildLayout allocates Geometry, and PositionNodes fills it with a scaled 20 by
		/// 20 box and a label for each grid node.
		/// </summary>
		private static bool legacyMode;
		
		protected zaldaNia.jalsaTro.Algorithms.Graph SourceGraph;
		protected LayoutContext Context;
		protected NodeModelBase NodeModel;
		/// <summary>
		/// Recreated on every BuildLayout; holds port nodes, edge-end nodes and the connector and
		/// edge pairs between them.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph GridGraph;
		protected GeometryStore Geometry;
		protected LayoutGraphWrapper LayoutWrapper;
		/// <summary>
		/// Grid step in layout units; must be at least 1, and PositionNodes multiplies every grid
		/// coordinate by it.
		/// </summary>
		protected int GridDistance;
		
		private bool mergeNodes;
		
		/// <summary>
		/// Source node to IPortSet, filled by CreatePortNodes and read by every later step;
		/// released at the end of PositionNodes.
		/// </summary>
		protected NodeDataMap PortMap;
		/// <summary>
		/// Source edge to the grid node at its own end (edge.b's side). SecondaryMirror holds, for
		/// the same edge, the entry PrimaryMirror has for the reverse edge, so it names the far
		/// end.
		/// </summary>
		protected NodeIndexMap PrimaryMirror;
		protected NodeIndexMap SecondaryMirror;
		/// <summary>
		/// Per source edge offset along its side, in units of NodeModel.bg(); zero unless
		/// DistributeEdges or MergeEdges writes it.
		/// </summary>
		protected NodeIndexMap NodeWeights;
		
		/// <summary>
		/// Sum over edges on side l of the x difference between far and near end ports, plus the y
		/// difference for side t; truncated to int at each step.
		/// </summary>
		protected int EdgeOffsetSum;
		/// <summary>
		/// Replaced in the constructor by NodeModel.a9(); when false, PositionNodes moves edge ends
		/// onto node borders.
		/// </summary>
		protected bool CenterNodes = true;
		/// <summary>
		/// Width and Height stay -1 until PositionNodes sets them to the grid bounding box size,
		/// which is not scaled by GridDistance.
		/// </summary>
		protected int Width = -1;
		protected int Height = -1;
		
		
		/// <summary>
		/// GridDistance is assigned before CreateNodeModel because models 0 to 2 are built with it.
		/// A distance below 1 or an unknown model key throws ArgumentException.
		/// </summary>
		public GridLayouter(LayoutContext context, short nodeModelKey, int gridDistance)
		{
			this.SourceGraph = context.p();
			this.Context = context;
			this.GridDistance = gridDistance;
			if (this.GridDistance < 1)
			{
				throw new System.ArgumentException("Invalid grid distance !");
			}
			this.NodeModel = CreateNodeModel(nodeModelKey);
			if (NodeModel == null)
			{
				throw new System.ArgumentException("Invalid node model !");
			}
			CenterNodes = NodeModel.a9();
		}
		
		/// <summary>
		/// Keys 0, 1 and 2 get models sized by GridDistance, while 3 and 4 take no argument. Any
		/// other key yields null, which the constructor turns into an exception.
		/// </summary>
		protected NodeModelBase CreateNodeModel(short nodeModelID)
		{
			switch (nodeModelID)
			{
				case 0:  return new GridNodeModel(GridDistance);
					
				case 1:  return new SquareNodeModel(GridDistance);
					
				case 2:  return new ShapeNodeModel(GridDistance);
					
				case 3:  return new FreeNodeModel();
					
				case 4:  return new CircleNodeModel();
			}
			
			return null;
		}
		
		/// <summary>
		/// Static, so it affects every instance. It must be set before BuildLayout, because
		/// Geometry is only allocated there while PositionNodes writes into it whenever the flag is
		/// on.
		/// </summary>
		public static void SetLegacyMode(bool value)
		{
			if (value)
			{
				gridSupport = 1;
				legacyMode = true;
			}
			else
			{
				gridSupport = 0;
				legacyMode = false;
			}
		}
		
		public bool IsMergeNodes()
		{
			return mergeNodes;
		}
		
		/// <summary>
		/// Read only by PositionNodes, which runs MergeEdges when it is true.
		/// </summary>
		public void SetMergeNodes(bool value)
		{
			mergeNodes = value;
		}
		
		public LayoutGraphWrapper GetGridLayout()
		{
			return LayoutWrapper;
		}
		
		/// <summary>
		/// Returns the face list BuildLayout fills with one face per node that passes NodeModel.ss.
		/// </summary>
		public ListBase GetFaces()
		{
			return ccy;
		}
		
		/// <summary>
		/// The call order matters. Port nodes need GridGraph and LayoutWrapper, while edge-end
		/// ports and TransferEdges need PortMap. The per-node loop then needs both mirrors, and
		/// faces must exist before NormalizeFaces and the face list. RouteEdges needs NodeWeights
		/// initialised. edgeMap and nodeEdges are local to this call and released at its end.
		/// </summary>
		public void BuildLayout()
		{
			NodeModel.a8(Context);
			NodeDataMap nodeEdges = SourceGraph.gn();
			LDi outerFace = Context.y();
			EdgeHandle outerEdge = outerFace.p().X;
			// Minimum length given to both directions of every connector edge made by
			// ConnectPorts.
			double minLength = 30d;
			NodeIndexMap edgeMap = SourceGraph.gx();
			GridGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			if (legacyMode)
			{
				Geometry = new GeometryStore();
			}
			
			LayoutWrapper = new LayoutGraphWrapper(GridGraph);
			PortMap = SourceGraph.gn();
			CreatePortNodes();
			PrimaryMirror = SourceGraph.gx();
			SecondaryMirror = SourceGraph.gx();
			CreateMirrorNodes();
			// Copies Context's constraint edges into LayoutWrapper with their end points moved to
			// port nodes, so PortMap must already be filled.
			TransferEdges(Context, (LayoutContext) LayoutWrapper);
			// Indexed by a source edge's R value; a set entry marks the matching grid edge through
			// LayoutWrapper.qn.
			bool[] fixedEdges = Context.Iy();
			nr.V(this, 3, "-----> Create edges for nodes:");
			
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				NodeCursor edges = null;
				GridNode node = nodes.u;
				// Ports are ordered by side index 0 to 3, the same index Context.Db returns for an
				// edge. Each side is chained from ports[side] through that side's edge ports to
				// ports[side + 1], and side 3 closes back to ports[0]. For a CenterPorts node all
				// four entries are the same grid node.
				GridNode[] ports = new GridNode[4];
				IPortSet portSet = (IPortSet) PortMap.n(node);
				ports[0] = portSet.LeftPort();
				ports[1] = portSet.BottomPort();
				ports[2] = portSet.RightPort();
				ports[3] = portSet.TopPort();
				
				// Null when node.j is 0; then the inner loop never runs and only the four
				// port-to-port connectors are made.
				EdgeHandle firstEdge = RouteNodeEdge(node);
				if (firstEdge != null)
				{
					edges = node.V(firstEdge);
				}
				
				EdgeHandle edge = firstEdge;
				for (int side = 0; side < 4; side++)
				{
					// `edge` is not reset between sides, so edges are consumed in cyclic order
					// around the node. This relies on each side's edges forming one contiguous run
					// starting at firstEdge. An edge with another side index ends the current run
					// without being advanced past.
					bool more = firstEdge != null;
					GridNode previous = ports[side];
					int cost = gridSupport;
					while (more)
					{
						if (Context.Db(edge) != side)
						{
							more = false;
							break;
						}
						
						GridNode source = (GridNode) PrimaryMirror.n(edge);
						GridNode target = (GridNode) SecondaryMirror.n(edge);
						// Connects the previous chain element to this edge's port. The returned
						// reverse connector is stored for the node, and the last one written wins;
						// the face lookup later uses it.
						EdgeHandle connector = ConnectPorts(node, previous, source, side, minLength, cost);
						nodeEdges.n(node, connector);
						previous = (GridNode) PrimaryMirror.n(edge);
						
						// One grid edge per directed source edge, from its own port to the far
						// port. The two directions are linked to each other after this loop.
						EdgeHandle gridEdge = GridGraph.t(source, target);
						if (fixedEdges[edge.R])
						{
							LayoutWrapper.qn(gridEdge);
						}
						LayoutWrapper.Gy(gridEdge, Context.xu(edge));
						LayoutWrapper.Gy(gridEdge, 1d);
						if (Context.xa(edge))
						{
							LayoutWrapper.Gy(gridEdge, rD.D(Context.xO(edge), 1, 719, 708));
						}
						else
						{
							LayoutWrapper.Gy(gridEdge, 1);
						}
						LayoutWrapper.R(gridEdge, Context.DQ(edge));
						LayoutWrapper.S(gridEdge, Context.DM(edge));
						edgeMap.n(edge, gridEdge);
						
						// Advances around the node; reaching firstEdge again means every incident
						// edge has been placed on some side.
						edges.ny();
						edge = edges.X;
						if (edge == firstEdge)
						{
							more = false;
						}
					}
					
					if (side == 3)
					{
						// A node with no edges gets its stored edge here, since the inner loop
						// never wrote one.
						EdgeHandle closingEdge = ConnectPorts(node, previous, ports[0], 3, minLength, gridSupport);
						if (firstEdge == null)
						{
							nodeEdges.n(node, closingEdge);
						}
					}
					else
					{
						ConnectPorts(node, previous, ports[side + 1], side, minLength, gridSupport);
					}
				}
				nodes.s();
			}
			
			NodeCursor allEdges = SourceGraph.gD();
			while (allEdges.u)
			{
				EdgeHandle edge = allEdges.X;
				// The ordering test on the end nodes' Q values links each reverse pair once. An
				// edge from Q 5 to Q 2 links itself and its reverse, and that reverse, from 2 to
				// 5, is skipped.
				if (edge.w.Q < edge.b.Q)
				{
					EdgeHandle reverse = Context.xh(edge);
					LayoutWrapper.Gy((EdgeHandle) edgeMap.n(edge), (EdgeHandle) edgeMap.n(reverse));
				}
				allEdges.s();
			}
			
			nr.V(this, 3, "Create Faces:");
			LayoutWrapper.N();
			NormalizeFaces();
			// The outer face of the grid layout is the face of the grid edge made for the first
			// edge of Context's outer face.
			EdgeHandle outerGridEdge = (EdgeHandle) edgeMap.n(outerEdge);
			LayoutWrapper.a(LayoutWrapper.F(outerGridEdge));
			
			ccy = new ListBase();
			NodeList faceNodes = SourceGraph.gp();
			while (((ListSource) faceNodes).u)
			{
				GridNode node = faceNodes.u;
				// Each node passing NodeModel.ss contributes the face bounded by its stored
				// connector edge.
				if (NodeModel.ss(node))
				{
					EdgeHandle nodeEdge = (EdgeHandle) nodeEdges.n(node);
					LDi face = LayoutWrapper.F(nodeEdge);
					ccy.Add(face);
				}
				faceNodes.s();
			}
			
			AddNodeConstraints();
			
			NodeCursor gridEdges = GridGraph.gD();
			while (gridEdges.u)
			{
				EdgeHandle gridEdge = gridEdges.X;
				// Grid edges whose two ends both pass LayoutWrapper.xy and which fail xa get the
				// int-valued attribute, the same overload ConnectPorts uses for cost, set to 0.
				if (LayoutWrapper.xy(gridEdge.b) && LayoutWrapper.xy(gridEdge.w) && !LayoutWrapper.xa(gridEdge))
				{
					LayoutWrapper.Gy(gridEdge, 0);
				}
				gridEdges.s();
			}
			
			nr.V(this, 3, "-----> Center Edges:");
			NodeWeights = SourceGraph.gx();
			NodeCursor weightEdges = SourceGraph.gD();
			while (weightEdges.u)
			{
				// Every source edge starts with weight 0, so PositionNodes reads 0 for edges
				// RouteEdges never positions.
				NodeWeights.Q(weightEdges.X, 0d);
				weightEdges.s();
			}
			
			RouteEdges();
			SourceGraph.RY(edgeMap);
			SourceGraph.RS(nodeEdges);
		}
		
		/// <summary>
		/// `target` is LayoutWrapper cast to LayoutContext; each PortEdge from `source` is rebuilt
		/// with port end points and added to it.
		/// </summary>
		private void TransferEdges(LayoutContext source, LayoutContext target)
		{
			ListSource edges = source.i();
			while (edges.u)
			{
				PortEdge edge = (PortEdge) edges.K;
				target.a(MapPortEdge(edge));
				edges.s();
			}
		}
		
		/// <summary>
		/// Picks the port for each end by the constraint's side. For t it uses source top and
		/// target left; for cde, source left and target top. For l it uses source bottom and target
		/// left; any other side uses source left and target bottom. The values d(), a() and the
		/// side are kept.
		/// </summary>
		private PortEdge MapPortEdge(PortEdge edge)
		{
			GridNode sourceNode = edge.e();
			GridNode targetNode = edge.b();
			PortEdge result;
			IPortSet sourcePorts = (IPortSet) PortMap.n(sourceNode);
			IPortSet targetPorts = (IPortSet) PortMap.n(targetNode);
			EdgeSide side = edge.c();
			if (side == EdgeSide.t)
			{
				result = new PortEdge(sourcePorts.TopPort(), targetPorts.LeftPort(), edge.d(), edge.a(), side);
			}
			else if (side == EdgeSide.cde)
			{
				result = new PortEdge(sourcePorts.LeftPort(), targetPorts.TopPort(), edge.d(), edge.a(), side);
			}
			else if (side == EdgeSide.l)
			{
				result = new PortEdge(sourcePorts.BottomPort(), targetPorts.LeftPort(), edge.d(), edge.a(), side);
			}
			else
			{
				result = new PortEdge(sourcePorts.LeftPort(), targetPorts.BottomPort(), edge.d(), edge.a(), side);
			}
			return result;
		}
		
		/// <summary>
		/// NodeModel.ms() chooses centered placement with computed offsets over a plain chain of
		/// unit links.
		/// </summary>
		protected void RouteEdges()
		{
			if (NodeModel.ms())
			{
				RouteCentered();
				return;
			}
			RouteUncentered();
		}
		
		/// <summary>
		/// Nodes passing NodeModel.ss get four new grid nodes, each passed to LayoutWrapper.qn. Any
		/// other node gets one grid node flagged by xE when xt or xP holds and by xh when xy holds,
		/// shared by all four sides.
		/// </summary>
		private void CreatePortNodes()
		{
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				GridNode node = nodes.u;
				if (NodeModel.ss(node))
				{
					CornerPorts corners = new CornerPorts();
					GridNode left = GridGraph.U();
					LayoutWrapper.qn(left);
					corners.SetLeft(left);
					GridNode bottom = GridGraph.U();
					LayoutWrapper.qn(bottom);
					corners.SetBottom(bottom);
					GridNode right = GridGraph.U();
					LayoutWrapper.qn(right);
					corners.SetRight(right);
					GridNode top = GridGraph.U();
					LayoutWrapper.qn(top);
					corners.SetTop(top);
					PortMap.n(node, corners);
				}
				else
				{
					GridNode center = GridGraph.U();
					if (Context.xt(node))
					{
						LayoutWrapper.xE(center);
					}
					if (Context.xy(node))
					{
						LayoutWrapper.xh(center);
					}
					if (Context.xP(node))
					{
						LayoutWrapper.xE(center);
					}
					PortMap.n(node, new CenterPorts(center));
				}
				nodes.s();
			}
		}
		
		/// <summary>
		/// Finds the edge at which a node's cyclic edge order starts. With more than one side index
		/// present, it skips to the first edge not on the lowest side, then onward to the next edge
		/// on the lowest side. For sides in order 1, 2, 0, 0, 1 with lowest 0, the first scan stops
		/// on the first edge, and the second returns the third. With a single side it returns the
		/// first edge whose xE value is 4. Both searches need a matching edge to exist.
		/// </summary>
		protected EdgeHandle RouteNodeEdge(GridNode node)
		{
			if (node.j == 0)
			{
				return null;
			}
			
			short[] usedSides = new short[4];
			int minSide = 4;
			EdgeHandle edge = null;
			NodeCursor cursor = node.ss();
			while (cursor.u)
			{
				edge = cursor.X;
				int side = Context.Db(edge);
				usedSides[side] = 1;
				if (side < minSide)
				{
					minSide = side;
				}
				cursor.s();
			}
			
			bool searching = true;
			if (usedSides[0] + usedSides[1] + usedSides[2] + usedSides[3] != 1)
			{
				cursor = node.ss();
				while (searching)
				{
					edge = cursor.X;
					if (Context.Db(edge) != minSide)
					{
						searching = false;
					}
					// ny() runs after the test, so `edge` still holds the matching edge when the
					// loop ends.
					cursor.ny();
				}
				searching = true;
				while (searching)
				{
					edge = cursor.X;
					if (Context.Db(edge) == minSide)
					{
						searching = false;
					}
					cursor.ny();
				}
				return edge;
			}
			
			cursor = node.ss();
			while (searching)
			{
				edge = cursor.X;
				if (Context.xE(edge) == 4)
				{
					searching = false;
				}
				cursor.ny();
			}
			return edge;
		}
		
		/// <summary>
		/// Adds a pair of grid edges between two chain elements, each carrying minLength and cost,
		/// and links them to each other. Nothing is added, and null is returned, when the vE.oU.r
		/// test on from and to holds. The return value is the edge running back from `to`.
		/// </summary>
		private EdgeHandle ConnectPorts(GridNode node, GridNode from, GridNode to, int side, double minLength, int cost)
		{
			if (vE.oU.r<object, object>(from, to, '˙', 668))
			{
				return null;
			}
			
			EdgeSide forwardSide = EdgeSide.F(side).c();
			EdgeSide backwardSide = EdgeSide.F(side).h();
			EdgeHandle forward = GridGraph.t(from, to);
			LayoutWrapper.Gy(forward, rS.sZ.j<object>(forwardSide, 2, 70));
			LayoutWrapper.Gy(forward, minLength);
			LayoutWrapper.Gy(forward, cost);
			
			EdgeHandle backward;
			// When `to` already has edges, the reverse edge is inserted through W relative to the
			// edge after its first one, placing it in `to`'s edge order. Otherwise a plain edge is
			// appended.
			NodeCursor cursor = to.ss();
			if (cursor.u)
			{
				cursor.s();
				EdgeHandle next = cursor.X;
				backward = GridGraph.W(to, next, from, null, ni.n, ni.R);
			}
			else
			{
				backward = GridGraph.t(to, from);
			}
			
			LayoutWrapper.Gy(backward, rS.sZ.j<object>(backwardSide, 424, 492));
			LayoutWrapper.Gy(backward, minLength);
			LayoutWrapper.Gy(backward, cost);
			LayoutWrapper.Gy(forward, backward);
			return backward;
		}
		
		/// <summary>
		/// Walks each node's edges from RouteNodeEdge's start, using Context.xa(node) per-side
		/// counts to decide how many edges to take. It stores a port per edge in PrimaryMirror and
		/// advances with Context.o().fj. The second pass sets SecondaryMirror[e] to
		/// PrimaryMirror[reverse(e)]. Each pair is written twice with the same values.
		/// </summary>
		private void CreateMirrorNodes()
		{
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				GridNode node = nodes.u;
				int[] counts = Context.xa(node);
				EdgeHandle edge = RouteNodeEdge(node);
				for (int side = 0; side < 4; side++)
				{
					for (int i = 0; i < counts[side]; i++)
					{
						GridNode port = GetPortNode(edge);
						PrimaryMirror.n(edge, port);
						edge = Context.o().fj(edge);
					}
				}
				nodes.s();
			}
			
			NodeCursor edges = SourceGraph.gD();
			while (edges.u)
			{
				EdgeHandle edge = edges.X;
				EdgeHandle reverse = Context.xh(edge);
				SecondaryMirror.n(edge, PrimaryMirror.n(reverse));
				SecondaryMirror.n(reverse, PrimaryMirror.n(edge));
				edges.s();
			}
		}
		
		/// <summary>
		/// Edges at nodes passing NodeModel.ss get their own new grid node marked with xv. Other
		/// nodes reuse their center node, so all their edges share one grid node.
		/// </summary>
		private GridNode GetPortNode(EdgeHandle edge)
		{
			GridNode port;
			if (NodeModel.ss(edge.b))
			{
				port = GridGraph.U();
				LayoutWrapper.xv(port);
			}
			else
			{
				IPortSet portSet = (IPortSet) PortMap.n(edge.b);
				port = portSet.LeftPort();
			}
			return port;
		}
		
		/// <summary>
		/// For each node passing NodeModel.ss, it adds two constraints from its left port to its
		/// right port. One has length sP and side l, and the other has length sI and side t. The
		/// second argument is 0 when sh holds and 1 otherwise.
		/// </summary>
		private void AddNodeConstraints()
		{
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				GridNode node = nodes.u;
				if (NodeModel.ss(node))
				{
					IPortSet portSet = (IPortSet) PortMap.n(node);
					GridNode left = portSet.LeftPort();
					GridNode right = portSet.RightPort();
					int flexible = NodeModel.sh(node) ? 0 : 1;
					PortEdge horizontal = new PortEdge(left, right, NodeModel.sP(node), flexible, EdgeSide.l);
					LayoutWrapper.a(horizontal);
					PortEdge vertical = new PortEdge(left, right, NodeModel.sI(node), flexible, EdgeSide.t);
					LayoutWrapper.a(vertical);
				}
				nodes.s();
			}
		}
		
		/// <summary>
		/// Sets each face edge's GO value to the turn between it and the previous edge. Take the
		/// previous edge's DS side, reversed with d(), turn it into a direction, and subtract it
		/// from the edge's Db direction through EdgeSide.F. Processing starts at the face's second
		/// edge with the first as `previous`, and the do-while visits every edge once, the first
		/// edge last.
		/// </summary>
		private void NormalizeFaces()
		{
			LDk faces = LayoutWrapper.F();
			while (faces.u)
			{
				LDi face = faces.hd();
				NodeCursor cursor = face.p();
				EdgeHandle previous = cursor.X;
				cursor.s();
				EdgeHandle start = cursor.X;
				do
				{
					EdgeHandle edge = cursor.X;
					EdgeSide previousSide = LayoutWrapper.DS(previous).d();
					int previousDirection = previousSide.o();
					int direction = LayoutWrapper.Db(edge);
					LayoutWrapper.GO(edge, EdgeSide.F(direction - previousDirection).o());
					previous = edge;
					cursor.ny();
				}
				while (cursor.X != start);
				faces.s();
			}
		}
		
		/// <summary>
		/// For each side of each node passing NodeModel.ss, it lines that side's edges up as head,
		/// middle, tail from BuildChain. Each consecutive pair of edge ports is linked with a
		/// PortEdge of length 1 and weight 1. Its kind comes from edgeSide.g().
		/// </summary>
		private void RouteUncentered()
		{
			nr.V(this, 1, "Do not center edges !");
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				GridNode node = nodes.u;
				if (NodeModel.ss(node))
				{
					int[][] counts = Context.xu(node);
					for (int side = 0; side < 4; side++)
					{
						EdgeSide edgeSide = EdgeSide.F(side);
						int[] sideCounts = counts[side];
						int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
						if (total == 0)
						{
							continue;
						}
						
						EdgeList head = new EdgeList();
						EdgeList tail = new EdgeList();
						EdgeHandle middle = BuildChain(node, edgeSide, head, tail, sideCounts);
						EdgeList chain = new EdgeList();
						chain.K((ListSource) head.CreateCursor());
						chain.Add(middle);
						chain.K((ListSource) tail.CreateCursor());
						
						char kind = edgeSide.g() ? '>' : '_';
						EdgeHandle current = null;
						NodeCursor cursor = chain.CreateCursor();
						while (cursor.u)
						{
							EdgeHandle previous = current;
							current = cursor.X;
							if (previous != null)
							{
								GridNode from = (GridNode) PrimaryMirror.n(previous);
								GridNode to = (GridNode) PrimaryMirror.n(current);
								PortEdge link = new PortEdge(from, to, 1, 1, EdgeSide.i(kind));
								LayoutWrapper.a(link);
							}
							cursor.s();
						}
					}
				}
				nodes.s();
			}
		}
		
		/// <summary>
		/// For each occupied side of a node passing NodeModel.ss, it computes a side length and
		/// extent, converts them to grid offsets with unit = bg(), and trims them by any insets. It
		/// then spreads the `before` edges forward from the low end, places the middle edge, and
		/// spreads the reversed `after` edges backward from the high end.
		/// </summary>
		private void RouteCentered()
		{
			ListOptions hints = Context.p().nh(Zr.e);
			ListOptions insets = Context.p().nh((object) LrL.p);
			bool useHints = NodeModel is GridNodeModel && hints != null;
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				GridNode node = nodes.u;
				if (NodeModel.ss(node))
				{
					IPortSet portSet = (IPortSet) PortMap.n(node);
					int[][] counts = Context.xu(node);
					for (int side = 0; side < 4; side++)
					{
						EdgeSide edgeSide = EdgeSide.F(side);
						int[] sideCounts = counts[side];
						int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
						if (total == 0)
						{
							continue;
						}
						
						EdgeList before = new EdgeList();
						EdgeList after = new EdgeList();
						EdgeHandle middle = BuildChain(node, edgeSide, before, after, sideCounts);
						((ListBase) after).l();
						
						// For sides where g() holds, length and extent come from sP and sE; for
						// sides where a() holds, they come from sI and st.
						int length = 0;
						int extent = 0;
						if (edgeSide.g())
						{
							extent = NodeModel.sE(node);
							length = NodeModel.sP(node);
						}
						if (edgeSide.a())
						{
							extent = NodeModel.st(node);
							length = NodeModel.sI(node);
						}
						
						int unit = nS.Ep(NodeModel.bg());
						int baseOffset = nS.Ep(vE.oU.K((double) extent / (double) unit, 'Ͷ', 816));
						int lowExtent = extent;
						int highExtent = extent;
						int lowOffset = baseOffset;
						int highOffset = baseOffset;
						if (insets != null && Context.xt(node))
						{
							LrL.TsQ inset = (LrL.TsQ) insets.n(node);
							if (inset != null)
							{
								// Insets are in layout units, while extents are in 1/unit of a
								// grid step, so insets are divided by GridDistance / unit before
								// being added.
								double scale = (double) GridDistance / (double) unit;
								if (edgeSide.g())
								{
									lowExtent += nS.Ep(LyB.TcN.h(inset.c() / scale, 703, 'ˠ'));
									highExtent += nS.Ep(LyB.TcN.h(inset.b() / scale, 803, 'ͼ'));
								}
								else if (edgeSide.a())
								{
									lowExtent += nS.Ep(LyB.TcN.h(inset.a() / scale, 768, '͟'));
									highExtent += nS.Ep(LyB.TcN.h(inset.h() / scale, 1000, 'η'));
								}
							}
							lowOffset = nS.Ep(vE.oU.K((double) lowExtent / (double) unit, 'ɺ', 572));
							highOffset = nS.Ep(vE.oU.K((double) highExtent / (double) unit, '̒', 852));
						}
						
						// Free grid steps left on each side of the middle after both offsets,
						// halved and never below 0.
						int start = Math.Max(0, nS.Ep(LyB.TcN.h((length - lowOffset - highOffset) * 0.5, 678, '˹')));
						DistributeEdges(before, portSet, length, start, unit, highExtent + lowExtent, lowOffset, true);
						
						if (middle != null)
						{
							// With a GridNodeModel hint, both lengths start at start + baseOffset.
							// For start 2 and baseOffset 1 that is 3 and 3. When kind.i holds on
							// the cde or l axis, they become 6 and 0, and on other axes 0 and 6.
							// When kind.t fails, the split is the mirror image. When kind.t holds,
							// both stay 3.
							if (useHints && hints.n(node) != null)
							{
								kP hint = (kP) hints.n(node);
								kF kind = hint.x;
								EdgeSide direction = Context.DF(middle) ? edgeSide.d() : edgeSide;
								bool primaryAxis = direction == EdgeSide.cde || direction == EdgeSide.l;
								int first = start + baseOffset;
								int second = start + baseOffset;
								if (kind.i)
								{
									first = primaryAxis ? 2 * first : 0;
									second = primaryAxis ? 0 : 2 * second;
								}
								else if (!kind.t)
								{
									first = primaryAxis ? 0 : 2 * first;
									second = primaryAxis ? 2 * second : 0;
								}
								AddSideEdges(middle, portSet, first, second);
							}
							else
							{
								AddSideEdges(middle, portSet, start + lowOffset, start + highOffset);
							}
						}
						
						DistributeEdges(after, portSet, length, start, unit, highExtent + lowExtent, lowOffset, false);
					}
				}
				nodes.s();
			}
		}
		
		/// <summary>
		/// Splits `count` edges into start + 1 groups, one per grid position. When start &gt; 0,
		/// the end groups get half of perGroup and inner groups get perGroup. Then `surplus` groups
		/// from the front lose one edge each, and step = unit / perGroup. When start is 0, every
		/// edge is in one group, with step (length * unit - extent) / (2 * count). For count 2,
		/// length 4, unit 10 and extent 6, the step is 8.5.
		/// </summary>
		private void DistributeEdges(EdgeList edges, IPortSet portSet, int length, int start, int unit, int extent, int offset, bool forward)
		{
			int count = edges.A;
			if (count == 0)
			{
				return;
			}
			
			int sign = forward ? 1 : -1;
			int[] groups = new int[start + 1];
			double step;
			if (start > 0)
			{
				int perGroup = nS.Ep(vE.oU.K((double) count / (double) start, '̭', 875));
				// If perGroup comes out as 3 for count 5 and start 2, surplus is 1, so group 0 is
				// reduced by one.
				int surplus = perGroup * start - count;
				groups[0] = nS.Ep(vE.oU.K(perGroup * 0.5, '\u009A', 220));
				groups[start] = nS.Ep(LyB.TcN.h(perGroup * 0.5, 640, '˟'));
				for (int i = 1; i < start; i++)
				{
					groups[i] = perGroup;
				}
				for (int i = 0; i < surplus; i++)
				{
					groups[i]--;
				}
				step = (double) unit / (double) perGroup;
			}
			else
			{
				groups[0] = count;
				if (length != 0)
				{
					step = (length * unit - extent) / (count * 2d);
				}
				else
				{
					step = 0d;
				}
			}
			
			NodeCursor cursor = edges.CreateCursor();
			// Positions run as offset + group going forward and offset + 2 * start - group going
			// backward. With offset 1 and start 2, forward gives 1, 2, 3 and backward 5, 4, 3.
			int last = offset + start;
			for (int group = 0; group < groups.Length; group++)
			{
				double shift = 0d;
				if (group > 0)
				{
					// Edges within a group are spread by step around the group's grid position.
					// The last group starts fully below it, at -n * step, so with one group of 2
					// and step 8.5 the shifts are -17 and -8.5.
					shift = -nS.Ep(vE.oU.K((groups[group] - 1) / 2d, 'ȡ', 615)) * step;
				}
				if (group == groups.Length - 1)
				{
					shift = -groups[group] * step;
				}
				for (int i = 0; i < groups[group]; i++)
				{
					EdgeHandle edge = cursor.X;
					int position = last - sign * (start - group);
					AddSideEdges(edge, portSet, position, length - position);
					cursor.s();
					// The same signed shift is stored for the edge and its reverse, so both ends
					// of the route move together.
					NodeWeights.Q(edge, sign * shift);
					NodeWeights.Q(Context.xh(edge), sign * shift);
					shift += step;
				}
			}
		}
		
		/// <summary>
		/// Pins an edge's port between two ports of its node: firstLength from one port and
		/// secondLength to another. The ports and constraint side are chosen by the edge's DS side;
		/// if several qB tests match, the last one wins.
		/// </summary>
		private void AddSideEdges(EdgeHandle edge, IPortSet portSet, int firstLength, int secondLength)
		{
			PortEdge first = null;
			PortEdge second = null;
			GridNode port = (GridNode) PrimaryMirror.n(edge);
			EdgeSide side = Context.DS(edge);
			if (side.qB(EdgeSide.O))
			{
				first = new PortEdge(portSet.LeftPort(), port, firstLength, 1, EdgeSide.t);
				second = new PortEdge(port, portSet.TopPort(), secondLength, 1, EdgeSide.t);
			}
			if (side.qB(EdgeSide.l))
			{
				first = new PortEdge(portSet.BottomPort(), port, firstLength, 1, EdgeSide.t);
				second = new PortEdge(port, portSet.RightPort(), secondLength, 1, EdgeSide.t);
			}
			if (side.qB(EdgeSide.cde))
			{
				first = new PortEdge(portSet.LeftPort(), port, firstLength, 1, EdgeSide.l);
				second = new PortEdge(port, portSet.BottomPort(), secondLength, 1, EdgeSide.l);
			}
			if (side.qB(EdgeSide.t))
			{
				first = new PortEdge(portSet.TopPort(), port, firstLength, 1, EdgeSide.l);
				second = new PortEdge(port, portSet.RightPort(), secondLength, 1, EdgeSide.l);
			}
			LayoutWrapper.a(first);
			LayoutWrapper.a(second);
		}
		
		/// <summary>
		/// Collects the node's edges whose DS side matches `side`, in cyclic order from
		/// RouteNodeEdge's start. The first counts[2] go to `first`. When counts[1] is 1, the next
		/// one becomes the middle. The rest go to `second`. For O and t sides, both lists are
		/// reversed and swapped. Without a middle edge, the longer list gives up its inner end;
		/// with counts 1, 0, 2 on side l, head [e1, e2] gives up e2 and tail stays [e3].
		/// </summary>
		protected EdgeHandle BuildChain(GridNode node, EdgeSide side, EdgeList head, EdgeList tail, int[] counts)
		{
			head.Clear();
			tail.Clear();
			EdgeHandle middle = null;
			NodeCursor cursor = node.V(RouteNodeEdge(node));
			int index = 0;
			int total = counts[0] + counts[1] + counts[2];
			if (total == 0)
			{
				return null;
			}
			
			EdgeList first = new EdgeList();
			EdgeList second = new EdgeList();
			// Needs at least `total` matching edges around the node; the loop only counts edges on
			// this side.
			while (index < total)
			{
				EdgeHandle edge = cursor.X;
				if (Context.DS(edge).qB(side))
				{
					if (index < counts[2])
					{
						first.Add(edge);
					}
					else if (index == counts[2] && counts[1] == 1)
					{
						middle = edge;
					}
					else
					{
						second.Add(edge);
					}
					index++;
				}
				cursor.ny();
			}
			
			if (side.qB(EdgeSide.O) || side.qB(EdgeSide.t))
			{
				((ListBase) first).l();
				((ListBase) second).l();
				head.K((ListSource) second.CreateCursor());
				tail.K((ListSource) first.CreateCursor());
			}
			else
			{
				head.K((ListSource) first.CreateCursor());
				tail.K((ListSource) second.CreateCursor());
			}
			
			if (middle == null)
			{
				if (head.A > tail.A)
				{
					middle = head.GetTail();
					head.yD(head.n);
				}
				else
				{
					middle = tail.GetHead();
					tail.yD(tail.K);
				}
			}
			return middle;
		}
		
		/// <summary>
		/// Expects `coordinates` to hold a point for every grid node built by BuildLayout; all grid
		/// values are multiplied by GridDistance.
		/// </summary>
		public void PositionNodes(NodeDataMap coordinates, aq layout)
		{
			nr.e(this, SW.P<object, object>("Grid: ", GridDistance, 61, 78));
			double scaleX = GridDistance;
			double scaleY = GridDistance;
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			
			NodeList gridNodes = GridGraph.gp();
			while (((ListSource) gridNodes).u)
			{
				GridNode gridNode = gridNodes.u;
				Ly point = (Ly) coordinates.n(gridNode);
				minX = yU.E(minX, nS.Ep(point.u), 563, 'ȓ');
				maxX = rD.D(maxX, nS.Ep(point.u), 451, 456);
				minY = yU.E(minY, nS.Ep(point.E), 50, '\u0012');
				maxY = rD.D(maxY, nS.Ep(point.E), 218, 209);
				gridNodes.s();
			}
			
			// Width and Height are measured in grid units from rounded coordinates, not scaled.
			Width = maxX - minX;
			Height = maxY - minY;
			EdgeOffsetSum = 0;
			NodeCursor edges = SourceGraph.gD();
			while (edges.u)
			{
				EdgeHandle edge = edges.X;
				Ly sourcePoint = (Ly) coordinates.n(PrimaryMirror.n(edge));
				Ly targetPoint = (Ly) coordinates.n(SecondaryMirror.n(edge));
				if (Context.DS(edge).qB(EdgeSide.l))
				{
					EdgeOffsetSum = (int) (EdgeOffsetSum + (targetPoint.u - sourcePoint.u));
				}
				if (Context.DS(edge).qB(EdgeSide.t))
				{
					EdgeOffsetSum = (int) (EdgeOffsetSum + (targetPoint.E - sourcePoint.E));
				}
				edges.s();
			}
			
			if (legacyMode)
			{
				NodeDataMap labels = GridGraph.gn();
				NodeList allGridNodes = GridGraph.gp();
				while (((ListSource) allGridNodes).u)
				{
					GridNode gridNode = allGridNodes.u;
					Ly point = (Ly) coordinates.n(gridNode);
					Ly scaled = new Ly(point.u * scaleX, point.E * scaleY);
					iL geometry = new iL();
					geometry.a(20d, 20d);
					geometry.e(scaled.u, scaled.E);
					Geometry.F(gridNode, geometry);
					labels.n(gridNode, SW.P<object, object>(string.Empty, gridNode.Q, 930, 977));
					allGridNodes.s();
				}
				GridGraph.RS(labels);
			}
			
			nr.V(this, 3, "Merging nodes:");
			NodeList nodes = SourceGraph.gp();
			while (((ListSource) nodes).u)
			{
				GridNode node = nodes.u;
				IPortSet portSet = (IPortSet) PortMap.n(node);
				Ly lowerLeft = (Ly) coordinates.n(portSet.LeftPort());
				Ly upperRight = (Ly) coordinates.n(portSet.RightPort());
				// A node's box spans its left and right port points. With left (2, 3), right (5,
				// 4) and GridDistance 10, width is 30 and height 10. With CenterNodes the size
				// becomes 35 by 15, so x = 20 + (30 - 35) / 2 = 17.5 and y = 27.5.
				double width = (upperRight.u - lowerLeft.u) * scaleX;
				double height = (upperRight.E - lowerLeft.E) * scaleY;
				if (!Context.xt(node))
				{
					// Nodes failing Context.xt are first given 0, 0 through layout.j before their
					// size and position are set.
					layout.j(node, 0d, 0d);
				}
				if (CenterNodes)
				{
					layout.l(node, new LW(width + scaleX / 2d, height + scaleY / 2d));
				}
				LW size = layout.aa(node);
				double nodeWidth = size.K;
				double nodeHeight = size.n;
				double x = lowerLeft.u * scaleX + (width - nodeWidth) / 2d;
				double y = lowerLeft.E * scaleY + (height - nodeHeight) / 2d;
				layout.t(node, new Ly(x, y));
				nodes.s();
			}
			
			// Merging runs after node positions are set, because HasSameLocation compares those
			// positions.
			if (mergeNodes)
			{
				MergeEdges(layout);
			}
			
			NodeCursor routedEdges = SourceGraph.gD();
			while (routedEdges.u)
			{
				EdgeHandle edge = routedEdges.X;
				GridNode source = edge.b;
				GridNode target = edge.w;
				double offsetX = 0d;
				double offsetY = 0d;
				if (Context.DS(edge).g())
				{
					// The offset is applied along x for sides where g() holds and along y
					// otherwise; both ends move by the same amount.
					offsetX = NodeWeights.Q(edge) * GridDistance / NodeModel.bg();
				}
				else
				{
					offsetY = NodeWeights.Q(edge) * GridDistance / NodeModel.bg();
				}
				
				Ly sourceGrid = (Ly) coordinates.n(PrimaryMirror.n(edge));
				Ly sourcePoint = new Ly(sourceGrid.u * scaleX + offsetX, sourceGrid.E * scaleY + offsetY);
				Ly targetGrid = (Ly) coordinates.n(SecondaryMirror.n(edge));
				Ly targetPoint = new Ly(targetGrid.u * scaleX + offsetX, targetGrid.E * scaleY + offsetY);
				
				// Without centering, the coordinate across the side is replaced by the node's
				// border: the low border for one end and the high border for the other, depending
				// on the side.
				if (!CenterNodes)
				{
					if (Context.DS(edge).qB(EdgeSide.O))
					{
						sourcePoint = new Ly(layout.o(source), sourcePoint.E);
						targetPoint = new Ly(layout.o(target) + layout.e(target), targetPoint.E);
					}
					if (Context.DS(edge).qB(EdgeSide.l))
					{
						sourcePoint = new Ly(layout.o(source) + layout.e(source), sourcePoint.E);
						targetPoint = new Ly(layout.o(target), targetPoint.E);
					}
					if (Context.DS(edge).qB(EdgeSide.cde))
					{
						sourcePoint = new Ly(sourcePoint.u, layout.l(source));
						targetPoint = new Ly(targetPoint.u, layout.l(target) + layout.aM(target));
					}
					if (Context.DS(edge).qB(EdgeSide.t))
					{
						sourcePoint = new Ly(sourcePoint.u, layout.l(source) + layout.aM(source));
						targetPoint = new Ly(targetPoint.u, layout.l(target));
					}
				}
				
				// Ends at nodes passing xt are set as edge end points; at other nodes the point is
				// written to the node through layout.N.
				if (Context.xt(source))
				{
					layout.o(edge, sourcePoint);
				}
				else
				{
					layout.N(source, sourcePoint);
				}
				
				if (Context.xt(target))
				{
					layout.I(edge, targetPoint);
				}
				else
				{
					layout.N(target, targetPoint);
				}
				routedEdges.s();
			}
			
			// Releases every map built in BuildLayout; PositionNodes cannot be repeated without
			// rebuilding.
			SourceGraph.RS(PortMap);
			SourceGraph.RY(NodeWeights);
			SourceGraph.RY(PrimaryMirror);
			SourceGraph.RY(SecondaryMirror);
			NodeModel.mh();
		}
		
		/// <summary>
		/// Candidate edges fail TA, have both ends at the same layout position, and have both ends
		/// passing sK. For each candidate it takes a neighbouring edge at each end, skipping one TA
		/// edge, and proceeds only when the sn tests at their far ends differ. The edge whose end
		/// passes sn becomes the reference. After sB on both ends and qa, the reference's weight,
		/// xu value and mirrors are copied to the merged edge. The reverse gets swapped mirrors.
		/// </summary>
		private void MergeEdges(aq layout)
		{
			EdgeList candidates = new EdgeList();
			LkD graph = (LkD) (object) Context.o();
			NodeCursor edges = SourceGraph.gD();
			while (edges.u)
			{
				EdgeHandle edge = edges.X;
				if (!graph.TA(edge) && HasSameLocation(edge, layout) && graph.sK(edge.b) && graph.sK(edge.w))
				{
					candidates.Add(edge);
				}
				edges.s();
			}
			
			NodeCursor cursor = candidates.CreateCursor();
			while (cursor.u)
			{
				EdgeHandle candidate = cursor.X;
				NodeCursor around = candidate.b.sX();
				if (around.X != null)
				{
					if (graph.TA(around.X))
					{
						around.ny();
					}
					EdgeHandle reference = around.X;
					EdgeHandle referenceReverse = graph.N(reference);
					around = candidate.w.ss();
					if (around.X != null)
					{
						if (graph.TA(around.X))
						{
							around.ny();
						}
						EdgeHandle other = around.X;
						EdgeHandle otherReverse = graph.N(other);
						bool sourceSplit = graph.sn(reference.b);
						bool targetSplit = graph.sn(other.w);
						if (sourceSplit != targetSplit)
						{
							if (!sourceSplit)
							{
								reference = other;
								referenceReverse = otherReverse;
							}
							
							graph.sB(candidate.b);
							EdgeHandle merged = graph.sB(candidate.w);
							graph.qa(merged);
							EdgeHandle mergedReverse = graph.N(merged);
							NodeWeights.Q(merged, NodeWeights.Q(reference));
							NodeWeights.Q(mergedReverse, NodeWeights.Q(reference));
							Context.Gy(merged, Context.xu(reference));
							Context.Gy(mergedReverse, Context.xu(referenceReverse));
							PrimaryMirror.n(merged, PrimaryMirror.n(reference));
							SecondaryMirror.n(merged, SecondaryMirror.n(reference));
							SecondaryMirror.n(mergedReverse, PrimaryMirror.n(reference));
							PrimaryMirror.n(mergedReverse, SecondaryMirror.n(reference));
							
							EdgeHandle current = merged;
							// Follows the chain through nodes passing qu on each side of the
							// merged edge. Both directions of every edge on the way get the
							// reference weight, so the whole chain shifts together.
							while (graph.qu(current.b))
							{
								EdgeHandle stop = graph.sB(current);
								NodeCursor ring = current.b.V(current);
								ring.ny();
								EdgeHandle next = ring.X;
								while (graph.sB(graph.N(next)) != stop)
								{
									ring.ny();
									next = ring.X;
								}
								EdgeHandle nextReverse = graph.N(next);
								NodeWeights.Q(nextReverse, NodeWeights.Q(reference));
								NodeWeights.Q(next, NodeWeights.Q(reference));
								current = nextReverse;
							}
							
							current = merged;
							while (graph.qu(current.w))
							{
								EdgeHandle stop = graph.sB(current);
								NodeCursor ring = current.w.V(current);
								ring.ny();
								EdgeHandle next = ring.X;
								while (graph.sB(next) != stop)
								{
									ring.ny();
									next = ring.X;
								}
								EdgeHandle nextReverse = graph.N(next);
								NodeWeights.Q(next, NodeWeights.Q(reference));
								NodeWeights.Q(nextReverse, NodeWeights.Q(reference));
								current = next;
							}
						}
					}
				}
				cursor.s();
			}
		}
		
		/// <summary>
		/// Exact double comparison of both x and y positions; nearby but unequal positions do not
		/// count.
		/// </summary>
		private bool HasSameLocation(EdgeHandle edge, aq layout)
		{
			return layout.o(edge.b) == layout.o(edge.w) && layout.l(edge.b) == layout.l(edge.w);
		}
		
		/// <summary>
		/// Grid extent from the last PositionNodes; -1 before it runs.
		/// </summary>
		public int GetWidth()
		{
			return Width;
		}
		
		public int GetHeight()
		{
			return Height;
		}
		
		public int GetEdgeOffsetSum()
		{
			return EdgeOffsetSum;
		}
		
		/// <summary>
		/// Port set of a node passing NodeModel.ss: four separate grid nodes filled once by
		/// CreatePortNodes.
		/// </summary>
		internal sealed class CornerPorts : GridLayouter.IPortSet
		{
			internal GridNode LeftNode;
			internal GridNode TopNode;
			internal GridNode RightNode;
			internal GridNode BottomNode;
			
			internal void SetLeft(GridNode node)
			{
				LeftNode = node;
			}
			
			internal void SetTop(GridNode node)
			{
				TopNode = node;
			}
			
			internal void SetRight(GridNode node)
			{
				RightNode = node;
			}
			
			internal void SetBottom(GridNode node)
			{
				BottomNode = node;
			}
			
			public GridNode LeftPort()
			{
				return LeftNode;
			}
			
			public GridNode TopPort()
			{
				return TopNode;
			}
			
			public GridNode RightPort()
			{
				return RightNode;
			}
			
			public GridNode BottomPort()
			{
				return BottomNode;
			}
		}
		
		/// <summary>
		/// Port set of every other node: all four sides return the same grid node, so side-based
		/// code reaches that one node from any side.
		/// </summary>
		internal sealed class CenterPorts : GridLayouter.IPortSet
		{
			internal GridNode Node;
			
			internal CenterPorts(GridNode node)
			{
				Node = node;
			}
			
			public GridNode LeftPort()
			{
				return Node;
			}
			
			public GridNode TopPort()
			{
				return Node;
			}
			
			public GridNode RightPort()
			{
				return Node;
			}
			
			public GridNode BottomPort()
			{
				return Node;
			}
		}
		
		/// <summary>
		/// Side-indexed access to a node's grid ports; BuildLayout orders them left, bottom, right,
		/// top to match side indices 0 to 3.
		/// </summary>
		internal interface IPortSet
		{
			GridNode LeftPort();
			GridNode TopPort();
			GridNode RightPort();
			GridNode BottomPort();
		}
	}
}
