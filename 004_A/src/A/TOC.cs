/*
 * Lays out a graph in which only the nodes marked through the DR data and the edges marked through
 * the HR data are moved. PF checks for that data, records a reference node's centre, picks an
 * orientation and hands the graph to a ComponentLayoutStage whose TK calls back into CVE;
 * afterwards all nodes are shifted so the reference node's centre is back where it was. CVE splits
 * the nodes into fixed and partial ones, groups the partial nodes into components, orders them
 * with a constraint graph and a priority queue, lays out each component alone, places the
 * components one by one near the nodes already placed, and then routes the edges between
 * components with the chosen routing strategy. Most working state sits in fields that Prepare and
 * AssignComponents fill and that the placement and routing methods read, so the call order inside
 * CVE matters.
 */
namespace A
{
	// Places partial nodes and edges into a layout whose remaining elements stay fixed.
	public class TOC : JG
	{
		/// <summary>
		/// Multiplies the node distance in the RI setter to get minimalComponentDistance, which is
		/// never set below 20.
		/// </summary>
		private const double DEFAULT_MINIMAL_COMPONENT_TO_NODES_DISTANCE_FACTOR = 1.5;

		/// <summary>
		/// Tolerance in IsMostlyOctilinear: a segment still counts as axis-parallel or diagonal
		/// when the deciding difference is at most this.
		/// </summary>
		private const double ROUNDING_ACCURACY = 0.001;

		private const double CLOSER_DIRECT_OVERLAP_FREE_PLACEMENT_SEARCH_FACTOR = 0.5;

		internal const double FIXED_ORTHO_TIME_LIMIT = 500.0;

		/// <summary>
		/// Core layouter that NVE runs on each component alone; when it is null, PF leaves graphs
		/// without partial data untouched and LayoutComponents skips the per-component layout.
		/// </summary>
		private YCE fromScratchLayouter;

		/// <summary>
		/// Filled by CollectNodes: each node of the graph goes into exactly one of partialNodes and
		/// fixedNodes, depending on whether the DR data's M test holds for it.
		/// </summary>
		private VSE partialNodes;

		private VSE fixedNodes;

		/// <summary>
		/// Edges at partial nodes whose two ends carry different component ids; PVE routes them
		/// after placement unless routeEdgesImmediately routed them per component already.
		/// </summary>
		private UBE interComponentEdges;

		/// <summary>
		/// HR-marked edges whose ends both lie outside partialNodes; CVE routes them before any
		/// component moves.
		/// </summary>
		private UBE partialEdges;

		/// <summary>
		/// Node sets to place, built by AssignComponents and then replaced by OrderComponents with
		/// the same sets in placement order.
		/// </summary>
		private VSE[] subgraphComponents;

		/// <summary>
		/// Per partial group, the size computed by UpdatePartialGroupSize; PlaceComponents resizes
		/// the group to it right before placing it.
		/// </summary>
		private IEE groupSizes;

		/// <summary>
		/// Per partial group, the union box of its placed content, or null when nothing inside is
		/// placed; PlaceComponents derives the group's allowed area from it.
		/// </summary>
		private IEE groupContentBounds;

		private bool fixedGroupResizing;

		/// <summary>
		/// Group nodes outside partialGroupNodes, collected by BuildConstraintGraph;
		/// CreatePlacementArea turns them into obstacles when area.bnp is set.
		/// </summary>
		private VSE fixedGroupNodes;

		/// <summary>
		/// Only created when an orientation is known and componentAssignment is 0; while it is
		/// null, CalculatePriority uses a factor of 1 and CreatePlacementArea adds no layer bounds.
		/// </summary>
		private WEC layering;

		/// <summary>
		/// MAC.T() value taken when PF starts; PlaceComponents passes the placer maximumDuration
		/// minus the amount MAC.T() has grown since then.
		/// </summary>
		private long startTime;

		private sbyte edgeRoutingStrategy;

		private sbyte componentAssignment;

		private sbyte subgraphPlacement;

		/// <summary>
		/// Maps every node to its component's id string or to SMALL_COMP_ADD_TAG. All nodes of one
		/// component get the same string instance, which the reference comparisons with != in
		/// CollectInterComponentEdges, PlaceAll and PlaceComponents depend on.
		/// </summary>
		private IEE componentIds;

		/// <summary>
		/// Per component id, the neighbour nodes that count as already fixed; OrderComponents adds
		/// nodes of components taken before, and PlaceComponents adds placed ends of group edges.
		/// </summary>
		private IVC fixedNeighborsById;

		/// <summary>
		/// Per component id, the edges to the nodes in fixedNeighborsById;
		/// CalculatePositionFromFixedNeighbors averages over them.
		/// </summary>
		private IVC fixedNeighborEdgesById;

		/// <summary>
		/// Maps a group node to the list of components whose first node has it as parent.
		/// </summary>
		private IEE componentsInGroup;

		private IVC componentOfNode;

		/// <summary>
		/// Per component, the candidate list CalculatePosition builds; the placer receives it
		/// through PlaceComponents.
		/// </summary>
		private IVC candidatePositions;

		/// <summary>
		/// Per component, every edge with exactly one end inside it; CalculateEdgeLength sums over
		/// these.
		/// </summary>
		private IVC externalEdges;

		/// <summary>
		/// Per component, edges with both ends inside it, each stored once; Mirror flips their
		/// paths along with the nodes.
		/// </summary>
		private IVC internalEdges;

		private sbyte layoutOrientation;

		private sbyte orientation;

		private bool hasOrientation;

		/// <summary>
		/// Partial nodes for which grouping.D holds; many steps treat these as boxes to size and
		/// place rather than as fixed containers.
		/// </summary>
		private IEE partialGroupNodes;

		private OIC grouping;

		private KSE referenceNode;

		private ZEC placer;

		private bool optimizePositions;

		private double minimalComponentDistance;

		private int minimalNodeDistance;

		private YCE edgeRouter;

		private bool customEdgeRouter;

		/// <summary>
		/// Fallback position for a component with no placed neighbour; CollectNodes sets it from
		/// the first fixed node only while it is null, and CalculatePosition overwrites it with
		/// each result.
		/// </summary>
		private RY lastPosition;

		private bool placeComponentsSeparately;

		private bool allowMirroring;

		private bool routeEdgesImmediately;

		/// <summary>
		/// While left at int.MaxValue, the placer gets int.MaxValue as its limit instead of a
		/// remaining-time value.
		/// </summary>
		private long maximumDuration = 2147483647L;

		private bool respectFixedNodes = true;

		/// <summary>
		/// Defaults: RI 15 gives minimalComponentDistance max(15 × 1.5, 20) = 22.5, and assigning
		/// CK runs CreateEdgeRouter for strategy UYC.P and clears customEdgeRouter.
		/// </summary>
		public TOC()
		{
			partialGroupNodes = TJC.L();
			fromScratchLayouter = null;
			subgraphPlacement = 2;
			componentAssignment = 0;
			layoutOrientation = -1;
			RI = 15;
			placer = new ZEC();
			hasOrientation = false;
			allowMirroring = false;
			placeComponentsSeparately = false;
			CK = UYC.P;
		}

		public TOC(YCE fromScratchLayouter) : this()
		{
			this.fromScratchLayouter = fromScratchLayouter;
		}

		/// <summary>
		/// Data keys read from the graph: DR is tested per node for partial nodes, HR per edge for
		/// partial edges, JR per edge for directed edges, and UR gives each node a component id
		/// when componentAssignment is not 0, 1 or 2.
		/// </summary>
		public static readonly object DR = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";

		public static readonly object JR = "y.layout.partial.PartialLayouter.DIRECTED_EDGES_DPKEY";

		public static readonly object HR = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";

		/// <summary>
		/// RouteEdges registers the edges to route under this key, and the routers built by
		/// CreateEdgeRouter get it as FT.
		/// </summary>
		public static readonly string VT = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";

		public static readonly object UR = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";

		/// <summary>
		/// Component id given to every node that no entry of subgraphComponents contains; PlaceAll
		/// treats those nodes as placed from the start.
		/// </summary>
		internal static readonly string SMALL_COMP_ADD_TAG = "remain";

		/// <summary>
		/// Component i gets the id made of this prefix and i, for example "component2" for i = 2.
		/// </summary>
		internal static readonly string SC_PREFIX = "component";

		/// <summary>
		/// Shared fallback returned by GetInsets when a group has no insets data.
		/// </summary>
		private static readonly MY ZeroInsets = new MY(0d, 0d, 0d, 0d);

		public override YCE AV
		{
			get { return fromScratchLayouter; }
			set { fromScratchLayouter = value; }
		}

		/// <summary>
		/// Time budget for the placer; PlaceComponents subtracts the time spent since startTime
		/// before each placement.
		/// </summary>
		public virtual long GA
		{
			get { return maximumDuration; }
			set { maximumDuration = value; }
		}

		public virtual bool UFE
		{
			get { return routeEdgesImmediately; }
			set { routeEdgesImmediately = value; }
		}

		public virtual bool YFE
		{
			get { return respectFixedNodes; }
			set { respectFixedNodes = value; }
		}

		public virtual bool OFE
		{
			get { return fixedGroupResizing; }
			set { fixedGroupResizing = value; }
		}

		public virtual OYC GFE
		{
			get { return (OYC) subgraphPlacement; }
			set { subgraphPlacement = (sbyte) value; }
		}

		/// <summary>
		/// Setting the node distance also sets the component distance, for example 10 gives max(15,
		/// 20) = 20 and 20 gives max(30, 20) = 30.
		/// </summary>
		public virtual int RI
		{
			get { return this.minimalNodeDistance; }
			set
			{
				this.minimalNodeDistance = value;
				minimalComponentDistance = System.Math.Max(value * DEFAULT_MINIMAL_COMPONENT_TO_NODES_DISTANCE_FACTOR, 20d);
			}
		}

		public virtual bool WFE
		{
			get { return optimizePositions; }
			set { optimizePositions = value; }
		}

		/// <summary>
		/// With no from-scratch layouter any graph is accepted; otherwise that layouter decides.
		/// </summary>
		public override bool RF(FZE graph)
		{
			return fromScratchLayouter == null || fromScratchLayouter.RF(graph);
		}

		public virtual YYC XFE
		{
			get { return (YYC) componentAssignment; }
			set { componentAssignment = (sbyte) value; }
		}

		public virtual bool BVE
		{
			get { return placeComponentsSeparately; }
			set { placeComponentsSeparately = value; }
		}

		/// <summary>
		/// A router set here counts as custom: RouteEdges hands every routing job to it and TVE
		/// leaves it unconfigured. A later CK assignment drops it again.
		/// </summary>
		public virtual YCE EVE
		{
			get { return edgeRouter; }
			set
			{
				edgeRouter = value;
				customEdgeRouter = true;
			}
		}

		/// <summary>
		/// Assigning a strategy drops any custom router and builds a new one, so whichever of CK
		/// and EVE is set last decides the routing.
		/// </summary>
		public virtual UYC CK
		{
			get { return (UYC) edgeRoutingStrategy; }
			set
			{
				edgeRoutingStrategy = (sbyte) value;
				customEdgeRouter = false;
				CreateEdgeRouter(edgeRoutingStrategy);
			}
		}

		public virtual GYC WK
		{
			get { return (GYC) layoutOrientation; }
			set { layoutOrientation = (sbyte) value; }
		}

		public virtual bool SVE
		{
			get { return allowMirroring; }
			set { allowMirroring = value; }
		}

		/// <summary>
		/// Layout orientations 0 to 3 are taken as given; 5 asks EJE.Q for an orientation using
		/// only edges that FixedEdgeFilter accepts, and keeps it if it is 0 to 3. Every other case
		/// clears hasOrientation and sets orientation to 0.
		/// </summary>
		private void DetermineOrientation(FZE graph)
		{
			switch (layoutOrientation)
			{
				case 0:
				case 1:
				case 2:
				case 3:
					hasOrientation = true;
					orientation = layoutOrientation;
					break;
				case 5:
				{
					OBE partialNodesData = graph.RE(DR);
					OBE partialEdgesData = graph.RE(HR);
					OBE filter = new FixedEdgeFilter(partialNodesData, partialEdgesData);
					sbyte detected = (sbyte) EJE.Q(graph, filter);
					switch (detected)
					{
						case 0:
						case 1:
						case 2:
						case 3:
							hasOrientation = true;
							orientation = detected;
							break;
						default:
							hasOrientation = false;
							orientation = 0;
							break;
					}
					break;
				}
				default:
					hasOrientation = false;
					orientation = 0;
					break;
			}
		}

