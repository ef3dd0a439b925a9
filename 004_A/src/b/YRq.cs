/*
 * Completes a drawing in which only some nodes (marked under bor) or edges (marked under bos) need
 * new positions, while every other node keeps where it is. bL checks for that data, sets up the
 * orientation and runs cB inside a CoreStage. cB first calls Prepare, which sorts nodes into
 * partial and fixed sets, groups the partial nodes into components and orders the components
 * through a constraint graph and a priority queue. t then places the components one at a time with
 * the Yna placer, growing group nodes as needed, and RouteEdges reroutes edges with a router
 * chosen by strategy. The fields set in Prepare are read by every later step, so Prepare must run
 * before placement or routing.
 */
namespace b
{
	/// <summary>
	/// This algorithm solves the problem of partial layout: Given a graph and a layout
	/// for a part of the nodes of the graph, this algorithm can be used to generate a
	/// complete layout for the graph.
	/// </summary>
	public partial class YRq : Lq
	{
		/// <summary>
		/// bor and bos are the graph data keys whose presence switches bL to the partial algorithm:
		/// bor marks the nodes to place and bos the edges to reroute. bot is the key under which
		/// RouteEdges briefly registers the edge selection the built-in routers read. bou supplies
		/// per-node component ids for the custom assignment branch of AssignComponents.
		/// </summary>
		public static readonly object bor = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";
		public static readonly object bos = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";
		public static readonly string bot = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";
		public static readonly object bou = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";
		/// <summary>
		/// AssignComponents gives every node RemainingLabel first and then gives the nodes of
		/// component i a label built from ComponentLabelPrefix and i. Comparing these labels is how
		/// fixed neighbours, inner edges and edges between components are told apart.
		/// </summary>
		internal static readonly string RemainingLabel = "remain";
		internal static readonly string ComponentLabelPrefix = "component";
		/// <summary>
		/// GetInsets returns this when there is no insets provider, or no insets for the group, so
		/// callers can always add the four sides without null checks.
		/// </summary>
		private static readonly Rn NoInsets = new Rn(0d, 0d, 0d, 0d);

		/// <summary>
		/// bL runs this directly on the whole graph when neither bor nor bos data exists; it is
		/// also passed to dY in cA.
		/// </summary>
		private Lj coreLayouter;
		/// <summary>
		/// Both maps are keyed by group node. UpdateGroupSize writes the size a partial group needs
		/// and the box around its content, and PlaceComponentList reads both back before it places
		/// that group.
		/// </summary>
		private Rb requiredGroupSizes;
		private Rb groupContentBounds;
		private bool fixedGroupResizing;
		private long startTime;
		/// <summary>
		/// These three sbyte fields hold the values of the W, f and q enums. The switches and ifs
		/// below compare them with raw numbers (0 to 4, 0 to 2, 2 and 3), so the enum values and
		/// these numbers must stay in step.
		/// </summary>
		private sbyte edgeRoutingStrategy;
		private sbyte componentAssignment;
		private sbyte positioningStrategy;
		/// <summary>
		/// -1 means that no orientation is set; in that case bL uses orientation 0 with
		/// orientationEnabled false.
		/// </summary>
		private sbyte layoutOrientation = -1;
		/// <summary>
		/// Maps each node to its label string and is filled in AssignComponents. Several places
		/// compare labels with != on object references. That works because all members of one
		/// component share the one string instance labels[i], and every node outside the components
		/// shares RemainingLabel.
		/// </summary>
		private Rb nodeLabels;
		/// <summary>
		/// Both maps are keyed by component label. SortComponents and PlaceComponentList add to
		/// these lists in place, so ComputePosition later sees neighbours gained while sorting and
		/// placing.
		/// </summary>
		private Rx fixedNeighbours;
		private Rx fixedNeighbourEdges;
		private Rb groupComponents;
		private Rx nodeComponents;
		/// <summary>
		/// Holds, for each component, the candidate set ComputePosition builds when orientation or
		/// optimizePlacement is on. PlaceComponentList passes it to placer.w. Components without
		/// candidates give null.
		/// </summary>
		private Rx componentCandidates;
		private Rx interComponentEdges;
		private Rx innerComponentEdges;
		private Rb partialGroups = bE.H();
		private iM hierarchy;
		/// <summary>
		/// RestorePosition moves the graph only when this is set.
		/// </summary>
		private RL referenceNode;
		private Yna placer;
		private bool orientationEnabled;
		private bool optimizePlacement;
		private double componentDistance;
		private int minimumNodeDistance;
		private Lj edgeRouter;
		private bool customEdgeRouter;
		/// <summary>
		/// CollectNodes seeds this with the center of the first fixed node, and only when it is
		/// still null. Each ComputePosition call overwrites it. It is the fallback position for a
		/// component that has no placed node anywhere nearby.
		/// </summary>
		private Yb lastCenter;
		private bool edgeDirectionCheck;
		private bool mirroringAllowed;
		/// <summary>
		/// 2147483647 (int.MaxValue as a long) counts as no limit: PlaceComponentList passes it to
		/// the placer unchanged. Any other value is reduced by the time elapsed since bL started.
		/// </summary>
		private long maximumDuration = 2147483647L;
		private bool nodeAlignment = true;
		private bool routeEdgesPerComponent;
		private Yjq groupBoundsCalculator;

		/// <summary>
		/// Creates a new instance of this algorithm.
		/// </summary>
		public YRq()
		{
			// Sets the defaults: componentDistance follows minimumNodeDistance + 5, so 15 gives
			// 20. W is assigned last so that its setter builds the router for YRR.G and clears
			// customEdgeRouter.
			coreLayouter = null;
			positioningStrategy = 2;
			componentAssignment = 0;
			layoutOrientation = -1;
			minimumNodeDistance = 15;
			componentDistance = minimumNodeDistance + 5;
			placer = new Yna();
			orientationEnabled = false;
			mirroringAllowed = false;
			edgeDirectionCheck = false;
			W = YRR.G;
		}

		/// <summary>
		/// Creates a new instance of this algorithm.
		/// </summary>
		public YRq(Lj layouter) : this()
		{
			// Chains to the parameterless constructor first, so every default is in place before
			// the core layouter is stored.
			coreLayouter = layouter;
		}

		public override Lj x
		{
			set => coreLayouter = value;
			get => coreLayouter;
		}

		/// <summary> Gets or sets the time limit in ms.
		/// </summary>
		public virtual long T
		{
			// PlaceComponentList subtracts the time used since startTime from this value before
			// each placer run.
			set => maximumDuration = value;
			get => maximumDuration;
		}

		public virtual bool I
		{
			set => routeEdgesPerComponent = value;
			get => routeEdgesPerComponent;
		}

		public virtual bool H
		{
			set => nodeAlignment = value;
			get => nodeAlignment;
		}

		public virtual bool m
		{
			set => fixedGroupResizing = value;
			get => fixedGroupResizing;
		}

		public virtual YEk q
		{
			set => positioningStrategy = (sbyte)value;
			get => (YEk)positioningStrategy;
		}

		public virtual int U
		{
			set
			{
				// Setting U also moves componentDistance, which ComputePosition hands to Ynh. For
				// example, U = 30 gives a component distance of 35.
				minimumNodeDistance = value;
				componentDistance = value + 5;
			}
			get => minimumNodeDistance;
		}

		public virtual bool j
		{
			set => optimizePlacement = value;
			get => optimizePlacement;
		}

		public override bool bb(RW graph)
		{
			// With no core layouter every graph is accepted; otherwise the core layouter decides.
			return coreLayouter == null || coreLayouter.bb(graph);
		}

		public virtual YRY f
		{
			set => componentAssignment = (sbyte)value;
			get => (YRY)componentAssignment;
		}

		public virtual bool e
		{
			set => edgeDirectionCheck = value;
			get => edgeDirectionCheck;
		}

		public virtual Lj P
		{
			set
			{
				// Setting a router here marks it as custom. HS then leaves it unconfigured, and
				// RouteEdges calls it for every strategy. A later W assignment replaces it and
				// clears the flag, so the order of the two setters matters.
				edgeRouter = value;
				customEdgeRouter = true;
			}
			get => edgeRouter;
		}

		public virtual YRR W
		{
			set
			{
				// The router is built at once through ConfigureEdgeRouter. For strategy 2 it stays
				// null, and RouteAutomatically picks one each time edges are routed.
				edgeRoutingStrategy = (sbyte)value;
				customEdgeRouter = false;
				ConfigureEdgeRouter(edgeRoutingStrategy);
			}
			get => (YRR)edgeRoutingStrategy;
		}

		public virtual YRb a
		{
			set
			{
				layoutOrientation = (sbyte)value;
				// Any value other than YRb.Y turns orientation handling on. bL may still turn it
				// off when detection returns -1.
				orientationEnabled = value != YRb.Y;
			}
			get => (YRb)layoutOrientation;
		}

		public virtual bool L
		{
			set => mirroringAllowed = value;
			get => mirroringAllowed;
		}

		public override void bL(RW graph)
		{
			// A null or empty graph is left untouched.
			if (graph != null && graph.a > 0)
			{
				// The partial path runs only when bor or bos data is registered. Otherwise the
				// whole graph goes to the core layouter, or nothing happens when there is none.
				if (graph.yT(bor) != null || graph.yT(bos) != null)
				{
					// startTime is the reference for the time budget computed in
					// PlaceComponentList.
					startTime = RO.H();
					ap layers = ap.iW(graph);
					if (layers != null)
					{
						// Every node info of the layer data gets i and b copied from U and L, and
						// every edge info gets K and Y copied from b and l. GetLayerCoordinate and
						// GetSequenceCoordinate read exactly these copied fields when computing
						// partition bounds.
						Yk nodeInfos = layers.F.v();
						while (nodeInfos.h)
						{
							Oq nodeInfo = (Oq) nodeInfos.U;
							nodeInfo.i = nodeInfo.U;
							nodeInfo.b = nodeInfo.L;
							nodeInfos.G();
						}
						Yk edgeInfos = layers.l.v();
						while (edgeInfos.h)
						{
							OY edgeInfo = (OY) edgeInfos.U;
							edgeInfo.K = edgeInfo.b;
							edgeInfo.Y = edgeInfo.l;
							edgeInfos.G();
						}
					}
					// The value from cI is handed to RestorePosition at the end, which shifts all
					// nodes so that referenceNode returns to it.
					Yb position = cI(graph);
					sbyte orientation = (sbyte) a;
					// Orientation 5 asks for detection from the fixed part of the drawing. Lp.Y
					// sees only edges that FixedEdgeFilter accepts, i.e. edges with no partial
					// endpoint and no bos mark.
					if (orientation == 5)
					{
						Yx partialNodes = graph.yT(bor);
						Yx partialEdges = graph.yT(bos);
						Yx fixedEdges = new FixedEdgeFilter(partialNodes, partialEdges);
						orientation = (sbyte) Lp.Y(graph, fixedEdges);
						orientationEnabled = orientation != -1;
					}
					// -1 comes from the default or from failed detection. The layout then uses
					// orientation 0 with orientation handling off, so ComputePosition takes the
					// optimizePlacement branch instead of the Ynh branch.
					if (orientation == -1)
					{
						orientation = 0;
						orientationEnabled = false;
					}
					// CoreStage.bk calls cB, so the partial algorithm runs inside the stage with
					// the chosen orientation and iE.C.
					iU stage = new CoreStage(this, this);
					stage.e = (iC) orientation;
					stage.C = iE.C;
					stage.bL(graph);
					// The shift back comes after the stage, so it moves everything the stage
					// placed.
					RestorePosition(graph, position);
					return;
				}
				if (coreLayouter != null)
				{
					coreLayouter.bL(graph);
				}
			}
		}

