/*
 * Lays out a graph with a force simulation in three coordinates. Every movable node carries its
 * own heat, which sets the length of each step it takes, and the run stops when the summed heat
 * reaches a floor, when an iteration budget is used up or when a time limit passes. ve drives the
 * run: InitializeGroups or Initialize build one NodeData per node and the movableNodes array, then
 * each iteration picks a node through NextNode, sums random, gravity, flattening, attraction and
 * repulsion terms, and applies them with UpdateHeat and MoveNode. The attraction step must run
 * before the repulsion step, because the stamp it writes tells repulsion which nodes to skip.
 * WriteBackPositions copies only X and Y to the graph, and RestoreGroups undoes the edge changes
 * made for grouped graphs.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace B
{
	public partial class DwR : RL
	{
		/// <summary>
		/// NodeData's constructor reads this as the start mode: 1 puts every node at the origin, 0
		/// places nodes at random, and any other value keeps the node's current graph position.
		/// Initialize also scales the starting heat by 0.75 when the value is 2.
		/// </summary>
		private sbyte initialPlacement;
		/// <summary>
		/// In Initialize, 0 lets every node move, while 1 and 2 restrict movement to nodes marked
		/// by the provider under key k. Mode 1 also moves unmarked nodes whose distances entry lies
		/// in 0..4, with damped heat.
		/// </summary>
		private sbyte sphereOfAction;
		private double initialTemperature;
		private double finalTemperature;
		private double preferredLengthSquared;
		private double preferredEdgeLength;
		/// <summary>
		/// Sum of Heat over movableNodes. It is built in Initialize and kept current by UpdateHeat,
		/// which subtracts a node's old heat before adding its new heat. ve's loop runs while it
		/// exceeds the minimum heat.
		/// </summary>
		private double heatSum;
		/// <summary>
		/// Sum of squared heats, kept in step with heatSum. AddFlatteningForce divides by it, so
		/// the pull toward the mean Z grows as the layout cools.
		/// </summary>
		private double heatSquareSum;
		/// <summary>
		/// Holds the sum, not the mean, of X, Y and Z over movableNodes. MoveNode adds every
		/// displacement to it so it never needs a rescan, and readers divide by movableNodes.Length
		/// to get the mean.
		/// </summary>
		private Force barycenter;
		/// <summary>
		/// Upper bound that UpdateHeat clamps each node's heat to; Initialize also uses it when it
		/// derives the starting heat.
		/// </summary>
		private double maximumHeat;
		private double iterationFactor;
		private bool nodeSizeAware;
		/// <summary>
		/// Raised once per attraction call. A node whose Stamp equals the current value is skipped
		/// by the repulsion pass that follows.
		/// </summary>
		private int stamp;
		private wa currentGraph;
		private NodeData[] nodeData;
		private int nodeCount;
		/// <summary>
		/// Only the nodes that may move. NextNode reorders this array in place, and the force loop
		/// never touches nodes outside it.
		/// </summary>
		private NodeData[] movableNodes;
		private LU random;
		/// <summary>
		/// Chosen in Initialize: true when an edge-length provider exists or sphereOfAction is 1.
		/// It selects the per-edge force methods over the uniform ones.
		/// </summary>
		private bool useEdgeFactors;
		private long maximumDuration;
		private double gravityFactor;
		private double gravity;
		private DO timer;
		private double attractionFactor;
		private double repulsionFactor;
		/// <summary>
		/// Per-edge factors indexed by edge.G, filled only when useEdgeFactors is true.
		/// </summary>
		private double[] edgeAttraction;
		private double[] edgeRepulsion;
		private bool prepareGraph;
		private bool deterministic;
		private sbyte attraction;
		private sbyte repulsion;
		/// <summary>
		/// Number of iterations between time-limit and abort checks. Initialize derives it from the
		/// node count.
		/// </summary>
		private int checkInterval;
		private Ga grouping;
		private wR groupEdges;
		private wR hiddenEdges;
		private wS groupPositions;
		/// <summary>
		/// Per-edge class indexed by edge.G. 1 marks a helper edge to the node's direct grouping.X
		/// value, 2 a helper edge to a farther one, 3 an ordinary edge for which grouping.YY is
		/// false, and 0 anything else. It is null for ungrouped runs, and the force methods test
		/// for that.
		/// </summary>
		private sbyte[] edgeKinds;
		private double groupAttraction;
		private double groupCompactness;
		private int groupAttractionExponent;
		private int groupMode;
		private int compactnessExponent;
		private iC groupBoundsCalculator;
		private double groupCompactnessRatio;
		/// <summary>
		/// For each node index, holds the index of the outermost enclosing fixed group, or -1 when
		/// the node is not inside one. Nodes with an entry of 0 or more never enter movableNodes.
		/// </summary>
		private int[] fixedGroupIndex;
		private sbyte groupNodeMode;

		public virtual int G
		{
			get
			{
				return repulsion;
			}
			// Only 0, 1 and 2 are accepted. The value is stored as an sbyte and selects the
			// exponent used by every repulsion formula.
			set
			{
				if (value > 2 || value < 0)
				{
					throw new ArgumentException("Repulsion must lie within [0,2]");
				}
				repulsion = (sbyte) value;
			}
		}
		public virtual int s
		{
			get
			{
				return attraction;
			}
			// Only 0, 1 and 2 are accepted. The value selects the exponent used by every
			// attraction formula.
			set
			{
				if (value > 2 || value < 0)
				{
					throw new ArgumentException("Attraction must lie within [0,2]");
				}
				attraction = (sbyte) value;
			}
		}
		public virtual iC a
		{
			get
			{
				return groupBoundsCalculator;
			}
			set
			{
				this.groupBoundsCalculator = value;
			}
		}
		public virtual double M
		{
			get
			{
				return groupCompactnessRatio;
			}
			set
			{
				// NaN fails both comparisons and is rejected as well, so the stored ratio always
				// lies in [0,1]. InitializeGroups turns it into the compactness settings.
				if (!(value >= 0d && value <= 1d))
				{
					throw new ArgumentException(value + " not in [0,1]");
				}
				groupCompactnessRatio = value;
			}
		}
		public virtual DFR i
		{
			get
			{
				return (DFR) groupNodeMode;
			}
			set
			{
				// Only DFR.m, 0 and DFR.E pass. GroupStage.JC later switches on the stored value.
				if (value != DFR.m && (sbyte) value != 0 && value != DFR.E)
				{
					throw new ArgumentException(VG.a((sbyte) value, 226, 171));
				}
				groupNodeMode = (sbyte) value;
			}
		}
		public virtual double L
		{
			get
			{
				return this.initialTemperature;
			}
			set
			{
				this.initialTemperature = value;
			}
		}
		public virtual double w
		{
			get
			{
				return this.finalTemperature;
			}
			set
			{
				this.finalTemperature = value;
			}
		}
		public virtual bool O
		{
			get
			{
				return this.deterministic;
			}
			set
			{
				this.deterministic = value;
			}
		}
		public virtual bool e
		{
			get
			{
				return prepareGraph;
			}
			set
			{
				this.prepareGraph = value;
			}
		}
		public virtual double o
		{
			get
			{
				return this.gravityFactor;
			}
			set
			{
				this.gravityFactor = value;
			}
		}
		public virtual DFq u
		{
			get
			{
				return (DFq) this.sphereOfAction;
			}
			set
			{
				this.sphereOfAction = (sbyte) value;
				// Any nonzero restriction mode also forces H to DFE.P, replacing an earlier
				// placement choice. Setting H afterwards can change it again.
				if (this.sphereOfAction != 0)
				{
					H = DFE.P;
				}
			}
		}
		public virtual DFE H
		{
			get
			{
				return (DFE) this.initialPlacement;
			}
			set
			{
				this.initialPlacement = (sbyte) value;
			}
		}
		public virtual long MaximumDuration
		{
			get
			{
				return this.maximumDuration;
			}
			set
			{
				this.maximumDuration = value;
			}
		}
		public virtual double IterationFactor
		{
			get
			{
				return this.iterationFactor;
			}
			set
			{
				this.iterationFactor = value;
			}
		}
		public virtual int m
		{
			get
			{
				return wF.Lu(this.preferredEdgeLength);
			}
			// The stored length is a double. The getter passes it through wF.Lu to return an int.
			set
			{
				this.preferredEdgeLength = value;
			}
		}
		public virtual bool T
		{
			get
			{
				return nodeSizeAware;
			}
			set
			{
				this.nodeSizeAware = value;
			}
		}

		public override bool vo(wa graph)
		{
			return true;
		}

		/// <summary>
		/// A null graph returns at once. Otherwise the graph is either grouped, using
		/// InitializeGroups and RestoreGroups, or plain, using a Dwa preparation whose f and h
		/// calls bracket the run when e is set.
		/// </summary>
		public override void ve(wa graph)
		{
			if (graph == null)
			{
				return;
			}
			currentGraph = graph;
			bool grouped = Ga.YA(graph);
			// Stays null on the grouped path, which is why every call on it is also guarded by
			// !grouped.
			Dwa preparation = null;
			bool initialized;
			if (grouped)
			{
				initialized = InitializeGroups(graph);
			}
			else
			{
				preparation = new Dwa(graph);
				if (e)
				{
					preparation.f();
				}
				initialized = Initialize(graph, null);
			}
			// The finally blocks below are not entered yet, so a failed initialization must undo
			// the preparation itself before returning.
			if (!initialized)
			{
				if (!grouped && e)
				{
					preparation.h();
				}
				return;
			}
			try
			{
				Force force = new Force();
				long iteration = 0L;
				// The budget grows with the square of the movable count. For example,
				// iterationFactor 3 and 100 movable nodes give 3*10000 + 20*100 = 32000 before
				// DxE.M combines it with 10000.
				long maxIterations = wF.Lr(iterationFactor * Square(movableNodes.Length) + 20 * movableNodes.Length);
				maxIterations = DxE.M(maxIterations, 10000L, 767, 735);
				// The loop continues while the summed heat exceeds final temperature squared times
				// the node count. With a final temperature of 0.5 and 100 nodes it stops once the
				// heat sum is at most 25, a mean of 0.25.
				double minimumHeat = finalTemperature * finalTemperature * movableNodes.Length;
				int countdown = checkInterval;
				try
				{
					try
					{
						while (heatSum > minimumHeat && iteration < maxIterations)
						{
							// Masking the long counter keeps the int passed to NextNode
							// non-negative.
							NodeData node = NextNode((int) (iteration & 0x7FFFFFFF));
							// The post-decrement means the first check comes after checkInterval
							// iterations have passed; with checkInterval 101 it happens on the
							// 102nd iteration, and the counter is then reset.
							if (countdown-- == 0)
							{
								// Setting iteration to the budget makes the while condition fail
								// once this step finishes, so the current node is still moved.
								if (timer.c() > maximumDuration)
								{
									iteration = maxIterations;
								}
								AlgorithmAbortedException.d();
								countdown = checkInterval;
							}
							// In mode 1, nodes with Active false get no random, gravity or
							// flattening term. Their force starts at zero, so only edge and
							// repulsion terms move them.
							if (sphereOfAction != 1 || node.Active)
							{
								// SetRandomForce assigns rather than adds, so together with the
								// else branch every iteration starts from a fresh force instead of
								// the previous node's.
								SetRandomForce(node, force);
								AddGravity(node, force);
								AddFlatteningForce(node, force);
							}
							else
							{
								force.X = force.Y = force.Z = 0d;
							}
							if (useEdgeFactors)
							{
								AddEdgeFactorAttraction(node, force);
								AddEdgeFactorRepulsion(node, force);
							}
							else
							{
								AddAttraction(attraction, node, force);
								AddRepulsion(repulsion, node, force);
							}
							// The same length is passed to both calls. UpdateHeat must run first,
							// because it compares the new force with the LastForce values that
							// MoveNode then overwrites.
							double length = jK.L(force.X * force.X + force.Y * force.Y + force.Z * force.Z, 133, '\u0097');
							UpdateHeat(node, force, length);
							MoveNode(node, force, length);
							// After a move, the parent's Extent is refreshed from its members, and
							// then this node's Radius is eased toward that value.
							if (grouped)
							{
								UpdateGroupExtent(node);
								UpdateRadius(node);
							}
							iteration++;
						}
					}
					catch (AlgorithmAbortedException)
					{
					}
				}
				finally
				{
					// Kept in a finally block so that positions from an interrupted or aborted run
					// still reach the graph.
					this.WriteBackPositions();
				}
			}
			finally
			{
				// Runs even if writing positions back throws, so helper edges never stay in the
				// graph after a grouped run.
				if (grouped)
				{
					this.RestoreGroups();
				}
				else if (e)
				{
					preparation.h();
				}
			}
		}

		private bool InitializeGroups(wa graph)
		{
			currentGraph = graph;
			if (graph == null)
			{
				return false;
			}
			// This grouping is disposed through grouping.h, either in the failure branch below or
			// in RestoreGroups.
			grouping = new Ga(graph);
			groupEdges = new wK(500);
			DS fixedGroups = graph.BF(bvq);
			int[] distances = null;
			// Mode 1 distances are computed here and passed to Initialize, which only computes
			// them itself when it receives null.
			if (sphereOfAction == 1)
			{
				distances = new int[graph.e];
				wV distanceMap = Ux.S(distances);
				Hz.k((Graph) graph, graph.BF(k), distanceMap);
			}
			fixedGroupIndex = new int[graph.e];
			wG root = grouping.C;
			if (fixedGroups != null)
			{
				groupPositions = new UM();
			}
			for (wU nodes = graph.OT(); nodes.C; nodes.T())
			{
				wG node = nodes.f;
				// Every node starts outside all fixed groups. Nodes whose first grouping.X value
				// is already root are skipped and keep -1.
				fixedGroupIndex[node.e] = -1;
				wG ancestor = grouping.X(node);
				if (ancestor == root)
				{
					continue;
				}
				bool insideFixedGroup = false;
				if (fixedGroups != null)
				{
					// This first climb stops at the nearest ancestor that fixedGroups marks.
					while (ancestor != root)
					{
						if (fixedGroups.p(ancestor))
						{
							insideFixedGroup = true;
							break;
						}
						ancestor = grouping.X(ancestor);
					}
				}
				if (insideFixedGroup)
				{
					// The climb then continues up to root and keeps the last marked ancestor. For
					// the chain node, A, B fixed, C, D fixed, root, the first climb stops at B and
					// this loop ends with outermost set to D.
					wG outermost = ancestor;
					ancestor = grouping.X(ancestor);
					while (ancestor != root)
					{
						if (fixedGroups.p(ancestor))
						{
							outermost = ancestor;
						}
						ancestor = grouping.X(ancestor);
					}
					fixedGroupIndex[node.e] = outermost.e;
				}
				else
				{
					// Nodes outside fixed groups get one helper edge per ancestor up to root.
					// Nodes inside a fixed group get none, since the group is moved as one piece.
					for (ancestor = grouping.X(node); ancestor != root; ancestor = grouping.X(ancestor))
					{
						groupEdges.Add(graph.u(node, ancestor));
					}
				}
			}
			// An edge whose two ends share the same outermost fixed group is hidden with graph.Bm
			// and kept in hiddenEdges, so that RestoreGroups can put it back and shift its bends.
			if (fixedGroups != null)
			{
				hiddenEdges = new wK(32);
				wD edges = graph.OI();
				while (edges.C)
				{
					Dz edge = edges.b;
					edges.T();
					int sourceGroup = fixedGroupIndex[edge.M.e];
					if (sourceGroup < 0)
					{
						continue;
					}
					if (fixedGroupIndex[edge.H.e] == sourceGroup)
					{
						graph.Bm(edge);
						hiddenEdges.Add(edge);
					}
				}
			}
			// Helper edges are classified first. The later pass only changes entries that are
			// still 0, so a helper edge is never reclassified as 3.
			edgeKinds = new sbyte[graph.V];
			for (int index = 0; index < groupEdges.C; index++)
			{
				Dz edge = (Dz) groupEdges.k(index);
				if (grouping.X(edge.M) != edge.H)
				{
					edgeKinds[edge.G] = 2;
				}
				else
				{
					edgeKinds[edge.G] = 1;
				}
			}
			for (wD edges = graph.OI(); edges.C; edges.T())
			{
				Dz edge = edges.b;
				int edgeIndex = edge.G;
				if (edgeKinds[edgeIndex] == 0)
				{
					if (!grouping.YY(edge))
					{
						edgeKinds[edgeIndex] = 3;
					}
					else
					{
						edgeKinds[edgeIndex] = 0;
					}
				}
			}
			// A ratio of 0 keeps exponent 2 and compactness 0.001. Below 0.1 the compactness is
			// 0.001 + 0.01*ratio, so 0.05 gives 0.0015. Otherwise it is 0.011 + 10*ratio³, so 0.5
			// gives 1.261 and 1.0 gives 10.011.
			double ratio = M;
			double compactness = 0.3;
			if (ratio != 0d)
			{
				if (ratio < 0.1)
				{
					groupMode = 1;
					groupAttractionExponent = 0;
					compactnessExponent = 0;
					compactness = 0.001 + 0.01 * ratio;
				}
				else
				{
					groupMode = 1;
					groupAttractionExponent = 0;
					compactnessExponent = 0;
					compactness = 0.011 + ratio * ratio * ratio * 10d;
				}
			}
			else
			{
				groupMode = 0;
				groupAttractionExponent = 2;
				compactnessExponent = 0;
				compactness = 0.001;
			}
			groupAttraction = Sz.G(preferredEdgeLength, -(groupAttractionExponent + 1), 792, 842);
			groupCompactness = compactness * Sz.G(preferredEdgeLength, -(compactnessExponent + 1), 143, 221);
			// If Initialize fails, the grouping is disposed, the helper edges are removed and any
			// hidden edges are reinserted here, because the main loop's finally block will not run.
			if (!this.Initialize(graph, distances))
			{
				if (grouping != null)
				{
					grouping.h();
				}
				for (int index = 0; index < groupEdges.C; index++)
				{
					Dz edge = (Dz) groupEdges.k(index);
					if (graph.Bx(edge))
					{
						graph.S(edge);
					}
				}
				fixedGroupIndex = null;
				edgeKinds = null;
				if (hiddenEdges == null)
				{
					return false;
				}
				for (int index = 0; index < hiddenEdges.C; index++)
				{
					graph.BH((Dz) hiddenEdges.k(index));
				}
				hiddenEdges.Clear();
				return false;
			}
			// Marks nodes whose relative coordinates were already written. A fixed group that
			// appears among another processed fixed group's members therefore does not rewrite its
			// own members.
			bool[] assigned = new bool[graph.y];
			for (wU nodes = grouping.U(grouping.C).l(); nodes.C; nodes.T())
			{
				wG node = nodes.f;
				NodeData data = nodeData[node.e];
				if (!grouping.P(node))
				{
					data.Kind = 0;
				}
				else if (fixedGroups != null && fixedGroups.p(node))
				{
					// The group's position before the run is kept so that RestoreGroups can
					// measure how far the group moved.
					groupPositions.T(node, graph.oo(node));
					data.Kind = 3;
					Dx members = grouping.U(node);
					data.bxb = members;
					if (!assigned[node.e])
					{
						for (Dj cell = members.G; cell != null; cell = cell.R())
						{
							wG member = (wG) cell.l;
							NodeData memberData = nodeData[member.e];
							memberData.Parent = data;
							assigned[member.e] = true;
							// Member coordinates become offsets from the group's graph position,
							// with Z at 0. AddRepulsion and WriteBackPositions add the group's
							// position back when absolute values are needed.
							memberData.X = graph.P(member) - graph.P(node);
							memberData.Y = graph.U(member) - graph.U(node);
							memberData.Z = 0d;
						}
					}
				}
				else
				{
					ww children = grouping.E(node);
					if (children != null && children.C != 0)
					{
						data.Kind = 1;
						data.bxb = children;
					}
					else
					{
						data.Kind = 0;
					}
				}
				// Every node below root that is not a fixed-group member gets the NodeData of its
				// grouping.X value as Parent. Top-level nodes keep null.
				if (data.Parent == null && grouping.X(node) != grouping.C)
				{
					data.Parent = nodeData[grouping.X(node).e];
				}
			}
			// Called after every Kind is set, because ComputeGroupRadius stops its recursion at
			// Kind 3 groups.
			this.ComputeGroupRadius(grouping, grouping.C);
			return true;
		}

		/// <summary>
		/// Works bottom-up. A child group that is not fixed and for which grouping.E(child).A is
		/// false is recursed into, and the result is stored as both BaseRadius and Radius. Other
		/// children contribute the Radius set by NodeData's constructor. Each radius adds 3r² to
		/// the sum, which is divided by the child count plus 1 before the remaining steps.
		/// </summary>
		private double ComputeGroupRadius(Ga groups, wG group)
		{
			ww children = groups.E(group);
			double sum = 0d;
			for (Dj cell = children.G; cell != null; cell = cell.R())
			{
				wG child = (wG) cell.l;
				NodeData data = nodeData[child.e];
				double radius;
				if (groups.P(child) && !groups.E(child).A && data.Kind != 3)
				{
					radius = this.ComputeGroupRadius(groups, child);
					data.BaseRadius = radius;
					data.Radius = radius;
				}
				else
				{
					radius = nodeData[child.e].Radius;
				}
				sum = sum + radius * radius * 3d;
			}
			double average = sum / (children.C + 1);
			average = Square(jK.L(average, 915, '\u0381') + preferredEdgeLength * 0.9);
			return jK.L(average * children.C, 34, '0') * 0.5 + preferredEdgeLength;
		}

		private void RestoreGroups()
		{
			// A helper edge is passed to S only when Bx holds for it.
			if (groupEdges != null)
			{
				for (int index = 0; index < this.groupEdges.C; index++)
				{
					Dz edge = (Dz) this.groupEdges.k(index);
					if (this.currentGraph.Bx(edge))
					{
						this.currentGraph.S(edge);
					}
				}
			}
			if (hiddenEdges != null)
			{
				for (int index = 0; index < this.hiddenEdges.C; index++)
				{
					Dz edge = (Dz) this.hiddenEdges.k(index);
					this.currentGraph.BH(edge);
					// Hidden edges go back with graph.BH. Those with bend points are shifted by
					// the displacement of the fixed group containing their source: a group moved
					// from (100,50) to (160,20) shifts every point by (60,-30).
					VL path = this.currentGraph.BT(edge);
					if (path.Jx() <= 0)
					{
						continue;
					}
					wG group = nodeData[edge.M.e].Parent.Node;
					DV current = currentGraph.oo(group);
					DV original = (DV) groupPositions.JB(group);
					double dx = current.bd - original.bd;
					double dy = current.r - original.r;
					for (int point = 0; point < path.Jx(); point++)
					{
						DV location = path.JN(point);
						path.J(point, location.bd + dx, location.r + dy);
					}
				}
			}
			// A final Rq pass uses FixedGroupBounds before the group state is cleared.
			new Rq((Uz) null, (iC) new FixedGroupBounds()).JC(this.currentGraph);
			// Clearing these fields and disposing the grouping leaves nothing from this run for
			// the next call to ve.
			this.groupEdges = null;
			this.fixedGroupIndex = null;
			this.edgeKinds = null;
			if (this.grouping != null)
			{
				this.grouping.h();
				this.grouping = null;
			}
			this.hiddenEdges = null;
		}

		private bool Initialize(wa graph, int[] distances)
		{
			// A graph for which graph.e is below 1 fails initialization, and ve then returns
			// without a loop.
			if (graph == null || graph.e < 1)
			{
				return false;
			}
			this.currentGraph = graph;
			// NodeData.Stamp starts at 0, so with the counter at 1 no node is skipped by repulsion
			// until attraction stamps it.
			this.stamp = 1;
			this.timer = new DO();
			this.nodeCount = graph.y;
			this.preferredLengthSquared = Square(this.preferredEdgeLength);
			this.nodeData = new NodeData[this.nodeCount];
			// Fewer checks are made per iteration on larger graphs: 1000 nodes give 1 + 100 = 101,
			// and 200000 nodes give 1.
			this.checkInterval = 1 + 100000 / this.nodeCount;
			// For example, a gravity factor of 0.6 and a preferred length of 50 give 0.6/300 =
			// 0.002.
			this.gravity = this.gravityFactor / (this.preferredEdgeLength * 6d);
			this.attractionFactor = Sz.G(this.preferredEdgeLength, -(this.attraction + 1), 978, 896);
			this.repulsionFactor = Sz.G(this.preferredEdgeLength, this.repulsion + 1, 80, 2);
			this.heatSum = 0d;
			this.heatSquareSum = 0d;
			this.barycenter = new Force();
			this.maximumHeat = CE.VCO.e(20d * this.preferredEdgeLength, 10d, ']', 'Q');
			if (this.O)
			{
				// With O set, the generator is built from the constant 666 instead of the
				// parameterless constructor.
				this.random = new LU(666L);
			}
			else
			{
				this.random = new LU();
			}
			double initialHeat;
			// The start heat derives from initialTemperature times the preferred length, scaled by
			// 0.75 in placement mode 2. It is combined with maximumHeat and 0.1 through xb.A and
			// CE.VCO.e.
			if (this.initialPlacement != 2)
			{
				initialHeat = CE.VCO.e(0.1, xb.A(initialTemperature * this.preferredEdgeLength, maximumHeat, 138, 238), 'Ì', 'À');
			}
			else
			{
				initialHeat = CE.VCO.e(0.1, xb.A(initialTemperature * this.preferredEdgeLength * 0.75, maximumHeat, 258, 358), 'ʼ', 'ʰ');
			}
			DS sphere = graph.BF(k);
			// Modes 1 and 2 read the provider under key k throughout this method and in
			// InitializeSphereOfAction, so they fail here when it is absent.
			if (sphereOfAction != 0 && sphere == null)
			{
				throw new InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
			}
			if (distances == null && sphereOfAction == 1)
			{
				distances = new int[nodeCount];
				wV distanceMap = Ux.S(distances);
				Hz.k((Graph) graph, sphere, distanceMap);
			}
			// This counting pass must give exactly the number of nodes the filling loop below puts
			// into movableNodes. The filling loop uses remaining as a cursor that counts down, and
			// the check after it throws on any mismatch.
			int remaining = nodeCount;
			int selected = 0;
			switch (sphereOfAction)
			{
				case 1:
				{
					bool[] included = new bool[graph.e];
					remaining = 0;
					for (wU nodes = graph.OT(); nodes.C; nodes.T())
					{
						wG node = nodes.f;
						// Fixed-group members are not counted, just as the filling loop keeps them
						// out of movableNodes.
						if (fixedGroupIndex != null && fixedGroupIndex[node.e] >= 0)
						{
							continue;
						}
						if (sphere.p(node))
						{
							selected++;
							included[node.e] = true;
						}
						if (sphere.p(node) || (distances[node.e] < 5 && distances[node.e] >= 0))
						{
							remaining++;
							included[node.e] = true;
						}
					}
					// Returns false when no node is marked, leaving nothing to lay out.
					if (selected < 1)
					{
						return false;
					}
					for (wD edges = graph.OI(); edges.C; edges.T())
					{
						Dz edge = edges.b;
						if (included[edge.M.e] || included[edge.H.e])
						{
							Vj.E(graph, edge);
						}
					}
					break;
				}
				case 0:
					// Every node counts except fixed-group members, whose entries are 0 or more.
					Vj.Y(graph);
					if (fixedGroupIndex != null)
					{
						for (int index = 0; index < fixedGroupIndex.Length; index++)
						{
							if (fixedGroupIndex[index] >= 0)
							{
								remaining--;
							}
						}
					}
					break;
				case 2:
					remaining = 0;
					for (wD edges = graph.OI(); edges.C; edges.T())
					{
						Dz edge = edges.b;
						if (sphere.p(edge.M) || sphere.p(edge.H))
						{
							Vj.E(graph, edge);
						}
					}
					for (wU nodes = graph.OT(); nodes.C; nodes.T())
					{
						wG node = nodes.f;
						if (sphere.p(node) && (fixedGroupIndex == null || fixedGroupIndex[node.e] < 0))
						{
							remaining++;
						}
					}
					break;
			}
			this.movableNodes = new NodeData[remaining];
			for (wU nodes = graph.OT(); nodes.C; nodes.T())
			{
				wG node = nodes.f;
				bool fixedMember = fixedGroupIndex != null && fixedGroupIndex[node.e] >= 0;
				NodeData data;
				switch (sphereOfAction)
				{
					case 2:
						if (!sphere.p(node))
						{
							// In mode 2, unmarked nodes get heat 0 and Active false and never
							// enter movableNodes, so they stay where they are.
							data = new NodeData(node, 0d, false, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
						}
						else
						{
							data = new NodeData(node, initialHeat, true, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
							if (fixedMember)
							{
								data.Heat = 0d;
							}
							else
							{
								this.movableNodes[--remaining] = data;
							}
						}
						break;
					case 1:
						if (sphere.p(node))
						{
							data = new NodeData(node, initialHeat, true, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
							if (fixedMember)
							{
								data.Heat = 0d;
							}
							else
							{
								this.movableNodes[--remaining] = data;
							}
						}
						else
						{
							// Heat is divided by distance plus 2, so a node at distance 1 starts
							// with a third of initialHeat. The distance is stored for UpdateHeat's
							// damping.
							data = new NodeData(node, initialHeat / (distances[node.e] + 2), false, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
							data.Distance = distances[node.e];
							// Unmarked nodes at distance 5 or more, or with a negative distance,
							// keep heat 0 and are never moved.
							if (fixedMember || distances[node.e] >= 5 || distances[node.e] < 0)
							{
								data.Heat = 0d;
							}
							else
							{
								this.movableNodes[--remaining] = data;
							}
						}
						break;
					default:
						data = new NodeData(node, initialHeat, true, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
						if (fixedMember)
						{
							// Fixed-group members only keep their heat and Z zeroed in mode 0;
							// their X and Y are set by InitializeGroups as offsets.
							data.Heat = 0d;
							data.Z = 0d;
						}
						else
						{
							this.movableNodes[--remaining] = data;
						}
						break;
				}
				this.nodeData[node.e] = data;
			}
			// The sums cover movable nodes only, matching the mean that AddGravity and
			// AddFlatteningForce compute over movableNodes.Length.
			for (int index = 0; index < movableNodes.Length; ++index)
			{
				NodeData data = this.movableNodes[index];
				this.heatSum = this.heatSum + data.Heat;
				this.heatSquareSum = this.heatSquareSum + Square(data.Heat);
				this.barycenter.X = this.barycenter.X + data.X;
				this.barycenter.Y = this.barycenter.Y + data.Y;
				this.barycenter.Z = this.barycenter.Z + data.Z;
			}
			if (remaining > 0)
			{
				throw new Exception("Unexpected number of nodes allocated!");
			}
			// The per-edge factors need GetEdgeLength, which reads nodeData radii, so this block
			// must come after nodeData is filled.
			if (graph.BF(bvr) != null || sphereOfAction == 1)
			{
				this.useEdgeFactors = true;
				this.edgeAttraction = new double[graph.V];
				this.edgeRepulsion = new double[graph.V];
				for (wD edges = graph.OI(); edges.C; edges.T())
				{
					Dz edge = edges.b;
					double length = this.GetEdgeLength(edge);
					this.edgeAttraction[edge.G] = Sz.G(length, -(this.attraction + 1), 276, 326);
					this.edgeRepulsion[edge.G] = Sz.G(length, this.repulsion + 1, 936, 1018);
				}
			}
			else
			{
				this.useEdgeFactors = false;
			}
			// Runs after every NodeData exists, because it reads neighbour positions from
			// nodeData.
			if (sphereOfAction != 0)
			{
				this.InitializeSphereOfAction();
			}
			// False when nothing can move. ve then skips the loop, but the cleanup for a grouped
			// run still depends on RestoreGroups.
			return this.movableNodes.Length > 0;
		}

		private void InitializeSphereOfAction()
		{
			// Breadth-first search outward from the sphere nodes next to nodes outside it. Each node
			// taken from the queue is moved to the mean position of its neighbours that are outside
			// the sphere or already placed. The marks map must be released at the end.
			Dx queue = new Dx();
			// The marks map takes one of two sentinel objects, one for nodes that are queued and
			// one for nodes already placed.
			wV marks = this.currentGraph.OQ();
			object queued = new object();
			object placed = new object();
			DS sphere = this.currentGraph.BF(k);
			for (wU nodes = this.currentGraph.OT(); nodes.C; nodes.T())
			{
				wG node = nodes.f;
				if (sphere.p(node))
				{
					continue;
				}
				for (wU neighbors = node.rl(); neighbors.C; neighbors.T())
				{
					wG neighbor = neighbors.f;
					if (sphere.p(neighbor) && marks.m(neighbor) == null)
					{
						marks.m(neighbor, queued);
						queue.X(neighbor);
					}
				}
			}
			while (!queue.A)
			{
				wG node = (wG) queue.H();
				int count = 0;
				// The sums are ints, so every placed coordinate is truncated to a whole number.
				// Only X and Y change; Z keeps its start value.
				int sumX = 0;
				int sumY = 0;
				for (wU neighbors = node.rl(); neighbors.C; neighbors.T())
				{
					wG neighbor = neighbors.f;
					if (marks.m(neighbor) == null && sphere.p(neighbor))
					{
						marks.m(neighbor, queued);
						queue.X(neighbor);
					}
					if (!sphere.p(neighbor) || marks.m(neighbor) == placed)
					{
						sumX = (int) (sumX + this.nodeData[neighbor.e].X);
						sumY = (int) (sumY + this.nodeData[neighbor.e].Y);
						count++;
					}
				}
				if (count > 0)
				{
					this.nodeData[node.e].X = sumX / count;
					this.nodeData[node.e].Y = sumY / count;
				}
				marks.m(node, placed);
			}
			this.currentGraph.TG(marks);
		}

		/// <summary>
		/// The chosen entry is swapped into position last, and last steps from count-1 down to 0
		/// over count consecutive iterations. For count 5 and iteration 7, last is 5-2-1 = 2, and
		/// the pick comes from random.yy(3).
		/// </summary>
		private NodeData NextNode(int iteration)
		{
			int count = this.movableNodes.Length;
			int last = count - iteration % count - 1;
			int index = this.random.yy(last + 1);
			NodeData node = this.movableNodes[index];
			this.movableNodes[index] = this.movableNodes[last];
			this.movableNodes[last] = node;
			return node;
		}

		/// <summary>
		/// Every neighbour reached here gets the node's new stamp, so AddNodeEdgeFactorRepulsion
		/// skips all of them. Their repulsion is folded into each edge's factor instead.
		/// </summary>
		private void AddEdgeFactorAttraction(NodeData node, Force force)
		{
			double forceX = 0d;
			double forceY = 0d;
			double forceZ = 0d;
			this.stamp = this.stamp + 1;
			node.Stamp = this.stamp;
			double compactness;
			// The compactness scales groupCompactness by the ratio of the node's Extent to its
			// BaseRadius. It is 0 for nodes without bxb or with no BaseRadius.
			if (node.bxb != null && node.BaseRadius > 0d)
			{
				compactness = Sz.G(node.Extent / node.BaseRadius, 3d, 89, 11) * groupCompactness;
			}
			else
			{
				compactness = 0d;
			}
			bool noKinds = this.edgeKinds == null;
			// A fixed group is pulled through edges from grouping.Yl and grouping.YF. Positions
			// combine the group's own position with member offsets.
			if (node.Kind == 3)
			{
				for (Dj cell = grouping.Yl(node.Node).G; cell != null; cell = cell.R())
				{
					Dz edge = (Dz) cell.l;
					NodeData source = this.nodeData[edge.M.e];
					NodeData target = this.nodeData[edge.H.e];
					target.Stamp = this.stamp;
					double dx;
					double dy;
					double dz;
					if (source.Parent != null && source.Parent.Kind == 3)
					{
						dx = source.Parent.X + source.X - (node.X + target.X);
						dy = source.Parent.Y + source.Y - (node.Y + target.Y);
						dz = source.Parent.Z + source.Z - (node.Z + target.Z);
					}
					else
					{
						dx = source.X - (node.X + target.X);
						dy = source.Y - (node.Y + target.Y);
						dz = source.Z - (node.Z + target.Z);
					}
					double distanceSquared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (!this.nodeSizeAware)
					{
						factor = groupAttraction * Sz.G(distanceSquared, this.groupAttractionExponent * 0.5, 121, 43);
					}
					else
					{
						double distance = jK.L(distanceSquared, 296, 'ĺ');
						double gap = distance - (source.Radius + target.Radius);
						if (gap <= 0d)
						{
							continue;
						}
						factor = groupAttraction * Sz.G(gap, this.groupAttractionExponent + 1, 913, 963) / distance;
					}
					forceX = forceX + dx * factor;
					forceY = forceY + dy * factor;
					forceZ = forceZ + dz * factor;
				}
				for (Dj cell = grouping.YF(node.Node).G; cell != null; cell = cell.R())
				{
					Dz edge = (Dz) cell.l;
					NodeData target = this.nodeData[edge.H.e];
					NodeData source = this.nodeData[edge.M.e];
					source.Stamp = this.stamp;
					double dx;
					double dy;
					double dz;
					if (target.Parent != null && target.Parent.Kind == 3)
					{
						dx = target.Parent.X + target.X - (node.X + source.X);
						dy = target.Parent.Y + target.Y - (node.Y + source.Y);
						dz = target.Parent.Z + target.Z - (node.Z + source.Z);
					}
					else
					{
						dx = target.X - (node.X + source.X);
						dy = target.Y - (node.Y + source.Y);
						dz = target.Z - (node.Z + source.Z);
					}
					double distanceSquared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (!this.nodeSizeAware)
					{
						factor = groupAttraction * Sz.G(distanceSquared, this.groupAttractionExponent * 0.5, 1012, 934);
					}
					else
					{
						double distance = jK.L(distanceSquared, 113, 'c');
						double gap = distance - (target.Radius + source.Radius);
						if (gap <= 0d)
						{
							continue;
						}
						factor = groupAttraction * Sz.G(gap, this.groupAttractionExponent + 1, 925, 975) / distance;
					}
					forceX = forceX + dx * factor;
					forceY = forceY + dy * factor;
					forceZ = forceZ + dz * factor;
				}
			}
			// The first loop walks edges through S and B with the other end at M, and the second
			// walks n and w with the other end at H. Members of fixed groups are placed at their
			// parent position plus their offset.
			for (Dz edge = node.Node.S; edge != null; edge = edge.B)
			{
				NodeData other = this.nodeData[edge.M.e];
				other.Stamp = this.stamp;
				NodeData parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent != null && parent.Kind == 3)
				{
					dx = parent.X + other.X - node.X;
					dy = parent.Y + other.Y - node.Y;
					dz = parent.Z + other.Z - node.Z;
				}
				else
				{
					dx = other.X - node.X;
					dy = other.Y - node.Y;
					dz = other.Z - node.Z;
				}
				double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
				// Coincident nodes are skipped, since the factor is later divided by distance.
				if (distance == 0d)
				{
					continue;
				}
				double effective;
				if (!this.nodeSizeAware)
				{
					effective = distance;
				}
				else
				{
					// With node sizes, the measure is the gap between node radii, bounded against
					// 1e-6 by CE.VCO.e so that the divisions below stay defined when nodes
					// overlap.
					effective = CE.VCO.e(1e-06, distance - (node.Radius + other.Radius), '͜', '͐');
				}
				double factor;
				// The factor is effective^(a+1)*edgeAttraction minus
				// edgeRepulsion/effective^(r+1), for a and r in 0..2. With a = r = 0,
				// edgeAttraction 0.01 and edgeRepulsion 100, the two cancel at an effective
				// distance of 100.
				if (noKinds || edgeKinds[edge.G] == 0)
				{
					switch (this.attraction)
					{
						case 1:
							factor = effective * effective * edgeAttraction[edge.G];
							break;
						case 2:
							factor = effective * effective * effective * edgeAttraction[edge.G];
							break;
						case 0:
							factor = effective * edgeAttraction[edge.G];
							break;
						default:
							factor = Sz.G(effective, this.attraction + 1, 922, 968) * edgeAttraction[edge.G];
							break;
					}
					switch (this.repulsion)
					{
						case 0:
							factor -= edgeRepulsion[edge.G] / effective;
							break;
						case 1:
							factor -= edgeRepulsion[edge.G] / (effective * effective);
							break;
						case 2:
							factor -= edgeRepulsion[edge.G] / (effective * effective * effective);
							break;
						default:
							factor -= edgeRepulsion[edge.G] / Sz.G(effective, this.repulsion + 1, 313, 363);
							break;
					}
				}
				else
				{
					// Kind 1 helper edges pull with compactness, and kind 2 edges contribute
					// nothing. Kind 3 edges combine group attraction with the edge's repulsion,
					// and any other kind contributes 0.
					switch (edgeKinds[edge.G])
					{
						case 1:
							factor = compactness * Sz.G(distance, this.compactnessExponent + 1, 137, 219);
							break;
						case 2:
							continue;
						case 3:
							factor = groupAttraction * Sz.G(distance, this.groupAttractionExponent + 1, 584, 538);
							switch (this.repulsion)
							{
								case 0:
									factor -= edgeRepulsion[edge.G] / effective;
									break;
								case 1:
									factor -= edgeRepulsion[edge.G] / (effective * effective);
									break;
								case 2:
									factor -= edgeRepulsion[edge.G] / (effective * effective * effective);
									break;
								default:
									factor -= edgeRepulsion[edge.G] / Sz.G(effective, this.repulsion + 1, 315, 361);
									break;
							}
							break;
						default:
							factor = 0d;
							break;
					}
				}
				// Dividing by distance turns the offset into a unit vector, so the factor is the
				// magnitude of the force. A positive factor pulls the node toward the other end.
				factor /= distance;
				forceX = forceX + dx * factor;
				forceY = forceY + dy * factor;
				forceZ = forceZ + dz * factor;
			}
			for (Dz edge = node.Node.n; edge != null; edge = edge.w)
			{
				NodeData other = this.nodeData[edge.H.e];
				other.Stamp = this.stamp;
				NodeData parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent != null && parent.Kind == 3)
				{
					dx = parent.X + other.X - node.X;
					dy = parent.Y + other.Y - node.Y;
					dz = parent.Z + other.Z - node.Z;
				}
				else
				{
					dx = other.X - node.X;
					dy = other.Y - node.Y;
					dz = other.Z - node.Z;
				}
				double distance = jK.L(dx * dx + dy * dy + dz * dz, 396, 'ƞ');
				if (distance == 0d)
				{
					continue;
				}
				double effective;
				if (!this.nodeSizeAware)
				{
					effective = distance;
				}
				else
				{
					effective = CE.VCO.e(1e-06, distance - (node.Radius + other.Radius), '\u0082', '\u008E');
				}
				double factor;
				if (noKinds || edgeKinds[edge.G] == 0)
				{
					switch (this.attraction)
					{
						case 0:
							factor = effective * edgeAttraction[edge.G];
							break;
						case 1:
							factor = effective * effective * edgeAttraction[edge.G];
							break;
						case 2:
							factor = effective * effective * effective * edgeAttraction[edge.G];
							break;
						default:
							factor = Sz.G(effective, this.attraction + 1, 982, 900) * edgeAttraction[edge.G];
							break;
					}
					switch (this.repulsion)
					{
						case 2:
							factor -= edgeRepulsion[edge.G] / (effective * effective * effective);
							break;
						case 0:
							factor -= edgeRepulsion[edge.G] / effective;
							break;
						case 1:
							factor -= edgeRepulsion[edge.G] / (effective * effective);
							break;
						default:
							factor -= edgeRepulsion[edge.G] / Sz.G(effective, this.repulsion + 1, 230, 180);
							break;
					}
				}
				else
				{
					switch (edgeKinds[edge.G])
					{
						case 1:
							// Unlike the first loop, this case computes compactness from the other
							// end's Extent and BaseRadius instead of the node's own.
							double otherCompactness = Sz.G(other.Extent / other.BaseRadius, 3d, 292, 374) * groupCompactness;
							factor = otherCompactness * Sz.G(distance, this.compactnessExponent + 1, 14, 92);
							break;
						case 3:
							factor = groupAttraction * Sz.G(distance, this.groupAttractionExponent + 1, 992, 946);
							switch (this.repulsion)
							{
								case 0:
									factor -= edgeRepulsion[edge.G] / effective;
									break;
								case 1:
									factor -= edgeRepulsion[edge.G] / (effective * effective);
									break;
								case 2:
									factor -= edgeRepulsion[edge.G] / (effective * effective * effective);
									break;
								default:
									factor -= edgeRepulsion[edge.G] / Sz.G(effective, this.repulsion + 1, 819, 865);
									break;
							}
							break;
						case 2:
							continue;
						default:
							factor = 0d;
							break;
					}
				}
				factor /= distance;
				forceX = forceX + dx * factor;
				forceY = forceY + dy * factor;
				forceZ = forceZ + dz * factor;
			}
			force.X = force.X + forceX;
			force.Y = force.Y + forceY;
			force.Z = force.Z + forceZ;
		}

		private void AddEdgeFactorRepulsion(NodeData node, Force force)
		{
			// The members of a fixed group are moved to absolute positions and given the group's
			// stamp. Their repulsion is added to the group's own force, and their offsets are then
			// restored.
			if (node != null && node.Kind == 3)
			{
				for (Dj cell = node.bxb.G; cell != null; cell = cell.R())
				{
					NodeData member = this.nodeData[((wG) cell.l).e];
					double x = member.X;
					double y = member.Y;
					double z = member.Z;
					member.X = member.X + node.X;
					member.Y = member.Y + node.Y;
					member.Z = member.Z + node.Z;
					member.Stamp = node.Stamp;
					this.AddNodeEdgeFactorRepulsion(member, force);
					member.X = x;
					member.Y = y;
					member.Z = z;
				}
			}
			this.AddNodeEdgeFactorRepulsion(node, force);
		}

		private void AddNodeEdgeFactorRepulsion(NodeData node, Force force)
		{
			double forceX = 0d;
			double forceY = 0d;
			double forceZ = 0d;
			for (int index = this.nodeCount - 1; index >= 0; --index)
			{
				NodeData other = this.nodeData[index];
				// Skips every node stamped by the attraction pass, which includes the node itself.
				if (other.Stamp == node.Stamp)
				{
					continue;
				}
				NodeData parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent == null || parent.Kind != 3)
				{
					dx = node.X - other.X;
					dy = node.Y - other.Y;
					dz = node.Z - other.Z;
				}
				else
				{
					// Members of the node's own fixed group, or of the fixed group the node
					// belongs to, are skipped and do not push it.
					if (parent == node || parent == node.Parent)
					{
						continue;
					}
					dx = node.X - (parent.X + other.X);
					dy = node.Y - (parent.Y + other.Y);
					dz = node.Z - (parent.Z + other.Z);
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0d)
				{
					continue;
				}
				double distance = jK.L(distanceSquared, 388, 'Ɩ');
				double effective;
				if (!this.nodeSizeAware)
				{
					effective = distance;
				}
				else
				{
					effective = CE.VCO.e(1e-06, distance - (node.Radius + other.Radius), '\u0081', '\u008D');
				}
				double factor;
				// After multiplying by the offset, the magnitude is
				// repulsionFactor/effective^(r+1). For r = 0 it falls off with the inverse of the
				// effective distance.
				switch (this.repulsion)
				{
					case 0:
						factor = this.repulsionFactor / (effective * distance);
						break;
					case 1:
						factor = this.repulsionFactor / (effective * effective * distance);
						break;
					case 2:
						factor = this.repulsionFactor / (effective * effective * effective * distance);
						break;
					default:
						factor = this.repulsionFactor / (Sz.G(effective, this.repulsion + 1, 908, 990) * distance);
						break;
				}
				forceX = forceX + dx * factor;
				forceY = forceY + dy * factor;
				forceZ = forceZ + dz * factor;
			}
			force.X = force.X + forceX;
			force.Y = force.Y + forceY;
			force.Z = force.Z + forceZ;
		}

		private void AddAttraction(int exponent, NodeData node, Force force)
		{
			double forceX = 0d;
			double forceY = 0d;
			double forceZ = 0d;
			this.stamp = this.stamp + 1;
			node.Stamp = this.stamp;
			double compactness;
			// Only Kind 1 nodes get compactness here, whereas the edge-factor version tests bxb
			// and BaseRadius instead.
			if (node.Kind == 1)
			{
				compactness = Sz.G(node.Extent / node.BaseRadius, 3d, 522, 600) * groupCompactness;
			}
			else
			{
				compactness = 0d;
			}
			bool hasKinds = this.edgeKinds != null;
			if (node.Kind == 3)
			{
				for (Dj cell = grouping.Yl(node.Node).G; cell != null; cell = cell.R())
				{
					Dz edge = (Dz) cell.l;
					NodeData source = this.nodeData[edge.M.e];
					NodeData target = this.nodeData[edge.H.e];
					target.Stamp = this.stamp;
					double dx;
					double dy;
					double dz;
					if (source.Parent != null && source.Parent.Kind == 3)
					{
						dx = source.Parent.X + source.X - (node.X + target.X);
						dy = source.Parent.Y + source.Y - (node.Y + target.Y);
						dz = source.Parent.Z + source.Z - (node.Z + target.Z);
					}
					else
					{
						dx = source.X - (node.X + target.X);
						dy = source.Y - (node.Y + target.Y);
						dz = source.Z - (node.Z + target.Z);
					}
					double distanceSquared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (!this.nodeSizeAware)
					{
						factor = groupAttraction * Sz.G(distanceSquared, this.groupAttractionExponent * 0.5, 872, 826);
					}
					else
					{
						double distance = jK.L(distanceSquared, 368, 'Ţ');
						double gap = distance - (source.Radius + target.Radius);
						if (gap <= 0d)
						{
							continue;
						}
						factor = groupAttraction * Math.Pow(gap, this.groupAttractionExponent + 1) / distance;
					}
					forceX = forceX + dx * factor;
					forceY = forceY + dy * factor;
					forceZ = forceZ + dz * factor;
				}
				for (Dj cell = grouping.YF(node.Node).G; cell != null; cell = cell.R())
				{
					Dz edge = (Dz) cell.l;
					NodeData target = this.nodeData[edge.H.e];
					NodeData source = this.nodeData[edge.M.e];
					source.Stamp = this.stamp;
					double dx;
					double dy;
					double dz;
					if (target.Parent != null && target.Parent.Kind == 3)
					{
						dx = target.Parent.X + target.X - (node.X + source.X);
						dy = target.Parent.Y + target.Y - (node.Y + source.Y);
						dz = target.Parent.Z + target.Z - (node.Z + source.Z);
					}
					else
					{
						dx = target.X - (node.X + source.X);
						dy = target.Y - (node.Y + source.Y);
						dz = target.Z - (node.Z + source.Z);
					}
					double distanceSquared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (!this.nodeSizeAware)
					{
						factor = groupAttraction * Sz.G(distanceSquared, this.groupAttractionExponent * 0.5, 902, 980);
					}
					else
					{
						double distance = jK.L(distanceSquared, 89, 'K');
						double gap = distance - (target.Radius + source.Radius);
						if (gap <= 0d)
						{
							continue;
						}
						factor = groupAttraction * Sz.G(gap, this.groupAttractionExponent + 1, 879, 829) / distance;
					}
					forceX = forceX + dx * factor;
					forceY = forceY + dy * factor;
					forceZ = forceZ + dz * factor;
				}
			}
			for (Dz edge = node.Node.S; edge != null; edge = edge.B)
			{
				int edgeIndex = edge.G;
				NodeData other = this.nodeData[edge.M.e];
				NodeData parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent != null && parent.Kind == 3)
				{
					dx = parent.X + other.X - node.X;
					dy = parent.Y + other.Y - node.Y;
					dz = parent.Z + other.Z - node.Z;
				}
				else
				{
					dx = other.X - node.X;
					dy = other.Y - node.Y;
					dz = other.Z - node.Z;
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				double factor;
				if (hasKinds && edgeKinds[edgeIndex] != 0)
				{
					switch (edgeKinds[edgeIndex])
					{
						case 1:
							// Kind 1 and 2 neighbours are stamped, so AddNodeRepulsion skips them.
							// Kind 3 and ordinary neighbours are not stamped, so they still repel
							// the node.
							other.Stamp = this.stamp;
							factor = compactness * Sz.G(distanceSquared, this.compactnessExponent * 0.5, 348, 270);
							break;
						case 3:
							if (!this.nodeSizeAware)
							{
								factor = groupAttraction * Sz.G(distanceSquared, this.groupAttractionExponent * 0.5, 372, 294);
							}
							else
							{
								double distance = jK.L(distanceSquared, 917, '·');
								double gap = distance - (other.Radius + node.Radius);
								if (!(gap > 0d))
								{
									continue;
								}
								factor = groupAttraction * Sz.G(gap, this.groupAttractionExponent + 1, 408, 458) / distance;
							}
							break;
						case 2:
							other.Stamp = this.stamp;
							continue;
						default:
							continue;
					}
				}
				else if (!this.nodeSizeAware)
				{
					// The constant factor multiplies the offset, so the magnitude is
					// attractionFactor*d for exponent 0 and attractionFactor*d³ for exponent 2.
					// With factor 0.001, d 100 and exponent 2, the pull is 0.001*10⁶ = 1000.
					switch (exponent)
					{
						case 1:
							factor = this.attractionFactor * jK.L(distanceSquared, 502, 'Ǥ');
							break;
						case 2:
							factor = this.attractionFactor * distanceSquared;
							break;
						case 0:
							factor = this.attractionFactor;
							break;
						default:
							factor = this.attractionFactor * Sz.G(distanceSquared, exponent * 0.5, 153, 203);
							break;
					}
				}
				else
				{
					// With node sizes, the pull depends on the gap between radii rather than on
					// the centre distance. Overlapping pairs, where the gap is at most 0, are
					// skipped: exponent 0 with a gap of 20 and factor 0.01 gives 0.2.
					double distance = jK.L(distanceSquared, 390, 'Ɣ');
					double gap = distance - (other.Radius + node.Radius);
					if (gap <= 0d)
					{
						continue;
					}
					switch (exponent)
					{
						case 1:
							factor = gap * gap * this.attractionFactor / distance;
							break;
						case 2:
							factor = gap * gap * gap * this.attractionFactor / distance;
							break;
						case 0:
							factor = gap * this.attractionFactor / distance;
							break;
						default:
							factor = this.attractionFactor * Sz.G(gap, exponent + 1, 801, 883) / distance;
							break;
					}
				}
				forceX = forceX + dx * factor;
				forceY = forceY + dy * factor;
				forceZ = forceZ + dz * factor;
			}
			for (Dz edge = node.Node.n; edge != null; edge = edge.w)
			{
				int edgeIndex = edge.G;
				NodeData other = this.nodeData[edge.H.e];
				NodeData parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent != null && parent.Kind == 3)
				{
					dx = parent.X + other.X - node.X;
					dy = parent.Y + other.Y - node.Y;
					dz = parent.Z + other.Z - node.Z;
				}
				else
				{
					dx = other.X - node.X;
					dy = other.Y - node.Y;
					dz = other.Z - node.Z;
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				double factor;
				if (hasKinds && edgeKinds[edgeIndex] != 0)
				{
					switch (edgeKinds[edgeIndex])
					{
						case 1:
							other.Stamp = this.stamp;
							factor = Sz.G(other.Extent / other.BaseRadius, 3d, 991, 909) * groupCompactness * Sz.G(distanceSquared, this.compactnessExponent * 0.5, 186, 232);
							break;
						case 2:
							other.Stamp = this.stamp;
							continue;
						case 3:
							if (!this.nodeSizeAware)
							{
								factor = groupAttraction * Sz.G(distanceSquared, this.groupAttractionExponent * 0.5, 1001, 955);
							}
							else
							{
								double distance = jK.L(distanceSquared, 96, 'r');
								double gap = distance - (other.Radius + node.Radius);
								if (!(gap > 0d))
								{
									continue;
								}
								factor = groupAttraction * Sz.G(gap, this.groupAttractionExponent + 1, 891, 809) / distance;
							}
							break;
						default:
							continue;
					}
				}
				else if (!this.nodeSizeAware)
				{
					switch (exponent)
					{
						case 0:
							factor = this.attractionFactor;
							break;
						case 2:
							factor = this.attractionFactor * distanceSquared;
							break;
						case 1:
							factor = this.attractionFactor * jK.L(distanceSquared, 519, 'ȕ');
							break;
						default:
							factor = this.attractionFactor * Math.Pow(distanceSquared, exponent * 0.5);
							break;
					}
				}
				else
				{
					double distance = jK.L(distanceSquared, 939, 'ι');
					double gap = distance - (other.Radius + node.Radius);
					if (gap <= 0d)
					{
						continue;
					}
					switch (exponent)
					{
						case 1:
							factor = gap * gap * this.attractionFactor / distance;
							break;
						case 0:
							factor = gap * this.attractionFactor / distance;
							break;
						case 2:
							factor = gap * gap * gap * this.attractionFactor / distance;
							break;
						default:
							factor = this.attractionFactor * Sz.G(gap, exponent + 1, 33, 115) / distance;
							break;
					}
				}
				forceX = forceX + dx * factor;
				forceY = forceY + dy * factor;
				forceZ = forceZ + dz * factor;
			}
			force.X = force.X + forceX;
			force.Y = force.Y + forceY;
			force.Z = force.Z + forceZ;
		}

		private void AddRepulsion(int exponent, NodeData node, Force force)
		{
			if (node != null && node.Kind == 3)
			{
				for (Dj cell = node.bxb.G; cell != null; cell = cell.R())
				{
					NodeData member = this.nodeData[((wG) cell.l).e];
					double x = member.X;
					double y = member.Y;
					double z = member.Z;
					member.X = member.X + node.X;
					member.Y = member.Y + node.Y;
					member.Z = member.Z + node.Z;
					member.Stamp = node.Stamp;
					this.AddNodeRepulsion(exponent, member, force);
					member.X = x;
					member.Y = y;
					member.Z = z;
				}
			}
			this.AddNodeRepulsion(exponent, node, force);
		}

		private void AddNodeRepulsion(int exponent, NodeData node, Force force)
		{
			double forceX = 0d;
			double forceY = 0d;
			double forceZ = 0d;
			bool hasKinds = this.edgeKinds != null;
			for (int index = this.nodeCount - 1; index >= 0; --index)
			{
				NodeData other = this.nodeData[index];
				// Stamps only matter for grouped runs. Otherwise every other node repels this one,
				// including its neighbours; the node itself drops out because its squared distance
				// is 0.
				if (hasKinds && other.Stamp == node.Stamp)
				{
					continue;
				}
				NodeData parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent == null || parent.Kind != 3)
				{
					dx = node.X - other.X;
					dy = node.Y - other.Y;
					dz = node.Z - other.Z;
				}
				else
				{
					if (parent == node || parent == node.Parent)
					{
						continue;
					}
					dx = node.X - (parent.X + other.X);
					dy = node.Y - (parent.Y + other.Y);
					dz = node.Z - (parent.Z + other.Z);
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0d)
				{
					continue;
				}
				double factor;
				if (!this.nodeSizeAware)
				{
					// The factor multiplies the offset, so the magnitude is repulsionFactor/d for
					// exponent 0 and repulsionFactor/d³ for exponent 2. With a factor of 1000 and
					// d 10, exponent 0 pushes with 100.
					switch (exponent)
					{
						case 2:
							factor = this.repulsionFactor / (distanceSquared * distanceSquared);
							break;
						case 1:
							factor = this.repulsionFactor / (distanceSquared * jK.L(distanceSquared, 969, 'ϛ'));
							break;
						case 0:
							factor = this.repulsionFactor / distanceSquared;
							break;
						default:
							factor = this.repulsionFactor / Sz.G(distanceSquared, (exponent + 2) * 0.5, 807, 885);
							break;
					}
				}
				else
				{
					double distance = jK.L(distanceSquared, 908, 'Ξ');
					double gap = distance - (node.Radius + other.Radius);
					if (gap <= 0d)
					{
						// Overlapping pairs get a divisor of 1e-8 times the distance, a push about
						// 10⁸ times larger than a unit gap would give, which drives them apart.
						factor = this.repulsionFactor / (1E-8 * distance);
					}
					else
					{
						switch (exponent)
						{
							case 0:
								factor = this.repulsionFactor / (gap * distance);
								break;
							case 2:
								factor = this.repulsionFactor / (gap * gap * gap * distance);
								break;
							case 1:
								factor = this.repulsionFactor / (gap * gap * distance);
								break;
							default:
								factor = this.repulsionFactor / (Sz.G(gap, exponent + 1, 448, 402) * distance);
								break;
						}
					}
				}
				forceX = forceX + dx * factor;
				forceY = forceY + dy * factor;
				forceZ = forceZ + dz * factor;
			}
			force.X = force.X + forceX;
			force.Y = force.Y + forceY;
			force.Z = force.Z + forceZ;
		}

		private void AddFlatteningForce(NodeData node, Force force)
		{
			// Pulls the node toward the mean Z of the movable nodes, with strength
			// n/heatSquareSum. With 100 nodes of heat 1 the strength is 1, and at heat 0.1 each it
			// becomes 100, flattening the layout as it cools.
			double offset = this.barycenter.Z / this.movableNodes.Length - node.Z;
			force.Z = force.Z + offset * this.movableNodes.Length / this.heatSquareSum;
		}

		private void AddGravity(NodeData node, Force force)
		{
			// Pulls toward the mean position. A zero gravity factor skips the computation
			// entirely.
			if (this.gravity != 0d)
			{
				double dx = this.barycenter.X / this.movableNodes.Length - node.X;
				double dy = this.barycenter.Y / this.movableNodes.Length - node.Y;
				double dz = this.barycenter.Z / this.movableNodes.Length - node.Z;
				force.X = force.X + dx * this.gravity;
				force.Y = force.Y + dy * this.gravity;
				force.Z = force.Z + dz * this.gravity;
			}
		}

		private void SetRandomForce(NodeData node, Force force)
		{
			// The jitter range grows with heat: heat 10 gives ±0.0012. It is positive for any heat
			// above -2, so the force is always overwritten.
			double range = 0.0001d * (node.Heat + 2d);
			if (range > 0d)
			{
				force.X = this.random.g(-range, range);
				force.Y = this.random.g(-range, range);
				force.Z = this.random.g(-range, range);
			}
		}

		private void UpdateRadius(NodeData node)
		{
			if (node.BaseRadius == 0d)
			{
				return;
			}
			// When the radius is more than 10 below the target it rises by a tenth of the
			// difference, and when it is more than 10 above it falls by a quarter. Radius 50 with
			// target 100 becomes 55, and radius 100 with target 50 becomes 87.5.
			double target = xb.A(node.Extent, node.BaseRadius, 818, 854);
			if (!(target > 0d))
			{
				return;
			}
			int slow = 10;
			int fast = 4;
			if (node.Radius < target - 10d)
			{
				node.Radius = ((slow - 1) * node.Radius + target) / slow;
			}
			else if (node.Radius > target + 10d)
			{
				node.Radius = ((fast - 1) * node.Radius + target) / fast;
			}
		}

		private void UpdateGroupExtent(NodeData node)
		{
			NodeData parent = node.Parent;
			// Only Kind 1 parents are updated. Their extent is the largest member reach, each
			// reach being jK.L of the squared offset from the parent plus the member's Radius, and
			// it never falls below the preferred length plus 1.
			if (parent != null && parent.Kind == 1)
			{
				Dx members = parent.bxb;
				double extent = this.preferredEdgeLength + 1d;
				for (Dj cell = members.G; cell != null; cell = cell.R())
				{
					NodeData member = this.nodeData[((wG) cell.l).e];
					double dx = parent.X - member.X;
					double dy = parent.Y - member.Y;
					double dz = parent.Z - member.Z;
					double reach = jK.L(dx * dx + dy * dy + dz * dz, 248, 'ê') + member.Radius;
					if (reach > extent)
					{
						extent = reach;
					}
				}
				parent.Extent = extent;
			}
		}

		internal virtual void UpdateHeat(NodeData node, Force force, double length)
		{
			// A zero force gives no direction to compare, so the heat is left unchanged.
			if (length == 0d || node.LastForceLength == 0d)
			{
				return;
			}
			// Gives the cosine between this force and the node's last one. On a node's first move
			// the LastForce components are 0, so the cosine is 0 and the heat is unchanged.
			double cosine = (force.X * node.LastForceX + force.Y * node.LastForceY + force.Z * node.LastForceZ) / (length * node.LastForceLength);
			this.heatSquareSum = this.heatSquareSum - node.Heat * node.Heat;
			this.heatSum = this.heatSum - node.Heat;
			// Turns that keep the same sign as the last one change heat by cosine*0.45, and a sign
			// change uses cosine*0.15. Steady motion at cosine 1 adds 0.45; a reversal at -1 after
			// a positive cosine subtracts 0.15.
			if (node.LastCosine * cosine > 0d)
			{
				node.Heat = node.Heat + cosine * 0.45;
			}
			else
			{
				node.Heat = node.Heat + cosine * 0.15;
			}
			if (node.Heat > this.maximumHeat)
			{
				node.Heat = this.maximumHeat;
			}
			else if (node.Heat < 0.1)
			{
				node.Heat = 0.1;
			}
			// In mode 1, unmarked nodes lose heat in proportion to their distance: at distance 2
			// the heat is multiplied by 1 - 0.066*3 = 0.802.
			if (this.sphereOfAction == 1 && !node.Active)
			{
				node.Heat = node.Heat * (1d - 0.066 * (node.Distance + 1));
			}
			this.heatSum = this.heatSum + node.Heat;
			this.heatSquareSum = this.heatSquareSum + node.Heat * node.Heat;
			node.LastCosine = cosine;
		}

		internal virtual void MoveNode(NodeData node, Force force, double length)
		{
			if (length > 0d)
			{
				// The force is scaled to a step whose length equals the node's heat: heat 5 moves
				// the node 5 units along the force. The same displacement is added to barycenter.
				double scale = node.Heat / length;
				double dx = force.X * scale;
				node.X = node.X + dx;
				this.barycenter.X = this.barycenter.X + dx;
				double dy = force.Y * scale;
				node.Y = node.Y + dy;
				this.barycenter.Y = this.barycenter.Y + dy;
				double dz = force.Z * scale;
				node.Z = node.Z + dz;
				this.barycenter.Z = this.barycenter.Z + dz;
				node.LastForceLength = length;
				node.LastForceX = force.X;
				node.LastForceY = force.Y;
				node.LastForceZ = force.Z;
			}
		}

		public virtual void tw()
		{
			// Drops the references to the graph and the per-run arrays.
			this.currentGraph = null;
			this.nodeData = null;
			this.movableNodes = null;
			this.edgeRepulsion = null;
			this.edgeAttraction = null;
		}

		private void WriteBackPositions()
		{
			// Fixed-group members are turned from offsets into absolute coordinates in place.
			// Running this twice would add the parent position twice.
			if (this.grouping != null)
			{
				for (Dj cell = this.grouping.U(this.grouping.C).G; cell != null; cell = cell.R())
				{
					NodeData node = this.nodeData[((wG) cell.l).e];
					NodeData parent = node.Parent;
					if (parent != null && parent.Kind == 3)
					{
						node.X = node.X + parent.X;
						node.Y = node.Y + parent.Y;
						node.Z = node.Z + parent.Z;
					}
				}
			}
			for (int index = this.nodeData.Length - 1; index >= 0; --index)
			{
				NodeData node = this.nodeData[index];
				// Only X and Y are written back to the graph; Z is discarded.
				this.currentGraph.D(node.Node, node.X, node.Y);
			}
		}

		private static int Square(int value)
		{
			return value * value;
		}

		private static double Square(double value)
		{
			return value * value;
		}

		private double GetEdgeLength(Dz edge)
		{
			// Starts from the preferred length and uses a positive value from the bvr provider
			// instead when there is one.
			double length = this.preferredEdgeLength;
			DS lengths = this.currentGraph.BF(bvr);
			if (lengths != null && lengths.q(edge) > 0)
			{
				length = lengths.q(edge);
			}
			// In mode 1, an edge with neither end marked keeps its current drawn length: 0.95
			// times the jK.L value of its squared span, plus 1. With node sizes the two radii are
			// subtracted, bounded against 1 by CE.VCO.e.
			if (this.sphereOfAction == 1)
			{
				DS sphere = this.currentGraph.BF(k);
				if (!sphere.p(edge.M) && !sphere.p(edge.H))
				{
					double dx = this.currentGraph.P(edge.M) - this.currentGraph.P(edge.H);
					double dy = this.currentGraph.U(edge.M) - this.currentGraph.U(edge.H);
					length = jK.L(dx * dx + dy * dy, 534, 'Ȅ') * 0.95 + 1d;
					if (this.nodeSizeAware)
					{
						length -= this.nodeData[edge.M.e].Radius + this.nodeData[edge.H.e].Radius;
						length = CE.VCO.e(1d, length, 'G', 'K');
					}
				}
			}
			return length;
		}

		/// <summary>
		/// Provider keys read by the layout: k marks the nodes that may move, bvq marks fixed
		/// groups, and bvr supplies per-edge lengths.
		/// </summary>
		public static readonly object k = "SPHERE_OF_ACTION_NODES";
		public static readonly object bvq = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
		public static readonly object bvr = "OrganicLayouter.EDGE_LENGTH_DATA";

		/// <summary>
		/// A mutable vector. ve creates a single instance and reuses it for every iteration.
		/// </summary>
		internal sealed class Force
		{
			public double X;
			public double Y;
			public double Z;

			public Force()
			{
			}
		}

		private sealed class GroupStage : Uq
		{
			private readonly DwR layouter;

			public override bool Js(wa graph)
			{
				if (graph != null && W != null)
				{
					return W.Js(graph);
				}
				return true;
			}

			/// <summary>
			/// Runs W unchanged for a null W check failure, for ungrouped graphs and for mode 0.
			/// Mode 2 wraps W in an RO using the layouter's bounds calculator.
			/// </summary>
			public override void JC(wa graph)
			{
				if (W == null)
				{
					return;
				}
				if (!Ga.YA(graph))
				{
					W.JC(graph);
					return;
				}
				switch ((sbyte) layouter.i)
				{
					case 0:
						W.JC(graph);
						return;
					case 2:
						RO stage = new RO(W);
						stage.u = new DMb.VGR(layouter.a);
						stage.JC(graph);
						return;
					case 1:
						// In mode 1 without a bvq provider, a temporary one is created that marks
						// each child of root for which groups.P holds. It is removed and its map
						// released after W runs, so the caller's graph keeps no extra provider.
						wV fixedGroups = null;
						if (graph.BF(DwR.bvq) == null)
						{
							fixedGroups = graph.OQ();
							graph.d(DwR.bvq, (DS) fixedGroups);
							Ga groups = new Ga(graph);
							for (Dj cell = groups.E(groups.C).G; cell != null; cell = cell.R())
							{
								wG node = (wG) cell.l;
								fixedGroups.p(node, groups.P(node));
							}
							groups.h();
						}
						W.JC(graph);
						if (fixedGroups != null)
						{
							graph.TO(DwR.bvq);
							graph.TG(fixedGroups);
						}
						return;
					default:
						W.JC(graph);
						return;
				}
			}

			internal GroupStage(DwR layouter)
			{
				this.layouter = layouter;
			}
		}

		private sealed class FixedGroupBounds : iN
		{
			public FixedGroupBounds()
			{
			}

			/// <summary>
			/// When p.A holds, the bounds come straight from the values c.Bk returns for n;
			/// otherwise the base class computes them.
			/// </summary>
			public override Db e(wa c, wG n, ww p)
			{
				if (!p.A)
				{
					return base.e(c, n, p);
				}
				Uy q = c.Bk(n);
				return new Db.dR(q.n, q.w, q.G, q.x);
			}
		}

		internal sealed partial class NodeData
		{
			public readonly wG Node;
			public double LastForceX;
			public double LastForceY;
			public double LastForceZ;
			public double LastForceLength;
			public int Stamp;
			public double Heat;
			public double X;
			public double Y;
			public double Z;
			public double Radius;
			public double LastCosine;
			/// <summary>
			/// False for nodes outside the marked set in modes 1 and 2. In mode 1 such nodes get
			/// none of the random, gravity or flattening terms, and their heat is damped.
			/// </summary>
			public readonly bool Active;
			public int Distance;
			/// <summary>
			/// 0 marks a plain node, 1 a group with children, and 3 a fixed group whose members
			/// hold offsets from it.
			/// </summary>
			public sbyte Kind;
			/// <summary>
			/// For members of a Kind 3 group, X, Y and Z are offsets from this parent until
			/// WriteBackPositions adds them up.
			/// </summary>
			public NodeData Parent;
			public double Extent;
			public double BaseRadius;

			internal NodeData(wG node, double heat, bool active, double preferredLength, int nodeCount, LU random, wa graph, sbyte placement)
			{
				this.Node = node;
				// A nonzero start value keeps UpdateHeat from returning early on the first move.
				// Paired with LastCosine 1, the first cosine of 0 leaves the heat unchanged.
				this.LastForceLength = 0.0001d;
				this.Active = active;
				this.Heat = heat;
				this.LastCosine = 1d;
				// The radius is a quarter of the sum of the graph's oJ and oM values: 30 and 20
				// give 12.5.
				this.Radius = (graph.oJ(node) + graph.oM(node)) / 4d;
				this.Extent = preferredLength;
				switch (placement)
				{
					case 1:
						this.X = this.Y = this.Z = 0d;
						return;
					case 0:
						// Random starts spread over ±0.45 times the preferred length times jK.L of
						// the node count, in all three coordinates.
						double range = 0.45 * preferredLength * jK.L(nodeCount, 83, 'A');
						this.X = random.g(-range, range);
						this.Y = random.g(-range, range);
						this.Z = random.g(-range, range);
						return;
					default:
						this.X = graph.d(node).V;
						this.Y = graph.d(node).b;
						// Nodes that keep their graph position start at Z 0 when inactive, and
						// active ones start at a random Z within ±0.3 of the preferred length, so
						// the third coordinate has room to separate them.
						if (!this.Active)
						{
							this.Z = 0d;
						}
						else
						{
							this.Z = random.g(-preferredLength * 0.3, preferredLength * 0.3);
						}
						return;
				}
			}
		}
	}
}