		/// <summary>
		/// Does nothing for a null graph or one whose BS is 0 or less.
		/// </summary>
		public override void PF(FZE graph)
		{
			if (graph == null || graph.BS <= 0)
			{
				return;
			}
			// Without DR and HR data nothing is partial, so the graph goes to the from-scratch
			// layouter as a whole, or stays unchanged when there is none.
			if (graph.RE(DR) == null && graph.RE(HR) == null)
			{
				if (fromScratchLayouter != null)
				{
					fromScratchLayouter.PF(graph);
				}
				return;
			}

			startTime = MAC.T();
			// With a partition grid, each column copies W into BE and G into O, and each row
			// copies G into BE and W into O; GetCellBounds later works with BE and O.
			VCE partitionGrid = VCE.CE(graph);
			if (partitionGrid != null)
			{
				JU columns = partitionGrid.O.JE();
				while (columns.O)
				{
					LCE column = (LCE) columns.SE;
					column.BE = column.W;
					column.O = column.G;
					columns.G();
				}
				JU rows = partitionGrid.U.JE();
				while (rows.O)
				{
					ACE row = (ACE) rows.SE;
					row.BE = row.G;
					row.O = row.W;
					rows.G();
				}
			}

			// The reference position must be read before any node moves, since
			// RestoreReferencePosition shifts the result back onto it.
			RY referencePosition = CalculateReferencePosition(graph);
			DetermineOrientation(graph);
			// The stage wraps this layouter; its TK calls CVE, and its MW gets the orientation
			// found just above.
			AJE stage = new ComponentLayoutStage(this, this);
			stage.MW = (VME) orientation;
			stage.BD = QME.S;
			stage.PF(graph);
			RestoreReferencePosition(graph, referencePosition);
		}

		/// <summary>
		/// Strategies 0 and 4 build a DG and 1 a LOC, both with FT set to VT so they read the
		/// selection RouteEdges registers. Strategy 2 leaves edgeRouter null since
		/// RouteOctilinearEdges builds its router per call, 3 builds a DOE, and any other value
		/// keeps the current router.
		/// </summary>
		private void CreateEdgeRouter(sbyte strategy)
		{
			switch (strategy)
			{
				case 0:
				case 4:
				{
					DG router = new DG();
					router.FT = VT;
					edgeRouter = router;
					break;
				}
				case 1:
				{
					TOC.LOC router = new TOC.LOC();
					router.FT = VT;
					edgeRouter = router;
					break;
				}
				case 2:
					edgeRouter = null;
					break;
				case 3:
					edgeRouter = new DOE();
					break;
			}
		}

		/// <summary>
		/// placer.T gets 200 when keep-position placement (subgraphPlacement 3) is used and 500
		/// otherwise; the other settings are the same in both cases.
		/// </summary>
		private void ConfigurePlacer(bool shortTimeLimit)
		{
			placer.S(this.minimalNodeDistance);
			placer.K(optimizePositions);
			placer.L(true);
			placer.R(respectFixedNodes);
			placer.P(true);
			placer.L(int.MaxValue);
			if (shortTimeLimit)
			{
				placer.T(200);
				return;
			}
			placer.T(500);
		}

		/// <summary>
		/// The reference node is the first node in graph.IS() order that the DR data does not mark;
		/// if all are marked it falls back to graph.TS, and with neither the result is null so
		/// RestoreReferencePosition does nothing.
		/// </summary>
		private RY CalculateReferencePosition(FZE graph)
		{
			referenceNode = null;
			OBE partialNodesData = graph.RE(DR);
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (partialNodesData != null && partialNodesData.M(node))
				{
					nodes.G();
					continue;
				}
				referenceNode = node;
				break;
			}
			if (referenceNode == null && graph.TS != null)
			{
				referenceNode = graph.TS;
			}
			if (referenceNode == null)
			{
				return null;
			}
			return graph.WC(referenceNode);
		}

		/// <summary>
		/// Runs the whole partial layout: Prepare fills the shared fields, partial edges between
		/// fixed nodes are routed, each component is laid out alone, and PVE places the components
		/// and routes the remaining edges.
		/// </summary>
		public virtual void CVE(FZE graph)
		{
			Prepare(graph);
			// The partial nodes are hidden while the partial edges are routed, so the router only
			// sees fixed nodes; they are unhidden before the components are laid out.
			if (!partialEdges.G)
			{
				KDC hider = new KDC(graph);
				hider.J(partialNodes);
				LVE(graph, partialEdges);
				hider.Q();
			}
			LayoutComponents(graph);
			PVE(graph, subgraphComponents);
			grouping.W();
		}

		/// <summary>
		/// A layering is only used for oriented layouts where each partial node is its own
		/// component (mode 0).
		/// </summary>
		private void CreateLayering(FZE graph)
		{
			if (hasOrientation && componentAssignment == 0)
			{
				layering = new WEC(this.minimalNodeDistance);
				layering.S(graph, grouping);
				return;
			}
			layering = null;
		}