		private void ConfigureEdgeRouter(sbyte strategy)
		{
			// Strategies 0 and 4 both build an Oz that reads its selection under bot; HS later
			// sets them apart. Strategy 1 builds the straight FJW, also on bot, and 3 builds an
			// fL, which RouteOrganic feeds under fL.acg. Strategy 2 leaves the router null. Any
			// other value keeps the previous router.
			switch (strategy)
			{
				case 0:
				case 4:
					Oz orthogonalRouter = new Oz();
					orthogonalRouter.i = bot;
					edgeRouter = orthogonalRouter;
					break;
				case 1:
					FJW straightRouter = new FJW();
					straightRouter.E = bot;
					edgeRouter = straightRouter;
					break;
				case 2:
					edgeRouter = null;
					break;
				case 3:
					edgeRouter = new fL();
					break;
			}
		}

		private void ConfigurePlacer(bool fastMode)
		{
			// fastMode comes from positioning strategy 3 (placement from the sketch). It changes
			// only the value passed to d: 200 instead of 500. All other settings are the same in
			// both modes.
			placer.a(minimumNodeDistance);
			placer.f(optimizePlacement);
			placer.c(true);
			placer.e(nodeAlignment);
			placer.b(true);
			placer.c(int.MaxValue);
			if (fastMode)
			{
				placer.d(200);
			}
			else
			{
				placer.d(500);
			}
		}

		/// <summary>
		/// It implements the partial layout algorithm.
		/// </summary>
		public virtual void cB(RW graph)
		{
			// Prepare must run first, because every later step reads the node sets, components,
			// labels and edge lists it builds.
			Prepare(graph);

			// boz holds edges marked under bos whose endpoints are both fixed. The partial nodes
			// are hidden while these edges are routed, so they are routed against the fixed
			// drawing alone, and hider.YY brings the hidden nodes back.
			if (!boz.l)
			{
				bh hider = new bh(graph);
				hider.bD(bow);
				tt(graph, boz);
				hider.YY();
			}
			// After cE, t places the sorted components in A.
			cE(graph);
			t(graph, A);
			// With per-component routing, PlaceComponentList has already routed each component's
			// connecting edges, so the collected inter-component edges in boy are routed here only
			// in the other case.
			if (!routeEdgesPerComponent)
			{
				tH(graph, boy);
			}

			hierarchy.xs();
		}

		private void InitGroupBounds(RW graph)
		{
			// Only runs when an orientation is set and components are single nodes (assignment 0).
			// Otherwise groupBoundsCalculator stays as it was and CreatePlacementArea skips that
			// fallback.
			if (layoutOrientation != -1 && componentAssignment == 0)
			{
				groupBoundsCalculator = new Yjq(minimumNodeDistance);
				groupBoundsCalculator.H(graph, hierarchy);
			}
		}

		private void Prepare(RW graph)
		{
			// Each step depends on the one before it. CollectNodes needs hierarchy to spot partial
			// groups, and AssignComponents needs bow and box. AssignComponents also sets
			// nodeLabels, which CollectInterComponentEdges compares.
			hierarchy = new iM(graph);
			CollectNodes(graph);
			InitGroupBounds(graph);
			AssignComponents(graph);
			CollectInterComponentEdges(graph);
			CollectPartialEdges(graph);
			// Each inter-component edge is passed to Lp.Q, and its source and target ports are
			// reset to Yb.l unless UU.t or UU.d returns true for it. This way routing later starts
			// from fresh ports wherever no constraint holds.
			Rq edges = boy.A();
			while (edges.h)
			{
				Yh edge = edges.S;
				Lp.Q(graph, edge, false);
				if (!UU.t(graph, edge))
				{
					graph.p(edge, Yb.l);
				}
				if (!UU.d(graph, edge))
				{
					graph.H(edge, Yb.l);
				}
				edges.G();
			}
		}

		private void CollectNodes(RW graph)
		{
			// Both node lists and partialGroups are rebuilt on every call. A node marked under bor
			// goes to bow, and is also entered in partialGroups when it is a group. Every other
			// node goes to box.
			bow = new RY();
			box = new RY();
			partialGroups = bE.H();
			Yx partialNodes = graph.yT(bor);
			RR nodes = graph.fu();
			while (nodes.h)
			{
				RL node = nodes.d;
				if (partialNodes != null && partialNodes.V(node))
				{
					bow.Add(node);
					if (hierarchy.ll(node))
					{
						partialGroups.V(node, true);
					}
				}
				else
				{
					box.Add(node);
					if (lastCenter == null)
					{
						lastCenter = graph.lW(node);
					}
				}
				nodes.G();
			}
		}

		private void CollectInterComponentEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Collects each edge at a partial node whose two endpoint labels differ by reference.
			// These are edges that leave a component, including edges to fixed nodes. Without
			// partial nodes the list stays empty.
			boy = new RU();
			if (bow != null && !bow.l)
			{
				RR nodes = bow.H();
				while (nodes.h)
				{
					RL node = nodes.d;
					Rq edges = node.ye();
					while (edges.h)
					{
						Yh edge = edges.S;
						if (nodeLabels.j(edge.R) != nodeLabels.j(edge.e))
						{
							boy.Add(edge);
						}
						edges.G();
					}
					nodes.G();
				}
			}
		}

