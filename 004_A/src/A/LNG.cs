/*
 * Routes the chosen edges orthogonally: for each edge, MV tries every pairing of a source
 * candidate port with a target candidate port, in both directions, and keeps the route with the
 * lowest cost. Route turns the layout so that the source port lies on the top side, appends one of
 * a fixed set of bend patterns chosen from the boxes' relative position and the target side, and
 * turns the points back. BTG sums length, bend, crossing, port and mode penalty terms. Crossings
 * are found in two sorted sweep event lists, one along x and one along y. InitializeEvents fills
 * them with node bounds and the segments of edges that are not routed, and AddPathEvents adds each
 * new route, so later edges pay for crossing earlier ones.
 */
using System;

namespace A
{
	/// <summary>
	/// Routes edges orthogonally by evaluating simple bend patterns between all
	/// candidate ports of the source and target node and keeping the route with the
	/// lowest cost.
	/// </summary>
	public class LNG : KY
	{
		/// <summary>
		/// Penalty that BTG adds to a route whose ClassifyPath shape does not fit the current mode.
		/// </summary>
		private const int MaxCost = 100000;
		/// <summary>
		/// Codes returned by GetDirection for where the target box lies relative to the source box,
		/// with y growing downward, so TargetAbove means smaller y; Route picks its bend pattern by
		/// them.
		/// </summary>
		private const sbyte TargetBelow = 0;
		private const sbyte TargetAbove = 1;
		private const sbyte TargetRight = 2;
		private const sbyte TargetLeft = 3;
		private const sbyte TargetBelowRight = 4;
		private const sbyte TargetBelowLeft = 5;
		private const sbyte TargetAboveRight = 6;
		private const sbyte TargetAboveLeft = 7;
		private const sbyte SameNode = 8;
		/// <summary>
		/// Rotation steps for RotateMask, which add 1, 2 or 3 to a side's index in the clockwise
		/// order top, right, bottom, left.
		/// </summary>
		private const sbyte RotateQuarter = 0;
		private const sbyte RotateHalf = 1;
		private const sbyte RotateThreeQuarters = 2;
		/// <summary>
		/// Tolerance for accepting a segment as axis-parallel in CTG and for treating two fixed
		/// ports as aligned in Route.
		/// </summary>
		private const double D = 0.001;
		private const bool Debug = false;
		private const int FirstQuadrant = 0;
		private const int SecondQuadrant = 1;
		private const int ThirdQuadrant = 2;
		private const int FourthQuadrant = 3;

		/// <summary>
		/// Marker key put on the graph once node sizes have been checked.
		/// </summary>
		private static readonly string NodeSizeCheckedDpKey = "y.layout.router.ORTHOGONAL_PATTERN_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";
		/// <summary>
		/// Data provider key to obtain the edges that are routed.
		/// </summary>
		public static readonly object VU = "y.layout.router.OrthogonalPatternEdgeRouter.AFFECTED_EDGES";

		private bool gridEnabled;
		private UX gridOrigin;
		/// <summary>Grid origin in the rotated coordinate system of the current route.</summary>
		private UX rotatedGridOrigin;
		/// <summary>Sweep events ordered by x-coordinate.</summary>
		private ASG eventsByX;
		/// <summary>Sweep events ordered by y-coordinate.</summary>
		private ASG eventsByY;
		/// <summary>
		/// Incremented for every route segment that CTG tests; an object whose XNG.S equals it has
		/// already been handled for that segment.
		/// </summary>
		private int segmentStamp;
		/// <summary>
		/// Four sideless ports, one per side. It is used when nothing restricts the ports, and
		/// ExpandPorts returns this same list when it has nothing else.
		/// </summary>
		private readonly BGM allSides;
		private object affectedEdgesDpKey;
		/// <summary>
		/// Edges to route, read from the graph in MV. When it is null every edge is routed, and no
		/// existing edge path enters the sweep lists.
		/// </summary>
		private YSG affectedEdges;
		private double edgeOverlapCost;
		/// <summary>
		/// With 0 no shape rule applies. Values 1 and 3 switch on IsVerticalMode, and 2 and 3
		/// switch on IsHorizontalMode; BTG and GetCandidatePorts read these.
		/// </summary>
		private sbyte mode;
		private double minimumDistance;
		private double bendCost;
		private double edgeCrossingCost;
		private double nodeCrossingCost;
		private double gridSpacing;
		/// <summary>
		/// SortAndSplitEvents splits only when the summed open length exceeds splitThreshold, and
		/// it only splits objects opened more than minSplitDistance events earlier.
		/// </summary>
		private int splitThreshold;
		private int minSplitDistance;

		public LNG()
		{
			// By default a bend costs 1, an edge crossing 5 and a node crossing 50, while edge
			// overlaps cost nothing until LTG is set.
			minimumDistance = 10d;
			bendCost = 1d;
			edgeCrossingCost = 5d;
			nodeCrossingCost = 50d;
			gridSpacing = 10d;
			splitThreshold = 50;
			minSplitDistance = 20;
			gridOrigin = new UX(0.0, 0.0);
			affectedEdgesDpKey = LNG.VU;
			allSides = new BGM();
			allSides.Q(MCG.IG(KDG.S));
			allSides.Q(MCG.IG(KDG.G));
			allSides.Q(MCG.IG(KDG.T));
			allSides.Q(MCG.IG(KDG.M));
			eventsByX = new BGM();
			eventsByY = new BGM();
		}

		public virtual WNG CGG
		{
			get
			{
				return (WNG) this.mode;
			}
			set
			{
				this.mode = (sbyte) value;
			}
		}

		private bool IsVerticalMode()
		{
			return this.mode == 1 || this.mode == 3;
		}

		private bool IsHorizontalMode()
		{
			return this.mode == 2 || this.mode == 3;
		}

		public override bool IV(JBG S)
		{
			// Without the marker the sizes are checked here, and a node with zero width or height
			// makes the graph unsuitable. With the marker present, this check is skipped.
			if (S.HG(LNG.NodeSizeCheckedDpKey) == null)
			{
				try
				{
					this.CheckNodeSizes(S);
				}
				catch (System.ArgumentException)
				{
					// in this case the graph is not suitable for this layouter
					return false;
				}
			}

			// With no HJ set the graph is accepted; otherwise that instance decides.
			NTG w = HJ;
			if (w == null)
			{
				return true;
			}
			return w.IV(S);
		}

		public override void MV(JBG S)
		{
			// The marker is removed at the end only if this call added it, so a marker set by the
			// caller stays in place.
			bool nodeSizesChecked = false;
			// Unlike in IV, an ArgumentException from CheckNodeSizes is not caught here and
			// reaches the caller.
			if (S.HG(LNG.NodeSizeCheckedDpKey) == null)
			{
				this.CheckNodeSizes(S); // this also checks if all node sizes are > 0
				S.WT(LNG.NodeSizeCheckedDpKey, HKT.M((object) true));
				nodeSizesChecked = true;
			}
			IF(S);
			if (S.MM > 0)
			{
				new XYG().MV(S);
				affectedEdges = S.HG(affectedEdgesDpKey);
				bool reversed = false;
				// The sweep lists must be filled before any cost is computed, because CTG searches
				// them.
				this.InitializeEvents(S);
				PL abortHandler = PL.GG(S);
				KSG bestPath = new KSG();
				// first pass routes normal edges, second pass routes self-loops
				for (int pass = 0; pass < 2; pass++)
				{
					for (NSG ec = S.BM(); ec.Z; ec.R())
					{
						abortHandler.Z();
						// bestCost starts at the largest double, so the first candidate with a
						// finite cost always wins.
						double bestCost = double.MaxValue;
						bestPath.Clear();
						OSG edge = ec.WG;
						if ((pass == 0 && edge.SG) || (pass == 1 && !edge.SG))
						{
							continue;
						}
						// Edges outside affectedEdges keep their path; InitializeEvents has
						// already added their segments as obstacles.
						if (affectedEdges != null && !affectedEdges.Q(edge))
						{
							continue;
						}

						VMG source = edge.Z;
						VMG target = edge.R;
						AGM sourcePorts = this.GetCandidatePorts(S, edge, true);
						AGM targetPorts = this.GetCandidatePorts(S, edge, false);
						// Each source port is paired with each target port, and each pair is
						// routed twice: forward from the source, and backward from the target with
						// the ports swapped. Only a strictly lower cost replaces the best, so on a
						// tie the earlier candidate stays.
						for (AY sc = sourcePorts.CG(); sc.F; )
						{
							MCG sourcePort = (MCG) sc.V();
							for (AY tc = targetPorts.CG(); tc.F; )
							{
								MCG targetPort = (MCG) tc.V();
								KSG path = this.Route(S, source, target, sourcePort, targetPort);
								double cost = this.BTG(edge, path, sourcePort, targetPort);
								if (cost < bestCost)
								{
									bestPath = path;
									bestCost = cost;
									reversed = false;
								}
								KSG reversePath = this.Route(S, target, source, targetPort, sourcePort);
								double reverseCost = this.BTG(edge, reversePath, sourcePort, targetPort);
								if (reverseCost < bestCost)
								{
									bestPath = reversePath;
									bestCost = reverseCost;
									reversed = true;
								}
							}
						}
						// A path needs at least two points to be applied. A backward route is
						// reversed first so that it runs from source to target, and its segments
						// are then added to the sweep lists for the edges that follow.
						if (bestPath.Count > 1)
						{
							if (reversed)
							{
								bestPath.RG();
							}
							S.QI(edge, bestPath);
							this.AddPathEvents(bestPath);
						}
					}
				}
			}
			if (nodeSizesChecked)
			{
				S.ET(LNG.NodeSizeCheckedDpKey);
			}
		}