		/// <summary>
		/// CollectNodes must come before AssignComponents, which reads partialNodes and fixedNodes,
		/// and AssignComponents before CollectInterComponentEdges, which compares the componentIds
		/// it builds.
		/// </summary>
		private void Prepare(FZE graph)
		{
			grouping = new OIC(graph);
			CollectNodes(graph);
			CreateLayering(graph);
			AssignComponents(graph);
			CollectInterComponentEdges(graph);
			CollectPartialEdges(graph);
			// Each inter-component edge is passed to EJE.G, and any end without a port constraint
			// (RHE.EE or RHE.SE false) gets its point set to RY.L.
			YBE edges = interComponentEdges.DS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				EJE.G(graph, edge, false);
				if (!RHE.EE(graph, edge))
				{
					graph.HN(edge, RY.L);
				}
				if (!RHE.SE(graph, edge))
				{
					graph.UN(edge, RY.L);
				}
				edges.G();
			}
		}

		/// <summary>
		/// lastPosition is only set while it is null, so a value left from an earlier run is kept.
		/// </summary>
		private void CollectNodes(FZE graph)
		{
			partialNodes = new VSE();
			fixedNodes = new VSE();
			partialGroupNodes = TJC.L();
			OBE partialNodesData = graph.RE(DR);
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (partialNodesData != null && partialNodesData.M(node))
				{
					partialNodes.M(node);
					if (grouping.D(node))
					{
						partialGroupNodes.U(node, true);
					}
				}
				else
				{
					fixedNodes.M(node);
					if (lastPosition == null)
					{
						lastPosition = graph.EN(node);
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Only edges at partial nodes are examined; an edge between two fixed nodes has
		/// SMALL_COMP_ADD_TAG at both ends and could not qualify anyway.
		/// </summary>
		private void CollectInterComponentEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			interComponentEdges = new UBE();
			if (partialNodes != null && !partialNodes.G)
			{
				REE nodes = partialNodes.OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					YBE edges = node.ME();
					while (edges.O)
					{
						ABE edge = edges.PE;
						// This != compares string references; it works because every node of one
						// component holds the same instance from ids, and all other nodes hold the
						// single SMALL_COMP_ADD_TAG instance.
						if (componentIds.Q(edge.O) != componentIds.Q(edge.G))
						{
							interComponentEdges.M(edge);
						}
						edges.G();
					}
					nodes.G();
				}
			}
		}

		/// <summary>
		/// An edge counts here only if HR marks it and, when DR data exists, neither end is
		/// DR-marked.
		/// </summary>
		private void CollectPartialEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			partialEdges = new UBE();
			OBE partialEdgesData = graph.RE(HR);
			if (partialEdgesData != null)
			{
				OBE partialNodesData = graph.RE(DR);
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (partialEdgesData.M(edge)
					    && (partialNodesData == null || !partialNodesData.M(edge.O) && !partialNodesData.M(edge.G)))
					{
						partialEdges.M(edge);
					}
					edges.G();
				}
			}
		}

		/// <summary>
		/// Builds the components from the partial nodes in the way componentAssignment selects,
		/// gives every node a component id, and records per component its fixed neighbours and its
		/// external and internal edges before OrderComponents sorts the components.
		/// </summary>
		private void AssignComponents(FZE graph)
		{
			// Mode 0: one component per partial node.
			if (componentAssignment == 0)
			{
				VSE[] singleNodeComponents = new VSE[partialNodes.Count];
				int index = 0;
				REE nodes = partialNodes.OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					singleNodeComponents[index] = new VSE();
					singleNodeComponents[index].M(node);
					index++;
					nodes.G();
				}
				subgraphComponents = singleNodeComponents;
			}
			else if (componentAssignment == 1)
			{
				// Mode 1: group edges, edges between different partition cells and all fixed nodes
				// are hidden, so PEE.S only sees partial nodes and the edges left between them.
				KDC hider = new KDC(graph);
				HideGroupEdges(graph, hider);
				HideInterCellEdges(graph, hider);
				hider.J(fixedNodes);
				subgraphComponents = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph) graph);
				hider.Q();
			}
			else if (componentAssignment == 2)
			{
				// Mode 2: partial nodes are split by the layer values CreateLayeredComponents
				// computes, one component per distinct value.
				KDC hider = new KDC(graph);
				HideGroupEdges(graph, hider);
				HideInterCellEdges(graph, hider);
				subgraphComponents = CreateLayeredComponents(graph, partialNodes);
				hider.Q();
			}
			else
			{
				// Other modes: fixed nodes are hidden, and nodes that share a ComponentKey are
				// linked by temporary helper edges before PEE.S runs; the helper edges are removed
				// afterwards.
				KDC hider = new KDC(graph);
				hider.J(fixedNodes);
				hider.F();
				OBE assignment = graph.RE(UR);
				UBE helperEdges = new UBE();
				VAC representatives = new VAC();
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					if (!grouping.D(node))
					{
						// Two nodes share a key when they have the same parent and equal UR
						// values, so without UR data all non-group partial nodes under one parent
						// share a key.
						object componentId = assignment != null ? assignment.Q(node) : null;
						ComponentKey key = new ComponentKey(this, grouping.I(node), componentId);
						if (!representatives.Q(key))
						{
							representatives.D(key, node);
						}
						else
						{
							ABE helperEdge = graph.ZE((KSE) representatives.M(key), node);
							helperEdges.M(helperEdge);
						}
					}
					nodes.G();
				}
				subgraphComponents = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph) graph);
				YBE edges = helperEdges.DS();
				while (edges.O)
				{
					graph.ME(edges.PE);
					edges.G();
				}
				hider.Q();
			}

			// Every node first gets SMALL_COMP_ADD_TAG; the loop below overwrites that for the
			// nodes of each component.
			componentIds = TJC.L();
			REE allNodes = graph.IS();
			while (allNodes.O)
			{
				componentIds.H(allNodes.RE, SMALL_COMP_ADD_TAG);
				allNodes.G();
			}

			int count = subgraphComponents.Length;
			string[] ids = new string[count];
			componentOfNode = new VAC();
			componentsInGroup = TJC.L();
			for (int i = 0; i < count; i++)
			{
				ids[i] = SC_PREFIX + System.Convert.ToString(i);
				VSE component = subgraphComponents[i];
				REE componentNodes = component.OS();
				while (componentNodes.O)
				{
					KSE node = componentNodes.RE;
					componentIds.H(node, ids[i]);
					componentOfNode.D(node, component);
					componentNodes.G();
				}
				// Components are filed under the parent of their first node only; top-level
				// components with a null parent are not recorded in componentsInGroup.
				KSE parent = grouping.I(component.GS());
				if (parent != null)
				{
					MBE groupComponents = (MBE) componentsInGroup.Q(parent);
					if (groupComponents == null)
					{
						groupComponents = new MBE();
						groupComponents.M(component);
						componentsInGroup.H(parent, groupComponents);
					}
					else
					{
						groupComponents.M(component);
					}
				}
			}

			// Each edge at a component node is sorted by the id of its other end: other end with
			// SMALL_COMP_ADD_TAG adds a fixed neighbour, same id makes an internal edge, and any
			// other id makes an external edge.
			fixedNeighborsById = new VAC();
			fixedNeighborEdgesById = new VAC();
			externalEdges = new VAC();
			internalEdges = new VAC();
			for (int i = 0; i < count; i++)
			{
				VSE component = subgraphComponents[i];
				string id = (string) componentIds.Q(component.GS());
				VSE fixedNeighbors = new VSE();
				UBE fixedNeighborEdges = new UBE();
				UBE outerEdges = new UBE();
				UBE innerEdges = new UBE();
				REE componentNodes = component.OS();
				while (componentNodes.O)
				{
					KSE node = componentNodes.RE;
					YBE edges = node.ME();
					while (edges.O)
					{
						ABE edge = edges.PE;
						KSE opposite = edge.W(node);
						string oppositeId = (string) componentIds.Q(opposite);
						if (oppositeId.Equals(SMALL_COMP_ADD_TAG))
						{
							fixedNeighbors.M(opposite);
							fixedNeighborEdges.M(edge);
						}
						if (oppositeId.Equals(id))
						{
							// An internal edge is met once from each end, so only the visit from
							// its source end (edge.O) stores it.
							if (edge.O == node)
							{
								innerEdges.M(edge);
							}
						}
						else
						{
							outerEdges.M(edge);
						}
						edges.G();
					}
					componentNodes.G();
				}
				fixedNeighborEdgesById.D(id, fixedNeighborEdges);
				fixedNeighborsById.D(id, fixedNeighbors);
				externalEdges.D(component, outerEdges);
				internalEdges.D(component, innerEdges);
			}
			OrderComponents(graph);
		}

		/// <summary>
		/// Runs the from-scratch layouter on each component in isolation and moves the result back
		/// so that its box centre sits where the component's nodes used to be on average.
		/// </summary>
		private void LayoutComponents(FZE graph)
		{
			if (AV != null && subgraphComponents != null)
			{
				// The from-scratch layouter's distance settings are aligned with this layouter's
				// distances for each of the three types it may be.
				if (fromScratchLayouter is OPE)
				{
					((OPE) fromScratchLayouter).JM = System.Math.Max((double) this.minimalNodeDistance, minimalComponentDistance);
					((OPE) fromScratchLayouter).HM = this.minimalNodeDistance;
				}
				if (fromScratchLayouter is LMC)
				{
					((LMC) fromScratchLayouter).RI = this.minimalNodeDistance;
				}
				if (fromScratchLayouter is LUE)
				{
					((LUE) fromScratchLayouter).OF = this.minimalNodeDistance;
				}
				int count = subgraphComponents.Length;
				KDC hider = new KDC(graph);
				QX timer = QX.EE(graph);
				for (int i = 0; i < count; i++)
				{
					timer.O();
					VSE component = subgraphComponents[i];
					RY oldCenter = CalculateAverageCenter(graph, component);
					hider.K();
					hider.M(component, true);
					NVE(graph);
					JY box = GetBoundingBox(graph, component);
					RY newCenter = new RY(box.O + box.W / 2d, box.G + box.BE / 2d);
					// Example: old average centre (100, 50) and new box at (0, 0) with size 40 ×
					// 20 give a new centre (20, 10) and a shift of (80, 40).
					EJE.NE(graph, component.OS(), oldCenter.S - newCenter.S, oldCenter.P - newCenter.P);
					hider.Q();
				}
			}
		}

		/// <summary>
		/// Hook for the per-component layout; the default wraps the from-scratch layouter in an RZE
		/// and runs it.
		/// </summary>
		protected virtual void NVE(FZE graph)
		{
			new RZE(fromScratchLayouter).PF(graph);
		}

		/// <summary>
		/// Plain average of node centres; an empty component would give NaN from the division by
		/// Count.
		/// </summary>
		private RY CalculateAverageCenter(FZE graph, VSE component)
		{
			double x = 0d;
			double y = 0d;
			REE nodes = component.OS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				x += graph.YC(node);
				y += graph.OC(node);
				nodes.G();
			}
			return new RY(x / component.Count, y / component.Count);
		}

		/// <summary>
		/// subgraphPlacement 2 places all components freely and may retry after mirroring, 3 places
		/// them while keeping their current positions, and other values skip placement but still
		/// route edges.
		/// </summary>
		protected virtual void PVE(FZE graph, VSE[] components)
		{
			candidatePositions = new VAC();
			ConfigurePlacer(subgraphPlacement == 3);
			if (subgraphPlacement == 2)
			{
				PlaceAll(graph, components, false);
				UpdatePartialGroupBounds(graph);
				// Mirroring and re-placing only happen while QX.O is false and mirroring is
				// allowed; both passes also refit the partial group bounds.
				if (!QX.O((zaldaNia.jalsaTro.Algorithms.Graph) graph) && allowMirroring)
				{
					OptimizeMirroring(graph);
					PlaceAll(graph, components, false);
					UpdatePartialGroupBounds(graph);
				}
			}
			else if (subgraphPlacement == 3)
			{
				PlaceAll(graph, components, true);
			}

			// Edges at partial group nodes are always routed here.
			UBE edgesToRoute = new UBE();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (partialGroupNodes.M(node))
				{
					edgesToRoute.D((JU) node.ME());
				}
				nodes.G();
			}
			// When routeEdgesImmediately is set, PlaceComponents has already routed the
			// inter-component edges of each component, so only the group edges remain.
			if (routeEdgesImmediately)
			{
				DTE(graph, edgesToRoute);
				return;
			}
			edgesToRoute.D((DES) interComponentEdges);
			DTE(graph, edgesToRoute);
		}

		/// <summary>
		/// The packed width and height are scaled by 1.5, raised to the content bounds, padded with
		/// insets and raised to the minimum size. Example: 100 × 40 becomes 150 × 60, content 170 ×
		/// 50 raises it to 170 × 60, and insets of 10 on each side give 190 × 80.
		/// </summary>
		private LY CalculateGroupSize(KSE group, AY contentBounds, double width, double height, FZE graph)
		{
			double resultWidth = width * 1.5;
			double resultHeight = height * 1.5;
			if (contentBounds != null)
			{
				resultWidth = System.Math.Max(resultWidth, ((LY) contentBounds).S);
				resultHeight = System.Math.Max(resultHeight, ((LY) contentBounds).P);
			}
			MY insets = GetInsets(group, graph);
			resultWidth += insets.P + insets.T;
			resultHeight += insets.S + insets.L;
			OBE minimumSizes = graph.RE(GIC.R);
			if (minimumSizes != null)
			{
				LY minimumSize = (LY) minimumSizes.Q(group);
				if (minimumSize != null)
				{
					resultWidth = System.Math.Max(resultWidth, minimumSize.S);
					resultHeight = System.Math.Max(resultHeight, minimumSize.P);
				}
			}
			return new LY(resultWidth, resultHeight);
		}

		/// <summary>
		/// Returns null for a null or empty list; otherwise the smallest box covering all boxes,
		/// for example (0,0,10,10) and (20,5,10,10) give (0,0,30,15).
		/// </summary>
		private AY CalculateUnion(MBE boxes)
		{
			if (boxes == null || boxes.G)
			{
				return null;
			}
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			JU iterator = boxes.JE();
			while (iterator.O)
			{
				AY box = (AY) iterator.SE;
				minX = System.Math.Min(minX, box.KS);
				maxX = System.Math.Max(maxX, box.KS + box.HE);
				minY = System.Math.Min(minY, box.FS);
				maxY = System.Math.Max(maxY, box.FS + box.UE);
				iterator.G();
			}
			return new AY(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// A null side counts as no limit, so the other box is returned unchanged; boxes that do
		/// not overlap give a negative width or height.
		/// </summary>
		private static AY Intersect(AY first, AY second)
		{
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = System.Math.Max(first.KS, second.KS);
			double minY = System.Math.Max(first.FS, second.FS);
			double maxX = System.Math.Min(first.KS + first.HE, second.KS + second.HE);
			double maxY = System.Math.Min(first.FS + first.UE, second.FS + second.UE);
			return new AY(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Refits every partial group to its children, walking the node list from
		/// grouping.M(grouping.Z) after WE().
		/// </summary>
		private void UpdatePartialGroupBounds(FZE graph)
		{
			VSE nodes = grouping.M(grouping.Z);
			nodes.WE();
			REE iterator = nodes.OS();
			while (iterator.O)
			{
				KSE node = iterator.RE;
				if (partialGroupNodes.M(node))
				{
					UpdateGroupBounds(node, graph);
				}
				iterator.G();
			}
		}

		/// <summary>
		/// A group without children keeps its bounds. Otherwise the union of the children's boxes
		/// is padded with insets and widened symmetrically to the minimum size.
		/// </summary>
		private void UpdateGroupBounds(KSE group, FZE graph)
		{
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			VSE children = grouping.Q(group);
			if (children.Count > 0)
			{
				REE iterator = children.OS();
				while (iterator.O)
				{
					AY bounds = graph.PN(iterator.RE);
					minX = System.Math.Min(minX, bounds.KS);
					maxX = System.Math.Max(maxX, bounds.KS + bounds.HE);
					minY = System.Math.Min(minY, bounds.FS);
					maxY = System.Math.Max(maxY, bounds.FS + bounds.UE);
					iterator.G();
				}
				OBE insetsData = graph.RE(GIC.T);
				if (insetsData != null)
				{
					MY insets = MAC.S(insetsData.Q(group));
					if (insets != null)
					{
						minX -= insets.P;
						maxX += insets.T;
						minY -= insets.S;
						maxY += insets.L;
					}
				}
				OBE minimumSizes = graph.RE(GIC.R);
				if (minimumSizes != null)
				{
					LY minimumSize = (LY) minimumSizes.Q(group);
					if (minimumSize != null)
					{
						// Example: children span 80 wide with a minimum width of 100, so
						// missingWidth is 20 and each side grows by 10.
						double missingWidth = minimumSize.S - maxX + minX;
						double missingHeight = minimumSize.P - maxY + minY;
						if (missingWidth > 0d)
						{
							minX -= missingWidth * 0.5;
							maxX += missingWidth * 0.5;
						}
						if (missingHeight > 0d)
						{
							minY -= missingHeight * 0.5;
							maxY += missingHeight * 0.5;
						}
					}
				}
				graph.TN(group, maxX - minX, maxY - minY);
				graph.RN(group, minX, minY);
			}
		}

		/// <summary>
		/// Grows a fixed group so it covers its placed children and its fixed child groups plus
		/// insets, never shrinking it, and returns whether its bounds changed.
		/// </summary>
		private bool EnlargeFixedGroup(KSE group, FZE graph, IEE placed)
		{
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			REE children = grouping.Q(group).OS();
			while (children.O)
			{
				KSE child = children.RE;
				if (placed.M(child) || grouping.D(child) && !partialGroupNodes.M(child))
				{
					AY bounds = graph.PN(children.RE);
					minX = System.Math.Min(minX, bounds.KS);
					maxX = System.Math.Max(maxX, bounds.KS + bounds.HE);
					minY = System.Math.Min(minY, bounds.FS);
					maxY = System.Math.Max(maxY, bounds.FS + bounds.UE);
				}
				children.G();
			}
			OBE insetsData = graph.RE(GIC.T);
			if (insetsData != null)
			{
				MY insets = MAC.S(insetsData.Q(group));
				if (insets != null)
				{
					minX -= insets.P;
					maxX += insets.T;
					minY -= insets.S;
					maxY += insets.L;
				}
			}
			// Merging with the old bounds makes the group only grow; when no child qualifies, the
			// extreme start values lose against the old bounds and the result is false.
			AY oldBounds = graph.PN(group);
			minX = System.Math.Min(minX, oldBounds.S);
			minY = System.Math.Min(minY, oldBounds.P);
			maxX = System.Math.Max(maxX, oldBounds.S + ((LY) oldBounds).S);
			maxY = System.Math.Max(maxY, oldBounds.P + ((LY) oldBounds).P);
			graph.TN(group, maxX - minX, maxY - minY);
			graph.RN(group, minX, minY);
			return !graph.PN(group).Equals(oldBounds);
		}

		private MY GetInsets(KSE group, zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			OBE insetsData = graph.RE(GIC.T);
			if (insetsData != null)
			{
				MY insets = MAC.S(insetsData.Q(group));
				if (insets != null)
				{
					return insets;
				}
			}
			return ZeroInsets;
		}

		/// <summary>
		/// The allowed area starts as the parent's interior (bounds minus insets) and is narrowed
		/// by the content area, the partition cell and, for directed placement, the layer bounds;
		/// obstacles are added for fixed groups and for sibling groups already placed or fixed.
		/// </summary>
		private XEC CreatePlacementArea(VSE component, FZE graph, IEE placed, AY contentArea, bool useLayering)
		{
			XEC area = new XEC();
			KSE first = component.GS();
			KSE parent = grouping.I(first);
			if (parent != null)
			{
				AY parentBounds = graph.PN(parent);
				MY insets = GetInsets(parent, graph);
				area.bnn = new AY(parentBounds.S + insets.P, parentBounds.P + insets.S,
					((LY) parentBounds).S - insets.P - insets.T, ((LY) parentBounds).P - insets.S - insets.L);
				// bnp is set for a fixed parent when fixedGroupResizing is on, or whenever
				// placer.I() is true; it switches on the fixed-group obstacles below.
				area.bnp = !partialGroupNodes.M(parent) && fixedGroupResizing || placer.I();
			}
			if (contentArea != null)
			{
				area.bnn = Intersect(area.bnn, contentArea);
			}
			if (area.bnp)
			{
				AY firstBounds = graph.PN(first);
				REE groups = fixedGroupNodes.OS();
				while (groups.O)
				{
					KSE group = groups.RE;
					AY groupBounds = graph.PN(group);
					if (group != parent && !groupBounds.TE(firstBounds) && !firstBounds.TE(groupBounds))
					{
						// Obstacles are inflated by the node distance on every side, so a group at
						// (10, 10) sized 50 × 30 with distance 15 becomes (-5, -5) sized 80 × 60.
						AY obstacle = new AY(groupBounds.S - this.minimalNodeDistance, groupBounds.P - this.minimalNodeDistance,
							groupBounds.HE + 2 * this.minimalNodeDistance, groupBounds.UE + 2 * this.minimalNodeDistance);
						area.bno.M(obstacle);
					}
					groups.G();
				}
			}
			// Sibling groups that are fixed, or partial and already placed, become obstacles;
			// partial groups not yet placed are left out.
			REE siblings = grouping.Q(parent).OS();
			while (siblings.O)
			{
				KSE sibling = siblings.RE;
				if (grouping.D(sibling))
				{
					if (placed.M(sibling) || !partialGroupNodes.M(sibling))
					{
						AY siblingBounds = graph.PN(sibling);
						AY obstacle = new AY(siblingBounds.S - this.minimalNodeDistance, siblingBounds.P - this.minimalNodeDistance,
							siblingBounds.HE + 2 * this.minimalNodeDistance, siblingBounds.UE + 2 * this.minimalNodeDistance);
						area.bno.M(obstacle);
					}
				}
				siblings.G();
			}
			AY cellBounds = GetCellBounds(graph, first);
			if (cellBounds != null)
			{
				area.bnn = Intersect(area.bnn, cellBounds);
			}
			// Layer bounds are only applied when the intersection keeps a positive width and
			// height, so a layer band outside the area cannot empty it.
			if (useLayering && layering != null)
			{
				AY layerBounds = layering.S(first, graph, placed);
				if (layerBounds != null)
				{
					AY restricted = Intersect(area.bnn, layerBounds);
					if (((LY) restricted).S > 0d && ((LY) restricted).P > 0d)
					{
						area.bnn = restricted;
					}
				}
			}
			return area;
		}

		/// <summary>
		/// Walks up past partial groups to the first fixed ancestor and returns its size; without
		/// one the result is 0 × 0.
		/// </summary>
		private LY GetEnclosingFixedGroupBounds(FZE graph, KSE node)
		{
			KSE parent = grouping.I(node);
			while (parent != null && partialGroupNodes.M(parent))
			{
				parent = grouping.I(parent);
			}
			if (parent == null)
			{
				return new LY(0d, 0d);
			}
			return graph.PN(parent);
		}

		/// <summary>
		/// For orientations 2 and 3 the column's position is BE minus O rather than BE.
		/// </summary>
		private double GetColumnPosition(LCE column)
		{
			if (orientation == 2 || orientation == 3)
			{
				return column.BE - column.O;
			}
			return column.BE;
		}

		/// <summary>
		/// For orientations 1 and 2 the row's position is BE minus O rather than BE.
		/// </summary>
		private double GetRowPosition(ACE row)
		{
			if (orientation == 2 || orientation == 1)
			{
				return row.BE - row.O;
			}
			return row.BE;
		}

		/// <summary>
		/// Returns null when the node has no cell; otherwise the union over all cell entries of the
		/// column and row ranges, each trimmed by H at the start and U at the end.
		/// </summary>
		private AY GetCellBounds(FZE graph, KSE node)
		{
			OBE cells = graph.RE(VCE.P);
			if (cells == null || cells.Q(node) == null)
			{
				return null;
			}
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			RCE cell = (RCE) cells.Q(node);
			HG entries = cell.L.HE();
			while (entries.I)
			{
				RCE.TCE entry = (RCE.TCE) entries.Z();
				LCE column = entry.T;
				minX = System.Math.Min(minX, GetColumnPosition(column) + column.H);
				maxX = System.Math.Max(maxX, GetColumnPosition(column) + column.O - column.U);
				ACE row = entry.L;
				minY = System.Math.Min(minY, GetRowPosition(row) + row.H);
				maxY = System.Math.Max(maxY, GetRowPosition(row) + row.O - row.U);
			}
			// For orientations 1 and 3 the x and y values are swapped in the result.
			if (orientation == 1 || orientation == 3)
			{
				return new AY(minY, minX, maxY - minY, maxX - minX);
			}
			return new AY(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Packs the group's placed children and the components filed under it greedily, storing
		/// the content union in groupContentBounds and the resulting size in groupSizes; it returns
		/// true only when an earlier size existed and the new one differs.
		/// </summary>
		private bool UpdatePartialGroupSize(FZE graph, KSE group, bool keepSize, IEE placed)
		{
			// Gap between packed items, 20 for a node distance of 15.
			double spacing = 5 + this.minimalNodeDistance;
			MBE boxes = new MBE();
			LY parentSize = GetEnclosingFixedGroupBounds(graph, group);
			LY cellSize = GetCellBounds(graph, group);
			LY available;
			if (cellSize == null)
			{
				available = parentSize;
			}
			else
			{
				available = new LY(System.Math.Min(parentSize.S, cellSize.S), System.Math.Min(parentSize.P, cellSize.P));
			}

			double width = 0d;
			double height = 0d;
			REE children = grouping.Q(group).OS();
			while (children.O)
			{
				KSE child = children.RE;
				if (placed.M(child))
				{
					boxes.M(graph.PN(child));
					// Each item goes beside the row when the space left in height would not exceed
					// the space left in width, else below it. Example: available 300 × 100 and a
					// 50 × 40 child give 60 against 250, so it goes beside: height 40, width 70.
					if (!(available.UE - (height + graph.CN(child)) > available.HE - (width + graph.SN(child))))
					{
						height = System.Math.Max(height, graph.CN(child));
						width += graph.SN(child) + spacing;
					}
					else
					{
						height += graph.CN(child) + spacing;
						width = System.Math.Max(width, graph.SN(child));
					}
				}
				children.G();
			}

			MBE groupComponents = (MBE) componentsInGroup.Q(group);
			if (groupComponents != null)
			{
				JU iterator = groupComponents.JE();
				while (iterator.O)
				{
					VSE component = (VSE) iterator.SE;
					KSE first = component.GS();
					// Components led by a partial group use the group's computed size and its
					// content box padded with insets; other components use their bounding box.
					if (grouping.D(first))
					{
						LY size = (LY) groupSizes.Q(first);
						if (!(available.UE - (height + size.UE) > available.HE - (width + size.HE)))
						{
							height = System.Math.Max(height, size.UE);
							width += size.HE + spacing;
						}
						else
						{
							height += size.UE + spacing;
							width = System.Math.Max(width, size.HE);
						}
						AY content = (AY) groupContentBounds.Q(first);
						if (content != null)
						{
							MY insets = GetInsets(first, graph);
							boxes.M(new AY(content.S - insets.P, content.P - insets.S,
								((LY) content).S + insets.P + insets.T, ((LY) content).P + insets.S + insets.L));
						}
					}
					else
					{
						JY box = GetBoundingBox(graph, component);
						if (!(available.UE - (height + box.BE) > available.HE - (width + box.W)))
						{
							height = System.Math.Max(height, box.BE);
							width += box.W + spacing;
						}
						else
						{
							height += box.BE + spacing;
							width = System.Math.Max(width, box.W);
						}
					}
					iterator.G();
				}
			}

			AY contentBounds = CalculateUnion(boxes);
			groupContentBounds.H(group, contentBounds);
			// When sizes are kept, or the group has no children, its current bounds are stored as
			// size and no change is reported.
			if (keepSize)
			{
				groupSizes.H(group, graph.PN(group));
				return false;
			}
			if (grouping.Q(group).Count <= 0)
			{
				groupSizes.H(group, graph.PN(group));
				return false;
			}
			LY oldSize = (LY) groupSizes.Q(group);
			LY newSize = CalculateGroupSize(group, contentBounds, width, height, graph);
			groupSizes.H(group, newSize);
			if (oldSize == null)
			{
				return false;
			}
			return !oldSize.Equals(newSize);
		}

		/// <summary>
		/// Both maps are rebuilt on every call, so sizes from an earlier PlaceAll are not reused.
		/// </summary>
		private void UpdatePartialGroupSizes(FZE graph, bool keepSize, IEE placed)
		{
			groupSizes = TJC.L();
			groupContentBounds = TJC.L();
			VSE nodes = grouping.M(grouping.Z);
			nodes.WE();
			REE iterator = nodes.OS();
			while (iterator.O)
			{
				KSE node = iterator.RE;
				if (partialGroupNodes.M(node))
				{
					UpdatePartialGroupSize(graph, node, keepSize, placed);
				}
				iterator.G();
			}
		}

		/// <summary>
		/// Fixed nodes count as placed from the start, and every node that gets placed is added to
		/// the same map, which the PlacedNonGroupNodeFilter reads.
		/// </summary>
		private void PlaceAll(FZE graph, VSE[] components, bool keepPositions)
		{
			IEE placed = TJC.L();
			IEE placedOrGrouped = TJC.L();
			REE nodes = fixedNodes.OS();
			while (nodes.O)
			{
				placed.U(nodes.RE, true);
				placedOrGrouped.U(nodes.RE, true);
				nodes.G();
			}
			OBE nodeFilter = new PlacedNonGroupNodeFilter(this, placed);
			XBE fixedEdges = TJC.R();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// An edge counts as fixed when both ends share an id, which covers edges inside a
				// component and edges between two fixed nodes; edges into a component start out
				// not fixed.
				fixedEdges.U(edge, componentIds.Q(edge.O) == componentIds.Q(edge.G));
				edges.G();
			}
			UpdatePartialGroupSizes(graph, keepPositions, placedOrGrouped);
			PlaceComponents(graph, components, fixedNodes, keepPositions, placed, placedOrGrouped, fixedEdges, nodeFilter);
			// Separate re-placement needs a known orientation, placeComponentsSeparately and QX.O
			// being false.
			if (!QX.O((zaldaNia.jalsaTro.Algorithms.Graph) graph) && hasOrientation && placeComponentsSeparately)
			{
				ReplaceComponentsSeparately(graph, keepPositions, placed, placedOrGrouped, fixedEdges, nodeFilter);
			}
		}

		/// <summary>
		/// True only if every directed edge touching the component has its target's OC value above
		/// its source's; without JR data every edge counts as directed.
		/// </summary>
		private static bool IsDownward(VSE component, FZE graph)
		{
			OBE directedEdges = graph.RE(JR);
			REE nodes = component.OS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				YBE edges = node.ME();
				while (edges.O)
				{
					ABE edge = edges.PE;
					bool directed = directedEdges == null || directedEdges.M(edge);
					if (directed && graph.OC(edge.G) <= graph.OC(edge.O))
					{
						return false;
					}
					edges.G();
				}
				nodes.G();
			}
			return true;
		}

		/// <summary>
		/// Re-places each component that IsDownward rejects, one at a time, with every other node
		/// as obstacle.
		/// </summary>
		private void ReplaceComponentsSeparately(FZE graph, bool keepPositions, IEE placed, IEE placedOrGrouped, XBE fixedEdges, OBE nodeFilter)
		{
			// Every node starts as an obstacle; the handles in nodeCells let a component's nodes
			// be taken out and put back.
			VSE obstacleNodes = new VSE();
			IEE nodeCells = TJC.L();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				QEE cell = obstacleNodes.I(node);
				nodeCells.H(node, cell);
				nodes.G();
			}
			for (int i = 0; i < subgraphComponents.Length; i++)
			{
				VSE component = subgraphComponents[i];
				if (IsDownward(component, graph))
				{
					continue;
				}
				REE componentNodes = component.OS();
				while (componentNodes.O)
				{
					KSE node = componentNodes.RE;
					QEE cell = (QEE) nodeCells.Q(node);
					// The component's own nodes stop being obstacles and count as unplaced, and
					// its external edges count as not fixed, before it is placed again.
					obstacleNodes.ME(cell);
					placed.U(node, false);
					componentNodes.G();
				}
				UBE outerEdges = (UBE) externalEdges.M(component);
				if (outerEdges != null)
				{
					YBE edges = outerEdges.DS();
					while (edges.O)
					{
						fixedEdges.U(edges.PE, false);
						edges.G();
					}
				}
				VSE[] single = new VSE[1];
				single[0] = component;
				PlaceComponents(graph, single, obstacleNodes, keepPositions, placed, placedOrGrouped, fixedEdges, nodeFilter);
				// The re-added nodes get new handles, stored so a later removal uses the current
				// ones.
				REE placedNodes = component.OS();
				while (placedNodes.O)
				{
					KSE node = placedNodes.RE;
					QEE cell = obstacleNodes.I(node);
					nodeCells.H(node, cell);
					placedNodes.G();
				}
			}
		}

		/// <summary>
		/// Places the components in the given order. A partial group is resized and moved as a
		/// whole, any other component is shifted as a block; then the placer adjusts it and it is
		/// marked as placed.
		/// </summary>
		private void PlaceComponents(FZE graph, VSE[] components, VSE obstacleNodes, bool keepPositions, IEE placed, IEE placedOrGrouped, XBE fixedEdges, OBE nodeFilter)
		{
			// With several components, placed ones are appended as obstacles, so the caller's set
			// is copied; a single component uses the given set directly and adds nothing to it.
			VSE obstacles = components.Length > 1 ? new VSE(obstacleNodes) : obstacleNodes;
			QX timer = QX.EE(graph);
			for (int i = 0; i < components.Length; i++)
			{
				timer.O();
				VSE component = components[i];
				if (component != null && component.Count > 0)
				{
					string id = (string) componentIds.Q(component.GS());
					bool directed = hasOrientation && HasDirectedExternalEdges(component, graph);
					if (partialGroupNodes.M(component.GS()))
					{
						KSE group = component.GS();
						VSE fixedNeighbors = (VSE) fixedNeighborsById.M(id);
						// Ends of the group's edges from grouping.U and grouping.O that are
						// already placed join the fixed neighbours; these are averaged in
						// CalculatePosition.
						YBE inEdges = grouping.U(group).DS();
						while (inEdges.O)
						{
							ABE edge = inEdges.PE;
							if (placed.M(edge.O))
							{
								fixedNeighbors.M(edge.O);
							}
							inEdges.G();
						}
						YBE outEdges = grouping.O(group).DS();
						while (outEdges.O)
						{
							ABE edge = outEdges.PE;
							if (placed.M(edge.G))
							{
								fixedNeighbors.M(edge.G);
							}
							outEdges.G();
						}
						LY size = (LY) groupSizes.Q(group);
						graph.TN(group, size);
						AY contentArea = null;
						AY content = (AY) groupContentBounds.Q(group);
						if (content != null)
						{
							// The allowed area grows around the content box by the size difference
							// on every side. Example: size 200 × 100 and content at (10, 20) sized
							// 150 × 80 give dx 50, dy 20 and the area (-40, 0) sized 250 × 120.
							double dx = size.S - ((LY) content).S;
							double dy = size.P - ((LY) content).P;
							contentArea = new AY(content.S - dx, content.P - dy, ((LY) content).S + 2d * dx, ((LY) content).P + 2d * dy);
						}
						XEC area = CreatePlacementArea(component, graph, placed, contentArea, directed);
						RY position = CalculatePosition(graph, obstacles, placed, component, area, !keepPositions, groupSizes, directed);
						graph.LN(group, position);
						placer.K(false);
						// With a set budget, the placer gets maximumDuration minus the time spent
						// since startTime; the default passes int.MaxValue on.
						placer.S(maximumDuration == 2147483647L ? 2147483647L : maximumDuration - MAC.T() + startTime);
						// The filter hides the group's own content from the placer's view of
						// placed nodes.
						OBE filter = new EOC(this, group, nodeFilter);
						placer.S(graph, filter, (OBE) fixedEdges, component, area, (QAC) candidatePositions.M(component), directed);
						placed.U(group, true);
					}
					else
					{
						XEC area = CreatePlacementArea(component, graph, placed, null, directed);
						RY position = CalculatePosition(graph, obstacles, placed, component, area, !keepPositions, groupSizes, directed);
						JY box = GetBoundingBox(graph, component);
						// The component's box is moved so that its LE and TE land on the computed
						// position.
						double dx = -(box.LE - position.S);
						double dy = -(box.TE - position.P);
						EJE.NE(graph, component.OS(), dx, dy);
						placer.K(WFE);
						placer.S(maximumDuration == 2147483647L ? 2147483647L : maximumDuration - MAC.T() + startTime);
						placer.S(graph, nodeFilter, (OBE) fixedEdges, component, area, (QAC) candidatePositions.M(component), directed);
						REE componentNodes = component.OS();
						while (componentNodes.O)
						{
							placed.U(componentNodes.RE, true);
							componentNodes.G();
						}
						if (components.Length > 1)
						{
							obstacles.D((DES) component);
						}
					}

					KSE parent = grouping.I(component.GS());
					// After each placement the parent is refit and changes climb to the ancestors,
					// stopping at the first level whose bounds stay the same.
					if (fixedGroupResizing || placer.I())
					{
						if (parent != null)
						{
							bool changed;
							if (partialGroupNodes.M(parent))
							{
								changed = UpdatePartialGroupSize(graph, parent, keepPositions, placedOrGrouped);
							}
							else
							{
								changed = EnlargeFixedGroup(parent, graph, placed);
							}
							KSE ancestor = grouping.I(parent);
							while (changed && ancestor != null)
							{
								if (partialGroupNodes.M(ancestor))
								{
									changed = UpdatePartialGroupSize(graph, ancestor, keepPositions, placedOrGrouped);
								}
								else
								{
									changed = EnlargeFixedGroup(ancestor, graph, placed);
								}
								ancestor = grouping.I(ancestor);
							}
						}
					}

					// Immediate routing hides every unplaced node, routes the edges leaving this
					// component and marks them as fixed for later placements.
					if (routeEdgesImmediately)
					{
						KDC hider = new KDC(graph);
						REE allNodes = graph.IS();
						while (allNodes.O)
						{
							KSE node = allNodes.RE;
							if (!placed.M(node))
							{
								hider.J(node);
							}
							allNodes.G();
						}
						UBE edgesToRoute = new UBE();
						REE componentNodes = component.OS();
						while (componentNodes.O)
						{
							KSE node = componentNodes.RE;
							YBE edges = node.ME();
							while (edges.O)
							{
								ABE edge = edges.PE;
								if (componentIds.Q(edge.O) != componentIds.Q(edge.G))
								{
									edgesToRoute.M(edge);
								}
								edges.G();
							}
							componentNodes.G();
						}
						if (!edgesToRoute.G)
						{
							DTE(graph, edgesToRoute);
							YBE routed = edgesToRoute.DS();
							while (routed.O)
							{
								fixedEdges.U(routed.PE, true);
								routed.G();
							}
						}
						hider.Q();
					}
				}
			}
		}

		/// <summary>
		/// True only when the component has internal edges, port constraint data exists and at
		/// least one internal edge has a source or target constraint.
		/// </summary>
		private bool HasPortConstraints(VSE component, FZE graph)
		{
			UBE innerEdges = (UBE) internalEdges.M(component);
			if (innerEdges == null || innerEdges.G)
			{
				return false;
			}
			if (graph.RE(VHE.S) == null && graph.RE(VHE.P) == null)
			{
				return false;
			}
			YBE edges = innerEdges.DS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (RHE.EE(graph, edge) || RHE.SE(graph, edge))
				{
					return true;
				}
				edges.G();
			}
			return false;
		}

		/// <summary>
		/// For each component without port constraints, tries the mirrored variants and keeps the
		/// one with the shortest external edges. Trace: H gives variant 1, then V gives both flips
		/// (2), then H again gives V alone (3), and a final V restores the start. Variant 3 is
		/// applied as H, V, H, which equals V alone because the flips keep the box in place.
		/// </summary>
		private void OptimizeMirroring(FZE graph)
		{
			for (int i = 0; i < subgraphComponents.Length; i++)
			{
				VSE component = subgraphComponents[i];
				if (HasPortConstraints(component, graph))
				{
					continue;
				}
				double bestLength = CalculateEdgeLength(graph, component);
				sbyte bestMirroring = 0;
				Mirror(graph, component, true);
				double length = CalculateEdgeLength(graph, component);
				if (length < bestLength)
				{
					bestLength = length;
					bestMirroring = 1;
				}
				// With an orientation only the flip by H is tried, since flipping by V would turn
				// the layering upside down; the second H restores the component.
				if (hasOrientation)
				{
					Mirror(graph, component, true);
				}
				else
				{
					Mirror(graph, component, false);
					length = CalculateEdgeLength(graph, component);
					if (length < bestLength)
					{
						bestLength = length;
						bestMirroring = 2;
					}
					Mirror(graph, component, true);
					length = CalculateEdgeLength(graph, component);
					if (length < bestLength)
					{
						bestLength = length;
						bestMirroring = 3;
					}
					Mirror(graph, component, false);
				}
				switch (bestMirroring)
				{
					case 1:
						Mirror(graph, component, true);
						break;
					case 2:
						Mirror(graph, component, true);
						Mirror(graph, component, false);
						break;
					case 3:
						Mirror(graph, component, true);
						Mirror(graph, component, false);
						Mirror(graph, component, true);
						break;
				}
			}
		}

		/// <summary>
		/// Sums EJE.J between the two ends of each external edge.
		/// </summary>
		private double CalculateEdgeLength(FZE graph, VSE component)
		{
			double length = 0d;
			UBE outerEdges = (UBE) externalEdges.M(component);
			YBE edges = outerEdges.DS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				length += EJE.J(graph, edge.O, edge.G);
				edges.G();
			}
			return length;
		}

		private void Mirror(FZE graph, VSE component, bool horizontally)
		{
			UBE innerEdges = (UBE) internalEdges.M(component);
			JY box = EJE.PE(graph, component.OS());
			// The component is moved to the origin, flipped about an axis, and its flipped box is
			// moved back onto the old one, so the box keeps its position.
			double dx = 0d - box.LE;
			double dy = 0d - box.TE;
			EJE.NE(graph, component.OS(), dx, dy);
			// Only the component's nodes and internal edges are flipped; external edges keep their
			// paths.
			if (horizontally)
			{
				REE nodes = component.OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					graph.LN(node, -graph.YC(node), graph.OC(node));
					nodes.G();
				}
				YBE edges = innerEdges.DS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					VY path = graph.FN(edge);
					IES points = new IES();
					SY pathPoints = path.T();
					while (pathPoints.O)
					{
						RY point = pathPoints.NE;
						points.M(new RY(-point.T, point.R));
						pathPoints.G();
					}
					graph.QN(edge, new VY((DBE) points));
					RY sourcePoint = graph.DN(edge);
					graph.HN(edge, new RY(-sourcePoint.T, sourcePoint.R));
					RY targetPoint = graph.JN(edge);
					graph.UN(edge, new RY(-targetPoint.T, targetPoint.R));
					edges.G();
				}
			}
			else
			{
				REE nodes = component.OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					graph.LN(node, graph.YC(node), -graph.OC(node));
					nodes.G();
				}
				YBE edges = innerEdges.DS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					VY path = graph.FN(edge);
					IES points = new IES();
					SY pathPoints = path.T();
					while (pathPoints.O)
					{
						RY point = pathPoints.NE;
						points.M(new RY(point.T, -point.R));
						pathPoints.G();
					}
					graph.QN(edge, new VY((DBE) points));
					RY sourcePoint = graph.DN(edge);
					graph.HN(edge, new RY(sourcePoint.T, -sourcePoint.R));
					RY targetPoint = graph.JN(edge);
					graph.UN(edge, new RY(targetPoint.T, -targetPoint.R));
					edges.G();
				}
			}
			// The flipped box is moved so its LE and TE match the original box.
			JY mirroredBox = EJE.PE(graph, component.OS());
			dx = box.LE - mirroredBox.LE;
			dy = box.TE - mirroredBox.TE;
			EJE.NE(graph, component.OS(), dx, dy);
		}

		/// <summary>
		/// Marks a group when a child is fixed or already marked; a marked group lifts its parent
		/// only when it comes before the parent in the iteration order.
		/// </summary>
		private void MarkGroupsWithFixedContent(IEE marked)
		{
			IEE fixedSet = TJC.L();
			REE fixedIterator = fixedNodes.OS();
			while (fixedIterator.O)
			{
				fixedSet.U(fixedIterator.RE, true);
				fixedIterator.G();
			}
			VSE nodes = grouping.M(grouping.Z);
			nodes.WE();
			REE iterator = nodes.OS();
			while (iterator.O)
			{
				KSE node = iterator.RE;
				if (grouping.D(node))
				{
					REE children = grouping.Q(node).OS();
					while (children.O)
					{
						KSE child = children.RE;
						if (fixedSet.M(child) || marked.M(child))
						{
							marked.U(node, true);
							break;
						}
						children.G();
					}
				}
				iterator.G();
			}
		}

		/// <summary>
		/// Builds a small graph that limits the order in which components may be taken. Each group
		/// gets a top and a bottom node, the root gets one of each, and each component gets a
		/// representative linked from its parent's top.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph BuildConstraintGraph(FZE graph, IEE nodeMap, VSE constraintNodes)
		{
			zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			IEE groupBottoms = TJC.L();
			fixedGroupNodes = new VSE();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				// Only tops of fixed groups join constraintNodes, whereas every bottom does.
				KSE node = nodes.RE;
				if (grouping.D(node))
				{
					KSE top = constraintGraph.IE();
					nodeMap.H(node, top);
					if (!partialGroupNodes.M(node))
					{
						constraintNodes.M(top);
						fixedGroupNodes.M(node);
					}
					KSE bottom = constraintGraph.IE();
					constraintNodes.M(bottom);
					groupBottoms.H(node, bottom);
				}
				nodes.G();
			}

			KSE rootTop = constraintGraph.IE();
			constraintNodes.M(rootTop);
			KSE rootBottom = constraintGraph.IE();
			constraintNodes.M(rootBottom);
			// Components led by a group reuse that group's top node as representative; others get
			// a new node.
			for (int i = 0; i < subgraphComponents.Length; i++)
			{
				VSE component = subgraphComponents[i];
				KSE first = component.GS();
				KSE parent = grouping.I(first);
				KSE parentTop = parent != null ? (KSE) nodeMap.Q(parent) : rootTop;
				KSE representative;
				if (grouping.D(first))
				{
					representative = (KSE) nodeMap.Q(first);
				}
				else
				{
					representative = constraintGraph.IE();
					nodeMap.H(first, representative);
				}
				constraintGraph.ZE(parentTop, representative);
			}

			// With group resizing, each fixed group's top links to the top of its nearest fixed
			// ancestor, and so does each component filed under it, including the components of
			// nested partial groups appended to the list.
			if (fixedGroupResizing || placer.I())
			{
				REE groups = fixedGroupNodes.OS();
				while (groups.O)
				{
					KSE group = groups.RE;
					KSE groupTop = (KSE) nodeMap.Q(group);
					KSE parent = grouping.I(group);
					while (parent != null && partialGroupNodes.M(parent))
					{
						parent = grouping.I(parent);
					}
					KSE parentTop = parent != null ? (KSE) nodeMap.Q(parent) : rootTop;
					constraintGraph.ZE(groupTop, parentTop);
					MBE groupComponents = (MBE) componentsInGroup.Q(group);
					if (groupComponents != null)
					{
						// groupComponents is the same list object kept in componentsInGroup, so
						// what BE() and D change here stays in that map.
						while (!groupComponents.G)
						{
							VSE component = (VSE) groupComponents.BE();
							KSE first = component.GS();
							KSE representative = (KSE) nodeMap.Q(first);
							constraintGraph.ZE(representative, parentTop);
							if (partialGroupNodes.M(first) && componentsInGroup.Q(first) != null)
							{
								groupComponents.D((DES) (MBE) componentsInGroup.Q(first));
							}
						}
					}
					groups.G();
				}
			}

			// Components led by a group with fixed content link to their parent's bottom; all
			// others are linked from it.
			IEE groupsWithFixedContent = TJC.L();
			MarkGroupsWithFixedContent(groupsWithFixedContent);
			for (int i = 0; i < subgraphComponents.Length; i++)
			{
				VSE component = subgraphComponents[i];
				KSE first = component.GS();
				KSE representative = (KSE) nodeMap.Q(first);
				KSE parent = grouping.I(first);
				KSE parentBottom = parent != null ? (KSE) groupBottoms.Q(parent) : rootBottom;
				if (groupsWithFixedContent.M(first))
				{
					constraintGraph.ZE(representative, parentBottom);
				}
				else
				{
					constraintGraph.ZE(parentBottom, representative);
				}
			}
			// A cycle makes the order impossible, so it is reported as an exception.
			if (CEE.P(constraintGraph))
			{
				throw new System.Exception("constraint graph is cyclic!");
			}
			return constraintGraph;
		}

		/// <summary>
		/// Takes components from the queue one at a time. Once a component is taken, its nodes
		/// count as fixed neighbours for the components still queued, which lowers their priority
		/// and pulls connected components forward.
		/// </summary>
		private void OrderComponents(FZE graph)
		{
			IEE nodeMap = TJC.L();
			VSE constraintNodes = new VSE();
			zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = BuildConstraintGraph(graph, nodeMap, constraintNodes);
			TOC.NOC queue = new TOC.NOC(graph, constraintGraph, nodeMap, constraintNodes);
			int count = subgraphComponents.Length;
			for (int i = 0; i < count; i++)
			{
				VSE component = subgraphComponents[i];
				string id = (string) componentIds.Q(component.GS());
				VSE fixedNeighbors = (VSE) fixedNeighborsById.M(id);
				int priority = CalculatePriority(component.GS(), graph, fixedNeighbors);
				queue.Q(component.GS(), priority);
			}

			IES usedIds = new IES();
			VSE[] ordered = new VSE[count];
			int index = 0;
			while (!queue.I)
			{
				KSE next = queue.D();
				VSE nextComponent = (VSE) componentOfNode.M(next);
				ordered[index] = nextComponent;
				index++;
				string nextId = (string) componentIds.Q(next);
				usedIds.M(nextId);
				REE nodes = nextComponent.OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					YBE edges = node.ME();
					while (edges.O)
					{
						ABE edge = edges.PE;
						KSE opposite = edge.W(node);
						string oppositeId = (string) componentIds.Q(opposite);
						VSE oppositeComponent = (VSE) componentOfNode.M(opposite);
						// Only neighbours in components that are neither used nor dequeued are
						// updated, and each such edge lowers their priority by one.
						if (!oppositeId.Equals(SMALL_COMP_ADD_TAG) && !usedIds.Contains(oppositeId)
						    && queue.Z(oppositeComponent.GS()))
						{
							VSE fixedNeighbors = (VSE) fixedNeighborsById.M(oppositeId);
							fixedNeighbors.M(node);
							UBE fixedNeighborEdges = (UBE) fixedNeighborEdgesById.M(oppositeId);
							fixedNeighborEdges.M(edge);
							int priority = CalculatePriority(oppositeComponent.GS(), graph, fixedNeighbors);
							queue.J(oppositeComponent.GS(), priority);
						}
						edges.G();
					}
					nodes.G();
				}
			}
			subgraphComponents = ordered;
		}

		/// <summary>
		/// Lower values are taken first. Without layering, graph.SS 100 and 3 fixed neighbours give
		/// 97; with layering, layer 0 gives 2 × 100 − 3 = 197 and layer 1 gives 300 minus the
		/// count, so the layer decides while the count stays below graph.SS.
		/// </summary>
		private int CalculatePriority(KSE node, FZE graph, VSE fixedNeighbors)
		{
			int factor;
			if (layering != null)
			{
				factor = layering.S(node) + 2;
			}
			else
			{
				factor = 1;
			}
			return factor * graph.SS - fixedNeighbors.Count;
		}

		/// <summary>
		/// The point is kept inside the bounds shrunk by half the box size on each side. Example:
		/// bounds (0, 0) sized 200 × 100 and a 40 × 20 box give the range (20, 10) sized 160 × 80,
		/// so x = 5 becomes 20.
		/// </summary>
		private RY ClampToArea(double x, double y, JY size, AY bounds)
		{
			AY area = new AY(bounds.KS + size.W / 2d, bounds.FS + size.BE / 2d, bounds.HE - size.W, bounds.UE - size.BE);
			double minX = area.KS;
			double minY = area.FS;
			double width = area.HE;
			double height = area.UE;
			if (!area.TE(x, y))
			{
				if (x <= minX)
				{
					x = minX;
				}
				else if (x > minX + width)
				{
					x = minX + width;
				}
				if (y <= minY)
				{
					y = minY;
				}
				else if (y > minY + height)
				{
					y = minY + height;
				}
			}
			return new RY(x, y);
		}

		/// <summary>
		/// Node sets from MX.S are scanned from index 1 and their placed nodes collected; the scan
		/// stops at the first part reached while result.G is false.
		/// </summary>
		private static VSE CollectPlacedNeighbors(FZE graph, VSE component, IEE placed)
		{
			VSE result = new VSE();
			VSE[] parts = MX.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, component);
			for (int i = 1; i < parts.Length; i++)
			{
				if (!result.G)
				{
					break;
				}
				REE nodes = parts[i].OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					if (placed.M(node))
					{
						result.M(node);
					}
					nodes.G();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null without candidate data. Otherwise picks the lowest BE cost; on ties a
		/// candidate with H false beats one with H true, else one with D(MME.I) beats one without.
		/// </summary>
		private static EHE FindBestPortCandidate(ABE edge, bool atSource, FZE graph)
		{
			OBE candidatesData = atSource ? graph.RE(EHE.V) : graph.RE(EHE.I);
			if (candidatesData == null)
			{
				return null;
			}
			DES candidates = PAC.S(candidatesData.Q(edge));
			if (candidates == null || candidates.G)
			{
				return null;
			}
			HG iterator = candidates.HE();
			EHE best = (EHE) iterator.Z();
			double bestCost = best.BE;
			while (iterator.I)
			{
				EHE candidate = (EHE) iterator.Z();
				double cost = candidate.BE;
				if (cost < bestCost)
				{
					best = candidate;
					bestCost = cost;
				}
				else if (cost == bestCost)
				{
					if (best.H && !candidate.H)
					{
						best = candidate;
						bestCost = cost;
					}
					else if (!best.D(MME.I) && candidate.D(MME.I))
					{
						best = candidate;
						bestCost = cost;
					}
				}
			}
			// The winner is dropped only when D(MME.I) holds and H does not.
			if (!best.D(MME.I) || best.H)
			{
				return best;
			}
			return null;
		}

		/// <summary>
		/// A constraint with D uses the edge's stored port point, one without W uses the middle of
		/// the matching side, a best candidate is used next, and the node centre is the fallback.
		/// </summary>
		private static RY GetPortLocation(ABE edge, bool atSource, FZE graph)
		{
			KSE node = atSource ? edge.O : edge.G;
			RHE constraint = atSource ? RHE.CE(graph, edge) : RHE.NE(graph, edge);
			if (constraint != null)
			{
				if (constraint.D)
				{
					return atSource ? graph.YN(edge) : graph.ON(edge);
				}
				if (!constraint.W)
				{
					AY bounds = graph.PN(node);
					if (constraint.H)
					{
						return new RY(bounds.KS + bounds.HE * 0.5, bounds.FS);
					}
					if (constraint.U)
					{
						return new RY(bounds.KS + bounds.HE * 0.5, bounds.FS + bounds.UE);
					}
					if (constraint.G)
					{
						return new RY(bounds.KS, bounds.FS + bounds.UE * 0.5);
					}
					if (constraint.O)
					{
						return new RY(bounds.KS + bounds.HE, bounds.FS + bounds.UE * 0.5);
					}
				}
			}
			EHE candidate = FindBestPortCandidate(edge, atSource, graph);
			if (candidate != null)
			{
				if (candidate.H)
				{
					RY center = graph.WC(node);
					return new RY(center.T + candidate.U, center.R + candidate.O);
				}
				if (!candidate.D(MME.I))
				{
					AY bounds = graph.PN(node);
					if (candidate.J == MME.S)
					{
						return new RY(bounds.KS + bounds.HE * 0.5, bounds.FS);
					}
					if (candidate.J == MME.T)
					{
						return new RY(bounds.KS + bounds.HE * 0.5, bounds.FS + bounds.UE);
					}
					if (candidate.J == MME.L)
					{
						return new RY(bounds.KS, bounds.FS + bounds.UE * 0.5);
					}
					if (candidate.J == MME.P)
					{
						return new RY(bounds.KS + bounds.HE, bounds.FS + bounds.UE * 0.5);
					}
				}
			}
			return graph.WC(node);
		}

		/// <summary>
		/// Averages, over the edges to fixed neighbours, the top-left corner moved by the vector
		/// from this component's port to the other port. Example: top-left (100, 100), source port
		/// inside at (110, 120) and target port at (200, 300) give (190, 280).
		/// </summary>
		private RY CalculatePositionFromFixedNeighbors(VSE component, UBE edges, RY topLeft, FZE graph)
		{
			string id = (string) componentIds.Q(component.GS());
			double x = 0d;
			double y = 0d;
			YBE iterator = edges.DS();
			while (iterator.O)
			{
				ABE edge = iterator.PE;
				RY sourcePort = GetPortLocation(edge, true, graph);
				RY targetPort = GetPortLocation(edge, false, graph);
				bool startsInComponent = id.Equals(componentIds.Q(edge.O));
				double dx = startsInComponent ? targetPort.S - sourcePort.S : sourcePort.S - targetPort.S;
				double dy = startsInComponent ? targetPort.P - sourcePort.P : sourcePort.P - targetPort.P;
				x += topLeft.T + dx;
				y += topLeft.R + dy;
				iterator.G();
			}
			int count = edges.Count;
			return new RY(x / count, y / count);
		}

		/// <summary>
		/// Without JR data every external edge counts as directed, so the result is true even for a
		/// component without external edges.
		/// </summary>
		private bool HasDirectedExternalEdges(VSE component, FZE graph)
		{
			OBE directedEdges = graph.RE(JR);
			if (directedEdges == null)
			{
				return true;
			}
			UBE outerEdges = (UBE) externalEdges.M(component);
			if (outerEdges == null)
			{
				return false;
			}
			YBE edges = outerEdges.DS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (directedEdges.M(edge))
				{
					return true;
				}
				edges.G();
			}
			return false;
		}

		/// <summary>
		/// Picks a start point from the current box, fixed neighbours, placed neighbours or
		/// lastPosition, clamps it into the area, and for directed or optimized placement also
		/// stores candidate positions.
		/// </summary>
		private RY CalculatePosition(FZE graph, VSE obstacles, IEE placed, VSE component, XEC area, bool usePreferredPosition, IEE sizes, bool directed)
		{
			string id = (string) componentIds.Q(component.GS());
			VSE fixedNeighbors = (VSE) fixedNeighborsById.M(id);
			JY box = GetBoundingBox(graph, component);
			RY topLeft = new RY(box.LE, box.TE);
			double x = 0d;
			double y = 0d;
			// In keep-position mode the box's current LE and TE are taken as they are.
			if (!usePreferredPosition)
			{
				x = box.LE;
				y = box.TE;
			}
			else if (fixedNeighbors.Count > 0)
			{
				bool isGroup = partialGroupNodes.M(component.GS());
				if (isGroup)
				{
					REE neighbors = fixedNeighbors.OS();
					while (neighbors.O)
					{
						KSE neighbor = neighbors.RE;
						x += graph.YC(neighbor);
						y += graph.OC(neighbor);
						neighbors.G();
					}
					x /= fixedNeighbors.Count;
					y /= fixedNeighbors.Count;
				}
				else
				{
					UBE fixedNeighborEdges = (UBE) fixedNeighborEdgesById.M(id);
					RY position = CalculatePositionFromFixedNeighbors(component, fixedNeighborEdges, topLeft, graph);
					x = position.T;
					y = position.R;
				}
			}
			else
			{
				VSE placedNeighbors = CollectPlacedNeighbors(graph, component, placed);
				if (!placedNeighbors.G)
				{
					REE neighbors = placedNeighbors.OS();
					while (neighbors.O)
					{
						KSE neighbor = neighbors.RE;
						x += graph.YC(neighbor);
						y += graph.OC(neighbor);
						neighbors.G();
					}
					x /= placedNeighbors.Count;
					y /= placedNeighbors.Count;
				}
				else
				{
					x = lastPosition != null ? lastPosition.S : 0d;
					y = lastPosition != null ? lastPosition.P : 0d;
				}
			}

			if (area != null && area.bnn != null)
			{
				RY clamped = ClampToArea(x, y, box, area.bnn);
				x = clamped.T;
				y = clamped.R;
			}

			// Directed placement takes only y from the first candidate and clamps it between the
			// area top plus half the box height and the area bottom minus half; x stays as
			// computed.
			if (directed)
			{
				DEC finder = new DEC();
				finder.S(System.Math.Max((double) this.minimalNodeDistance, minimalComponentDistance));
				QAC candidates = finder.S(graph, component, obstacles, placed, externalEdges, new RY(x, y), WFE, partialGroupNodes, sizes);
				candidatePositions.D(component, candidates);
				if (candidates.Count > 0)
				{
					CY first = (CY) candidates.HE().Z();
					if (first != null)
					{
						y = first.W.R;
						if (area != null && area.bnn != null)
						{
							// Example: area top 0, height 200 and box height 40 give the y range
							// 20 to 180.
							double minY = area.bnn.P + box.BE / 2d;
							double maxY = area.bnn.P + ((LY) area.bnn).P - box.BE / 2d;
							if (minY > y)
							{
								y = minY;
							}
							else if (maxY < y)
							{
								y = maxY;
							}
						}
					}
				}
			}
			else if (WFE)
			{
				RY preferred = new RY(x, y);
				DEC.MEC searchArea;
				if (area != null && area.bnn != null)
				{
					searchArea = new DEC.MEC(area.bnn.KS, area.bnn.FS, area.bnn.HE, area.bnn.UE, preferred);
				}
				else
				{
					// Without an area the search covers a square from −10000 to 20000 on both axes
					// around the preferred point.
					searchArea = new DEC.MEC(-10000d, -10000d, 30000d, 30000d, preferred);
				}
				QAC candidates = BSC.S(graph, obstacles, component, searchArea, preferred, false,
					System.Math.Max((double) this.minimalNodeDistance, minimalComponentDistance));
				candidatePositions.D(component, candidates);
			}
			// The result also becomes the fallback for later components without placed neighbours.
			lastPosition = new RY(x, y);
			return lastPosition;
		}

		/// <summary>
		/// Returns 0 when the two nodes' vertical ranges overlap; a positive value only when one
		/// node lies fully above the other.
		/// </summary>
		private static double CalculateVerticalGap(ABE edge, FZE graph)
		{
			AY sourceBounds = graph.PN(edge.O);
			AY targetBounds = graph.PN(edge.G);
			if (sourceBounds.FS + sourceBounds.UE < targetBounds.FS)
			{
				return targetBounds.FS - sourceBounds.FS + sourceBounds.UE;
			}
			if (targetBounds.FS + targetBounds.UE < sourceBounds.FS)
			{
				return sourceBounds.FS - targetBounds.FS + targetBounds.UE;
			}
			return 0d;
		}

		/// <summary>
		/// Hooks for routing the placement edges (DTE) and the early partial edges (LVE); both
		/// route through RouteEdges by default.
		/// </summary>
		protected virtual void DTE(FZE graph, UBE edges)
		{
			RouteEdges(graph, edges.DS());
		}

		protected virtual void LVE(FZE graph, UBE edges)
		{
			RouteEdges(graph, edges.DS());
		}

		/// <summary>
		/// Marks the given edges in a temporary map, registers it under VT while the chosen router
		/// runs, then restores any earlier data under VT and releases the map.
		/// </summary>
		private void RouteEdges(FZE graph, YBE edges)
		{
			XBE selection = graph.BC();
			while (edges.O)
			{
				selection.U(edges.PE, true);
				edges.G();
			}
			object key = VT;
			OBE previousSelection = graph.RE(key);
			graph.LC(key, selection);
			if (customEdgeRouter)
			{
				RouteWithCustomRouter(graph);
			}
			else if (edgeRoutingStrategy == 0 || edgeRoutingStrategy == 4)
			{
				RouteOrthogonalEdges(graph, selection);
			}
			else if (edgeRoutingStrategy == 1)
			{
				RouteWithPolylineRouter(graph);
			}
			else if (edgeRoutingStrategy == 2)
			{
				RouteOctilinearEdges(graph, selection);
			}
			else if (edgeRoutingStrategy == 3)
			{
				RouteWithSelectionRouter(graph, (OBE) selection);
			}
			graph.TC(key);
			if (previousSelection != null)
			{
				graph.LC(key, previousSelection);
			}
			graph.SC(selection);
		}

		/// <summary>
		/// Counts edges that EdgeFilter accepts, and decides: all octilinear is true (also for no
		/// edges), at most as many octilinear as straight is false, otherwise more than half must
		/// be octilinear. Example: 10 edges, 6 octilinear and 2 straight give true.
		/// </summary>
		private static bool IsMostlyOctilinear(FZE graph, OBE edgeFilter)
		{
			int edgeCount = 0;
			int octilinearCount = 0;
			int straightCount = 0;
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (edgeFilter == null || edgeFilter.M(edge))
				{
					edgeCount++;
					VY path = graph.AN(edge);
					if (path.Q() == 2)
					{
						straightCount++;
					}
					bool octilinear = true;
					DU segments = path.D();
					while (segments.O)
					{
						CY segment = segments.U;
						double dx = System.Math.Abs(segment.FE);
						double dy = System.Math.Abs(segment.VE);
						// A segment is octilinear when dx or dy is within the tolerance or both
						// are nearly equal, e.g. dx 30 and dy 30.0005.
						if (dx > ROUNDING_ACCURACY && dy > ROUNDING_ACCURACY && System.Math.Abs(dx - dy) > ROUNDING_ACCURACY)
						{
							octilinear = false;
							break;
						}
						segments.G();
					}
					if (octilinear)
					{
						octilinearCount++;
					}
				}
				edges.G();
			}
			if (octilinearCount == edgeCount)
			{
				return true;
			}
			if (octilinearCount <= straightCount)
			{
				return false;
			}
			return octilinearCount > 0.5 * edgeCount;
		}

		/// <summary>
		/// Builds a router to match the fixed edges: a DG when they are orthogonal or mostly
		/// octilinear, with AF set only in the octilinear case, and a LOC otherwise; the field is
		/// reset afterwards.
		/// </summary>
		private void RouteOctilinearEdges(FZE graph, XBE selection)
		{
			YCE previousRouter = edgeRouter;
			OBE partialNodesData = graph.RE(DR);
			OBE partialEdgesData = graph.RE(HR);
			OBE fixedEdgeFilter = new FixedEdgeRoutingFilter(partialNodesData, partialEdgesData);
			bool orthogonal = EJE.M(graph, fixedEdgeFilter);
			if (orthogonal || IsMostlyOctilinear(graph, fixedEdgeFilter))
			{
				DG router = new DG();
				router.FT = VT;
				router.AF = !orthogonal;
				edgeRouter = router;
				RouteOrthogonalEdges(graph, selection);
			}
			else
			{
				TOC.LOC router = new TOC.LOC();
				router.FT = VT;
				edgeRouter = router;
				RouteWithPolylineRouter(graph);
			}
			edgeRouter = previousRouter;
		}

		/// <summary>
		/// Also used with the temporary DG from RouteOctilinearEdges; custom routers never reach
		/// this cast because RouteEdges sends them to RouteWithCustomRouter.
		/// </summary>
		private void RouteOrthogonalEdges(FZE graph, XBE selection)
		{
			DG router = (DG) edgeRouter;
			TVE(router);
			OBE sourcePortConstraints = graph.RE(VHE.S);
			OBE targetPortConstraints = graph.RE(VHE.P);
			OBE oldDescriptors = graph.RE(DG.TE);
			// With an orientation, directed selected edges whose ends are far enough apart
			// vertically get side constraints pointing down the layout, merged with any existing
			// constraints through DJC; the original data is restored after routing.
			if (hasOrientation)
			{
				OBE directedEdges = graph.RE(JR);
				CG directedDescriptor = router.FF.O();
				directedDescriptor.H = NOE.P;
				CG undirectedDescriptor = directedDescriptor.O();
				undirectedDescriptor.H = NOE.S;
				XBE descriptors = TJC.R();
				graph.LC(DG.TE, descriptors);
				IEE sourceSides = TJC.L();
				IEE targetSides = TJC.L();
				OBE sourceData;
				if (sourcePortConstraints != null)
				{
					sourceData = new DJC((OBE) sourceSides, sourcePortConstraints);
				}
				else
				{
					sourceData = sourceSides;
				}
				graph.LC(VHE.S, sourceData);
				OBE targetData;
				if (targetPortConstraints != null)
				{
					targetData = new DJC((OBE) targetSides, targetPortConstraints);
				}
				else
				{
					targetData = targetSides;
				}
				graph.LC(VHE.P, targetData);
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					bool directed = directedEdges == null || directedEdges.M(edge);
					CG descriptor;
					if (oldDescriptors == null || oldDescriptors.Q(edge) == null)
					{
						descriptor = directed ? directedDescriptor : undirectedDescriptor;
					}
					else
					{
						descriptor = ((CG) oldDescriptors.Q(edge)).O();
						descriptor.H = directed ? NOE.P : NOE.S;
					}
					// Example: Q 10 and M 10 give 25 before the halos of the two ends are added.
					double requiredDistance = descriptor.Q + descriptor.M + 5d;
					CJE sourceHalo = CJE.Z(graph, edge.O);
					CJE targetHalo = CJE.Z(graph, edge.G);
					if (graph.OC(edge.O) < graph.OC(edge.G))
					{
						requiredDistance += sourceHalo.R + targetHalo.L;
					}
					else
					{
						requiredDistance += sourceHalo.L + targetHalo.R;
					}
					if (selection.M(edge))
					{
						if (directed && CalculateVerticalGap(edge, graph) >= requiredDistance)
						{
							// A downward edge leaves at DME.L and enters at DME.P; an upward one
							// the other way round.
							bool downward = graph.OC(edge.O) < graph.OC(edge.G);
							if (sourcePortConstraints == null || !RHE.EE(graph, edge))
							{
								sourceSides.H(edge, RHE.PE(downward ? DME.L : DME.P));
							}
							if (targetPortConstraints == null || !RHE.SE(graph, edge))
							{
								targetSides.H(edge, RHE.PE(downward ? DME.P : DME.L));
							}
						}
					}
					edges.G();
				}
			}
			router.MF = POE.P;
			router.PF(graph);
			if (hasOrientation)
			{
				graph.TC(VHE.S);
				if (sourcePortConstraints != null)
				{
					graph.LC(VHE.S, sourcePortConstraints);
				}
				graph.TC(VHE.P);
				if (targetPortConstraints != null)
				{
					graph.LC(VHE.P, targetPortConstraints);
				}
				graph.TC(DG.TE);
				if (oldDescriptors != null)
				{
					graph.LC(DG.TE, oldDescriptors);
				}
			}
		}

		private void RouteWithCustomRouter(FZE graph)
		{
			TVE(edgeRouter);
			edgeRouter.PF(graph);
		}

		private void RouteWithPolylineRouter(FZE graph)
		{
			TVE(edgeRouter);
			edgeRouter.PF(graph);
		}

		/// <summary>
		/// The DOE reads the selection under DOE.VT, which is set for the run and then restored.
		/// </summary>
		private void RouteWithSelectionRouter(FZE graph, OBE selection)
		{
			OBE previousSelection = graph.RE(DOE.VT);
			graph.LC(DOE.VT, selection);
			TVE(edgeRouter);
			edgeRouter.PF(graph);
			graph.TC(DOE.VT);
			if (previousSelection != null)
			{
				graph.LC(DOE.VT, previousSelection);
			}
		}

		/// <summary>
		/// Only non-custom DG routers are configured. AF is forced for strategies 0 and 4 only, so
		/// the value RouteOctilinearEdges chose survives.
		/// </summary>
		protected virtual void TVE(YCE router)
		{
			if (customEdgeRouter)
			{
				return;
			}
			if (!(router is DG))
			{
				return;
			}
			DG orthogonalRouter = (DG) router;
			orthogonalRouter.GF = 4d;
			if (edgeRoutingStrategy == 0)
			{
				orthogonalRouter.AF = false;
			}
			else if (edgeRoutingStrategy == 4)
			{
				orthogonalRouter.AF = true;
			}
			CG descriptor = orthogonalRouter.FF;
			descriptor.D = 5d;
			descriptor.H = hasOrientation ? NOE.P : NOE.S;
		}

		private JY GetBoundingBox(FZE graph, VSE component)
		{
			return EJE.PE(graph, component.OS());
		}

		/// <summary>
		/// Hides edges whose ends lie in two different cells; ends without a cell do not count.
		/// </summary>
		private void HideInterCellEdges(FZE graph, KDC hider)
		{
			OBE cells = graph.RE(VCE.P);
			if (cells != null)
			{
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					RCE sourceCell = (RCE) cells.Q(edge.O);
					RCE targetCell = (RCE) cells.Q(edge.G);
					if (sourceCell != null && targetCell != null && !sourceCell.Equals(targetCell))
					{
						hider.J(edge);
					}
					edges.G();
				}
			}
		}

		/// <summary>
		/// For every group, hides edges from grouping.U, grouping.O and its own edges, but only
		/// those whose H is not null.
		/// </summary>
		private void HideGroupEdges(FZE graph, KDC hider)
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (grouping.D(node))
				{
					YBE inEdges = grouping.U(node).DS();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						if (edge.H != null)
						{
							hider.J(edge);
						}
						inEdges.G();
					}
					YBE outEdges = grouping.O(node).DS();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						if (edge.H != null)
						{
							hider.J(edge);
						}
						outEdges.G();
					}
					YBE edges = node.ME();
					while (edges.O)
					{
						ABE edge = edges.PE;
						if (edge.H != null)
						{
							hider.J(edge);
						}
						edges.G();
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Shifts all nodes so the reference node's centre returns to its old position; nothing
		/// moves when it already matches.
		/// </summary>
		private void RestoreReferencePosition(FZE graph, RY referencePosition)
		{
			if (referenceNode != null && referencePosition != null)
			{
				RY current = graph.WC(referenceNode);
				if (current.T != referencePosition.T || current.R != referencePosition.R)
				{
					double dx = -(current.T - referencePosition.T);
					double dy = -(current.R - referencePosition.R);
					EJE.NE(graph, graph.IS(), dx, dy);
				}
			}
		}

		/// <summary>
		/// Sorts the nodes by the values FEE.S writes into the map and renumbers them
		/// consecutively, so values 3, 3, 5, 8 become 0, 0, 1, 2, then builds one set per number.
		/// An empty input gives an empty array.
		/// </summary>
		private static VSE[] CreateLayeredComponents(zaldaNia.jalsaTro.Algorithms.Graph graph, VSE nodesToLayer)
		{
			if (nodesToLayer == null || nodesToLayer.G)
			{
				return new VSE[0];
			}
			IEE layers = graph.XS();
			FEE.S(graph, layers, false, 1, graph.BS, (OBE) null);
			KSE[] nodes = nodesToLayer.BC();
			JVC.S((System.Array) nodes, TLE.R(layers));
			int currentValue = layers.J(nodes[0]);
			int layer = 0;
			for (int i = 0; i < nodes.Length; i++)
			{
				KSE node = nodes[i];
				int value = layers.J(node);
				if (value != currentValue)
				{
					currentValue = value;
					layer++;
				}
				layers.G(node, layer);
			}
			VSE[] result = new VSE[layer + 1];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = new VSE();
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				KSE node = nodes[i];
				result[layers.J(node)].M(node);
			}
			graph.EC(layers);
			return result;
		}

		/// <summary>
		/// Accepts an edge only when neither end is DR-marked and the edge is not HR-marked;
		/// DetermineOrientation uses it to read the orientation from the fixed edges only.
		/// </summary>
		private sealed class FixedEdgeFilter : PO
		{
			private readonly OBE partialNodes;
			private readonly OBE partialEdges;

			public FixedEdgeFilter(OBE partialNodes, OBE partialEdges)
			{
				this.partialNodes = partialNodes;
				this.partialEdges = partialEdges;
			}

			public override bool M(object item)
			{
				ABE edge = (ABE) item;
				if (partialNodes != null && (partialNodes.M(edge.O) || partialNodes.M(edge.G)))
				{
					return false;
				}
				if (partialEdges != null && partialEdges.M(edge))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Lets the stage's pipeline run around this layouter while the work itself is done by CVE.
		/// </summary>
		private sealed class ComponentLayoutStage : AJE
		{
			private readonly TOC owner;

			public ComponentLayoutStage(TOC owner, TOC coreLayouter) : base((YCE) coreLayouter)
			{
				this.owner = owner;
			}

			protected internal override void TK(FZE graph)
			{
				owner.CVE(graph);
			}
		}

		/// <summary>
		/// Key for assignment modes beyond 2: equal when parent and component id are equal, with
		/// null equal to null. The hash is 31 × parent hash plus id hash, so null and null give 0.
		/// </summary>
		private class ComponentKey
		{
			private readonly object parent;
			private readonly object componentId;
			private readonly TOC owner;

			internal ComponentKey(TOC owner, object parent, object componentId)
			{
				this.owner = owner;
				this.parent = parent;
				this.componentId = componentId;
			}

			public override bool Equals(object o)
			{
				if (this == o)
				{
					return true;
				}
				if (o == null || GetType() != o.GetType())
				{
					return false;
				}
				ComponentKey other = (ComponentKey) o;
				if (componentId != null ? !componentId.Equals(other.componentId) : other.componentId != null)
				{
					return false;
				}
				if (parent != null ? !parent.Equals(other.parent) : other.parent != null)
				{
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				int hash = parent != null ? parent.GetHashCode() : 0;
				hash = 31 * hash + (componentId != null ? componentId.GetHashCode() : 0);
				return hash;
			}
		}

		/// <summary>
		/// Accepts what the base filter accepts, minus the nodes grouping.M returns for the group;
		/// that set is taken once at construction.
		/// </summary>
		internal class EOC : PO
		{
			private IEE excludedNodes;
			private OBE baseFilter;
			private readonly TOC owner;

			internal EOC(TOC owner, KSE group, OBE baseFilter)
			{
				this.owner = owner;
				this.baseFilter = baseFilter;
				excludedNodes = TJC.L();
				REE descendants = this.owner.grouping.M(group).OS();
				while (descendants.O)
				{
					KSE node = descendants.RE;
					excludedNodes.U(node, true);
					descendants.G();
				}
			}

			public override bool M(object item)
			{
				return baseFilter.M(item) && !excludedNodes.M(item);
			}
		}

		/// <summary>
		/// Holds the live placed map from PlaceAll, so nodes placed after construction pass too;
		/// group nodes never pass.
		/// </summary>
		private sealed class PlacedNonGroupNodeFilter : PO
		{
			private readonly IEE placedNodes;
			private readonly TOC owner;

			public PlacedNonGroupNodeFilter(TOC owner, IEE placedNodes)
			{
				this.owner = owner;
				this.placedNodes = placedNodes;
			}

			public override bool M(object item)
			{
				return placedNodes.M(item) && !owner.grouping.D((KSE) item);
			}
		}

		/// <summary>
		/// Orders constraint nodes by ranks from ISE.S; a cyclic constraint graph throws at
		/// construction.
		/// </summary>
		internal class COC : System.Collections.IComparer
		{
			internal int[] ranks;

			internal COC(zaldaNia.jalsaTro.Algorithms.Graph graph)
			{
				if (CEE.P(graph))
				{
					throw new System.Exception("Found cycle in constraint graph!");
				}
				ranks = new int[graph.XE];
				ISE.S(graph, ranks);
			}

			public virtual int Compare(object o1, object o2)
			{
				KSE first = (KSE) o1;
				KSE second = (KSE) o2;
				return TLE.I(ranks[first.U], ranks[second.U]);
			}
		}

		/// <summary>
		/// Priority queue over component first nodes that only releases a node whose constraint
		/// node has FE 0; the constructor sorts constraintNodes by COC rank.
		/// </summary>
		internal class NOC : KMC
		{
			private FZE graph;
			private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
			private VSE candidates;
			private IEE priorities;
			private IEE constraintNodeMap;
			private VSE constraintNodes;

			internal NOC(FZE graph, zaldaNia.jalsaTro.Algorithms.Graph constraintGraph, IEE constraintNodeMap, VSE constraintNodes)
			{
				this.graph = graph;
				this.constraintGraph = constraintGraph;
				this.constraintNodeMap = constraintNodeMap;
				candidates = new VSE();
				priorities = TJC.L();
				this.constraintNodes = constraintNodes;
				constraintNodes.XE((System.Collections.IComparer) new TOC.COC(constraintGraph));
			}

			public virtual bool I
			{
				get { return candidates.G; }
			}

			public virtual bool Z(KSE node)
			{
				return candidates.Contains(node);
			}

			public virtual void Q(KSE node, int priority)
			{
				candidates.M(node);
				priorities.G(node, priority);
			}

			/// <summary>
			/// Returns null when empty. Before choosing, constraint nodes with FE 0 are taken out
			/// of constraintNodes and the constraint graph; the sorted order lets such removals
			/// take effect for later nodes in the same pass.
			/// </summary>
			public virtual KSE M
			{
				get
				{
					if (I)
					{
						return null;
					}
					REE constraintIterator = constraintNodes.OS();
					while (constraintIterator.O)
					{
						KSE constraintNode = constraintIterator.RE;
						if (constraintNode.FE == 0)
						{
							constraintNodes.DE(constraintIterator);
							constraintGraph.QE(constraintNode);
						}
						constraintIterator.G();
					}

					int bestPriority = int.MaxValue;
					KSE best = null;
					double bestArea = 0d;
					REE candidateIterator = candidates.OS();
					while (candidateIterator.O)
					{
						KSE candidate = candidateIterator.RE;
						double area = graph.SN(candidate) * graph.CN(candidate);
						int priority = U(candidate);
						KSE constraintNode = (KSE) constraintNodeMap.Q(candidate);
						if (constraintNode == null || constraintNode.FE == 0)
						{
							// The lowest priority wins, and a tie goes to the node with the larger
							// SN × CN product; with no eligible node an exception is thrown.
							if (bestPriority > priority || bestPriority == priority && area > bestArea)
							{
								bestPriority = priority;
								best = candidate;
								bestArea = area;
							}
						}
						candidateIterator.G();
					}
					if (best == null)
					{
						throw new System.Exception("Found no valid element!");
					}
					return best;
				}
			}

			/// <summary>
			/// Removes the chosen node and its constraint node, which can release further
			/// candidates on the next call.
			/// </summary>
			public virtual KSE D()
			{
				KSE next = M;
				candidates.Remove(next);
				KSE constraintNode = (KSE) constraintNodeMap.Q(next);
				constraintGraph.QE(constraintNode);
				return next;
			}

			public virtual void J(KSE node, int priority)
			{
				priorities.G(node, priority);
			}

			public virtual void H()
			{
				candidates.Clear();
				priorities = TJC.L();
			}

			public virtual int U(KSE node)
			{
				return priorities.J(node);
			}

			public virtual void O()
			{
				H();
			}
		}

		/// <summary>
		/// Same test as FixedEdgeFilter; RouteOctilinearEdges uses it to judge only the fixed
		/// edges.
		/// </summary>
		private sealed class FixedEdgeRoutingFilter : PO
		{
			private readonly OBE partialNodes;
			private readonly OBE partialEdges;

			public FixedEdgeRoutingFilter(OBE partialNodes, OBE partialEdges)
			{
				this.partialNodes = partialNodes;
				this.partialEdges = partialEdges;
			}

			public override bool M(object item)
			{
				ABE edge = (ABE) item;
				if (partialNodes != null && (partialNodes.M(edge.O) || partialNodes.M(edge.G)))
				{
					return false;
				}
				if (partialEdges != null && partialEdges.M(edge))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Polyline router whose MF starts as POE.P.
		/// </summary>
		public class LOC : ZUE
		{
			public LOC()
			{
				MF = POE.P;
			}

			/// <summary>
			/// Without data under FT, MF switches from POE.P to POE.S for this run only and is
			/// restored afterwards.
			/// </summary>
			public override void PF(FZE graph)
			{
				POE previousScope = MF;
				OBE selection = graph.RE(FT);
				if (selection == null && MF == POE.P)
				{
					MF = POE.S;
				}
				base.PF(graph);
				MF = previousScope;
			}
		}
	}
}