		private void CollectPartialEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Keeps edges marked under bos whose endpoints are both outside bor. When bor data is
			// missing, every marked edge qualifies. cB routes these before any node is placed.
			boz = new RU();
			Yx partialEdges = graph.yT(bos);
			if (partialEdges != null)
			{
				Yx partialNodes = graph.yT(bor);
				Rq edges = graph.fp();
				while (edges.h)
				{
					Yh edge = edges.S;
					if (partialEdges.V(edge) && (partialNodes == null || !partialNodes.V(edge.R) && !partialNodes.V(edge.e)))
					{
						boz.Add(edge);
					}
					edges.G();
				}
			}
		}

		private void AssignComponents(RW graph)
		{
			// Mode 0 makes one singleton component per partial node, so the array has exactly
			// bow.C entries.
			if (componentAssignment == 0)
			{
				RY[] singles = new RY[bow.C];
				int count = 0;
				RR nodes = bow.H();
				while (nodes.h)
				{
					RL node = nodes.d;
					singles[count] = new RY();
					singles[count].Add(node);
					count++;
					nodes.G();
				}
				A = singles;
			}
			else if (componentAssignment == 1)
			{
				// Mode 1 hides hierarchy edges, edges between different partition cells and all
				// fixed nodes. GC.l then forms components from the partial nodes that stay
				// connected among themselves, and hider.YY restores the graph afterwards.
				bh hider = new bh(graph);
				HideHierarchyEdges(graph, hider);
				HideCrossPartitionEdges(graph, hider);
				hider.bD(box);
				A = GC.l((zaldaNia.jalsaTro.Algorithms.Graph) graph);
				hider.YY();
			}
			else if (componentAssignment == 2)
			{
				// Mode 2 hides the same edges but keeps the fixed nodes visible, because
				// ClusterComponents works only on the nodes of bow.
				bh hider = new bh(graph);
				HideHierarchyEdges(graph, hider);
				HideCrossPartitionEdges(graph, hider);
				A = ClusterComponents(graph, bow);
				hider.YY();
			}
			else
			{
				// Any other mode groups nodes by the pair of parent group and bou id. The first
				// node of each pair becomes the representative, and each later node is tied to it
				// by a helper edge, so GC.l puts them into one component. The helper edges are
				// removed right after. Group nodes are skipped. Nodes without a bou value get a
				// null id, so all of them under one parent end up together.
				bh hider = new bh(graph);
				hider.bD(box);
				hider.t();
				Yx assignment = graph.yT(bou);
				RU helperEdges = new RU();
				Rz representatives = new Rz();
				RR nodes = graph.fu();
				while (nodes.h)
				{
					RL node = nodes.d;
					if (!hierarchy.ll(node))
					{
						object componentId = assignment != null ? assignment.j(node) : null;
						ComponentKey key = new ComponentKey(this, hierarchy.Y(node), componentId);
						if (!representatives.yn(key))
						{
							representatives.U(key, node);
						}
						else
						{
							Yh helperEdge = graph.o((RL) representatives.yv(key), node);
							helperEdges.Add(helperEdge);
						}
					}
					nodes.G();
				}
				A = GC.l((zaldaNia.jalsaTro.Algorithms.Graph) graph);
				Rq helpers = helperEdges.A();
				while (helpers.h)
				{
					graph.e(helpers.S);
					helpers.G();
				}
				hider.YY();
			}

			// Every node starts as RemainingLabel; the loop below overwrites the members of each
			// component.
			nodeLabels = bE.H();
			RR allNodes = graph.fu();
			while (allNodes.h)
			{
				nodeLabels.j(allNodes.d, RemainingLabel);
				allNodes.G();
			}

			int componentCount = A.Length;
			string[] labels = new string[componentCount];
			nodeComponents = new Rz();
			groupComponents = bE.H();
			for (int i = 0; i < componentCount; i++)
			{
				// labels[i] is built once per component and shared by all its members, which keeps
				// the reference comparisons elsewhere valid.
				labels[i] = za.D<string, string>(ComponentLabelPrefix, YbY.E(i, '˸', 734), 315, 'ă');
				RY component = A[i];
				RR members = component.H();
				while (members.h)
				{
					RL member = members.d;
					nodeLabels.j(member, labels[i]);
					nodeComponents.U(member, component);
					members.G();
				}
				// Each component is filed under the parent group of its first node; components at
				// the top level (parent null) are not filed.
				RL parent = hierarchy.Y(component.e());
				if (parent != null)
				{
					Yf parentComponents = (Yf) groupComponents.j(parent);
					if (parentComponents == null)
					{
						parentComponents = new Yf();
						parentComponents.Add(component);
						groupComponents.j(parent, parentComponents);
					}
					else
					{
						parentComponents.Add(component);
					}
				}
			}

			fixedNeighbours = new Rz();
			fixedNeighbourEdges = new Rz();
			interComponentEdges = new Rz();
			innerComponentEdges = new Rz();
			// Every edge at a member is sorted into the lists. If the other end is fixed, that
			// node and the edge count as fixed neighbours. If both ends share the label, the edge
			// is inner and is kept only from its source side, so it is stored once. Every other
			// edge is inter, and that includes the edges to fixed neighbours as well.
			for (int i = 0; i < componentCount; i++)
			{
				RY component = A[i];
				string label = (string) nodeLabels.j(component.e());
				RY neighbours = new RY();
				RU neighbourEdges = new RU();
				RU interEdges = new RU();
				RU innerEdges = new RU();
				RR members = component.H();
				while (members.h)
				{
					RL member = members.d;
					Rq edges = member.ye();
					while (edges.h)
					{
						Yh edge = edges.S;
						RL opposite = edge.H(member);
						string oppositeLabel = (string) nodeLabels.j(opposite);
						if (sM.Tn.a<string, string>(oppositeLabel, RemainingLabel, 845, '͜'))
						{
							neighbours.Add(opposite);
							neighbourEdges.Add(edge);
						}
						if (sM.Tn.a<string, string>(oppositeLabel, label, 7, '\u0016'))
						{
							if (edge.R == member)
							{
								innerEdges.Add(edge);
							}
						}
						else
						{
							interEdges.Add(edge);
						}
						edges.G();
					}
					members.G();
				}
				fixedNeighbourEdges.U(label, neighbourEdges);
				fixedNeighbours.U(label, neighbours);
				interComponentEdges.U(component, interEdges);
				innerComponentEdges.U(component, innerEdges);
			}
			// Sorting needs the neighbour lists and labels built above, and it replaces A with the
			// placement order.
			SortComponents(graph);
		}

		protected virtual void cA(RW graph)
		{
			new dY(coreLayouter).bL(graph);
		}

		private Yb ComputeCenter(RW graph, RY nodes)
		{
			// Returns the average of the l and Q coordinates of the nodes; an empty set divides 0
			// by 0 and gives NaN.
			double sumX = 0d;
			double sumY = 0d;
			RR it = nodes.H();
			while (it.h)
			{
				RL node = it.d;
				sumX += graph.l(node);
				sumY += graph.Q(node);
				it.G();
			}
			return new Yb(sumX / nodes.C, sumY / nodes.C);
		}

		protected virtual void t(RW graph, RY[] components)
		{
			// Strategy 2 places components at computed positions. If mirroring is allowed, it
			// flips them to shorten their inter-component edges and places them a second time.
			// Strategy 3 places from the current sketch. Any other strategy places nothing here.
			componentCandidates = new Rz();
			ConfigurePlacer(positioningStrategy == 3);
			if (positioningStrategy == 2)
			{
				PlaceComponents(graph, components, false);
				cW(graph);
				if (mirroringAllowed)
				{
					MirrorComponents(graph);
					PlaceComponents(graph, components, false);
					cW(graph);
				}
			}
			else if (positioningStrategy == 3)
			{
				PlaceComponents(graph, components, true);
			}
		}

		private Yp GetRequiredSize(RL group, Yd contentBounds, double width, double height, RW graph)
		{
			// Starts from 1.5 times the packed size, so content of 40 by 20 becomes 60 by 30. That
			// is combined with the content bounds through Ybi.FSm.h, the group's insets are added,
			// and the group's minimum size from UR.W is applied.
			double requiredWidth = width * 1.5;
			double requiredHeight = height * 1.5;
			if (contentBounds != null)
			{
				requiredWidth = Ybi.FSm.h(requiredWidth, contentBounds.q, 179, 193);
				requiredHeight = Ybi.FSm.h(requiredHeight, ((Yp) contentBounds).Y, 558, 604);
			}
			Rn insets = GetInsets(group, graph);
			requiredWidth += insets.X + insets.w;
			requiredHeight += insets.u + insets.J;
			Yx minimumSizes = graph.yT(UR.W);
			if (minimumSizes != null)
			{
				Yp minimumSize = (Yp) minimumSizes.j(group);
				if (minimumSize != null)
				{
					requiredWidth = Ybi.FSm.h(requiredWidth, minimumSize.q, 903, 1013);
					requiredHeight = System.Math.Max(requiredHeight, minimumSize.Y);
				}
			}
			return new Yp(requiredWidth, requiredHeight);
		}

		private Yd GetBounds(Yf boxes)
		{
			// Returns null for a missing or empty list. Otherwise it returns the box over all
			// rectangles, starting from the extreme double values so the first rectangle sets
			// every side.
			if (boxes == null || boxes.l)
			{
				return null;
			}
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			Yk it = boxes.v();
			while (it.h)
			{
				Yd rect = (Yd) it.U;
				minX = Eq.U(minX, rect.a_, 287, 'ę');
				maxX = Ybi.FSm.h(maxX, rect.a_ + rect.U, 113, 3);
				minY = Eq.U(minY, rect.y, 3, '\u0005');
				maxY = Ybi.FSm.h(maxY, rect.y + rect.T, 934, 980);
				it.G();
			}
			return new Yd(minX, minY, maxX - minX, maxY - minY);
		}

		private static Yd Union(Yd first, Yd second)
		{
			// When either box is null the other one is returned, so a null area can be grown step
			// by step.
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = Ybi.FSm.h(first.a_, second.a_, 493, 415);
			double minY = Ybi.FSm.h(first.y, second.y, 94, 44);
			double maxX = Eq.U(first.a_ + first.U, second.a_ + second.U, 373, 'ų');
			double maxY = Eq.U(first.y + first.T, second.y + second.T, 572, 'Ⱥ');
			return new Yd(minX, minY, maxX - minX, maxY - minY);
		}

		private void FitToChildren(RL group, RW graph)
		{
			// A group without children is left untouched. Otherwise the box over the children is
			// widened by the insets. If a minimum size still exceeds it, the missing amount is
			// split evenly: minimum width 100 with a 60-wide box adds 20 on each side.
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			RY children = hierarchy.u(group);
			if (children.C > 0)
			{
				RR it = children.H();
				while (it.h)
				{
					Yd rect = graph.lQ(it.d);
					minX = Eq.U(minX, rect.a_, 901, '\u0383');
					maxX = Ybi.FSm.h(maxX, rect.a_ + rect.U, 902, 1012);
					minY = Eq.U(minY, rect.y, 617, 'ɯ');
					maxY = Ybi.FSm.h(maxY, rect.y + rect.T, 927, 1005);
					it.G();
				}
				Yx insetsProvider = graph.yT(UR.b);
				if (insetsProvider != null)
				{
					Rn insets = RO.HA(insetsProvider.j(group));
					if (insets != null)
					{
						minX -= insets.X;
						maxX += insets.w;
						minY -= insets.u;
						maxY += insets.J;
					}
				}
				Yx minimumSizes = graph.yT(UR.W);
				if (minimumSizes != null)
				{
					Yp minimumSize = (Yp) minimumSizes.j(group);
					if (minimumSize != null)
					{
						double missingWidth = minimumSize.q - maxX + minX;
						double missingHeight = minimumSize.Y - maxY + minY;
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
				graph.P(group, maxX - minX, maxY - minY);
				graph.F(group, minX, minY);
			}
		}

		private bool FitFixedGroup(RL group, RW graph, Rb placed)
		{
			// Only children that are placed, or that are fixed groups, count toward the box. After
			// the insets, the box is combined with the group's old bounds. The return value tells
			// whether the bounds changed, and PlaceComponentList keeps moving up the ancestors
			// while it is true.
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			RR children = hierarchy.u(group).H();
			while (children.h)
			{
				RL child = children.d;
				if (placed.V(child) || hierarchy.ll(child) && !partialGroups.V(child))
				{
					Yd rect = graph.lQ(children.d);
					minX = Eq.U(minX, rect.a_, 684, 'ʪ');
					maxX = Ybi.FSm.h(maxX, rect.a_ + rect.U, 30, 108);
					minY = Eq.U(minY, rect.y, 601, 'ɟ');
					maxY = Ybi.FSm.h(maxY, rect.y + rect.T, 952, 970);
				}
				children.G();
			}
			Yx insetsProvider = graph.yT(UR.b);
			if (insetsProvider != null)
			{
				Rn insets = RO.HA(insetsProvider.j(group));
				if (insets != null)
				{
					minX -= insets.X;
					maxX += insets.w;
					minY -= insets.u;
					maxY += insets.J;
				}
			}
			Yd oldBounds = graph.lQ(group);
			minX = Eq.U(minX, oldBounds.H, 850, '͔');
			minY = Eq.U(minY, oldBounds.da, 415, 'ƙ');
			maxX = Ybi.FSm.h(maxX, oldBounds.H + oldBounds.q, 873, 795);
			maxY = Ybi.FSm.h(maxY, oldBounds.da + ((Yp) oldBounds).Y, 489, 411);
			graph.P(group, maxX - minX, maxY - minY);
			graph.F(group, minX, minY);
			return !graph.lQ(group).Equals(oldBounds);
		}

		private Rn GetInsets(RL group, zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			Yx insetsProvider = graph.yT(UR.b);
			if (insetsProvider != null)
			{
				Rn insets = RO.HA(insetsProvider.j(group));
				if (insets != null)
				{
					return insets;
				}
			}
			return NoInsets;
		}

		private YnW CreatePlacementArea(RY component, RW graph, Rb placed, Yd bounds)
		{
			// The area starts as the interior of the parent group, i.e. its bounds minus its
			// insets. With parent bounds (0,0,200,100) and insets of 10 on each side it is
			// (10,10,180,80). For a top-level component it stays null.
			YnW area = new YnW();
			RL first = component.e();
			RL parent = hierarchy.Y(first);
			if (parent != null)
			{
				Yd parentBounds = graph.lQ(parent);
				Rn insets = GetInsets(parent, graph);
				area.D = new Yd(parentBounds.H + insets.X, parentBounds.da + insets.u, parentBounds.q - insets.X - insets.w, ((Yp) parentBounds).Y - insets.u - insets.J);
				// ccx is set when the parent is a fixed group and fixed-group resizing is on, or
				// when placer.i() returns true.
				area.ccx = !partialGroups.V(parent) && fixedGroupResizing || placer.i();
			}
			if (bounds != null)
			{
				area.D = Union(area.D, bounds);
			}
			// When ccx is set, every fixed group in bpb other than the parent becomes an obstacle,
			// provided neither its bounds nor the first node's bounds contain the other (ys). Each
			// obstacle is grown by minimumNodeDistance on every side: (100,100,50,50) with
			// distance 15 gives (85,85,80,80). bpb is filled by CreateConstraintGraph during
			// Prepare, before any placement.
			if (area.ccx)
			{
				Yd firstBounds = graph.lQ(first);
				RR fixedGroups = bpb.H();
				while (fixedGroups.h)
				{
					RL group = fixedGroups.d;
					Yd otherBounds = graph.lQ(group);
					if (group != parent && !otherBounds.ys(firstBounds) && !firstBounds.ys(otherBounds))
					{
						Yd obstacle = new Yd(otherBounds.H - minimumNodeDistance, otherBounds.da - minimumNodeDistance, otherBounds.U + 2 * minimumNodeDistance, otherBounds.T + 2 * minimumNodeDistance);
						area.ccw.Add(obstacle);
					}
					fixedGroups.G();
				}
			}
			// Group siblings that are already placed, or that are fixed, are also obstacles, grown
			// the same way.
			RR siblings = hierarchy.u(parent).H();
			while (siblings.h)
			{
				RL sibling = siblings.d;
				if (hierarchy.ll(sibling))
				{
					if (placed.V(sibling) || !partialGroups.V(sibling))
					{
						Yd siblingBounds = graph.lQ(sibling);
						Yd obstacle = new Yd(siblingBounds.H - minimumNodeDistance, siblingBounds.da - minimumNodeDistance, siblingBounds.U + 2 * minimumNodeDistance, siblingBounds.T + 2 * minimumNodeDistance);
						area.ccw.Add(obstacle);
					}
				}
				siblings.G();
			}
			// The node's partition cell, when partition data exists, extends the area.
			Yd partitionBounds = GetPartitionBounds(graph, first);
			if (partitionBounds != null)
			{
				area.D = Union(area.D, partitionBounds);
			}
			// The group bounds calculator is used only when there is still no area, and its result
			// is kept only when it has positive width and height.
			if (groupBoundsCalculator != null && area.D == null)
			{
				Yd groupArea = groupBoundsCalculator.o(first, graph, placed);
				if (groupArea != null)
				{
					Yd union = Union(area.D, groupArea);
					if (union.q > 0d && ((Yp) union).Y > 0d)
					{
						area.D = union;
					}
				}
			}
			return area;
		}

		private Yp GetFixedAncestorSize(RW graph, RL node)
		{
			// Skips partial ancestors, because their size is not known yet. It returns the bounds
			// of the nearest fixed ancestor, or 0 by 0 when there is none.
			RL ancestor = hierarchy.Y(node);
			while (ancestor != null && partialGroups.V(ancestor))
			{
				ancestor = hierarchy.Y(ancestor);
			}
			if (ancestor != null)
			{
				return graph.lQ(ancestor);
			}
			return new Yp(0d, 0d);
		}

		private double GetLayerCoordinate(Oq nodeInfo)
		{
			// Orientations 2 and 3 subtract the copied b from i, and orientations 1 and 2 do the
			// same with Y and K in GetSequenceCoordinate. These are the fields bL copied from the
			// layer data.
			if (layoutOrientation == 2 || layoutOrientation == 3)
			{
				return nodeInfo.i - nodeInfo.b;
			}
			return nodeInfo.i;
		}

		private double GetSequenceCoordinate(OY edgeInfo)
		{
			if (layoutOrientation == 2 || layoutOrientation == 1)
			{
				return edgeInfo.K - edgeInfo.Y;
			}
			return edgeInfo.K;
		}

		private Yd GetPartitionBounds(RW graph, RL node)
		{
			// Walks every cell of the node's partition entry and builds the layer range from each
			// row's Y and b − R, and the sequence range from each column's U and Y − d.
			// Orientations 1 and 3 swap the two axes in the result. Nodes without partition data
			// give null.
			Yx partitions = graph.yT(ap.abj);
			if (partitions != null && partitions.j(node) != null)
			{
				double minLayer = double.MaxValue;
				double minSequence = double.MaxValue;
				double maxLayer = double.MinValue;
				double maxSequence = double.MinValue;
				OR cell = (OR) partitions.j(node);
				Rk cells = cell.l.y();
				while (cells.H)
				{
					OR.Aq entry = (OR.Aq) cells.M();
					Oq row = entry.U;
					minLayer = Eq.U(minLayer, GetLayerCoordinate(row) + row.Y, 993, 'ϧ');
					maxLayer = Ybi.FSm.h(maxLayer, GetLayerCoordinate(row) + row.b - row.R, 967, 949);
					OY column = entry.I;
					minSequence = Eq.U(minSequence, GetSequenceCoordinate(column) + column.U, 568, 'Ⱦ');
					maxSequence = System.Math.Max(maxSequence, GetSequenceCoordinate(column) + column.Y - column.d);
				}
				if (layoutOrientation == 1 || layoutOrientation == 3)
				{
					return new Yd(minSequence, minLayer, maxSequence - minSequence, maxLayer - minLayer);
				}
				return new Yd(minLayer, minSequence, maxLayer - minLayer, maxSequence - minSequence);
			}
			return null;
		}

		private bool UpdateGroupSize(RW graph, RL group, bool fromSketch, Rb placed)
		{
			// Gap between packed items, 20 with the default distance of 15.
			double spacing = 5 + minimumNodeDistance;
			Yf contents = new Yf();
			// The room available is the fixed ancestor's size, narrowed by the partition bounds
			// when they exist.
			Yp ancestorSize = GetFixedAncestorSize(graph, group);
			Yp partitionSize = GetPartitionBounds(graph, group);
			Yp available;
			if (partitionSize == null)
			{
				available = ancestorSize;
			}
			else
			{
				available = new Yp(Eq.U(ancestorSize.q, partitionSize.q, 671, 'ʙ'), Eq.U(ancestorSize.Y, partitionSize.Y, 927, 'Ι'));
			}
			double width = 0d;
			double height = 0d;
			// Packs the placed children one after another. Each time it compares the room that
			// would remain along each axis if the item were added, and grows the packed size along
			// the axis with more room left, adding spacing there. Along the other axis the sizes
			// are combined through Ybi.FSm.h.
			RR children = hierarchy.u(group).H();
			while (children.h)
			{
				RL child = children.d;
				if (placed.V(child))
				{
					contents.Add(graph.lQ(child));
					if (available.T - (height + graph.lT(child)) > available.U - (width + graph.ll(child)))
					{
						height += graph.lT(child) + spacing;
						width = Ybi.FSm.h(width, graph.ll(child), 291, 337);
					}
					else
					{
						height = Ybi.FSm.h(height, graph.lT(child), 990, 940);
						width += graph.ll(child) + spacing;
					}
				}
				children.G();
			}
			// Nested components join the packing. A group component uses its stored required size
			// and its content box grown by its insets; a node component uses its current bounds.
			Yf components = (Yf) groupComponents.j(group);
			if (components != null)
			{
				Yk it = components.v();
				while (it.h)
				{
					RY component = (RY) it.U;
					RL first = component.e();
					if (hierarchy.ll(first))
					{
						Yp size = (Yp) requiredGroupSizes.j(first);
						if (available.T - (height + size.T) > available.U - (width + size.U))
						{
							height += size.T + spacing;
							width = Ybi.FSm.h(width, size.U, 769, 883);
						}
						else
						{
							height = Ybi.FSm.h(height, size.T, 950, 964);
							width += size.U + spacing;
						}
						Yd content = (Yd) groupContentBounds.j(first);
						if (content != null)
						{
							Rn insets = GetInsets(first, graph);
							contents.Add(new Yd(content.H - insets.X, content.da - insets.u, content.q + insets.X + insets.w, ((Yp) content).Y + insets.u + insets.J));
						}
					}
					else
					{
						Yn bounds = GetComponentBounds(graph, component);
						if (available.T - (height + bounds.I) > available.U - (width + bounds.H))
						{
							height += bounds.I + spacing;
							width = Ybi.FSm.h(width, bounds.H, 411, 489);
						}
						else
						{
							height = Ybi.FSm.h(height, bounds.I, 759, 645);
							width += bounds.H + spacing;
						}
					}
					it.G();
				}
			}
			Yd contentBounds = GetBounds(contents);
			groupContentBounds.j(group, contentBounds);
			// With fromSketch, or for an empty group, the current bounds are stored unchanged and
			// the result is false. Otherwise the method returns true only when a previously stored
			// size differs from the new one. The first computation returns false.
			if (fromSketch || hierarchy.u(group).C <= 0)
			{
				requiredGroupSizes.j(group, graph.lQ(group));
				return false;
			}
			Yp oldSize = (Yp) requiredGroupSizes.j(group);
			Yp newSize = GetRequiredSize(group, contentBounds, width, height, graph);
			requiredGroupSizes.j(group, newSize);
			if (oldSize == null)
			{
				return false;
			}
			return !UW.YS.l<object, object>(oldSize, newSize, 863, '̥');
		}

		private void PlaceComponents(RW graph, RY[] components, bool fromSketch)
		{
			// placed and fixedSet start with all fixed nodes. obstacles accepts placed nodes that
			// are not groups. edgeMarks starts true for edges whose two ends share a label, which
			// includes edges between two fixed nodes.
			Rb placed = bE.H();
			Rb fixedSet = bE.H();
			RR fixedNodes = box.H();
			while (fixedNodes.h)
			{
				placed.V(fixedNodes.d, true);
				fixedSet.V(fixedNodes.d, true);
				fixedNodes.G();
			}
			Yx obstacles = new PlacedLeafFilter(this, placed);
			Yz edgeMarks = bE.t();
			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				edgeMarks.V(edge, nodeLabels.j(edge.R) == nodeLabels.j(edge.e));
				edges.G();
			}
			t(graph, fromSketch, fixedSet);
			PlaceComponentList(graph, components, box, fromSketch, placed, fixedSet, edgeMarks, obstacles);
			// When edge direction checking is on, components found to be misplaced are placed a
			// second time.
			if (edgeDirectionCheck)
			{
				ReplaceMisplacedComponents(graph, fromSketch, placed, fixedSet, edgeMarks, obstacles);
			}
		}

		private void ReplaceMisplacedComponents(RW graph, bool fromSketch, Rb placed, Rb fixedSet, Yz edgeMarks, Yx obstacles)
		{
			// A component counts as misplaced when any incoming or outgoing edge at a member has a
			// target Q coordinate that is not greater than its source's.
			for (int index = 0; index < A.Length; index++)
			{
				RY component = A[index];
				bool misplaced = false;
				RR nodes = component.H();
				while (nodes.h)
				{
					RL node = nodes.d;
					Rq inEdges = node.yI();
					while (inEdges.h)
					{
						Yh edge = inEdges.S;
						if (graph.Q(edge.e) <= graph.Q(edge.R))
						{
							misplaced = true;
							break;
						}
						inEdges.G();
					}
					if (misplaced)
					{
						break;
					}
					Rq outEdges = node.yK();
					while (outEdges.h)
					{
						Yh edge = outEdges.S;
						if (graph.Q(edge.e) <= graph.Q(edge.R))
						{
							misplaced = true;
							break;
						}
						outEdges.G();
					}
					if (misplaced)
					{
						break;
					}
					nodes.G();
				}
				if (misplaced)
				{
					// The component is unmarked as placed, and every edge between a still-placed
					// node and a node with a different label loses its mark, before the component
					// is placed again.
					RR members = component.H();
					while (members.h)
					{
						placed.V(members.d, false);
						members.G();
					}
					RR allNodes = graph.fu();
					while (allNodes.h)
					{
						RL node = allNodes.d;
						Rq edges = node.ye();
						while (edges.h)
						{
							Yh edge = edges.S;
							if (placed.V(edge.H(node)) && nodeLabels.j(edge.R) != nodeLabels.j(edge.e))
							{
								edgeMarks.V(edge, false);
							}
							edges.G();
						}
						allNodes.G();
					}
					RY[] single = new RY[1];
					single[0] = component;
					RY noFixedNodes = new RY();
					// The component is placed alone, starting from an empty list of placed nodes.
					PlaceComponentList(graph, single, noFixedNodes, fromSketch, placed, fixedSet, edgeMarks, obstacles);
				}
			}
		}

		private void PlaceComponentList(RW graph, RY[] components, RY fixedNodes, bool fromSketch, Rb placed, Rb fixedSet, Yz edgeMarks, Yx obstacles)
		{
			// placedNodes begins as a copy of the fixed nodes and grows by each node component
			// placed in this call.
			RY placedNodes = new RY(fixedNodes);
			for (int index = 0; index < components.Length; index++)
			{
				RY component = components[index];
				if (component != null && component.C > 0)
				{
					if (partialGroups.V(component.e()))
					{
						RL group = component.e();
						string label = (string) nodeLabels.j(group);
						// For a partial group, the placed endpoints of the group's hierarchy edges
						// join its neighbour list. This changes the shared list stored in
						// fixedNeighbours.
						RY neighbours = (RY) fixedNeighbours.yv(label);
						Rq inEdges = hierarchy.lQ(group).A();
						while (inEdges.h)
						{
							Yh edge = inEdges.S;
							if (placed.V(edge.R))
							{
								neighbours.Add(edge.R);
							}
							inEdges.G();
						}
						Rq outEdges = hierarchy.lO(group).A();
						while (outEdges.h)
						{
							Yh edge = outEdges.S;
							if (placed.V(edge.e))
							{
								neighbours.Add(edge.e);
							}
							outEdges.G();
						}
						Yp size = (Yp) requiredGroupSizes.j(group);
						// The group takes the size UpdateGroupSize worked out before it is
						// positioned.
						graph.S(group, size);
						Yd area = null;
						Yd content = (Yd) groupContentBounds.j(group);
						// The search area is the content box grown by the size surplus on each
						// side. For size 100×60 and content 80×40, dx and dy are 20 and 20, so the
						// area becomes 120 by 80 around the content.
						if (content != null)
						{
							double dx = size.q - content.q;
							double dy = size.Y - ((Yp) content).Y;
							area = new Yd(content.H - dx, content.da - dy, content.q + 2d * dx, ((Yp) content).Y + 2d * dy);
						}
						YnW placementArea = CreatePlacementArea(component, graph, placed, area);
						Yb position = ComputePosition(graph, placedNodes, placed, component, placementArea, !fromSketch, requiredGroupSizes);
						graph.F(group, position);
						placer.f(false);
						// The time budget left is passed on. With a limit of 1000 and 300 already
						// used since startTime, the placer gets 700.
						placer.a(maximumDuration == 2147483647L ? 2147483647L : maximumDuration - RO.H() + startTime);
						// The group's own subtree is left out of the obstacles, so its content
						// does not block its own placement.
						Yx groupObstacles = new SubtreeExcludingFilter(this, group, obstacles);
						placer.w(graph, groupObstacles, (Yx) edgeMarks, component, placementArea, (Ynx) componentCandidates.yv(component), orientationEnabled);
						placed.V(group, true);
					}
					else
					{
						YnW placementArea = CreatePlacementArea(component, graph, placed, null);
						Yb position = ComputePosition(graph, placedNodes, placed, component, placementArea, !fromSketch, requiredGroupSizes);
						Yn bounds = GetComponentBounds(graph, component);
						// Moves the component so that its bounds point (k, i) lands on the
						// computed position. With k = 50 and a target of 120, dx is 70.
						double dx = -(bounds.k - position.bt);
						double dy = -(bounds.i - position.Y);
						Lp.d(graph, component.H(), dx, dy);
						// Node components follow optimizePlacement (j), while groups always pass
						// false at the call above.
						placer.f(j);
						placer.a(maximumDuration == 2147483647L ? 2147483647L : maximumDuration - RO.H() + startTime);
						placer.w(graph, obstacles, (Yx) edgeMarks, component, placementArea, (Ynx) componentCandidates.yv(component), orientationEnabled);
						RR members = component.H();
						while (members.h)
						{
							placed.V(members.d, true);
							members.G();
						}
						placedNodes.x((RE) component);
					}
					RL parent = hierarchy.Y(component.e());
					// When a placed component sits inside a group and resizing is allowed, the
					// parent is grown: partial parents by UpdateGroupSize, fixed ones by
					// FitFixedGroup. The loop moves up the ancestors only while the last step
					// reported a change.
					if (fixedGroupResizing || placer.i())
					{
						if (parent != null)
						{
							bool changed;
							if (partialGroups.V(parent))
							{
								changed = UpdateGroupSize(graph, parent, fromSketch, fixedSet);
							}
							else
							{
								changed = FitFixedGroup(parent, graph, placed);
							}
							RL ancestor = hierarchy.Y(parent);
							while (changed && ancestor != null)
							{
								if (partialGroups.V(ancestor))
								{
									changed = UpdateGroupSize(graph, ancestor, fromSketch, fixedSet);
								}
								else
								{
									changed = FitFixedGroup(ancestor, graph, placed);
								}
								ancestor = hierarchy.Y(ancestor);
							}
						}
					}
					if (routeEdgesPerComponent)
					{
						// Every node that is not yet placed is hidden. The edges of this component
						// whose two endpoint labels differ are then routed at once and marked in
						// edgeMarks, so later placer runs see them.
						bh hider = new bh(graph);
						RR allNodes = graph.fu();
						while (allNodes.h)
						{
							RL node = allNodes.d;
							if (!placed.V(node))
							{
								hider.bD(node);
							}
							allNodes.G();
						}
						RU connectingEdges = new RU();
						RR members = component.H();
						while (members.h)
						{
							RL member = members.d;
							Rq edges = member.ye();
							while (edges.h)
							{
								Yh edge = edges.S;
								if (nodeLabels.j(edge.R) != nodeLabels.j(edge.e))
								{
									connectingEdges.Add(edge);
								}
								edges.G();
							}
							members.G();
						}
						if (!connectingEdges.l)
						{
							tH(graph, connectingEdges);
							Rq routed = connectingEdges.A();
							while (routed.h)
							{
								edgeMarks.V(routed.S, true);
								routed.G();
							}
						}
						hider.YY();
					}
				}
			}
		}

		private void MirrorComponents(RW graph)
		{
			for (int index = 0; index < A.Length; index++)
			{
				RY component = A[index];
				// Tries up to four states per component and keeps the one with the shortest total
				// length of inter-component edges. The states are unchanged, flipped horizontally,
				// flipped both ways and flipped vertically. With orientation on, only the
				// horizontal flip is tried, since a vertical flip would turn the direction around.
				double best = GetInterEdgeLength(graph, component);
				int choice = 0;
				MirrorComponent(graph, component, true);
				double length = GetInterEdgeLength(graph, component);
				if (length < best)
				{
					best = length;
					choice = 1;
				}
				if (orientationEnabled)
				{
					MirrorComponent(graph, component, true);
				}
				else
				{
					// State trace: the horizontal flip gives choice 1. Adding a vertical flip
					// gives choice 2 (both axes). Flipping horizontally again leaves only the
					// vertical flip (choice 3), and a last vertical flip returns to the start.
					MirrorComponent(graph, component, false);
					length = GetInterEdgeLength(graph, component);
					if (length < best)
					{
						best = length;
						choice = 2;
					}
					MirrorComponent(graph, component, true);
					length = GetInterEdgeLength(graph, component);
					if (length < best)
					{
						best = length;
						choice = 3;
					}
					MirrorComponent(graph, component, false);
				}
				// Rebuilds the winning state from the unflipped component with the same flip
				// sequence used while testing.
				switch (choice)
				{
					case 1:
						MirrorComponent(graph, component, true);
						break;
					case 2:
						MirrorComponent(graph, component, true);
						MirrorComponent(graph, component, false);
						break;
					case 3:
						MirrorComponent(graph, component, true);
						MirrorComponent(graph, component, false);
						MirrorComponent(graph, component, true);
						break;
				}
			}
		}

		private double GetInterEdgeLength(RW graph, RY component)
		{
			// Sums Lp.p over the component's inter-component edges, including edges to fixed
			// neighbours.
			double length = 0d;
			RU edges = (RU) interComponentEdges.yv(component);
			Rq it = edges.A();
			while (it.h)
			{
				Yh edge = it.S;
				length += Lp.p(graph, edge.R, edge.e);
				it.G();
			}
			return length;
		}

		private void MirrorComponent(RW graph, RY component, bool horizontal)
		{
			// Moves the component so its bounds point (k, i) sits at the origin, negates one
			// coordinate of every node, of every bend and of both ports of each inner edge, and
			// moves it back. A node 30 to the right of that point ends 30 to the left.
			// Inter-component edges are not changed here.
			RU edges = (RU) innerComponentEdges.yv(component);
			Yn bounds = Lp.F(graph, component.H());
			double dx = 0d - bounds.k;
			double dy = 0d - bounds.i;
			Lp.d(graph, component.H(), dx, dy);
			if (horizontal)
			{
				RR nodes = component.H();
				while (nodes.h)
				{
					RL node = nodes.d;
					graph.W(node, -graph.l(node), graph.Q(node));
					nodes.G();
				}
				Rq it = edges.A();
				while (it.h)
				{
					Yh edge = it.S;
					Rj path = graph.lO(edge);
					Rt mirrored = new Rt();
					Ya points = path.l();
					while (points.h)
					{
						Yb point = points.H;
						mirrored.Add(new Yb(-point.D, point.i));
						points.G();
					}
					Rj mirroredPath = new Rj((RG) mirrored);
					graph.G(edge, mirroredPath);
					Yb sourcePort = graph.lV(edge);
					graph.p(edge, new Yb(-sourcePort.D, sourcePort.i));
					Yb targetPort = graph.lX(edge);
					graph.H(edge, new Yb(-targetPort.D, targetPort.i));
					it.G();
				}
			}
			else
			{
				RR nodes = component.H();
				while (nodes.h)
				{
					RL node = nodes.d;
					graph.W(node, graph.l(node), -graph.Q(node));
					nodes.G();
				}
				Rq it = edges.A();
				while (it.h)
				{
					Yh edge = it.S;
					Rj path = graph.lO(edge);
					Rt mirrored = new Rt();
					Ya points = path.l();
					while (points.h)
					{
						Yb point = points.H;
						mirrored.Add(new Yb(point.D, -point.i));
						points.G();
					}
					Rj mirroredPath = new Rj((RG) mirrored);
					graph.G(edge, mirroredPath);
					Yb sourcePort = graph.lV(edge);
					graph.p(edge, new Yb(sourcePort.D, -sourcePort.i));
					Yb targetPort = graph.lX(edge);
					graph.H(edge, new Yb(targetPort.D, -targetPort.i));
					it.G();
				}
			}
			dx = bounds.k;
			dy = bounds.i;
			Lp.d(graph, component.H(), dx, dy);
		}

		private zaldaNia.jalsaTro.Algorithms.Graph CreateConstraintGraph(RW graph, Rb constraintNodes, RY orderNodes)
		{
			// Every group gets a start and an end node. Components hang from the start of their
			// parent group, or from rootStart, and their order to the parent end follows
			// invertedOrder. When resizing is on, fixed groups and their nested components are
			// also tied to the start of the nearest fixed ancestor.
			zaldaNia.jalsaTro.Algorithms.Graph constraints = new zaldaNia.jalsaTro.Algorithms.Graph();
			Rb groupEnds = bE.H();
			bpb = new RY();
			RR nodes = graph.fu();
			while (nodes.h)
			{
				RL node = nodes.d;
				if (hierarchy.ll(node))
				{
					// Start nodes are kept in constraintNodes. Only fixed groups add their start
					// node to orderNodes and their group node to bpb, which CreatePlacementArea
					// later reads as obstacles.
					RL groupStart = constraints.p();
					constraintNodes.j(node, groupStart);
					if (!partialGroups.V(node))
					{
						orderNodes.Add(groupStart);
						bpb.Add(node);
					}
					RL groupEnd = constraints.p();
					orderNodes.Add(groupEnd);
					groupEnds.j(node, groupEnd);
				}
				nodes.G();
			}
			RL rootStart = constraints.p();
			orderNodes.Add(rootStart);
			RL rootEnd = constraints.p();
			orderNodes.Add(rootEnd);
			for (int index = 0; index < A.Length; index++)
			{
				RY component = A[index];
				RL first = component.e();
				RL parent = hierarchy.Y(first);
				RL parentStart = parent != null ? (RL) constraintNodes.j(parent) : rootStart;
				RL componentNode;
				if (hierarchy.ll(first))
				{
					componentNode = (RL) constraintNodes.j(first);
				}
				else
				{
					// A group component reuses its group's start node; a node component gets a new
					// node of its own, keyed by its first node.
					componentNode = constraints.p();
					constraintNodes.j(first, componentNode);
				}
				constraints.o(parentStart, componentNode);
			}
			if (fixedGroupResizing || placer.i())
			{
				RR fixedGroups = bpb.H();
				while (fixedGroups.h)
				{
					RL group = fixedGroups.d;
					RL groupStart = (RL) constraintNodes.j(group);
					RL ancestor = hierarchy.Y(group);
					while (ancestor != null && partialGroups.V(ancestor))
					{
						ancestor = hierarchy.Y(ancestor);
					}
					RL ancestorStart = ancestor != null ? (RL) constraintNodes.j(ancestor) : rootStart;
					constraints.o(groupStart, ancestorStart);
					Yf pending = (Yf) groupComponents.j(group);
					if (pending != null)
					{
						// pending is drained with n(). When a component is itself a partial group
						// with components of its own, those are appended as well, so the whole
						// nested set is tied to the ancestor start.
						while (!pending.l)
						{
							RY component = (RY) pending.n();
							RL first = component.e();
							RL componentNode = (RL) constraintNodes.j(first);
							constraints.o(componentNode, ancestorStart);
							if (partialGroups.V(first) && groupComponents.j(first) != null)
							{
								pending.x((RE) (Yf) groupComponents.j(first));
							}
						}
					}
					fixedGroups.G();
				}
			}
			Rb invertedOrder = bE.H();
			// Hc fills invertedOrder; components found in it get the edge to their parent end
			// reversed.
			Hc(invertedOrder);
			for (int index = 0; index < A.Length; index++)
			{
				RY component = A[index];
				RL first = component.e();
				RL componentNode = (RL) constraintNodes.j(first);
				RL parent = hierarchy.Y(first);
				RL parentEnd = parent != null ? (RL) groupEnds.j(parent) : rootEnd;
				if (!invertedOrder.V(first))
				{
					constraints.o(parentEnd, componentNode);
				}
				else
				{
					constraints.o(componentNode, parentEnd);
				}
			}
			// A cycle would leave no valid order, so construction stops with an exception.
			if (Eq.l(constraints))
			{
				throw new System.Exception("constraint graph is cyclic!");
			}
			return constraints;
		}

		private void SortComponents(RW graph)
		{
			Rb constraintNodes = bE.H();
			RY orderNodes = new RY();
			zaldaNia.jalsaTro.Algorithms.Graph constraints = CreateConstraintGraph(graph, constraintNodes, orderNodes);
			ComponentQueue queue = new ComponentQueue(graph, constraints, constraintNodes, orderNodes);
			int count = A.Length;
			for (int index = 0; index < count; index++)
			{
				RY component = A[index];
				string label = (string) nodeLabels.j(component.e());
				RY neighbours = (RY) fixedNeighbours.yv(label);
				// Each component enters the queue under its first node, with the priority Yq gives
				// for its current fixed neighbours.
				int priority = this.Yq(component.e(), graph, neighbours);
				queue.yq(component.e(), priority);
			}
			Rt done = new Rt();
			RY[] sorted = new RY[count];
			int position = 0;
			while (!queue.Empty)
			{
				// bC returns the best allowed component and removes its constraint node. The
				// component is recorded in that order, and its label is marked done.
				RL next = queue.bC();
				RY component = (RY) nodeComponents.yv(next);
				sorted[position] = component;
				position++;
				string label = (string) nodeLabels.j(next);
				done.Add(label);
				RR members = component.H();
				while (members.h)
				{
					RL member = members.d;
					Rq edges = member.ye();
					while (edges.h)
					{
						Yh edge = edges.S;
						RL opposite = edge.H(member);
						string oppositeLabel = (string) nodeLabels.j(opposite);
						RY oppositeComponent = (RY) nodeComponents.yv(opposite);
						// Each neighbouring component that is not done and still queued gains the
						// member just ordered as a neighbour, plus the edge to it, and its
						// priority is computed again. Nodes labelled RemainingLabel are skipped.
						if (!sM.Tn.a<string, string>(oppositeLabel, RemainingLabel, 368, 'š') && !done.Contains(oppositeLabel) && queue.Lx(oppositeComponent.e()))
						{
							RY neighbours = (RY) fixedNeighbours.yv(oppositeLabel);
							neighbours.Add(member);
							RU neighbourEdges = (RU) fixedNeighbourEdges.yv(oppositeLabel);
							neighbourEdges.Add(edge);
							int priority = this.Yq(oppositeComponent.e(), graph, neighbours);
							queue.yk(oppositeComponent.e(), priority);
						}
						edges.G();
					}
					members.G();
				}
			}
			A = sorted;
		}

		private Yb ClampToArea(double x, double y, Yn size, Yd area)
		{
			// Shrinks the area by half the component size on each side and moves an outside point
			// to the nearest side or corner of that inner box. With area (0,0,100,100) and size
			// 20×10, the inner box is (10,5,80,90), so (−5,50) becomes (10,50) and (−5,−5) becomes
			// (10,5).
			Yd inner = new Yd(area.a_ + size.H / 2d, area.y + size.I / 2d, area.U - size.H, area.T - size.I);
			double left = inner.a_;
			double top = inner.y;
			double width = inner.U;
			double height = inner.T;
			if (!inner.Q(x, y))
			{
				if (x <= left)
				{
					if (y <= top)
					{
						x = left;
						y = top;
					}
					else if (y <= top + height)
					{
						x = left;
					}
					else if (y > top + height)
					{
						x = left;
						y = top + height;
					}
				}
				else if (x <= left + width)
				{
					if (y <= top)
					{
						y = top;
					}
					else if (y <= top + height)
					{
					}
					else if (y > top + height)
					{
						y = top + height;
					}
				}
				else if (x > left + width)
				{
					if (y <= top)
					{
						x = left + width;
						y = top;
					}
					else if (y <= top + height)
					{
						x = left + width;
					}
					else if (y > top + height)
					{
						x = left + width;
						y = top + height;
					}
				}
			}
			return new Yb(x, y);
		}

		private static RY FindPlacedNeighbours(RW graph, RY component, Rb placed)
		{
			RY result = new RY();
			// Gs.r yields layers around the component. layers[0] is skipped, and the loop stops
			// after the first later layer that holds any placed node, so only the nearest placed
			// nodes are returned.
			RY[] layers = Gs.r(graph, component);
			for (int index = 1; index < layers.Length; index++)
			{
				if (!result.l)
				{
					break;
				}
				RY layer = layers[index];
				RR it = layer.H();
				while (it.h)
				{
					RL node = it.d;
					if (placed.V(node))
					{
						result.Add(node);
					}
					it.G();
				}
			}
			return result;
		}

		private static Lb GetBestPortCandidate(Yh edge, bool source, RW graph)
		{
			// Picks the port candidate with the lowest cost e. On a tie it prefers one whose L is
			// false, or one having LL.N when the current best lacks it. The winner is returned
			// only if it lacks LL.N or has L set; otherwise the result is null.
			Yx candidates = source ? graph.yT(Lb.q) : graph.yT(Lb.le);
			if (candidates == null)
			{
				return null;
			}
			RE list = (RE) candidates.j(edge);
			if (list == null || list.l)
			{
				return null;
			}
			Rk it = list.y();
			Lb best = (Lb) it.M();
			double bestCost = best.e;
			while (it.H)
			{
				Lb candidate = (Lb) it.M();
				double cost = candidate.e;
				if (cost < bestCost || cost == bestCost && (best.L && !candidate.L || !best.g(LL.N) && candidate.g(LL.N)))
				{
					best = candidate;
					bestCost = cost;
				}
			}
			if (!best.g(LL.N) || best.L)
			{
				return best;
			}
			return null;
		}

		private static Yb GetPortLocation(Yh edge, bool source, RW graph)
		{
			// A UU constraint with v set returns the edge's current end point. A constraint
			// without d maps B, O, U and f to the midpoints of the sides at y, y + T, a_ and a_ +
			// U. Otherwise the best port candidate decides, and the node center is used when
			// nothing applies.
			RL node = source ? edge.R : edge.e;
			UU constraint = source ? UU.p(graph, edge) : UU.z(graph, edge);
			if (constraint != null)
			{
				if (constraint.v)
				{
					if (source)
					{
						return graph.lY(edge);
					}
					return graph.lk(edge);
				}
				if (!constraint.d)
				{
					Yd nodeBounds = graph.lQ(node);
					if (constraint.B)
					{
						return new Yb(nodeBounds.a_ + nodeBounds.U * 0.5, nodeBounds.y);
					}
					if (constraint.O)
					{
						return new Yb(nodeBounds.a_ + nodeBounds.U * 0.5, nodeBounds.y + nodeBounds.T);
					}
					if (constraint.U)
					{
						return new Yb(nodeBounds.a_, nodeBounds.y + nodeBounds.T * 0.5);
					}
					if (constraint.f)
					{
						return new Yb(nodeBounds.a_ + nodeBounds.U, nodeBounds.y + nodeBounds.T * 0.5);
					}
				}
			}
			Lb candidate = GetBestPortCandidate(edge, source, graph);
			if (candidate == null)
			{
				return graph.Y(node);
			}
			if (candidate.L)
			{
				Yb center = graph.Y(node);
				// With L set, the candidate offsets t and i are added to the node center.
				return new Yb(center.D + candidate.t, center.i + candidate.i);
			}
			if (candidate.g(LL.N))
			{
				return graph.Y(node);
			}
			Yd bounds = graph.lQ(node);
			if (candidate.A == LL.A)
			{
				return new Yb(bounds.a_ + bounds.U * 0.5, bounds.y);
			}
			if (candidate.A == LL.Q)
			{
				return new Yb(bounds.a_ + bounds.U * 0.5, bounds.y + bounds.T);
			}
			if (candidate.A == LL.y)
			{
				return new Yb(bounds.a_, bounds.y + bounds.T * 0.5);
			}
			if (candidate.A == LL.p)
			{
				return new Yb(bounds.a_ + bounds.U, bounds.y + bounds.T * 0.5);
			}
			return graph.Y(node);
		}

		private Yb GetPreferredCenter(RY component, RU edges, Yb center, RW graph)
		{
			// Moves the center by the port offset of each fixed-neighbour edge, oriented from the
			// component toward the neighbour, and averages the results. With center (0,0) and one
			// outgoing edge with ports (10,0) and (110,50), the result is (100,50).
			string label = (string) nodeLabels.j(component.e());
			double sumX = 0d;
			double sumY = 0d;
			Rq it = edges.A();
			while (it.h)
			{
				Yh edge = it.S;
				Yb sourcePort = GetPortLocation(edge, true, graph);
				Yb targetPort = GetPortLocation(edge, false, graph);
				bool outgoing = UW.YS.l<object, object>(label, nodeLabels.j(edge.R), 370, 'Ĉ');
				double offsetX = outgoing ? targetPort.bt - sourcePort.bt : sourcePort.bt - targetPort.bt;
				double offsetY = outgoing ? targetPort.Y - sourcePort.Y : sourcePort.Y - targetPort.Y;
				sumX += center.D + offsetX;
				sumY += center.i + offsetY;
				it.G();
			}
			int count = edges.C;
			return new Yb(sumX / count, sumY / count);
		}

		private Yb ComputePosition(RW graph, RY placedNodes, Rb placed, RY component, YnW area, bool useBarycenter, Rb groupSizes)
		{
			// useBarycenter is false when placing from the sketch, so the current center is kept.
			// Otherwise a partial group goes to the average of its neighbours, and a node
			// component goes to GetPreferredCenter. A component without neighbours goes to the
			// average of the nearest placed nodes, and failing that to lastCenter or the origin.
			string label = (string) nodeLabels.j(component.e());
			RY neighbours = (RY) fixedNeighbours.yv(label);
			Yn bounds = GetComponentBounds(graph, component);
			Yb center = new Yb(bounds.k, bounds.i);
			double centerX = 0d;
			double centerY = 0d;
			if (!useBarycenter)
			{
				centerX = bounds.k;
				centerY = bounds.i;
			}
			else if (neighbours.C > 0)
			{
				if (partialGroups.V(component.e()))
				{
					RR it = neighbours.H();
					while (it.h)
					{
						RL neighbour = it.d;
						centerX += graph.l(neighbour);
						centerY += graph.Q(neighbour);
						it.G();
					}
					centerX /= neighbours.C;
					centerY /= neighbours.C;
				}
				else
				{
					RU neighbourEdges = (RU) fixedNeighbourEdges.yv(label);
					Yb preferred = GetPreferredCenter(component, neighbourEdges, center, graph);
					centerX = preferred.D;
					centerY = preferred.i;
				}
			}
			else
			{
				RY nearest = FindPlacedNeighbours(graph, component, placed);
				if (!nearest.l)
				{
					RR it = nearest.H();
					while (it.h)
					{
						RL node = it.d;
						centerX += graph.l(node);
						centerY += graph.Q(node);
						it.G();
					}
					centerX /= nearest.C;
					centerY /= nearest.C;
				}
				else
				{
					centerX = lastCenter != null ? lastCenter.bt : 0d;
					centerY = lastCenter != null ? lastCenter.Y : 0d;
				}
			}
			// Any computed point is then held inside the placement area.
			if (area != null && area.D != null)
			{
				Yb clamped = ClampToArea(centerX, centerY, bounds, area.D);
				centerX = clamped.D;
				centerY = clamped.i;
			}
			if (orientationEnabled)
			{
				// With orientation on, Ynh builds candidates around the point using
				// componentDistance. Only the y of the first candidate is taken, again kept within
				// the area by half the component height.
				Ynh layerPlacer = new Ynh();
				layerPlacer.a(componentDistance);
				Ynx candidates = layerPlacer.F(graph, component, placedNodes, placed, interComponentEdges, new Yb(centerX, centerY), j, area, partialGroups, groupSizes);
				componentCandidates.U(component, candidates);
				if (candidates.C > 0)
				{
					YE firstCandidate = (YE) ((RE) candidates).y().M();
					if (firstCandidate != null)
					{
						centerY = firstCandidate.E.i;
						if (area != null && area.D != null)
						{
							double minY = area.D.da + bounds.I / 2d;
							double maxY = area.D.da + ((Yp) area.D).Y - bounds.I / 2d;
							if (minY > centerY)
							{
								centerY = minY;
							}
							else if (maxY < centerY)
							{
								centerY = maxY;
							}
						}
					}
				}
			}
			else if (j)
			{
				Ynz candidateFactory = new Ynz();
				Yb preferredCenter = new Yb(centerX, centerY);
				Ynh.Fbl region;
				if (area != null && area.D != null)
				{
					region = new Ynh.Fbl(area.D.a_, area.D.y, area.D.U, area.D.T, preferredCenter);
				}
				else
				{
					// Without an area, candidates are searched in a fixed square from −10000 to
					// 20000 on both axes.
					region = new Ynh.Fbl(-10000d, -10000d, 30000d, 30000d, preferredCenter);
				}
				Ynx candidates = candidateFactory.W(graph, placedNodes, component, region, preferredCenter, false);
				componentCandidates.U(component, candidates);
			}
			// The result is kept as lastCenter, the fallback for the next component that has no
			// placed nodes near it.
			lastCenter = new Yb(centerX, centerY);
			return lastCenter;
		}

		private static double GetVerticalGap(Yh edge, RW graph)
		{
			// Returns the empty space between the two node boxes along y, or 0 when they overlap
			// there. A source at y = 0 with T = 20 and a target at y = 50 give 30.
			Yd source = graph.lQ(edge.R);
			Yd target = graph.lQ(edge.e);
			if (source.y + source.T < target.y)
			{
				return target.y - (source.y + source.T);
			}
			if (target.y + target.T < source.y)
			{
				return source.y - (target.y + target.T);
			}
			return 0d;
		}

		protected virtual void tH(RW graph, RU edges)
		{
			// tH routes the inter-component edges and tt the partial edges between fixed nodes;
			// both go through RouteEdges unless a subclass overrides them.
			RouteEdges(graph, edges.A());
		}

		protected virtual void tt(RW graph, RU edges)
		{
			RouteEdges(graph, edges.A());
		}

		private void RouteEdges(RW graph, Rq edges)
		{
			// The edges are marked in a fresh graph map that stays registered under bot while the
			// router runs. Any earlier data under bot is put back afterwards, and the map is then
			// released with kX.
			Yz selection = graph.fx();
			while (edges.h)
			{
				selection.V(edges.S, true);
				edges.G();
			}
			object key = bot;
			Yx previous = graph.yT(key);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(key, (Yx) selection);
			// A custom router set through P always wins. Otherwise the stored strategy picks one
			// of the routing methods below.
			if (customEdgeRouter)
			{
				RouteCustom(graph);
			}
			else if (edgeRoutingStrategy == 0 || edgeRoutingStrategy == 4)
			{
				RouteOrthogonally(graph, selection);
			}
			else if (edgeRoutingStrategy == 1)
			{
				RouteStraight(graph);
			}
			else if (edgeRoutingStrategy == 2)
			{
				RouteAutomatically(graph, selection);
			}
			else if (edgeRoutingStrategy == 3)
			{
				RouteOrganic(graph, selection);
			}
			graph.kR(key);
			if (previous != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(key, previous);
			}
			graph.kX(selection);
		}

		private static bool IsMostlyOrthogonal(RW graph, Yx filter)
		{
			// Looks only at edges the filter accepts, or at all edges when it is null. An edge
			// counts as straight when its path has two points (vd() == 2). It counts as orthogonal
			// unless some segment has both extents above 0.001 and unequal by more than 0.001.
			int count = 0;
			int orthogonal = 0;
			int straight = 0;
			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				if (filter == null || filter.V(edge))
				{
					count++;
					Rj path = graph.lF(edge);
					if (path.vd() == 2)
					{
						straight++;
					}
					bool isOrthogonal = true;
					YG segments = path.vE();
					while (segments.h)
					{
						YE segment = segments.J;
						double dx = RV.C(segment.L, 'ǳ', 479);
						double dy = RV.C(segment.g, '(', 4);
						if (dx > 0.001 && dy > 0.001 && RV.C(dx - dy, '̺', 790) > 0.001)
						{
							isOrthogonal = false;
							break;
						}
						segments.G();
					}
					if (isOrthogonal)
					{
						orthogonal++;
					}
				}
				edges.G();
			}
			// Returns true when all counted edges are orthogonal, which includes the case of no
			// edges. It returns false when the orthogonal ones are not more than the straight
			// ones; otherwise a majority decides. With 10 edges, 6 orthogonal and 4 straight, the
			// result is true.
			if (orthogonal == count)
			{
				return true;
			}
			if (orthogonal <= straight)
			{
				return false;
			}
			return orthogonal > 0.5 * count;
		}

		private void RouteAutomatically(RW graph, Yz selection)
		{
			Lj previousRouter = edgeRouter;
			Yx partialNodes = graph.yT(bor);
			Yx partialEdges = graph.yT(bos);
			Yx fixedEdges = new FixedEdgeSelection(partialNodes, partialEdges);
			// Looks only at fixed edges, via FixedEdgeSelection. The Oz router gets J set when the
			// fixed part is only mostly orthogonal rather than reported orthogonal by Lp.u.
			bool orthogonalLayout = Lp.u(graph, fixedEdges);
			if (orthogonalLayout || IsMostlyOrthogonal(graph, fixedEdges))
			{
				Oz orthogonalRouter = new Oz();
				orthogonalRouter.i = bot;
				orthogonalRouter.J = !orthogonalLayout;
				edgeRouter = orthogonalRouter;
				RouteOrthogonally(graph, selection);
			}
			else
			{
				FJW straightRouter = new FJW();
				straightRouter.E = bot;
				edgeRouter = straightRouter;
				RouteStraight(graph);
			}
			// The router chosen for this call is dropped again, so edgeRouter stays null for
			// strategy 2.
			edgeRouter = previousRouter;
		}

		private void RouteOrthogonally(RW graph, Yz selection)
		{
			// HS must configure the router first, because it sets E, J and the Oh settings that
			// the port constraints below depend on.
			HS(edgeRouter);
			Yx previousSourceConstraints = graph.yT(Up.t);
			Yx previousTargetConstraints = graph.yT(Up.M);
			if (orientationEnabled)
			{
				Rb sourceConstraints = bE.H();
				Rb targetConstraints = bE.H();
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(Up.t, (Yx) sourceConstraints);
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(Up.M, (Yx) targetConstraints);
				Rq edges = graph.fp();
				while (edges.h)
				{
					Yh edge = edges.S;
					Oh settings = ((Oz) edgeRouter).L;
					// With orientation on, each selected edge whose endpoints are at least I + V +
					// 5 apart vertically is pinned through UU.Q: kind 2 at the end with the
					// smaller Q coordinate and kind 1 at the other. The maps are registered under
					// Up.t and Up.M only for this run, and any earlier data is restored
					// afterwards.
					double requiredGap = settings.I + settings.V + 5d;
					if (selection.V(edge) && GetVerticalGap(edge, graph) >= requiredGap)
					{
						if (graph.Q(edge.R) < graph.Q(edge.e))
						{
							sourceConstraints.j(edge, UU.Q((Ui) 2));
							targetConstraints.j(edge, UU.Q((Ui) 1));
						}
						else
						{
							sourceConstraints.j(edge, UU.Q((Ui) 1));
							targetConstraints.j(edge, UU.Q((Ui) 2));
						}
					}
					edges.G();
				}
			}
			((Oz) edgeRouter).H = Ld.P;
			edgeRouter.bL(graph);
			if (orientationEnabled)
			{
				graph.kR(Up.t);
				if (previousSourceConstraints != null)
				{
					((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(Up.t, previousSourceConstraints);
				}
				graph.kR(Up.M);
				if (previousTargetConstraints != null)
				{
					((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(Up.M, previousTargetConstraints);
				}
			}
		}

		private void RouteCustom(RW graph)
		{
			HS(edgeRouter);
			edgeRouter.bL(graph);
		}

		private void RouteStraight(RW graph)
		{
			HS(edgeRouter);
			edgeRouter.bL(graph);
		}

		private void RouteOrganic(RW graph, Yx selection)
		{
			// fL reads its selection under fL.acg, so the selection is registered there for the
			// run and any earlier data is restored afterwards.
			Yx previous = graph.yT(fL.acg);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(fL.acg, selection);
			HS(edgeRouter);
			edgeRouter.bL(graph);
			graph.kR(fL.acg);
			if (previous != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(fL.acg, previous);
			}
		}

		protected virtual void HS(Lj router)
		{
			// A router set through P is used exactly as given. Built-in orthogonal routers get J
			// true for strategy 4, which is the sole difference between strategies 0 and 4;
			// strategy 2 keeps the J that RouteAutomatically chose.
			if (customEdgeRouter)
			{
				return;
			}
			if (router is Oz)
			{
				Oz orthogonalRouter = (Oz) router;
				orthogonalRouter.E = 4d;
				orthogonalRouter.J = edgeRoutingStrategy == 4 || (edgeRoutingStrategy == 2 && orthogonalRouter.J);
				Oh settings = orthogonalRouter.L;
				settings.q = 5d;
				settings.E = orientationEnabled ? Uj.H : Uj.I;
			}
		}

		private Yn GetComponentBounds(RW graph, RY component)
		{
			return Lp.F(graph, component.H());
		}

		private void HideCrossPartitionEdges(RW graph, bh hider)
		{
			// Edges whose two endpoints lie in different, non-null partition cells are hidden, so
			// they cannot join nodes of different cells into one component.
			Yx partitions = graph.yT(ap.abj);
			if (partitions != null)
			{
				Rq edges = graph.fp();
				while (edges.h)
				{
					Yh edge = edges.S;
					OR sourceCell = (OR) partitions.j(edge.R);
					OR targetCell = (OR) partitions.j(edge.e);
					if (sourceCell != null && targetCell != null && !UW.YS.l<object, object>(sourceCell, targetCell, 72, '2'))
					{
						hider.bD(edge);
					}
					edges.G();
				}
			}
		}

		private void HideHierarchyEdges(RW graph, bh hider)
		{
			// For each group node, every edge with a non-null u is hidden, whether it comes from
			// hierarchy.lQ, hierarchy.lO or the node's own ye() list.
			RR nodes = graph.fu();
			while (nodes.h)
			{
				RL node = nodes.d;
				if (hierarchy.ll(node))
				{
					Rq inEdges = hierarchy.lQ(node).A();
					while (inEdges.h)
					{
						Yh edge = inEdges.S;
						if (edge.u != null)
						{
							hider.bD(edge);
						}
						inEdges.G();
					}
					Rq outEdges = hierarchy.lO(node).A();
					while (outEdges.h)
					{
						Yh edge = outEdges.S;
						if (edge.u != null)
						{
							hider.bD(edge);
						}
						outEdges.G();
					}
					Rq edges = node.ye();
					while (edges.h)
					{
						Yh edge = edges.S;
						if (edge.u != null)
						{
							hider.bD(edge);
						}
						edges.G();
					}
				}
				nodes.G();
			}
		}

		private void RestorePosition(RW graph, Yb position)
		{
			// Moves the whole graph by the drift of referenceNode. If it went from (10,10) to
			// (40,25), all nodes move by (−30,−15).
			if (referenceNode != null && position != null)
			{
				Yb current = graph.Y(referenceNode);
				if (current.D != position.D || current.i != position.i)
				{
					double dx = -(current.D - position.D);
					double dy = -(current.i - position.i);
					Lp.d(graph, graph.fu(), dx, dy);
				}
			}
		}

		private static RY[] ClusterComponents(zaldaNia.jalsaTro.Algorithms.Graph graph, RY nodes)
		{
			// Returns an empty array for no nodes. Otherwise EL.G assigns clusters, the nodes are
			// ordered through bM.N with YM.Q(clusters), and runs of equal cluster ids are
			// renumbered from 0. Ids 3, 7, 7 become 0, 1, 1, which gives two components. The
			// cluster map is released with kv before returning.
			if (nodes == null || nodes.l)
			{
				return new RY[0];
			}
			Rb clusters = graph.fY();
			EL.G(graph, clusters, false, 1, graph.a, null);
			RL[] sortedNodes = nodes.Q();
			bM.N(sortedNodes, YM.Q(clusters));
			int current = clusters.T(sortedNodes[0]);
			int clusterIndex = 0;
			for (int index = 0; index < sortedNodes.Length; index++)
			{
				RL node = sortedNodes[index];
				int cluster = clusters.T(node);
				if (cluster != current)
				{
					current = cluster;
					clusterIndex++;
				}
				clusters.T(node, clusterIndex);
			}
			RY[] components = new RY[clusterIndex + 1];
			for (int index = 0; index < components.Length; index++)
			{
				components[index] = new RY();
			}
			for (int index = 0; index < sortedNodes.Length; index++)
			{
				RL node = sortedNodes[index];
				components[clusters.T(node)].Add(node);
			}
			graph.kv(clusters);
			return components;
		}

		/// <summary>
		/// Accepts only edges with no endpoint marked under bor and no mark of their own under bos;
		/// missing data maps count as marking nothing.
		/// </summary>
		private sealed class FixedEdgeFilter : bR
		{
			private readonly Yx partialNodes;
			private readonly Yx partialEdges;

			public FixedEdgeFilter(Yx partialNodes, Yx partialEdges)
			{
				this.partialNodes = partialNodes;
				this.partialEdges = partialEdges;
			}

			public override bool V(object item)
			{
				Yh edge = (Yh) item;
				if (partialNodes != null && (partialNodes.V(edge.R) || partialNodes.V(edge.e)))
				{
					return false;
				}
				if (partialEdges != null && partialEdges.V(edge))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Runs the owner's cB as the stage's inner step; the YRq passed as core goes to the iU
		/// base.
		/// </summary>
		private sealed class CoreStage : iU
		{
			private readonly YRq owner;

			public CoreStage(YRq owner, YRq core) : base((Lj) core)
			{
				this.owner = owner;
			}

			protected internal override void bk(RW graph)
			{
				owner.cB(graph);
			}
		}

		/// <summary>
		/// Key for grouping nodes by parent group and bou id in AssignComponents; two keys match
		/// when both parts match, with null equal only to null.
		/// </summary>
		private sealed class ComponentKey
		{
			private readonly object parent;
			private readonly object componentId;
			private readonly YRq owner;

			internal ComponentKey(YRq owner, object parent, object componentId)
			{
				this.owner = owner;
				this.parent = parent;
				this.componentId = componentId;
			}

			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				if (other == null || (object) RU.x<object>(this, 946, 986) != (object) RU.x<object>(other, 420, 461))
				{
					return false;
				}
				ComponentKey key = (ComponentKey) other;
				if (componentId != null ? !UW.YS.l<object, object>(componentId, key.componentId, 880, '̊') : key.componentId != null)
				{
					return false;
				}
				if (parent != null ? !UW.YS.l<object, object>(parent, key.parent, 661, '˯') : key.parent != null)
				{
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				int hash = parent != null ? YRC.I<object>(parent, 195, 'ü') : 0;
				// Combines the two part hashes with a factor of 31, treating null as 0, so keys
				// that are equal also hash alike.
				hash = 31 * hash + (componentId != null ? YRC.I<object>(componentId, 52, '\u000B') : 0);
				return hash;
			}
		}

		/// <summary>
		/// Rejects every node that hierarchy.lW returns for the group, and otherwise defers to the
		/// wrapped filter.
		/// </summary>
		internal sealed class SubtreeExcludingFilter : bR
		{
			private Rb excluded;
			private Yx filter;
			private readonly YRq owner;

			internal SubtreeExcludingFilter(YRq owner, RL group, Yx filter)
			{
				this.owner = owner;
				this.filter = filter;
				excluded = bE.H();
				RR it = owner.hierarchy.lW(group).H();
				while (it.h)
				{
					RL node = it.d;
					excluded.V(node, true);
					it.G();
				}
			}

			public override bool V(object item)
			{
				return filter.V(item) && !excluded.V(item);
			}
		}

		/// <summary>
		/// Accepts nodes that are marked placed and are not groups, so the placer sees leaf nodes
		/// as obstacles; group areas are handled in CreatePlacementArea.
		/// </summary>
		private sealed class PlacedLeafFilter : bR
		{
			private readonly Rb placed;
			private readonly YRq owner;

			public PlacedLeafFilter(YRq owner, Rb placed)
			{
				this.owner = owner;
				this.placed = placed;
			}

			public override bool V(object item)
			{
				return placed.V(item) && !owner.hierarchy.ll((RL) item);
			}
		}

		/// <summary>
		/// Checks the constraint graph for cycles and throws if one is found. fp.p then fills order
		/// with one number per constraint node, and Compare orders nodes by the numbers at their U
		/// index.
		/// </summary>
		internal sealed class ConstraintOrderComparer : System.Collections.IComparer
		{
			internal int[] order;

			internal ConstraintOrderComparer(zaldaNia.jalsaTro.Algorithms.Graph constraints)
			{
				if (Eq.l(constraints))
				{
					throw new System.Exception("Found cycle in constraint graph!");
				}
				order = new int[constraints.I];
				fp.p(constraints, order);
			}

			public int Compare(object first, object second)
			{
				RL firstNode = (RL) first;
				RL secondNode = (RL) second;
				return YM.h(order[firstNode.U], order[secondNode.U]);
			}
		}

		/// <summary>
		/// S holds the queued component nodes and V the order nodes sorted by
		/// ConstraintOrderComparer. Only nodes whose constraint node is missing or has k equal to 0
		/// may leave the queue.
		/// </summary>
		internal sealed class ComponentQueue : fV
		{
			private RW layoutGraph;
			private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
			private Rb priorities;
			private Rb constraintNodes;

			internal ComponentQueue(RW graph, zaldaNia.jalsaTro.Algorithms.Graph constraints, Rb nodeMap, RY orderNodes)
			{
				layoutGraph = graph;
				constraintGraph = constraints;
				constraintNodes = nodeMap;
				S = new RY();
				priorities = bE.H();
				V = orderNodes;
				orderNodes.ts(new ConstraintOrderComparer(constraints));
			}

			public bool Empty
			{
				get
				{
					return S.l;
				}
			}

			public bool Lx(RL node)
			{
				return S.Contains(node);
			}

			public void yq(RL node, int priority)
			{
				S.Add(node);
				priorities.T(node, priority);
			}

			public RL Min
			{
				get
				{
					if (Empty)
					{
						return null;
					}
					// First drops every order node whose k is 0 from V and passes it to
					// constraintGraph.t, before the best candidate is chosen.
					RR order = V.H();
					while (order.h)
					{
						RL constraintNode = order.d;
						if (constraintNode.k == 0)
						{
							V.RemoveAt(order);
							constraintGraph.t(constraintNode);
						}
						order.G();
					}
					int bestPriority = int.MaxValue;
					RL best = null;
					double bestArea = 0d;
					RR candidates = S.H();
					while (candidates.h)
					{
						RL candidate = candidates.d;
						double area = layoutGraph.ll(candidate) * layoutGraph.lT(candidate);
						int priority = Ly(candidate);
						RL constraintNode = (RL) constraintNodes.j(candidate);
						// Among allowed candidates the smallest priority wins, and ties go to the
						// larger ll × lT product of the candidate node. An empty choice means the
						// constraints block every queued component, and an exception is thrown.
						if (constraintNode == null || constraintNode.k == 0)
						{
							if (bestPriority > priority || bestPriority == priority && area > bestArea)
							{
								bestPriority = priority;
								best = candidate;
								bestArea = area;
							}
						}
						candidates.G();
					}
					if (best == null)
					{
						throw new System.Exception("Found no valid element!");
					}
					return best;
				}
			}

			public RL bC()
			{
				// Removes the chosen node from the queue and passes its constraint node to
				// constraintGraph.t, which can allow further components.
				RL node = Min;
				S.Remove(node);
				RL constraintNode = (RL) constraintNodes.j(node);
				constraintGraph.t(constraintNode);
				return node;
			}

			public void yk(RL node, int priority)
			{
				// Only the priority changes, so the node must already be queued; SortComponents
				// checks that with Lx first.
				priorities.T(node, priority);
			}

			public void bv()
			{
				// Empties the queue and starts a new priority map; bI does the same.
				S.Clear();
				priorities = bE.H();
			}

			public int Ly(RL node)
			{
				return priorities.T(node);
			}

			public void bI()
			{
				bv();
			}
		}

		/// <summary>
		/// Uses the same acceptance rule as FixedEdgeFilter; RouteAutomatically passes it to Lp.u
		/// and IsMostlyOrthogonal to judge only the fixed edges.
		/// </summary>
		private sealed class FixedEdgeSelection : bR
		{
			private readonly Yx partialNodes;
			private readonly Yx partialEdges;

			public FixedEdgeSelection(Yx partialNodes, Yx partialEdges)
			{
				this.partialNodes = partialNodes;
				this.partialEdges = partialEdges;
			}

			public override bool V(object item)
			{
				Yh edge = (Yh) item;
				if (partialNodes != null && (partialNodes.V(edge.R) || partialNodes.V(edge.e)))
				{
					return false;
				}
				if (partialEdges != null && partialEdges.V(edge))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Straight-line router: it passes each edge in its selection to Lp.p, or every edge when
		/// no data is registered under its key.
		/// </summary>
		public class FJW : Lj
		{
			internal object edgeSelectionKey;

			public FJW()
			{
				edgeSelectionKey = UG.D;
			}

			public virtual object E
			{
				get
				{
					return edgeSelectionKey;
				}
				set
				{
					// A null key is rejected, because bL always needs a key to look the selection
					// up.
					if (value == null)
					{
						throw new System.ArgumentException("null");
					}
					edgeSelectionKey = value;
				}
			}

			public virtual bool bb(RW graph)
			{
				return true;
			}

			public virtual void bL(RW graph)
			{
				Yx selection = graph.yT(E);
				Rq edges = graph.fp();
				while (edges.h)
				{
					Yh edge = edges.S;
					if (selection == null || selection.V(edge))
					{
						Lp.p(graph, edge);
					}
					edges.G();
				}
			}
		}
	}
}