		private void CheckNodeSizes(JBG S)
		{
			this.CheckNodeSizes((NL) S, (VBG) S);
		}

		private void CheckNodeSizes(NL S, VBG G)
		{
			// Nodes count as groups when the LOT.M provider says so; without that provider every
			// node gets the UF check.
			YSG groupDp = S.HG(LOT.M);
			if (groupDp == null)
			{
				groupDp = HKT.M((object) false);
			}
			AY nodes = S.IG();
			while (nodes.F)
			{
				object node = nodes.V();
				if (groupDp.Q(node))
				{
					HF(G, node);
				}
				else
				{
					UF(G, node);
				}
			}
		}

		protected virtual void UF(VBG S, object G)
		{
			JPG k = S.QT(G);
			// The default rejects a width or height of exactly 0; being virtual, the check can be
			// changed by a subclass.
			if (k.U == 0 || k.H == 0)
			{
				throw new System.ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}

		protected virtual void HF(VBG S, object G)
		{
			JPG k = S.QT(G);
			if (k.U == 0 || k.H == 0)
			{
				throw new System.ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}

		/// <summary>Creates two ports on each side of a node with the given bounds.</summary>
		private AGM CreateSidePorts(JPG box)
		{
			// Each side gets two ports set minimumDistance in from its corners. They are offsets
			// from the node center, each with cost 0.1. For a 60x40 node and distance 10, the top
			// ports lie at (-20, -20) and (20, -20).
			double cost = 0.1;
			AGM list = new PQT();
			list.Q(MCG.IG(- box.U * 0.5 + minimumDistance, - box.H * 0.5, KDG.S, cost));
			list.Q(MCG.IG(box.U * 0.5 - minimumDistance, - box.H * 0.5, KDG.S, cost));
			list.Q(MCG.IG(box.U * 0.5, minimumDistance - box.H * 0.5, KDG.G, cost));
			list.Q(MCG.IG(box.U * 0.5, box.H * 0.5 - minimumDistance, KDG.G, cost));
			list.Q(MCG.IG(box.U * 0.5 - minimumDistance, box.H * 0.5, KDG.T, cost));
			list.Q(MCG.IG(- box.U * 0.5 + minimumDistance, box.H * 0.5, KDG.T, cost));
			list.Q(MCG.IG(- box.U * 0.5, box.H * 0.5 - minimumDistance, KDG.M, cost));
			list.Q(MCG.IG(- box.U * 0.5, - box.H * 0.5 + minimumDistance, KDG.M, cost));
			return list;
		}

		private bool IsOrthogonal(VX layout)
		{
			double epsilon = 0.1;
			DZ cursor = layout.O();
			while (cursor.Z)
			{
				UX p1 = cursor.K.L;
				UX p2 = cursor.K.SG;
				double dx = p1.T - p2.T;
				double dy = p1.I - p2.I;
				if (Math.Abs(dx) > Math.Abs(epsilon) && Math.Abs(dy) > Math.Abs(epsilon))
				{
					return false;
				}
				cursor.R();
			}
			return true;
		}

		/// <summary>
		/// Fills the sweep event lists with the node bounds and the segments of
		/// all edges that are not routed.
		/// </summary>
		private void InitializeEvents(JBG graph)
		{
			// Both lists are cleared so that each MV call builds them from the current graph.
			eventsByY.Clear();
			eventsByX.Clear();
			for (FGG nc = graph.OM(); nc.Z; nc.R())
			{
				VMG node = nc.HG;
				JPG box = ((JBG) (object) node.D).KT(node);
				// In the x list a node opens at its left edge and closes at its right edge, with
				// its y span as range. The y list gets the transposed box, so the same sweep code
				// works along y.
				LNG.XNG nodeObject = new LNG.NNG(node, box.I, box.W, box.U, box.H);
				eventsByX.Q(new LNG.RNG(true, box.I, box.W, box.W + box.H, nodeObject));
				eventsByX.Q(new LNG.RNG(false, box.I + box.U, box.W, box.W + box.H, nodeObject));
				LNG.XNG transposedObject = new LNG.NNG(node, box.W, box.I, box.H, box.U);
				eventsByY.Q(new LNG.RNG(true, box.W, box.I, box.I + box.U, transposedObject));
				eventsByY.Q(new LNG.RNG(false, box.W + box.H, box.I, box.I + box.U, transposedObject));

				for (NSG ec = node.AG(); ec.Z; ec.R())
				{
					OSG edge = ec.WG;
					// Only edges that are not routed here become obstacles; with no affectedEdges
					// provider this skips every edge.
					if (affectedEdges == null || affectedEdges.Q(edge))
					{
						continue;
					}
					UX prev = null;
					for (AY pc = graph.JI(edge).CG(); pc.F; )
					{
						UX point = (UX) pc.V();
						if (prev != null)
						{
							// Each segment's ends are ordered so that its open event gets the
							// smaller sweep coordinate: left to right in the x list, and top to
							// bottom in the y list, where the coordinates are passed swapped.
							UX left, right;
							if (point.T <= prev.T)
							{
								left = point;
								right = prev;
							}
							else
							{
								left = prev;
								right = point;
							}
							UX top, bottom;
							if (point.I <= prev.I)
							{
								top = point;
								bottom = prev;
							}
							else
							{
								top = prev;
								bottom = point;
							}
							this.AddSegmentEvents(eventsByX, left.T, left.I, right.T, right.I);
							this.AddSegmentEvents(eventsByY, top.I, top.T, bottom.I, bottom.T);
						}
						prev = point;
					}
				}
			}
			this.SortAndSplitEvents(eventsByX);
			this.SortAndSplitEvents(eventsByY);
		}

		private static bool OverlapsInX(JBG graph, OSG edge)
		{
			// True when the x ranges of the two end nodes overlap or touch. For ranges 0..30 and
			// 30..60, the test 30 < 30 is false, so they count as overlapping.
			return !(graph.RT(edge.Z) + graph.GI(edge.Z) < graph.RT(edge.R)) && !(graph.RT(edge.R) + graph.GI(edge.R) < graph.RT(edge.Z));
		}

		private static bool OverlapsInY(JBG graph, OSG edge)
		{
			return !(graph.YT(edge.Z) + graph.SI(edge.Z) < graph.YT(edge.R)) && !(graph.YT(edge.R) + graph.SI(edge.R) < graph.YT(edge.Z));
		}

		/// <summary>Determines the ports that are tried at the source or target of the edge.</summary>
		private AGM GetCandidatePorts(JBG graph, OSG edge, bool isSource)
		{
			// Candidates come from the first of these that yields any: per-edge MCG port lists,
			// then per-edge QCG constraints, then per-node HCG candidates, then the mode rule,
			// then all sides.
			AGM ports = null;
			YSG portCandidates = graph.HG(isSource ? MCG.H : MCG.F);
			if (portCandidates != null)
			{
				ports = UQT.S(portCandidates.J(edge));
			}
			else
			{
				YSG constraints = graph.HG(isSource ? QCG.S : QCG.G);
				if (constraints != null)
				{
					FCG constraint = (FCG) constraints.J(edge);
					if (constraint != null)
					{
						ports = new BGM();
						// A constraint gives one port on its side mask. Without O the port has no
						// location; with O it sits at the edge's current end point taken from PI
						// or DI.
						int sideMask = this.ToSideMask((sbyte) constraint.P);
						MCG port;
						if (!constraint.O)
						{
							port = MCG.IG((KDG) sideMask);
						}
						else
						{
							UX point = isSource ? graph.PI(edge) : graph.DI(edge);
							port = MCG.IG(point.T, point.I, (KDG) sideMask);
						}
						ports.Q(port);
					}
				}
			}

			if (ports == null)
			{
				YSG nodeCandidates = graph.HG(HCG.S);
				if (nodeCandidates != null)
				{
					HCG candidates = (HCG) nodeCandidates.J(isSource ? edge.Z : edge.R);
					if (candidates != null)
					{
						ports = new BGM();
						for (AY it = candidates.H; it.F; )
						{
							HCG.ECG candidate = (HCG.ECG) it.V();
							ports.Q(candidate.T);
						}
					}
				}
			}

			// Only modes 1 and 2 pick a single side here, and only when the end nodes do not
			// overlap on the other axis. In mode 1 the source takes KDG.S and the target KDG.T
			// when the target center has the smaller y, and the reverse otherwise; mode 2 does the
			// same with KDG.M and KDG.G by x. When the nodes overlap, the list stays empty and
			// ExpandPorts turns it into allSides.
			if (ports == null && (this.mode == 2 || this.mode == 1))
			{
				ports = new BGM();
				UX sourceCenter = graph.NT(edge.Z);
				UX targetCenter = graph.NT(edge.R);
				if (this.mode == 1 && !LNG.OverlapsInX(graph, edge))
				{
					bool targetAbove = targetCenter.I < sourceCenter.I;
					if (isSource ? targetAbove : !targetAbove)
					{
						ports.Q(MCG.IG(KDG.S));
					}
					else
					{
						ports.Q(MCG.IG(KDG.T));
					}
				}
				else if (this.mode == 2 && !LNG.OverlapsInY(graph, edge))
				{
					bool targetLeft = sourceCenter.T > targetCenter.T;
					if (isSource ? targetLeft : !targetLeft)
					{
						ports.Q(MCG.IG(KDG.M));
					}
					else
					{
						ports.Q(MCG.IG(KDG.G));
					}
				}
			}

			if (ports == null)
			{
				// For edges flagged SG, the eight fixed ports from CreateSidePorts for their own
				// node are added on top of the four sides.
				ports = new BGM((AGM) allSides);
				if (edge.SG)
				{
					ports.O(this.CreateSidePorts(graph.QT(isSource ? edge.Z : edge.R)));
				}
			}
			return this.ExpandPorts(ports);
		}

		private int ToSideMask(sbyte side)
		{
			switch (side)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				case 4:
					return 4;
				case 8:
					return 8;
				default:
					return 15;
			}
		}

		/// <summary>Splits ports that allow several sides into one port per side.</summary>
		private AGM ExpandPorts(AGM ports)
		{
			// A port split into several sides keeps its fixed offset (when D is set) and its cost
			// on each one, so a sideless port with mask 15 becomes four ports. An empty result is
			// replaced by allSides itself, so callers receive that shared list.
			AGM result = new BGM();
			if (ports != null)
			{
				for (AY it = ports.CG(); it.F; )
				{
					MCG port = (MCG) it.V();
					if ((port.P & KDG.S) == KDG.S)
					{
						if (port.D)
						{
							result.Q(MCG.IG(port.K, port.Z, KDG.S, port.SG));
						}
						else
						{
							result.Q(MCG.IG(KDG.S, port.SG));
						}
					}
					if ((port.P & KDG.G) == KDG.G)
					{
						if (port.D)
						{
							result.Q(MCG.IG(port.K, port.Z, KDG.G, port.SG));
						}
						else
						{
							result.Q(MCG.IG(KDG.G, port.SG));
						}
					}
					if ((port.P & KDG.T) == KDG.T)
					{
						if (port.D)
						{
							result.Q(MCG.IG(port.K, port.Z, KDG.T, port.SG));
						}
						else
						{
							result.Q(MCG.IG(KDG.T, port.SG));
						}
					}
					if ((port.P & KDG.M) == KDG.M)
					{
						if (port.D)
						{
							result.Q(MCG.IG(port.K, port.Z, KDG.M, port.SG));
						}
						else
						{
							result.Q(MCG.IG(KDG.M, port.SG));
						}
					}
				}
			}
			if (result.R)
			{
				result = allSides;
			}
			return result;
		}

		/// <summary>
		/// Computes the route between the given ports. The layout is rotated so that
		/// the source port lies on the upper side of the source node, the route is
		/// built from a pattern for the relative position of the nodes and finally
		/// rotated back.
		/// </summary>
		private KSG Route(JBG graph, VMG source, VMG target, MCG sourcePort, MCG targetPort)
		{
			// The patterns below only handle a source that leaves its box upward. Because the
			// coordinates are turned first, those patterns serve every source side.
			MCG start = sourcePort;
			MCG end = targetPort;
			KSG path = new KSG();
			JPG sourceBox = graph.QT(source);
			JPG targetBox = graph.QT(target);
			int sourceSide = (int) start.P;
			int targetSide = (int) end.P;
			// rotation holds a 2x2 matrix: a fixed port (x, y) becomes (x*r0 + y*r2, x*r1 + y*r3).
			// For side 4 this maps (x, y) to (y, -x), so a port at (U/2, 0) on a box of width U
			// lands at (0, -U/2), on the top of the turned box, whose height is U.
			double[] rotation = new double[4];
			rotation[0] = 1d;
			rotation[3] = 1d;
			switch (sourceSide)
			{
				case 2:
					rotation[0] = -1d;
					rotation[1] = 0d;
					rotation[2] = 0d;
					rotation[3] = -1d;
					sourceBox = new QPG(-(sourceBox.I + sourceBox.U), -(sourceBox.W + sourceBox.H), sourceBox.U, sourceBox.H);
					targetBox = new QPG(-(targetBox.I + targetBox.U), -(targetBox.W + targetBox.H), targetBox.U, targetBox.H);
					rotatedGridOrigin = new UX(-gridOrigin.T, -gridOrigin.I);
					// The target side is turned by the same amount. For source side 4, target side
					// 1 (index 0) moves three steps to index 3, which is mask 8.
					targetSide = this.RotateMask(targetSide, RotateHalf);
					break;
				case 4:
					rotation[0] = 0d;
					rotation[1] = -1d;
					rotation[2] = 1d;
					rotation[3] = 0d;
					sourceBox = new QPG(sourceBox.W, -(sourceBox.I + sourceBox.U), sourceBox.H, sourceBox.U);
					targetBox = new QPG(targetBox.W, -(targetBox.I + targetBox.U), targetBox.H, targetBox.U);
					rotatedGridOrigin = new UX(gridOrigin.I, -gridOrigin.T);
					targetSide = this.RotateMask(targetSide, RotateThreeQuarters);
					break;
				case 8:
					rotation[0] = 0d;
					rotation[1] = 1d;
					rotation[2] = -1d;
					rotation[3] = 0d;
					sourceBox = new QPG(-(sourceBox.W + sourceBox.H), sourceBox.I, sourceBox.H, sourceBox.U);
					targetBox = new QPG(-(targetBox.W + targetBox.H), targetBox.I, targetBox.H, targetBox.U);
					rotatedGridOrigin = new UX(-gridOrigin.I, gridOrigin.T);
					targetSide = this.RotateMask(targetSide, RotateQuarter);
					break;
				default:
					rotatedGridOrigin = gridOrigin;
					break;
			}

			// Fixed ports keep their offsets, turned; sideless ports are placed at the middle of
			// their side. The source is always placed on the top side because of the rotation.
			if (sourcePort.D)
			{
				double x = start.K * rotation[0] + start.Z * rotation[2];
				double y = start.K * rotation[1] + start.Z * rotation[3];
				start = MCG.IG(x, y, start.P, start.SG);
			}
			else
			{
				start = this.PlacePort(sourcePort, sourceBox, 1);
			}
			if (targetPort.D)
			{
				double x = end.K * rotation[0] + end.Z * rotation[2];
				double y = end.K * rotation[1] + end.Z * rotation[3];
				end = MCG.IG(x, y, end.P, end.SG);
			}
			else
			{
				end = this.PlacePort(targetPort, targetBox, targetSide);
			}

			// Self-loops use the SameNode pattern, whatever the boxes look like.
			sbyte direction = source != target ? this.GetDirection(sourceBox, targetBox) : SameNode;
			double sourceCenterX = sourceBox.I + 0.5 * sourceBox.U;
			double sourceCenterY = sourceBox.W + 0.5 * sourceBox.H;
			double targetCenterX = targetBox.I + 0.5 * targetBox.U;
			double targetCenterY = targetBox.W + 0.5 * targetBox.H;
			// sx, sy and tx, ty are the start and end points in the turned frame. Each Move call
			// appends one axis-parallel step from the last point, and snapped steps are lengthened
			// onto the grid.
			double sx = sourceCenterX + start.K;
			double sy = sourceCenterY + start.Z;
			double tx = targetCenterX + end.K;
			double ty = targetCenterY + end.Z;
			path.Q(new UX(sourceCenterX + start.K, sourceCenterY + start.Z));

			switch (direction)
			{
				case TargetAbove:
				{
					// When the target is entered from the top (side 1), the route first rises
					// minimumDistance above the target's top. If the start lies within the
					// target's x range, the route instead rises just above the source, steps right
					// past the target and then climbs.
					bool portLeftOfTarget = sx < targetBox.I;
					bool portRightOfTarget = sx > targetBox.I + targetBox.U;
					switch (targetSide)
					{
						case 1:
							if (portLeftOfTarget)
							{
								this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
								this.MoveRight(path, tx - sx, false);
							}
							else if (portRightOfTarget)
							{
								this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
								this.MoveLeft(path, sx - tx, false);
							}
							else
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
								this.MoveRight(path, targetBox.I + targetBox.U - sx + minimumDistance, true);
								this.MoveUp(path, sourceBox.W - targetBox.W, true);
								this.MoveLeft(path, this.LastX(path) - tx, false);
							}
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
						{
							// When the target is entered from the bottom (side 2), the vertical
							// run goes through the middle of both boxes' x overlap: for source x
							// 0..60 and target x 40..100, the overlap 40..60 gives x 50. If
							// neither port is fixed, or only the target port is fixed and lies
							// within the overlap, the start point is replaced so that the route is
							// one vertical segment.
							double overlapStart = sourceBox.I;
							if (targetBox.I > sourceBox.I)
							{
								overlapStart = targetBox.I;
							}
							double overlapEnd = targetBox.I + targetBox.U;
							if (sourceBox.I + sourceBox.U < targetBox.I + targetBox.U)
							{
								overlapEnd = sourceBox.I + sourceBox.U;
							}
							double overlapCenter = overlapStart + 0.5 * (overlapEnd - overlapStart);
							if (sourcePort.D && targetPort.D)
							{
								// Two fixed ports whose x values are within D of each other are
								// joined by one straight segment.
								if (Math.Abs(sx - tx) < D)
								{
									this.MoveUp(path, sy - ty, false);
								}
								else
								{
									this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
									this.MoveRight(path, tx - sx, false);
									this.MoveUp(path, this.LastY(path) - ty, false);
								}
							}
							else if (sourcePort.D)
							{
								if (sx >= overlapStart && sx <= overlapEnd)
								{
									this.MoveUp(path, sy - ty, false);
								}
								else
								{
									this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
									this.MoveRight(path, overlapCenter - sx, false);
									this.MoveUp(path, sourceBox.W - ty - minimumDistance, false);
								}
							}
							else if (targetPort.D)
							{
								if (tx >= overlapStart && tx <= overlapEnd)
								{
									path.Clear();
									path.Q(new UX(tx, sourceBox.W));
									this.MoveUp(path, sy - ty, false);
								}
								else
								{
									this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
									this.MoveRight(path, tx - sx, false);
									this.MoveUp(path, sourceBox.W - ty - minimumDistance, false);
								}
							}
							else
							{
								path.Clear();
								path.Q(new UX(overlapCenter, sourceBox.W));
								this.MoveUp(path, sourceBox.W - (targetBox.W + targetBox.H), false);
							}
							break;
						}
						case 4:
							if (portRightOfTarget)
							{
								this.MoveUp(path, sy - ty, false);
								this.MoveLeft(path, sx - tx, false);
							}
							else
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
								this.MoveRight(path, targetBox.I + targetBox.U - sx + minimumDistance, true);
								this.MoveUp(path, this.LastY(path) - ty, false);
								this.MoveLeft(path, this.LastX(path) - tx, false);
							}
							break;
						case 8:
							if (portLeftOfTarget)
							{
								this.MoveUp(path, sy - ty, false);
								this.MoveRight(path, tx - sx, false);
							}
							else
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
								this.MoveLeft(path, sx - targetBox.I + minimumDistance, true);
								this.MoveUp(path, this.LastY(path) - ty, false);
								this.MoveRight(path, tx - this.LastX(path), false);
							}
							break;
					}
					break;
				}
				case TargetLeft:
				{
					// sourceTopGap is the start's distance below the source top, which is 0 for a
					// port on the top side. between is the x of a vertical line minimumDistance
					// left of the source, snapped when the grid is on; it is used only if
					// HasClearance finds it at least minimumDistance from both boxes.
					double sourceTopGap = sy - sourceBox.W;
					double targetTopGap = sy - targetBox.W;
					double dy = sy - ty;
					double lower = targetBox.I + targetBox.U;
					double upper = sourceBox.I;
					double between = gridEnabled ? this.Snap(sourceBox.I - minimumDistance, false, true) : sourceBox.I - minimumDistance;
					switch (targetSide)
					{
						case 1:
							if (sourceTopGap > targetTopGap)
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							}
							else
							{
								this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
							}
							this.MoveLeft(path, sx - tx, false);
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							// If the gap between the boxes can hold that line, the route goes down
							// it to below the target. Otherwise it turns around the far side of
							// the source and passes below the lower of the two boxes.
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
								this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
							}
							else
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U - sx + minimumDistance, true);
								if (sourceBox.W + sourceBox.H + minimumDistance > targetBox.W + targetBox.H)
								{
									this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								}
								else
								{
									this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
								}
							}
							this.MoveLeft(path, this.LastX(path) - tx, false);
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							// When the target port lies at least minimumDistance above the source
							// top, one bend is enough. Otherwise the route climbs out, moves left
							// into the gap (or to the gap's middle if it is too narrow), goes
							// vertically to ty and then left into the port.
							if (dy >= sourceTopGap + minimumDistance)
							{
								this.MoveUp(path, dy, false);
								this.MoveLeft(path, sx - tx, false);
							}
							else
							{
								this.MoveUp(path, sourceTopGap + minimumDistance, true);
								if (this.HasClearance(lower, upper, between))
								{
									this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
								}
								else
								{
									double gap = sourceBox.I - (targetBox.I + targetBox.U);
									this.MoveLeft(path, sx - (targetBox.I + targetBox.U) - 0.5 * gap, false);
								}
								this.MoveDown(path, ty - this.LastY(path), false);
								this.MoveLeft(path, this.LastX(path) - tx, false);
							}
							break;
						case 8:
							if (sourceTopGap > targetTopGap)
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							}
							else
							{
								this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
							}
							this.MoveLeft(path, sx - targetBox.I + minimumDistance, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveRight(path, tx - this.LastX(path), false);
							break;
					}
					break;
				}
				case TargetAboveLeft:
				{
					// lower and upper are the target's bottom and the source's top; the route may
					// run horizontally between them only when the line minimumDistance above the
					// source keeps clear of both.
					double lower = targetBox.W + targetBox.H;
					double upper = sourceBox.W;
					double between = gridEnabled ? this.Snap(sourceBox.W - minimumDistance, false, false) : sourceBox.W - minimumDistance;
					switch (targetSide)
					{
						case 1:
							this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
							this.MoveLeft(path, sx - tx, false);
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveLeft(path, sx - tx, false);
							}
							else
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U + minimumDistance - this.LastX(path), true);
								this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								this.MoveLeft(path, this.LastX(path) - tx, false);
							}
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							this.MoveUp(path, sy - ty, false);
							this.MoveLeft(path, sx - tx, false);
							break;
						case 8:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveLeft(path, sx - targetBox.I + minimumDistance, true);
							}
							else
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U - sx + minimumDistance, true);
								this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								this.MoveLeft(path, this.LastX(path) - targetBox.I + minimumDistance, true);
							}
							this.MoveUp(path, this.LastY(path) - ty, false);
							this.MoveRight(path, tx - this.LastX(path), false);
							break;
					}
					break;
				}
				case TargetBelowRight:
				{
					double lower = sourceBox.I + sourceBox.U;
					double upper = targetBox.I;
					double between = gridEnabled ? this.Snap(sourceBox.I + sourceBox.U + minimumDistance, true, true) : sourceBox.I + sourceBox.U + minimumDistance;
					switch (targetSide)
					{
						case 1:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							this.MoveRight(path, tx - sx, false);
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U + minimumDistance - sx, true);
								this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
								this.MoveRight(path, tx - this.LastX(path), false);
							}
							else
							{
								this.MoveRight(path, targetBox.I + targetBox.U + minimumDistance - sx, true);
								this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
								this.MoveLeft(path, this.LastX(path) - tx, false);
							}
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							this.MoveRight(path, targetBox.I + targetBox.U - sx + minimumDistance, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							break;
						case 8:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U + minimumDistance - sx, true);
							}
							else
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
							}
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveRight(path, tx - this.LastX(path), false);
							break;
					}
					break;
				}
				case TargetRight:
				{
					double sourceTopGap = sy - sourceBox.W;
					double targetTopGap = sy - targetBox.W;
					double dy = sy - ty;
					double lower = sourceBox.I + sourceBox.U;
					double upper = targetBox.I;
					// between is the x of a vertical line minimumDistance right of the source,
					// rounded up onto the grid when the grid is on.
					double between = gridEnabled ? this.Snap(sourceBox.I + sourceBox.U + minimumDistance, true, true) : sourceBox.I + sourceBox.U + minimumDistance;
					switch (targetSide)
					{
						case 1:
							if (sourceTopGap > targetTopGap)
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							}
							else
							{
								this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
							}
							this.MoveRight(path, tx - sx, false);
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U - sx + minimumDistance, true);
								this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
							}
							else
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
								if (sourceBox.W + sourceBox.H + minimumDistance > targetBox.W + targetBox.H)
								{
									this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								}
								else
								{
									this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
								}
							}
							this.MoveRight(path, tx - this.LastX(path), false);
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							if (sourceTopGap > targetTopGap)
							{
								this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							}
							else
							{
								this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
							}
							this.MoveRight(path, targetBox.I + targetBox.U - sx + minimumDistance, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							break;
						case 8:
							if (dy >= sourceTopGap + minimumDistance)
							{
								this.MoveUp(path, dy, false);
								this.MoveRight(path, tx - sx, false);
							}
							else
							{
								this.MoveUp(path, sourceTopGap + minimumDistance, true);
								if (this.HasClearance(lower, upper, between))
								{
									this.MoveRight(path, sourceBox.I + sourceBox.U + minimumDistance - this.LastX(path), true);
								}
								else
								{
									// Take a source right edge at 100, a target left edge at 116
									// and minimumDistance 10. The line at 110 is 10 from the
									// source but only 6 from the target, so the route uses the
									// middle of the 16 wide gap instead, at x 108.
									double gap = targetBox.I - (sourceBox.I + sourceBox.U);
									this.MoveRight(path, targetBox.I - 0.5 * gap - this.LastX(path), false);
								}
								this.MoveDown(path, ty - this.LastY(path), false);
								this.MoveRight(path, tx - this.LastX(path), false);
							}
							break;
					}
					break;
				}
				case SameNode:
				{
					// margin is half the smaller side of the box, so a 40x20 node gives 10. The
					// loop rises that far above the top and reaches the target side around the
					// node.
					double margin = Math.Min(sourceBox.H, sourceBox.U) / 2d;
					this.MoveUp(path, sy - sourceBox.W + margin, true);
					switch (targetSide)
					{
						case 1:
						{
							double dx = sx - tx;
							// When both ends lie on the top at the same x, a left step of 0 would
							// give no loop, so the route goes out to the box's left x before
							// coming down.
							if (dx == 0d)
							{
								this.MoveLeft(path, sx - sourceBox.I, false);
							}
							else
							{
								this.MoveLeft(path, dx, false);
							}
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						}
						case 2:
							this.MoveLeft(path, sx - sourceBox.I + margin, true);
							this.MoveDown(path, sourceBox.W + sourceBox.H + margin - this.LastY(path), true);
							this.MoveRight(path, tx - this.LastX(path), false);
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							this.MoveRight(path, sourceBox.I + sourceBox.U - sx + margin, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							break;
						case 8:
							this.MoveLeft(path, sx - sourceBox.I + margin, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveRight(path, tx - this.LastX(path), false);
							break;
					}
					break;
				}
				case TargetBelow:
				{
					// Both gaps are measured from the start x to the right edge of each box. Going
					// right past the larger gap plus minimumDistance lets the vertical run clear
					// both boxes.
					double sourceRightGap = sourceBox.I + sourceBox.U - sx;
					double targetRightGap = targetBox.I + targetBox.U - sx;
					double dx = tx - sx;
					double lower = sourceBox.W + sourceBox.H;
					double upper = targetBox.W;
					double between = gridEnabled ? this.Snap(sourceBox.W + sourceBox.H + minimumDistance, true, true) : sourceBox.W + sourceBox.H + minimumDistance;
					switch (targetSide)
					{
						case 1:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (dx > sourceRightGap + minimumDistance)
							{
								this.MoveRight(path, dx, false);
								this.MoveDown(path, ty - this.LastY(path), false);
							}
							else
							{
								this.MoveRight(path, sourceRightGap + minimumDistance, true);
								if (this.HasClearance(lower, upper, between))
								{
									this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								}
								else
								{
									double gap = targetBox.W - (sourceBox.W + sourceBox.H);
									this.MoveDown(path, sourceBox.W + sourceBox.H + 0.5 * gap - this.LastY(path), false);
								}
								this.MoveLeft(path, this.LastX(path) - tx, false);
								this.MoveDown(path, ty - this.LastY(path), false);
							}
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (targetRightGap > sourceRightGap)
							{
								this.MoveRight(path, targetRightGap + minimumDistance, true);
							}
							else
							{
								this.MoveRight(path, sourceRightGap + minimumDistance, true);
							}
							this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							this.MoveRight(path, Math.Max(targetRightGap, sourceRightGap) + minimumDistance, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							break;
						case 8:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (targetRightGap > sourceRightGap)
							{
								this.MoveRight(path, targetRightGap + minimumDistance, true);
							}
							else
							{
								this.MoveRight(path, sourceRightGap + minimumDistance, true);
							}
							this.MoveDown(path, targetBox.W + targetBox.H + minimumDistance - this.LastY(path), true);
							this.MoveLeft(path, this.LastX(path) - targetBox.I + minimumDistance, true);
							this.MoveUp(path, this.LastY(path) - ty, false);
							this.MoveRight(path, tx - this.LastX(path), false);
							break;
					}
					break;
				}
				case TargetBelowLeft:
				{
					double lower = targetBox.I + targetBox.U;
					double upper = sourceBox.I;
					double between = gridEnabled ? this.Snap(sourceBox.I - minimumDistance, false, true) : sourceBox.I - minimumDistance;
					switch (targetSide)
					{
						case 1:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							this.MoveLeft(path, sx - tx, false);
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
							}
							else
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U - sx + minimumDistance, true);
							}
							this.MoveDown(path, minimumDistance + targetBox.W + targetBox.H - this.LastY(path), true);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
							}
							else
							{
								this.MoveRight(path, sourceBox.I + sourceBox.U - sx + minimumDistance, true);
							}
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							break;
						case 8:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							this.MoveLeft(path, sx - targetBox.I + minimumDistance, true);
							this.MoveDown(path, ty - this.LastY(path), false);
							this.MoveRight(path, tx - this.LastX(path), false);
							break;
					}
					break;
				}
				case TargetAboveRight:
				{
					double lower = targetBox.W + targetBox.H;
					double upper = sourceBox.W;
					double between = gridEnabled ? this.Snap(sourceBox.W - minimumDistance, false, false) : sourceBox.W - minimumDistance;
					switch (targetSide)
					{
						case 1:
							this.MoveUp(path, sy - targetBox.W + minimumDistance, true);
							this.MoveRight(path, tx - sx, false);
							this.MoveDown(path, ty - this.LastY(path), false);
							break;
						case 2:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveRight(path, tx - sx, false);
							}
							else
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
								this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								this.MoveRight(path, tx - this.LastX(path), false);
							}
							this.MoveUp(path, this.LastY(path) - ty, false);
							break;
						case 4:
							this.MoveUp(path, sy - sourceBox.W + minimumDistance, true);
							if (this.HasClearance(lower, upper, between))
							{
								this.MoveRight(path, targetBox.I + targetBox.U - sx + minimumDistance, true);
							}
							else
							{
								this.MoveLeft(path, sx - sourceBox.I + minimumDistance, true);
								this.MoveDown(path, sourceBox.W + sourceBox.H + minimumDistance - this.LastY(path), true);
								this.MoveRight(path, targetBox.I + targetBox.U + minimumDistance - this.LastX(path), true);
							}
							this.MoveUp(path, this.LastY(path) - ty, false);
							this.MoveLeft(path, this.LastX(path) - tx, false);
							break;
						case 8:
							this.MoveUp(path, sy - ty, false);
							this.MoveRight(path, tx - sx, false);
							break;
					}
					break;
				}
			}

			// rotate the route back
			for (DGG cell = path.EG; cell != null; cell = cell.T())
			{
				// The transposed matrix undoes the rotation and returns the points to graph
				// coordinates. For side 4, the point (0, -U/2) goes back to (U/2, 0).
				UX point = (UX) cell.W;
				cell.W = new UX(point.S * rotation[0] + point.G * rotation[1], point.S * rotation[2] + point.G * rotation[3]);
			}
			return path;
		}

		/// <summary>
		/// Computes the costs of a route from its length, bends, crossings, port
		/// costs and the penalty for routes that don't fit the preferred direction.
		/// </summary>
		protected virtual double BTG(OSG S, KSG G, MCG M, MCG T)
		{
			// Self-loops leave out the length term and the mode penalty. For lengths of at least 1
			// the length term stays below 1, so with the default bend cost of 1 one extra bend
			// outweighs any difference in length.
			double length = this.ATG(S, G, M, T);
			double bends = this.DTG(S, G, M, T);
			double crossings = this.CTG(S, G, M, T);
			double selfLoop = this.KTG(S, G, M, T);
			double ports = this.PTG(S, G, M, T);
			if (S.SG)
			{
				return bends + crossings + selfLoop + ports;
			}
			double penalty = 0;
			// In mode 1 a route passes only with shape 1 or 3, and in mode 2 only with shape 2 or
			// 3. Mode 3 applies both tests, so only shape 3 passes.
			if (this.mode != 0)
			{
				sbyte shape = this.ClassifyPath(G, M, T);
				if (this.IsVerticalMode() && shape != 1 && shape != 3)
				{
					penalty = MaxCost;
				}
				else if (this.IsHorizontalMode() && shape != 2 && shape != 3)
				{
					penalty = MaxCost;
				}
			}
			return length + bends + crossings + ports + penalty;
		}

		/// <summary>
		/// Classifies a route: 1 if it doesn't run both up and down, 2 if it doesn't
		/// run both left and right, 0 if it runs back in either orientation and 3 otherwise.
		/// </summary>
		private sbyte ClassifyPath(KSG path, MCG sourcePort, MCG targetPort)
		{
			// Segments are counted by Segment.Direction: index 0 is up, 1 down, 2 left and 3
			// right.
			int[] counts = new int[4];
			UX prev = null;
			LNG.Segment first = null;
			LNG.Segment last = null;
			KZ it = path.AG();
			while (it.Z)
			{
				UX point = (UX) it.MG;
				if (prev != null)
				{
					LNG.Segment segment = new LNG.Segment(prev, point);
					counts[segment.Direction()]++;
					if (first == null)
					{
						first = segment;
					}
					last = segment;
				}
				prev = point;
				it.R();
			}
			bool vertical = counts[0] != 0 && counts[1] != 0;
			bool horizontal = counts[2] != 0 && counts[3] != 0;
			// If a port's side equals KDG.F, the route qualifies for shape 1 only when that end's
			// segment is vertical, and for shape 2 only when it is horizontal. The tests run in
			// order, so a route that passes both gets 1.
			if (!vertical && (sourcePort.P != KDG.F || first.IsVertical()) && (targetPort.P != KDG.F || last.IsVertical()))
			{
				return 1;
			}
			if (!horizontal && (sourcePort.P != KDG.F || !first.IsVertical()) && (targetPort.P != KDG.F || !last.IsVertical()))
			{
				return 2;
			}
			return (horizontal || vertical) ? (sbyte) 0 : (sbyte) 3;
		}

		/// <summary>Returns the costs of the used ports.</summary>
		protected virtual double PTG(OSG S, KSG G, MCG M, MCG T)
		{
			return M.SG + T.SG;
		}

		/// <summary>Returns the bend costs of the route.</summary>
		protected virtual double DTG(OSG S, KSG G, MCG M, MCG T)
		{
			// Every point except the two ends counts as a bend, so a route of four points costs 2
			// * bendCost.
			return this.bendCost * (G.Count - 2);
		}

		/// <summary>Returns the costs for self-loops that start and end at the same side.</summary>
		protected virtual double KTG(OSG S, KSG G, MCG M, MCG T)
		{
			// A self-loop whose ends share a side costs one bend plus 1 more.
			if (M.P == T.P)
			{
				if (S.Z == S.R)
				{
					return this.bendCost + 1;
				}
			}
			return 0.0;
		}

		/// <summary>Returns a value between 0 and 1 that grows with the length of the route.</summary>
		protected virtual double ATG(OSG S, KSG G, MCG M, MCG T)
		{
			// Segment lengths come from UX.W. A route of total length 200 scores 1 - 1/200 =
			// 0.995.
			double length = 0;
			UX prevPnt = null;
			for (AY el = G.CG(); el.F; )
			{
				UX curPnt = (UX) el.V();
				if (prevPnt != null)
				{
					length += prevPnt.W(curPnt);
				}
				prevPnt = curPnt;
			}
			if (length > 0)
			{
				return 1d - 1d / length;
			}
			return 0.0;
		}

		/// <summary>Returns the costs of crossings and overlaps with nodes and already routed edges.</summary>
		protected virtual double CTG(OSG S, KSG G, MCG M, MCG T)
		{
			double crossings = 0;
			// The query is skipped when all three costs are 0, since it could only add 0.
			if (this.NTG != 0.0 || this.LTG != 0.0 || this.YTG != 0.0)
			{
				UX prevPnt = null;
				for (AY rit = G.CG(); rit.F; )
				{
					UX curPnt = (UX) rit.V();
					if (prevPnt != null)
					{
						// Each segment gets a new stamp, so any object is charged at most once per
						// segment. A vertical segment is looked up in the x list at its x over its
						// y span, and a horizontal one in the y list.
						++segmentStamp;
						if (Math.Abs(curPnt.T - prevPnt.T) <= LNG.D)
						{
							crossings = this.AddCrossingCosts(S, crossings, eventsByX, curPnt.T, Math.Min(curPnt.I, prevPnt.I), Math.Max(curPnt.I, prevPnt.I));
						}
						else if (Math.Abs(curPnt.I - prevPnt.I) <= LNG.D)
						{
							crossings = this.AddCrossingCosts(S, crossings, eventsByY, curPnt.I, Math.Min(curPnt.T, prevPnt.T), Math.Max(curPnt.T, prevPnt.T));
						}
						else
						{
							throw new System.InvalidOperationException("Edge is not routed orthogonally!");
						}
					}
					prevPnt = curPnt;
				}
			}
			return crossings;
		}

		/// <summary>
		/// Adds the costs of all objects that are open at the given sweep position
		/// and intersect the given range.
		/// </summary>
		private double AddCrossingCosts(OSG edge, double cost, ASG events, double position, double from, double to)
		{
			// The walk starts at the last event at or before position; opens at that position are
			// included and closes there are left out. ev.I is the number of open objects, and the
			// walk stops once that many are charged. A close met on the way stamps its object, so
			// that object's earlier open event is passed over. With A opening at 0, B at 10 and A
			// closing at 20, a query at 25 stamps A, charges B and stops.
			int index = this.FindEventIndex(position, events) - 1;
			if (index >= 0)
			{
				LNG.RNG ev = (LNG.RNG) events.IM(index);
				int open = ev.I;
				while (open != 0 && ev != null)
				{
					if (ev.S)
					{
						if (ev.W.S != segmentStamp)
						{
							cost += ev.W.W(edge, position, from, to, this);
							open--;
						}
					}
					else
					{
						// object closed before the position, so it is not counted
						ev.W.S = segmentStamp;
					}
					ev = index > 0 ? (LNG.RNG) events.IM(--index) : null;
				}
			}
			return cost;
		}

		private int FindEventIndex(double position, ASG events)
		{
			// Returns the index after every event that lies before position, and after open events
			// at position; close events at position come after it. For opens at 0 and 10, a close
			// at 20 and position 20, the result is 2. An empty list, or one whose first event lies
			// beyond position, gives 0.
			if (events.R)
			{
				return 0;
			}
			if (((LNG.RNG) events.IM(0)).G > position)
			{
				return 0;
			}
			int low = 0;
			int high = events.Count;
			do
			{
				int mid = (low + high) / 2;
				LNG.RNG obj = (LNG.RNG) events.IM(mid);
				if (obj.G < position)
				{
					low = mid;
				}
				else if (obj.G > position)
				{
					high = mid;
				}
				else if (obj.S)
				{
					low = mid;
				}
				else
				{
					high = mid;
				}
			}
			while (high - low > 1);
			return high;
		}

		private int FindInsertionIndex(LNG.RNG ev, ASG events)
		{
			// Returns the index after the last event that compares less than or equal to ev, so a
			// new event goes behind equal ones. It gives 0 for an empty list and Count when ev is
			// larger than all events.
			if (events.R)
			{
				return 0;
			}
			if (((LNG.RNG) events.IM(0)).CompareTo(ev) > 0)
			{
				return 0;
			}
			if (((LNG.RNG) events.IM(events.Count - 1)).CompareTo(ev) < 0)
			{
				return events.Count;
			}
			int low = 0;
			int high = events.Count;
			do
			{
				int mid = (low + high) / 2;
				LNG.RNG obj = (LNG.RNG) events.IM(mid);
				if (obj.CompareTo(ev) > 0)
				{
					high = mid;
				}
				else
				{
					low = mid;
				}
			}
			while (high - low > 1);
			return high;
		}

		private bool HasClearance(double lower, double upper, double value)
		{
			// The value must keep at least minimumDistance from both bounds. With bounds 100 and
			// 130 and distance 10, the value 110 passes, while 125 fails on the upper side.
			return value - lower >= this.minimumDistance && upper - value >= this.minimumDistance;
		}

		private double LastX(KSG path)
		{
			// The path must hold at least one point.
			return ((UX) path.TG).T;
		}

		private double LastY(KSG path)
		{
			return ((UX) path.TG).I;
		}

		/// <summary>Places a port without fixed location at the middle of the given side.</summary>
		private MCG PlacePort(MCG port, JPG box, int side)
		{
			// Offsets are taken from the box center: side 2 is the bottom middle, 4 the right, 8
			// the left, and any other value the top. With the grid on, the offset along the side
			// moves to the nearest grid line, so a center x of 37 on grid 10 gives dx 3.
			double dx;
			double dy;
			switch (side)
			{
				case 2:
					dx = gridEnabled ? this.GridOffset(box.I + 0.5 * box.U, true) : 0;
					dy = box.H * 0.5;
					break;
				case 4:
					dx = box.U * 0.5;
					dy = gridEnabled ? this.GridOffset(box.W + 0.5 * box.H, false) : 0;
					break;
				case 8:
					dx = - box.U * 0.5;
					dy = gridEnabled ? this.GridOffset(box.W + 0.5 * box.H, false) : 0;
					break;
				default:
					dx = gridEnabled ? this.GridOffset(box.I + 0.5 * box.U, true) : 0;
					dy = - box.H * 0.5;
					break;
			}
			return MCG.IG(dx, dy, port.P, port.SG);
		}

		/// <summary>Returns the offset from the given coordinate to the nearest grid line.</summary>
		private double GridOffset(double value, bool isX)
		{
			// The offset is to the nearer of the grid lines below and above. For value 37, origin
			// 0 and spacing 10, these are -7 and 3, so the result is 3; a tie goes to the upper
			// line, and a value on a line gives 0.
			if (gridEnabled)
			{
				if (gridSpacing > 0.0)
				{
					double origin = isX ? rotatedGridOrigin.T : rotatedGridOrigin.I;
					double down = (Math.Floor((value - origin) / gridSpacing)) * gridSpacing + origin - value;
					double up = (Math.Ceiling((value - origin) / gridSpacing)) * gridSpacing + origin - value;
					return (Math.Abs(down) < Math.Abs(up)) ? down : up;
				}
			}
			return 0;
		}

		/// <summary>Returns the position of the target box relative to the source box.</summary>
		private sbyte GetDirection(JPG sourceBox, JPG targetBox)
		{
			// Boxes count as separated on an axis only when they do not touch, since the
			// comparisons are strict. A source at (0, 0, 30, 30) and a target at (100, 0, 30, 30)
			// are separated only in x, which gives TargetRight.
			double s_x = sourceBox.I;
			double s_y = sourceBox.W;
			double s_w = sourceBox.U;
			double s_h = sourceBox.H;
			double t_x = targetBox.I;
			double t_y = targetBox.W;
			double t_w = targetBox.U;
			double t_h = targetBox.H;
			bool sourceLeft = s_x < t_x && s_x + s_w < t_x;
			bool sourceRight = s_x > t_x && s_x > t_x + t_w;
			bool sourceAbove = s_y < t_y && s_y + s_h < t_y;
			bool sourceBelow = s_y > t_y && s_y > t_y + t_h;
			// Boxes separated on both axes are diagonal neighbours; the corner is chosen by
			// comparing their x and their y.
			if (sourceLeft || sourceRight)
			{
				if (sourceAbove || sourceBelow)
				{
					if (s_x < t_x)
					{
						if (s_y < t_y)
						{
							return TargetBelowRight;
						}
						if (s_y > t_y)
						{
							return TargetAboveRight;
						}
						return TargetBelow;
					}
					if (s_x > t_x)
					{
						if (s_y < t_y)
						{
							return TargetBelowLeft;
						}
						if (s_y > t_y)
						{
							return TargetAboveLeft;
						}
					}
					return TargetBelow;
				}
				if (s_x + s_w < t_x)
				{
					return TargetRight;
				}
				if (s_x > t_x + t_w)
				{
					return TargetLeft;
				}
				return s_x < t_x ? TargetRight : TargetLeft;
			}
			// Boxes not separated in x are classified by y; if they overlap on both axes, the
			// smaller y decides.
			if (s_y + s_h < t_y)
			{
				return TargetBelow;
			}
			if (s_y > t_y + t_h)
			{
				return TargetAbove;
			}
			return s_y < t_y ? TargetBelow : TargetAbove;
		}

		/// <summary>
		/// Converts a side mask into side flags in clockwise order starting at the
		/// upper side. Only the first matching side is set.
		/// </summary>
		private static bool[] ToFlags(int mask)
		{
			// Mask 1 maps to index 0, 4 to 1, 2 to 2 and 8 to 3. For a combined mask only the
			// first match in that order is kept, so 15 sets index 0 alone.
			bool[] flags = new bool[4];
			if ((mask & 1) != 0)
			{
				flags[0] = true;
			}
			else if ((mask & 4) != 0)
			{
				flags[1] = true;
			}
			else if ((mask & 2) != 0)
			{
				flags[2] = true;
			}
			else if ((mask & 8) != 0)
			{
				flags[3] = true;
			}
			return flags;
		}

		/// <summary>Converts side flags back into a side mask.</summary>
		private static int ToMask(bool[] flags)
		{
			// Takes the first flag set, in the same order as ToFlags, so a round trip keeps any
			// single side.
			int result = 0;
			if (flags[0])
			{
				result |= 1;
			}
			else if (flags[1])
			{
				result |= 4;
			}
			else if (flags[2])
			{
				result |= 2;
			}
			else if (flags[3])
			{
				result |= 8;
			}
			return result;
		}

		/// <summary>Rotates the side of the given mask clockwise.</summary>
		private int RotateMask(int mask, sbyte rotation)
		{
			// The single set flag moves forward by the rotation step: with RotateQuarter, mask 1
			// (index 0) becomes index 1, which is mask 4. A mask of 0 sets no flag and comes back
			// as 0.
			bool[] flags = LNG.ToFlags(mask);
			int i = 0;
			while (i < flags.Length)
			{
				if (flags[i])
				{
					int nextDir = 0;
					switch (rotation)
					{
						case RotateThreeQuarters:
							nextDir = (i + 3) % flags.Length;
							break;
						case RotateQuarter:
							nextDir = (i + 1) % flags.Length;
							break;
						case RotateHalf:
							nextDir = (i + 2) % flags.Length;
							break;
						default:
							throw new System.ArgumentException("Undefined angle given: " + rotation);
					}
					flags[nextDir] = true;
					flags[i] = false;
					break;
				}
				i++;
			}
			return LNG.ToMask(flags);
		}

		/// <summary>Snaps the given coordinate to the grid of the current route.</summary>
		private double Snap(double value, bool roundUp, bool isX)
		{
			// Rounds to lines at origin + k * gridSpacing in the turned frame, using the origin
			// that Route stored for this route. For origin 0 and spacing 10, the value 27 rounds
			// down to 20 and up to 30.
			if (gridEnabled)
			{
				if (roundUp)
				{
					if (isX)
					{
						return Math.Ceiling((value - rotatedGridOrigin.T) / gridSpacing) * gridSpacing + rotatedGridOrigin.T;
					}
					else
					{
						return Math.Ceiling((value - rotatedGridOrigin.I) / gridSpacing) * gridSpacing + rotatedGridOrigin.I;
					}
				}
				else
				{
					if (isX)
					{
						return Math.Floor((value - rotatedGridOrigin.T) / gridSpacing) * gridSpacing + rotatedGridOrigin.T;
					}
					else
					{
						return Math.Floor((value - rotatedGridOrigin.I) / gridSpacing) * gridSpacing + rotatedGridOrigin.I;
					}
				}
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// Snapping rounds away from the last point in each direction (MoveUp and MoveLeft round
		/// down, MoveDown and MoveRight round up), so a snapped step is never shorter than asked
		/// for. Moving up 10 from y 37 gives 27, which snaps to 20.
		/// </summary>
		private void MoveDown(KSG path, double distance, bool snap)
		{
			double x = this.LastX(path);
			double y = this.LastY(path);
			double newY;
			if (snap && gridEnabled)
			{
				newY = this.Snap(y + distance, true, false);
			}
			else
			{
				newY = y + distance;
			}
			path.Q(new UX(x, newY));
		}

		private void MoveLeft(KSG path, double distance, bool snap)
		{
			double x = this.LastX(path);
			double y = this.LastY(path);
			double newX;
			if (snap && gridEnabled)
			{
				newX = this.Snap(x - distance, false, true);
			}
			else
			{
				newX = x - distance;
			}
			path.Q(new UX(newX, y));
		}

		private void MoveRight(KSG path, double distance, bool snap)
		{
			double x = this.LastX(path);
			double y = this.LastY(path);
			double newX;
			if (snap && gridEnabled)
			{
				newX = this.Snap(x + distance, true, true);
			}
			else
			{
				newX = x + distance;
			}
			path.Q(new UX(newX, y));
		}

		private void MoveUp(KSG path, double distance, bool snap)
		{
			double x = this.LastX(path);
			double y = this.LastY(path);
			double newY;
			if (snap && gridEnabled)
			{
				newY = this.Snap(y - distance, false, false);
			}
			else
			{
				newY = y - distance;
			}
			path.Q(new UX(x, newY));
		}

		/// <summary>Adds an open and a close event for a segment.</summary>
		private void AddSegmentEvents(ASG events, double x1, double y1, double x2, double y2)
		{
			// x1 must not exceed x2, since the open event sits at x1 and the close at x2. Events
			// are appended unsorted, and SortAndSplitEvents sorts them afterwards.
			LNG.XNG oo = new LNG.YNG(x1, y1, x2, y2);
			LNG.RNG open = new LNG.RNG(true, x1, Math.Min(y1, y2), Math.Max(y1, y2), oo);
			LNG.RNG close = new LNG.RNG(false, x2, Math.Min(y1, y2), Math.Max(y1, y2), oo);
			events.Q(open);
			events.Q(close);
		}

		/// <summary>
		/// Sorts the events and stores the number of open objects at each event.
		/// When too many objects are open, long open objects are closed and
		/// reopened to keep the backward search short.
		/// </summary>
		private void SortAndSplitEvents(ASG events)
		{
			// openSum is the total number of events passed since each open object's open event,
			// which is about how far back AddCrossingCosts would walk. When it exceeds
			// splitThreshold at the first event of a new position, each object open for more than
			// minSplitDistance events is closed and reopened there, so its open event moves close
			// to later queries.
			HEG.V(events, (System.Collections.IComparer) null);
			LNG.OpenObjectList openObjects = new LNG.OpenObjectList();
			int openCount = 0;
			int openSum = 0;
			double lastX = double.MinValue;
			int index = 0;
			while (index < events.Count)
			{
				LNG.RNG ev = (LNG.RNG) events.IM(index);
				if (ev.G > lastX && openSum > splitThreshold)
				{
					ASG split = new BGM();
					for (AY it = openObjects.Iterator(); it.F; )
					{
						LNG.XNG obj = (LNG.XNG) it.V();
						if (index - obj.S <= minSplitDistance)
						{
							continue;
						}
						split.Q(obj);
						LNG.RNG close = obj.U(false, ev.G);
						close.I = openCount = openCount - 1;
						events.Q(index, close);
						openSum -= index - ev.W.S;
						index++;
					}
					for (int i = split.Count - 1; i >= 0; i--)
					{
						LNG.XNG obj = (LNG.XNG) split.IM(i);
						LNG.RNG open = obj.U(true, ev.G);
						open.I = openCount = openCount + 1;
						events.Q(index, open);
						obj.S = index;
						index++;
						openSum += openCount;
					}
				}
				// XNG.S holds the index of the object's open event during this sweep and is reset
				// to 0 on close. The same field later holds segment stamps in AddCrossingCosts.
				lastX = ev.G;
				if (ev.S)
				{
					openObjects.Add(ev.W);
					ev.W.S = index;
					openCount++;
				}
				else
				{
					openObjects.Remove(ev.W);
					openSum -= index - ev.W.S;
					ev.W.S = 0;
					openCount--;
				}
				openSum += openCount;
				ev.I = openCount;
				index++;
			}
		}

		/// <summary>Adds the segments of a routed edge to the sweep event lists.</summary>
		private void AddPathEvents(KSG path)
		{
			// Each segment of a new route goes into eventsByY with its coordinates swapped and
			// into eventsByX as it is. Both lists stay sorted without a new sort, and no splitting
			// happens for these segments.
			UX prevPnt = null;
			AY rit = path.CG();
			while (rit.F)
			{
				UX curPnt = (UX) rit.V();
				if (prevPnt != null)
				{
					this.InsertSegment(new UX(curPnt.G, curPnt.S), new UX(prevPnt.G, prevPnt.S), eventsByY);
					this.InsertSegment(curPnt, prevPnt, eventsByX);
				}
				prevPnt = curPnt;
			}
		}

		/// <summary>Inserts the events of a segment into a sorted event list.</summary>
		private void InsertSegment(UX p1, UX p2, ASG events)
		{
			UX min;
			UX max;
			if (p1.T <= p2.T)
			{
				min = p1;
				max = p2;
			}
			else
			{
				min = p2;
				max = p1;
			}
			LNG.XNG segmentObject = new LNG.YNG(min.T, min.I, max.T, max.I);
			LNG.RNG open = new LNG.RNG(true, min.T, min.I, max.I, segmentObject);
			LNG.RNG close = new LNG.RNG(false, max.T, max.I, min.I, segmentObject);
			// Both indices are found before anything is inserted. Opens sort before closes at the
			// same position, so openIndex is never larger than closeIndex; inserting the close
			// first therefore leaves openIndex valid.
			int closeIndex = this.FindInsertionIndex(close, events);
			int openIndex = this.FindInsertionIndex(open, events);
			// close.I copies the open count just before its slot and is read before the loop below
			// raises that count, because once the segment closes the count is back to that value.
			if (events.Count > closeIndex - 1 && closeIndex > 0)
			{
				close.I = ((LNG.RNG) events.IM(closeIndex - 1)).I;
			}
			else
			{
				close.I = 0;
			}
			// Every event between the new open and close has one more open object.
			for (int curIndex = openIndex; curIndex < closeIndex; curIndex++)
			{
				LNG.RNG ev = (LNG.RNG) events.IM(curIndex);
				ev.I = ev.I + 1;
			}
			int openBefore;
			if (events.Count > openIndex - 1 && openIndex > 0)
			{
				openBefore = ((LNG.RNG) events.IM(openIndex - 1)).I;
			}
			else
			{
				openBefore = 0;
			}
			// The open event carries the count before it plus the new segment.
			open.I = openBefore + 1;
			events.Q(closeIndex, close);
			events.Q(openIndex, open);
		}

		/// <summary>Checks the sorting order and the open counts of the events.</summary>
		private void ValidateEvents(ASG events)
		{
			for (int i = 1; i < events.Count; i++)
			{
				LNG.RNG r1 = (LNG.RNG) events.IM(i - 1);
				LNG.RNG r2 = (LNG.RNG) events.IM(i);
				if (r1.G > r2.G)
				{
					throw new System.Exception("Ah!");
				}
			}
			int open = 0;
			for (int i = 0; i < events.Count; i++)
			{
				LNG.RNG ev = (LNG.RNG) events.IM(i);
				if (ev.S)
				{
					open++;
				}
				else
				{
					open--;
				}
				if (ev.I != open)
				{
					throw new System.Exception("Uh!");
				}
			}
		}

		/// <summary>Data provider key to obtain the edges that are routed.</summary>
		public virtual object DI
		{
			get
			{
				return affectedEdgesDpKey;
			}
			set
			{
				this.affectedEdgesDpKey = value;
			}
		}

		/// <summary>Minimum distance between edges and nodes.</summary>
		public virtual double BMG
		{
			get
			{
				return minimumDistance;
			}
			set
			{
				minimumDistance = value;
			}
		}

		/// <summary>Grid spacing.</summary>
		public virtual double ZTG
		{
			get
			{
				return gridSpacing;
			}
			set
			{
				// Values below 2 are rejected, so Snap and GridOffset never see a zero spacing set
				// through this property.
				if (value < 2d)
				{
					throw new System.ArgumentException("Grid width may not be less than 2 but is " + value + ".");
				}
				gridSpacing = value;
			}
		}

		/// <summary>Grid origin.</summary>
		public virtual UX OMG
		{
			get
			{
				return gridOrigin;
			}
			set
			{
				gridOrigin = value;
			}
		}

		/// <summary>Whether routes are aligned to the grid.</summary>
		public virtual bool XTG
		{
			get
			{
				return gridEnabled;
			}
			set
			{
				gridEnabled = value;
			}
		}

		/// <summary>Costs of a crossing with another edge.</summary>
		public virtual double NTG
		{
			get
			{
				return edgeCrossingCost;
			}
			set
			{
				edgeCrossingCost = value;
			}
		}

		/// <summary>Costs of a crossing with a node.</summary>
		public virtual double YTG
		{
			get
			{
				return nodeCrossingCost;
			}
			set
			{
				nodeCrossingCost = value;
			}
		}

		/// <summary>Costs of a bend.</summary>
		public virtual double RTG
		{
			get
			{
				return bendCost;
			}
			set
			{
				bendCost = value;
			}
		}

		/// <summary>Costs of an overlap with another edge.</summary>
		public virtual double LTG
		{
			get
			{
				// The default is 0, so overlaps cost nothing unless this is set.
				return edgeOverlapCost;
			}
			set
			{
				edgeOverlapCost = value;
			}
		}

		/// <summary>
		/// A segment counts as vertical only on exactly equal x. A zero-length segment is therefore
		/// vertical but neither up nor down, and Direction returns 3 for it.
		/// </summary>
		private class Segment
		{
			private UX from;
			private UX to;

			internal Segment(UX from, UX to)
			{
				this.from = from;
				this.to = to;
			}

			internal bool IsVertical()
			{
				return from.T == to.T;
			}

			internal virtual bool IsUp()
			{
				return IsVertical() && from.I > to.I;
			}

			internal virtual bool IsDown()
			{
				return IsVertical() && from.I < to.I;
			}

			internal virtual bool IsRight()
			{
				return !IsVertical() && from.T < to.T;
			}

			internal virtual bool IsLeft()
			{
				return !IsVertical() && from.T > to.T;
			}

			internal virtual int Direction()
			{
				if (IsUp())
				{
					return 0;
				}
				if (IsDown())
				{
					return 1;
				}
				if (IsLeft())
				{
					return 2;
				}
				return 3;
			}
		}

		private class OpenObjectList
		{
			/// <summary>
			/// cells maps each object to its cell in objects, so Remove unlinks it directly; Add
			/// ignores an object that is already present.
			/// </summary>
			internal readonly PJT cells;
			internal readonly KSG objects;

			internal OpenObjectList()
			{
				cells = new OQT();
				objects = new KSG();
			}

			internal virtual void Clear()
			{
				cells.K();
				objects.Clear();
			}

			internal virtual void Add(object obj)
			{
				if (!cells.J(obj))
				{
					DGG cell = objects.H(obj);
					cells.O(obj, cell);
				}
			}

			internal virtual void Remove(object obj)
			{
				if (cells.J(obj))
				{
					DGG cell = (DGG) cells.P(obj);
					objects.DG(cell);
				}
			}

			internal virtual AY Iterator()
			{
				return objects.CG();
			}
		}

		internal abstract class XNG
		{
			/// <summary>
			/// During SortAndSplitEvents, S holds the index of the object's open event; during cost
			/// queries it holds the last segment stamp.
			/// </summary>
			internal int S;

			/// <summary>
			/// W gives the cost for a query segment at position spanning from..to, and U creates a
			/// new open or close event for this object at position.
			/// </summary>
			internal abstract double W(OSG edge, double position, double from, double to, LNG router);

			internal abstract LNG.RNG U(bool open, double position);

			protected XNG()
			{
			}
		}

		internal class NNG : LNG.XNG
		{
			private readonly VMG node;
			private readonly double sweepMin;
			private readonly double rangeMin;
			private readonly double sweepMax;
			private readonly double rangeMax;

			/// <summary>
			/// Takes starts and lengths, storing the maxima as start plus length.
			/// </summary>
			internal NNG(VMG node, double sweepStart, double rangeStart, double sweepLength, double rangeLength)
			{
				this.node = node;
				this.sweepMin = sweepStart;
				this.rangeMin = rangeStart;
				this.sweepMax = sweepLength + sweepStart;
				this.rangeMax = rangeLength + rangeStart;
			}

			/// <summary>
			/// Costs nothing for the edge's own end nodes. When the group providers exist, it also
			/// costs nothing for a group whose id is the parent id of an end node. Otherwise it
			/// charges the node cost when position lies in the sweep span and the ranges overlap,
			/// bounds included.
			/// </summary>
			internal override double W(OSG edge, double position, double from, double to, LNG router)
			{
				zaldaNia.jalsaTro.Algorithms.Graph graph = edge.D;
				YSG groupDp = graph.HG(LOT.M);
				YSG nodeIdDp = graph.HG(LOT.S);
				YSG parentIdDp = graph.HG(LOT.G);
				if (nodeIdDp != null && parentIdDp != null && groupDp != null && groupDp.Q(this.node))
				{
					// edges of nodes inside this group don't cross it
					object id = nodeIdDp.J(this.node);
					object sourceParent = parentIdDp.J(edge.Z);
					object targetParent = parentIdDp.J(edge.R);
					if (sourceParent != null && sourceParent.Equals(id))
					{
						return 0.0;
					}
					if (targetParent != null && targetParent.Equals(id))
					{
						return 0.0;
					}
				}
				if (this.node == edge.Z || this.node == edge.R)
				{
					return 0.0;
				}
				if (position >= this.sweepMin && position <= this.sweepMax && from <= this.rangeMax && to >= this.rangeMin)
				{
					return router.YTG;
				}
				return 0.0;
			}

			internal override LNG.RNG U(bool open, double position)
			{
				return new LNG.RNG(open, position, rangeMin, rangeMax, this);
			}

			public override string ToString()
			{
				return "NodeObject{node=" + node + '}';
			}
		}

		internal class YNG : LNG.XNG
		{
			private readonly double startX;
			private readonly double startY;
			private readonly double endX;
			private readonly double endY;

			internal YNG(double startX, double startY, double endX, double endY)
			{
				this.startX = startX;
				this.startY = startY;
				this.endX = endX;
				this.endY = endY;
			}

			public override string ToString()
			{
				return "EdgeObject{}";
			}

			internal override LNG.RNG U(bool open, double position)
			{
				return new LNG.RNG(open, position, Math.Min(startY, endY), Math.Max(startY, endY), this);
			}

			internal override double W(OSG edge, double position, double from, double to, LNG router)
			{
				// A query span lying wholly beyond the segment's range costs nothing.
				if (to < startY && to < endY)
				{
					return 0.0;
				}
				if (from > startY && from > endY)
				{
					return 0.0;
				}
				double crossingCost = router.NTG;
				// A segment with equal x runs parallel to the query and costs the overlap cost
				// when the ranges meet. Any other segment is evaluated on its line at position:
				// for (0, 5) to (10, 5) and a query at x 4 spanning 0..10, y is 5, which lies
				// inside, so it is a crossing.
				if (endX == startX)
				{
					double overlapCost = router.LTG;
					if (endY > startY)
					{
						return (from <= endY && to >= startY) ? overlapCost : 0.0;
					}
					return (from <= startY && to >= endY) ? overlapCost : 0.0;
				}
				double slope = (endY - startY) / (endX - startX);
				double y = startY + slope * (position - startX);
				if (y <= to && y >= from)
				{
					return crossingCost;
				}
				return 0.0;
			}
		}

		internal class RNG : System.IComparable
		{
			internal readonly bool S;
			internal readonly double G;
			internal readonly double M;
			internal readonly double T;
			internal int I;
			internal readonly LNG.XNG W;

			internal RNG(bool open, LNG.XNG obj) : this(open, 0d, 0d, 0d, obj)
			{
			}

			internal RNG(bool open, double position, double rangeStart, double rangeEnd, LNG.XNG obj)
			{
				this.S = open;
				this.W = obj;
				this.G = position;
				if (rangeStart < rangeEnd)
				{
					this.M = rangeStart;
					this.T = rangeEnd;
					return;
				}
				this.M = rangeEnd;
				this.T = rangeStart;
			}

			public virtual int CompareTo(object o)
			{
				LNG.RNG other = (LNG.RNG) o;
				// Positions are compared through HEG.F. At equal positions opens come first, so
				// objects that meet at one position are open together there.
				int result = HEG.F(G, other.G);
				if (result != 0)
				{
					return result;
				}
				// open events come before close events at the same position
				if (S)
				{
					return other.S ? 0 : -1;
				}
				return other.S ? 1 : 0;
			}

			public override string ToString()
			{
				return "Event{open=" + S + ", x=" + G + ", yBegin=" + M + ", yEnd=" + T + ", openEventCount=" + I + ", graphicalObject=" + W + '}';
			}
		}
	}
}
