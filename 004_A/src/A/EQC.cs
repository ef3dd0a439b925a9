/*
 * Lays out a graph by iterating forces on nodes placed in three dimensions. TK prepares per-node
 * state through Initialize, or through InitializeGrouped when the graph has groups. It then
 * repeatedly shuffles the active nodes, lets a NodeForceTask sum jitter, gravity, edge and
 * repulsion forces for each one, and lets ApplyForce move the node by its current heat along that
 * force. ARE adapts each node's heat to how its force direction changes, and the loop ends once
 * the summed heat falls below a threshold, an iteration or time limit is reached, or
 * abortHandler.O reports true. WriteCoordinates then copies X and Y back to the graph and Finish
 * undoes the grouping preparations; the fields hold the state of one run and are shared by all
 * these steps, so they must run in this order.
 */
using System;

namespace A
{
	/// <summary>
	/// Force-directed layout that places nodes by balancing attractive forces along edges
	/// against repulsive forces between nodes, with support for groups, groups with fixed
	/// contents and layouts of marked nodes only.
	/// </summary>
	public class EQC : NO
	{
		/// <summary>
		/// Constructs a new instance with default settings.
		/// </summary>
		public EQC() : base()
		{
			// Math.Max(0.1, 1d) evaluates to 1, so by default TK stops once the mean heat of the
			// active nodes drops to 1.
			finalHeat = Math.Max(0.1, 1d);
			nodeModel = new SZC();
			AK(new GroupPolicyStage(this));
			EF = false;
			((JHE) MK).AQ = WME.P;
		}

		/// <summary>
		/// Data provider key that marks the nodes to lay out.
		/// </summary>
		public static readonly System.Object WT = "SPHERE_OF_ACTION_NODES";

		/// <summary>
		/// Data provider key that marks group nodes whose contents are kept fixed.
		/// </summary>
		public static readonly System.Object UT = ("y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY");

		/// <summary>
		/// Data provider key for preferred edge lengths.
		/// </summary>
		public static readonly System.Object XT = "OrganicLayouter.EDGE_LENGTH_DATA";

		/// <summary>
		/// Unmarked nodes in mode 1 stay active only while their level lies in [0, MaxLevel); ARE
		/// also damps their heat by level.
		/// </summary>
		internal const int MaxLevel = 5;
		/// <summary>
		/// Even with JTE set, forces are computed in parallel only when there are at least this
		/// many active nodes.
		/// </summary>
		private const double ParallelThreshold = 20;
		/// <summary>
		/// ARE raises any heat below this value back to it, before the mode-1 damping is applied.
		/// </summary>
		private const double MinHeat = 1E-1;
		/// <summary>
		/// Scales the jitter range in SetRandomForce: heat 52 gives 1e-4 * 54 = 0.0054 per axis. It
		/// is also the starting LastForceLength of each NodeData.
		/// </summary>
		private const double JitterFactor = 1E-4;
		/// <summary>
		/// Edge kinds stored in edgeTypes by InitializeGrouped; 0 is also the value of an unset
		/// entry, so an edge nothing typed counts as normal.
		/// </summary>
		private const sbyte EdgeNormal = 0;
		private const sbyte EdgeToParent = 1;
		private const sbyte EdgeToAncestor = 2;
		private const sbyte EdgeCrossing = 3;
		/// <summary>
		/// Node kinds stored in NodeData.Type by InitializeGrouped; nodes of an ungrouped graph
		/// keep 0.
		/// </summary>
		private const sbyte NodePlain = 0;
		private const sbyte NodeGroup = 1;
		private const sbyte NodeFixedGroup = 3;

		/// <summary>
		/// Which nodes move: 0 all nodes, 1 the marked nodes plus unmarked nodes whose level from
		/// MX.S is below MaxLevel, 2 only the marked nodes.
		/// </summary>
		private sbyte mode;
		private double finalHeat;
		private double preferredLengthSquared;
		/// <summary>
		/// Sum of Heat over activeNodes, kept current through HeatDelta in ApplyForce; TK compares
		/// it with the stop threshold.
		/// </summary>
		private double totalHeat;
		/// <summary>
		/// Sum of squared heats, updated the same way; AddCentering divides by it.
		/// </summary>
		private double totalHeatSquared;
		/// <summary>
		/// Running sum of the active nodes' positions; IRE adds every move, so the means used by
		/// AddGravity and AddCentering never need a full recount.
		/// </summary>
		private ForceVector barycenterSum;
		/// <summary>
		/// Upper clamp for heat: 20 times the preferred edge length, but at least 10.
		/// </summary>
		private double maxHeat;
		private int pass;
		private FZE graph;
		/// <summary>
		/// Per-node state indexed by the node's U, for every node including those that never move.
		/// </summary>
		private NodeData[] nodeData;
		private int nodeCount;
		/// <summary>
		/// The nodes that move; a subset of nodeData that Shuffle reorders every round.
		/// </summary>
		private NodeData[] activeNodes;
		internal JJC random;
		private double gravityFactor;
		private double gravity;
		private PNS timer;
		private QX abortHandler;
		private double attractionFactor;
		private double repulsionFactor;
		/// <summary>
		/// Per-edge attraction and repulsion factors indexed by the edge's U, filled only when
		/// useEdgeTerms is set.
		/// </summary>
		private double[] edgeAttraction;
		private double[] edgeRepulsion;
		private bool prepareUngroupedGraph;
		private bool deterministic;
		private OIC grouping;
		/// <summary>
		/// Edges from each node outside every fixed group to each of its ancestors; they are
		/// collected by InitializeGrouped and handed to ME in Finish.
		/// </summary>
		private DBE ancestorEdges;
		/// <summary>
		/// Edges whose ends share the same topmost fixed group; they go to YE for the run and to OE
		/// in Finish.
		/// </summary>
		private DBE hiddenEdges;
		/// <summary>
		/// The EN value of each fixed group from before the layout, which Finish compares with the
		/// new one to shift bends.
		/// </summary>
		private IVC fixedGroupPositions;
		/// <summary>
		/// Kind of each edge by U, or null for ungrouped graphs; the typed and untyped paths of the
		/// force methods differ in which nodes they skip.
		/// </summary>
		private sbyte[] edgeTypes;
		private double groupAttraction;
		private double groupCompactnessFactor;
		private XIC nodeModel;
		/// <summary>
		/// For each node by U, the U of its topmost fixed-group ancestor, or -1 when it has none.
		/// </summary>
		private int[] fixedGroupOf;
		private sbyte groupPolicy;
		private bool parallelExecution;
		/// <summary>
		/// 0 places nodes at random, 1 at the origin, and any other value reads positions from the
		/// graph (see the NodeData constructor).
		/// </summary>
		private sbyte initialPlacement = 1;
		private double initialHeatFactor = 0.65;
		private double preferredEdgeLength = 80;
		private double iterationFactor = 3;
		private bool considerNodeSize = true;
		private bool useEdgeTerms = true;
		/// <summary>
		/// TK compares this with timer.L() at each time and abort check.
		/// </summary>
		private long maxTime = 30000;
		private sbyte attractionExponent = 1;
		private sbyte repulsionExponent = 1;
		/// <summary>
		/// Node moves between time and abort checks; Initialize replaces this default with 1 +
		/// 100000 / nodeCount.
		/// </summary>
		private int checkInterval = 1000;
		private int groupAttractionExponent = 1;
		private int groupStyle = 1;
		private int compactnessExponent = 1;
		private double groupCompactness = 0.2;

		/// <summary>
		/// Whether the forces of larger graphs are computed on several threads.
		/// </summary>
		public virtual bool JTE
		{
			set
			{
				parallelExecution = value;
			}

			get
			{
				return parallelExecution;
			}

		}

		/// <summary>
		/// Gets and sets the exponent of the repulsive forces. Accepted values are 0, 1 and 2.
		/// </summary>
		public virtual int ERE
		{
			get
			{
				return repulsionExponent;
			}

			set
			{
				if (value < 0 || value > 2)
					throw new ArgumentException("Repulsion must lie within [0,2]");
				else
					repulsionExponent = (sbyte) value;
			}

		}

		/// <summary>
		/// Whether a graph without groups is prepared by an extra step before the layout
		/// and restored after it.
		/// </summary>
		public virtual bool TRE
		{
			get
			{
				return prepareUngroupedGraph;
			}

			set
			{
				prepareUngroupedGraph = value;
			}

		}

		/// <summary>
		/// Whether the layout uses a fixed random seed and therefore gives the same result each time.
		/// </summary>
		public virtual bool LRE
		{
			get
			{
				return deterministic;
			}

			set
			{
				deterministic = value;
			}

		}

		/// <summary>
		/// Gets and sets the strength of the pull towards the barycenter of the nodes.
		/// </summary>
		public virtual double RRE
		{
			get
			{
				return gravityFactor;
			}

			set
			{
				gravityFactor = value;
			}

		}

		/// <summary>
		/// Gets and sets the exponent of the attractive forces. Accepted values are 0, 1 and 2.
		/// </summary>
		public virtual int SRE
		{
			get
			{
				return attractionExponent;
			}

			set
			{
				if (value < 0 || value > 2)
					throw new ArgumentException("Attraction must lie within [0,2]");
				else
					attractionExponent = (sbyte) value;
			}

		}

		/// <summary>
		/// Gets and sets how the nodes are placed before the iteration starts.
		/// </summary>
		public virtual FZC KRE
		{
			get
			{
				return (FZC) this.initialPlacement;
			}

			set
			{
				this.initialPlacement = (sbyte) value;
			}

		}

		/// <summary>
		/// Gets and sets the node model handed on to the group handling stage.
		/// </summary>
		public virtual XIC NM
		{
			get
			{
				return nodeModel;
			}

			set
			{
				nodeModel = value;
			}

		}

		/// <summary>
		/// Gets and sets how compact the contents of groups are kept. Accepted values lie within [0,1].
		/// </summary>
		public virtual double CRE
		{
			get
			{
				return groupCompactness;
			}

			set
			{
				// InitializeGrouped maps this value to group attraction and compactness factors;
				// for example 0.2 gives a factor of 0.011 + 0.008 * 10 = 0.091.
				if (value >= 0 && value <= 1)
					groupCompactness = value;
				else
					throw new ArgumentException(value + " not in [0,1]");
			}

		}

		/// <summary>
		/// Gets and sets how group nodes are treated.
		/// </summary>
		public virtual VZC NRE
		{
			get
			{
				return (VZC) groupPolicy;
			}

			set
			{
				// GroupPolicyStage reads the stored value as sbyte and handles 1 and 2 specially;
				// any other value just runs the core layout.
				if (VZC.P == value || (sbyte) value == 0 || VZC.L == value)
					groupPolicy = (sbyte) value;
				else
					throw new ArgumentException(Convert.ToString((sbyte) value));
			}

		}

		/// <summary>
		/// Whether the sizes of the nodes are taken into account.
		/// </summary>
		public virtual bool VRE
		{
			get
			{
				return considerNodeSize;
			}

			set
			{
				considerNodeSize = value;
			}

		}

		/// <summary>
		/// Gets and sets the factor of the preferred edge length that gives the initial step width.
		/// </summary>
		public virtual double YTE
		{
			get
			{
				return initialHeatFactor;
			}

			set
			{
				initialHeatFactor = value;
			}

		}

		/// <summary>
		/// Gets and sets the step width at which the iteration stops.
		/// </summary>
		public virtual double PRE
		{
			get
			{
				return finalHeat;
			}

			set
			{
				finalHeat = value;
			}

		}

		/// <summary>
		/// Gets and sets the maximum duration in milliseconds of the iteration.
		/// </summary>
		public virtual long KF
		{
			get
			{
				return maxTime;
			}

			set
			{
				maxTime = value;
			}

		}

		/// <summary>
		/// Gets and sets the factor for the maximum number of iterations.
		/// </summary>
		public virtual double FRE
		{
			get
			{
				return iterationFactor;
			}

			set
			{
				iterationFactor = value;
			}

		}

		/// <summary>
		/// Gets and sets the preferred edge length.
		/// </summary>
		public virtual int FLE
		{
			get
			{
				return MAC.S(preferredEdgeLength);
			}

			set
			{
				preferredEdgeLength = value;
			}

		}

		/// <summary>
		/// Gets and sets which part of the graph is laid out. Any value but 0 also resets the
		/// initial placement.
		/// </summary>
		public virtual AZC MF
		{
			get { return (AZC) mode; }
			set
			{
				mode = (sbyte) value;
				// A partial mode overwrites the initial placement through KRE, so a KRE value set
				// before MF does not survive.
				if (mode != 0)
				{
					KRE = FZC.L;
				}
			}
		}

		/// <summary>
		/// Accepts every graph, including null; TK itself returns early on null.
		/// </summary>
		public override bool LK(FZE S)
		{
			return true;
		}

		/// <summary>
		/// Computes the layout for the given graph.
		/// </summary>
		public override void TK(FZE S)
		{
			// A null graph leaves every field untouched.
			if (S == null)
				return;
			graph = S;
			abortHandler = QX.EE(graph);
			// Grouped graphs go through InitializeGrouped, which calls Initialize itself; other
			// graphs call Initialize directly, optionally wrapped in the GJS backup.
			bool grouped = OIC.EE(S);
			GJS backup = null;
			if (grouped)
			{
				if (!InitializeGrouped(S))
					return;
			}
			else
			{
				backup = new GJS(S);
				// backup.P runs only when TRE is set, and each exit below pairs it with backup.S
				// under the same condition.
				if (TRE)
					backup.P();
				if (!Initialize(S, null))
				{
					if (TRE)
						backup.S();
					return;
				}
			}

			// Example: with JTE set, 25 active nodes take the parallel path and 19 do not.
			bool parallel = parallelExecution && activeNodes.Length >= ParallelThreshold;
			ZDC executor = parallel ? IJC.R.T() : IJC.S.T();
			// Reused for every node by the sequential path; each parallel task allocates its own
			// array in R.
			bool[] visited = new bool[S.XE];
			// A single task object serves the sequential path; SetData points it at each node in
			// turn.
			NodeForceTask task = new NodeForceTask(this, null);
			// The parallel path splits activeNodes into two halves: a half's forces are computed
			// from positions before any node of that half moves, and the second half sees the
			// moves of the first.
			int half = activeNodes.Length / 2;
			long iterations = 0;
			// Example: iterationFactor 3 and 100 active nodes give 3 * 10000 + 2000 = 32000 node
			// moves; the limit is never below 10000.
			long maxIterations = MAC.L(iterationFactor * Sqr(activeNodes.Length) + 20 * activeNodes.Length);
			maxIterations = Math.Max(maxIterations, 10000);
			// totalHeat is a sum of heats, so the loop runs while the mean heat exceeds finalHeat
			// squared: with finalHeat 1 and 50 nodes it ends once totalHeat is at most 50.
			double threshold = finalHeat * finalHeat * activeNodes.Length;
			// Counts down node moves to the next time and abort check; with 200 nodes and
			// checkInterval 501 the check comes after every third round.
			int untilCheck = checkInterval;
			try
			{
				while (totalHeat > threshold && iterations < maxIterations)
				{
					if (untilCheck <= 0)
					{
						if (timer.L() > maxTime || abortHandler.O())
							break;
						untilCheck = checkInterval;
					}

					// Nodes are visited in a fresh random order each round, because each move
					// changes the positions that the nodes after it see.
					Shuffle();
					if (parallel)
					{
						int start = 0;
						int end = half;
						for (int part = 0; part < 2; part++)
						{
							IES tasks = new IES(end - start + 1);
							// Each task draws its seed from random on this thread when it is
							// built, so the seeds follow random's sequence.
							for (int i = start; i < end; i++)
								tasks.M(new NodeForceTask(this, activeNodes[i]));
							executor.P(tasks);
							// ApplyForce runs here in the calling loop, not inside the tasks, so
							// totalHeat and barycenterSum are changed only from this loop.
							for (int i = 0; i < tasks.Count; i++)
								ApplyForce(grouped, (NodeForceTask) tasks.NS(i));
							start = end;
							end = activeNodes.Length;
						}
					}
					else
					{
						for (int i = 0; i < activeNodes.Length; i++)
						{
							task.SetData(activeNodes[i]);
							// Clears the previous node's marks; the force methods use them to skip
							// nodes they have already handled.
							JVC.S(visited, false);
							task.Compute(visited, random);
							// ApplyForce must follow Compute: Compute has already adapted the heat
							// through ARE, and ApplyForce moves the node by that new heat.
							ApplyForce(grouped, task);
						}
					}

					// Both counters advance by a whole round of node moves.
					iterations += activeNodes.Length;
					untilCheck -= activeNodes.Length;
				}
			}
			finally
			{
				// executor.L sits in finally, so it is reached even when a force computation
				// throws or the time check breaks the loop.
				executor.L();
			}

			// Coordinates are written even when the loop ended early on time, abort or the
			// iteration limit.
			WriteCoordinates();
			if (!grouped)
			{
				if (TRE)
					backup.S();
				return;
			}

			// Only grouped graphs need Finish to undo the edge and grouping preparations.
			Finish();
		}

		/// <summary>
		/// Folds the heat change that ARE already computed into the totals and moves the node
		/// through IRE. In grouped layouts it then refreshes the parent's ChildExtent and the
		/// node's own Radius from the new position.
		/// </summary>
		private void ApplyForce(bool grouped, NodeForceTask task)
		{
			NodeData data = task.Data;
			totalHeat += data.HeatDelta;
			totalHeatSquared += data.HeatSquaredDelta;
			IRE(data, data.Force, task.ForceLength);
			if (grouped)
			{
				UpdateGroupExtent(data);
				AdjustRadius(data);
			}
		}

		/// <summary>
		/// Prepares a grouped graph: finds each node's topmost fixed-group ancestor, gathers
		/// node-to-ancestor edges, sets aside edges inside fixed groups, types all edges and
		/// derives group force factors from CRE. It then calls Initialize and fills in node types,
		/// parents and group radii; if Initialize fails, it reverses these preparations and returns
		/// false.
		/// </summary>
		private bool InitializeGrouped(FZE layoutGraph)
		{
			graph = layoutGraph;
			if (layoutGraph == null)
				return false;
			grouping = new OIC(layoutGraph);
			ancestorEdges = new IES(500);
			OBE fixedGroups = layoutGraph.RE(UT);
			int[] levels = null;
			// Mode 1 needs levels before Initialize; MX.S fills them from the marked nodes through
			// the TJC.S map over the array.
			if (mode == 1)
			{
				levels = new int[layoutGraph.XE];
				IEE levelMap = TJC.S(levels);
				MX.S((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, layoutGraph.RE(WT), levelMap);
			}

			fixedGroupOf = new int[layoutGraph.XE];
			KSE root = grouping.Z;
			if (fixedGroups != null)
				fixedGroupPositions = new VAC();
			for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				// -1 marks nodes outside every fixed group; it is overwritten below once a fixed
				// ancestor is found.
				fixedGroupOf[node.U] = -1;
				KSE ancestor = grouping.I(node);
				// Nodes directly under the root neither belong to a fixed group nor get ancestor
				// edges.
				if (ancestor == root)
					continue;
				bool insideFixedGroup = false;
				if (fixedGroups != null)
				{
					// Stops at the lowest ancestor that is a fixed group.
					for (; ancestor != root; ancestor = grouping.I(ancestor))
					{
						if (fixedGroups.M(ancestor))
						{
							insideFixedGroup = true;
							break;
						}
					}
				}

				if (insideFixedGroup)
				{
					// Keeps climbing and remembers the last fixed group it sees, so nested fixed
					// groups count as the outermost one: a node in F1 inside F2 inside the root
					// gets F2.
					KSE topGroup = ancestor;
					for (ancestor = grouping.I(ancestor); ancestor != root; ancestor = grouping.I(ancestor))
					{
						if (fixedGroups.M(ancestor))
							topGroup = ancestor;
					}

					fixedGroupOf[node.U] = topGroup.U;
				}
				else
				{
					// Each ancestor of a free node gets an edge, not only its parent: the parent
					// edge later pulls the node toward its group, while the others become
					// EdgeToAncestor and only mark the ancestor as visited.
					for (ancestor = grouping.I(node); ancestor != root; ancestor = grouping.I(ancestor))
						ancestorEdges.M(layoutGraph.ZE(node, ancestor));
				}
			}

			if (fixedGroups != null)
			{
				hiddenEdges = new IES(32);
				YBE edges = layoutGraph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					edges.G();
					int sourceGroup = fixedGroupOf[edge.O.U];
					// Only edges whose ends share the same topmost fixed group are set aside;
					// edges that leave the group stay.
					if (sourceGroup < 0)
						continue;
					if (fixedGroupOf[edge.G.U] != sourceGroup)
						continue;
					layoutGraph.YE(edge);
					hiddenEdges.M(edge);
				}
			}

			edgeTypes = new sbyte[layoutGraph.ES];
			for (int i = 0; i < ancestorEdges.Count; i++)
			{
				ABE edge = (ABE) ancestorEdges.NS(i);
				// An ancestor edge whose target is the source's next ancestor becomes
				// EdgeToParent; deeper ancestors give EdgeToAncestor.
				edgeTypes[edge.U] = grouping.I(edge.O) != edge.G ? EdgeToAncestor : EdgeToParent;
			}

			for (YBE edges = layoutGraph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				// Entries already set by ancestor edges are kept; every other edge becomes
				// EdgeNormal or EdgeCrossing according to grouping.H.
				if (edgeTypes[edge.U] != 0)
					continue;
				edgeTypes[edge.U] = grouping.H(edge) ? EdgeNormal : EdgeCrossing;
			}

			double compactness = CRE;
			double factor;
			// Compactness 0 uses quadratic group attraction and a tiny compactness factor of 1e-3.
			if (compactness == 0)
			{
				groupStyle = 0;
				groupAttractionExponent = 2;
				compactnessExponent = 0;
				factor = 1E-3;
			}

			else if (compactness < 1E-1)
			{
				// Small compactness grows linearly: 0.05 gives 1e-3 + 5e-4 = 0.0015.
				groupStyle = 1;
				groupAttractionExponent = 0;
				compactnessExponent = 0;
				factor = 1E-3 + 1E-2 * compactness;
			}

			else
			{
				groupStyle = 1;
				groupAttractionExponent = 0;
				compactnessExponent = 0;
				// Cubic growth: 0.2 gives 0.011 + 0.08 = 0.091, and 1 gives 10.011.
				factor = 0.011 + compactness * compactness * compactness * 10;
			}

			// With preferred length 80, groupAttraction is 1/80 = 0.0125 (80^-3 when compactness
			// is 0) and groupCompactnessFactor is factor / 80.
			groupAttraction = Math.Pow(preferredEdgeLength, -(groupAttractionExponent + 1));
			groupCompactnessFactor = factor * Math.Pow(preferredEdgeLength, -(compactnessExponent + 1));
			if (Initialize(layoutGraph, levels))
			{
				// assigned is checked on the group itself, so a fixed group already placed
				// relative to an enclosing fixed group handled earlier does not convert its own
				// children.
				bool[] assigned = new bool[layoutGraph.BS];
				for (REE nodes = grouping.M(grouping.Z).OS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					NodeData data = nodeData[node.U];
					if (!grouping.D(node))
					{
						data.Type = NodePlain;
					}
					else if (fixedGroups != null && fixedGroups.M(node))
					{
						fixedGroupPositions.D(node, layoutGraph.EN(node));
						data.Type = NodeFixedGroup;
						MBE children = grouping.M(node);
						data.Children = children;
						if (!assigned[node.U])
						{
							for (QEE cell = children.LE; cell != null; cell = cell.T())
							{
								KSE child = (KSE) cell.K;
								NodeData childData = nodeData[child.U];
								childData.Parent = data;
								assigned[child.U] = true;
								// Children of a fixed group store offsets from the group's
								// position; GetOffset, the repulsion methods and WriteCoordinates
								// add the group's X, Y and Z back. Example: child YC 130 and group
								// YC 100 give X = 30.
								childData.X = layoutGraph.YC(child) - layoutGraph.YC(node);
								childData.Y = layoutGraph.OC(child) - layoutGraph.OC(node);
								childData.Z = 0;
							}
						}
					}
					else
					{
						VSE children = grouping.Q(node);
						if (children == null || children.Count == 0)
						{
							data.Type = NodePlain;
						}
						else
						{
							data.Type = NodeGroup;
							data.Children = children;
						}
					}

					// A node whose Parent was not set by a fixed group links to the NodeData of
					// its next ancestor, unless that ancestor is the root.
					if (data.Parent == null && grouping.I(node) != grouping.Z)
						data.Parent = nodeData[grouping.I(node).U];
				}

				// Radii are computed from the root down only after all types are set, because the
				// recursion uses Type to skip fixed groups.
				ComputeGroupRadius(grouping, grouping.Z);
				return true;
			}

			// Failure path, mirroring Finish: it releases grouping, hands ancestor edges still
			// accepted by PS to ME and the hidden edges to OE.
			if (grouping != null)
				grouping.W();
			for (int i = 0; i < ancestorEdges.Count; i++)
			{
				ABE edge = (ABE) ancestorEdges.NS(i);
				if (layoutGraph.PS(edge))
					layoutGraph.ME(edge);
			}
			fixedGroupOf = null;
			edgeTypes = null;

			if (hiddenEdges == null)
				return false;
			for (int i = 0; i < hiddenEdges.Count; i++)
				layoutGraph.OE((ABE) hiddenEdges.NS(i));
			hiddenEdges.Clear();
			return false;
		}

		/// <summary>
		/// Derives a group's radius from its children's radii, recursing into nested non-fixed
		/// groups and storing their result as both GroupRadius and starting Radius. Example with
		/// two children of radius 10 and length 80: sum 600, size 600 / 3 = 200, (14.14 + 72)^2 ≈
		/// 7420, then sqrt(7420 * 2) * 0.5 + 80 ≈ 140.9.
		/// </summary>
		private double ComputeGroupRadius(OIC info, KSE group)
		{
			VSE children = info.Q(group);
			double sum = 0;
			for (QEE cell = children.LE; cell != null; cell = cell.T())
			{
				KSE child = (KSE) cell.K;
				NodeData data = nodeData[child.U];
				double radius;
				if (info.D(child) && !info.Q(child).G && data.Type != NodeFixedGroup)
				{
					radius = ComputeGroupRadius(info, child);
					data.GroupRadius = radius;
					data.Radius = radius;
				}
				else
				{
					radius = nodeData[child.U].Radius;
				}

				sum += radius * radius * 3;
			}

			// The +1 keeps an empty group from dividing by zero; such a group ends with radius
			// preferredEdgeLength.
			double size = sum / (children.Count + 1);
			size = Sqr(Math.Sqrt(size) + preferredEdgeLength * 0.9);
			return Math.Sqrt(size * children.Count) * 0.5 + preferredEdgeLength;
		}

		/// <summary>
		/// Undoes InitializeGrouped after the iteration: ancestor edges go back to ME, hidden edges
		/// go to OE with their points shifted by their fixed group's displacement, a KZC pass with
		/// GroupBoxModel runs over the graph, and all grouping state is cleared.
		/// </summary>
		private void Finish()
		{
			if (ancestorEdges != null)
			{
				for (int i = 0; i < ancestorEdges.Count; i++)
				{
					ABE edge = (ABE) ancestorEdges.NS(i);
					if (graph.PS(edge))
						graph.ME(edge);
				}
			}

			if (hiddenEdges != null)
			{
				for (int i = 0; i < hiddenEdges.Count; i++)
				{
					ABE edge = (ABE) hiddenEdges.NS(i);
					graph.OE(edge);
					NQE path = graph.ZC(edge);
					// Edges without points need no shift.
					if (path.T() <= 0)
						continue;
					// The source's Parent gives the group whose move is applied; a group moved
					// from (100, 50) to (160, 40) shifts each point by (60, -10).
					KSE group = nodeData[edge.O.U].Parent.Node;
					RY newPosition = graph.EN(group);
					RY oldPosition = (RY) fixedGroupPositions.M(group);
					double dx = newPosition.S - oldPosition.S;
					double dy = newPosition.P - oldPosition.P;
					for (int j = 0; j < path.T(); j++)
					{
						RY bend = path.R(j);
						path.K(j, bend.S + dx, bend.P + dy);
					}
				}
			}

			SZC groupModel = new GroupBoxModel();
			bool routeFlag = false;
			object strategy = QK;
			// routeFlag stays false unless QK is an HDE, in which case it takes IW.
			if (strategy is HDE)
				routeFlag = ((HDE) strategy).IW;
			groupModel.Z = routeFlag;
			new KZC((YCE) null, (XIC) groupModel).PF(graph);
			ancestorEdges = null;
			fixedGroupOf = null;
			edgeTypes = null;
			if (grouping != null)
			{
				grouping.W();
				grouping = null;
			}

			hiddenEdges = null;
		}

		/// <summary>
		/// Prepares the data for the iteration. Returns false if there are no nodes to lay out.
		/// </summary>
		private bool Initialize(FZE layoutGraph, int[] levels)
		{
			// A null graph, or one whose XE is below 1, returns false before any field changes.
			if (layoutGraph == null || layoutGraph.XE < 1)
				return false;
			graph = layoutGraph;
			pass = 1;
			timer = new PNS();
			nodeCount = layoutGraph.BS;
			preferredLengthSquared = Sqr(preferredEdgeLength);
			nodeData = new NodeData[nodeCount];
			// Example: 200 nodes give 1 + 500 = 501 node moves between checks.
			checkInterval = (1 + 100000 / nodeCount);
			// With preferred length L, gravity is RRE / (6L), attractionFactor L^-(a+1) and
			// repulsionFactor L^(r+1); for L = 80 and both exponents 1 these are 1/6400 and 6400,
			// so a lone pair at distance 80 feels attraction 1 and repulsion 1.
			gravity = gravityFactor / (preferredEdgeLength * 6);
			attractionFactor = Math.Pow(preferredEdgeLength, -(attractionExponent + 1));
			repulsionFactor = Math.Pow(preferredEdgeLength, repulsionExponent + 1);
			totalHeat = 0;
			totalHeatSquared = 0;
			barycenterSum = new ForceVector();
			// Example: L = 80 gives 1600.
			maxHeat = Math.Max(20 * preferredEdgeLength, 10);
			random = LRE ? new JJC(666) : new JJC();
			double heat;
			// Example: factor 0.65 and L = 80 give heat 52, or 39 when placement is 2; the result
			// always lies between 0.1 and maxHeat.
			if (initialPlacement != 2)
				heat = Math.Max(0.1, Math.Min(initialHeatFactor * preferredEdgeLength, maxHeat));
			else
				heat = Math.Max(0.1, Math.Min(initialHeatFactor * preferredEdgeLength * 0.75, maxHeat));
			OBE marked = layoutGraph.RE(WT);
			// The partial modes read the marked nodes from WT and cannot run without that
			// provider.
			if ((sbyte) MF != 0 && marked == null)
				throw new InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
			// Levels are computed here when InitializeGrouped did not already supply them.
			if (levels == null && mode == 1)
			{
				levels = new int[nodeCount];
				IEE levelMap = TJC.S(levels);
				MX.S((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, marked, levelMap);
			}

			// remaining counts the active nodes; the allocation loop below counts it back down to
			// 0.
			int remaining = nodeCount;
			switch ((sbyte) MF)
			{
				case 1:
				{
					// A node counts if it is marked or its level lies in [0, MaxLevel), skipping
					// members of fixed groups; markedCount checks that at least one free marked
					// node exists.
					bool[] included = new bool[layoutGraph.XE];
					remaining = 0;
					int markedCount = 0;
					for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						if (fixedGroupOf != null && fixedGroupOf[node.U] >= 0)
							continue;
						if (marked.M(node))
						{
							markedCount++;
							included[node.U] = true;
						}

						if (marked.M(node) || (levels[node.U] >= 0 && levels[node.U] < MaxLevel))
						{
							remaining++;
							included[node.U] = true;
						}
					}

					// Without a free marked node there is nothing to lay out.
					if (markedCount < 1)
						return false;
					for (YBE edges = layoutGraph.ZS(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						if (included[edge.O.U] || included[edge.G.U])
							EJE.G(layoutGraph, edge);
					}

					break;
				}
				case 0:
					// Mode 0: every node is active except members of fixed groups.
					EJE.O(layoutGraph);
					if (fixedGroupOf != null)
					{
						for (int i = 0; i < fixedGroupOf.Length; i++)
						{
							if (fixedGroupOf[i] >= 0)
								remaining--;
						}
					}

					break;
				case 2:
					// Mode 2: only marked nodes outside fixed groups are active.
					remaining = 0;
					for (YBE edges = layoutGraph.ZS(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						if (marked.M(edge.O) || marked.M(edge.G))
							EJE.G(layoutGraph, edge);
					}

					for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						if (marked.M(node) && (fixedGroupOf == null || fixedGroupOf[node.U] < 0))
							remaining++;
					}

					break;
				default:
					break;
			}

			// Filled from the end with --remaining, so the order is the reverse of node iteration.
			activeNodes = new NodeData[remaining];
			for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				NodeData data;
				switch (mode)
				{
					case 2:
						if (!marked.M(node))
						{
							// Unmarked nodes in mode 2 get heat 0 and Movable false, so they stay
							// put but still exert forces on the others.
							data = new NodeData(node, 0, false, preferredEdgeLength, nodeCount, random, layoutGraph, initialPlacement);
						}
						else
						{
							data = new NodeData(node, heat, true, preferredEdgeLength, nodeCount, random, layoutGraph, initialPlacement);
							if (fixedGroupOf == null || fixedGroupOf[node.U] < 0)
								activeNodes[--remaining] = data;
							else
								data.Heat = 0;
						}

						break;
					case 1:
						if (marked.M(node))
						{
							data = new NodeData(node, heat, true, preferredEdgeLength, nodeCount, random, layoutGraph, initialPlacement);
							if (fixedGroupOf == null || fixedGroupOf[node.U] < 0)
								activeNodes[--remaining] = data;
							else
								data.Heat = 0;
						}
						else
						{
							// Unmarked nodes start cooler the higher their level: heat 52 gives 26
							// at level 0 and 52 / 6 ≈ 8.7 at level 4. Level also drives the extra
							// damping in ARE.
							data = new NodeData(node, heat / (levels[node.U] + 2), false, preferredEdgeLength, nodeCount, random, layoutGraph, initialPlacement);
							data.Level = levels[node.U];
							// Members of fixed groups and nodes whose level is MaxLevel or more,
							// or negative, are frozen at heat 0.
							if (fixedGroupOf != null && fixedGroupOf[node.U] >= 0)
								data.Heat = 0;
							else if (levels[node.U] >= MaxLevel || levels[node.U] < 0)
								data.Heat = 0;
							else
								activeNodes[--remaining] = data;
						}

						break;
					default:
						data = new NodeData(node, heat, true, preferredEdgeLength, nodeCount, random, layoutGraph, initialPlacement);
						if (fixedGroupOf == null || fixedGroupOf[node.U] < 0)
						{
							activeNodes[--remaining] = data;
						}
						else
						{
							data.Heat = 0;
							// Frozen members of fixed groups are kept in the plane.
							data.Z = 0;
						}

						break;
				}

				nodeData[node.U] = data;
			}

			// The totals and the barycenter start from the active nodes only, matching what
			// ApplyForce later updates.
			for (int i = 0; i < activeNodes.Length; i++)
			{
				NodeData data = activeNodes[i];
				totalHeat += data.Heat;
				totalHeatSquared += Sqr(data.Heat);
				barycenterSum.X += data.X;
				barycenterSum.Y += data.Y;
				barycenterSum.Z += data.Z;
			}

			// A nonzero rest means the counting switch and the allocation switch disagreed about
			// which nodes are active.
			if (remaining > 0)
				throw new Exception("Unexpected number of nodes allocated!");

			// Per-edge factors are used when XT supplies lengths, or in mode 1, where
			// GetPreferredLength keeps the current lengths of edges away from the marked nodes.
			if (layoutGraph.RE(XT) != null || mode == 1)
			{
				useEdgeTerms = true;
				edgeAttraction = new double[layoutGraph.ES];
				edgeRepulsion = new double[layoutGraph.ES];
				for (YBE edges = layoutGraph.ZS(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					double length = GetPreferredLength(edge);
					edgeAttraction[edge.U] = Math.Pow(length, -(attractionExponent + 1));
					edgeRepulsion[edge.U] = Math.Pow(length, repulsionExponent + 1);
				}
			}

			else
			{
				useEdgeTerms = false;
			}

			// Partial layouts move the marked nodes close to their fixed neighbors before the
			// iteration starts.
			if ((sbyte) MF != 0)
				PlaceMarkedNodes();
			// false when no node is active, which makes TK return without iterating.
			return activeNodes.Length > 0;
		}

		/// <summary>
		/// Moves each marked node to the average position of its unmarked or already placed
		/// neighbors, spreading outwards from the unmarked nodes.
		/// </summary>
		private void PlaceMarkedNodes()
		{
			// state holds one entry per node: null when untouched, otherwise queued or placed; the
			// two sentinel objects are compared by reference.
			MBE queue = new MBE();
			IEE state = graph.XS();
			object queued = new object();
			object placed = new object();
			OBE marked = graph.RE(WT);
			// Seeds the queue with the marked neighbors of unmarked nodes, each one once.
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				if (marked.M(node))
					continue;
				for (REE neighbors = node.HE(); neighbors.O; neighbors.G())
				{
					KSE neighbor = neighbors.RE;
					if (marked.M(neighbor) && state.Q(neighbor) == null)
					{
						state.H(neighbor, queued);
						queue.I(neighbor);
					}
				}
			}

			while (!queue.G)
			{
				// Takes the mean position of the neighbors that are unmarked or already placed:
				// neighbors at (0, 0) and (100, 40) put the node at (50, 20). A node with no such
				// neighbor keeps its position.
				KSE node = (KSE) queue.BE();
				int count = 0;
				int sumX = 0;
				int sumY = 0;
				for (REE neighbors = node.HE(); neighbors.O; neighbors.G())
				{
					KSE neighbor = neighbors.RE;
					// Marked neighbors not yet seen join the queue, so placement spreads outward
					// one ring at a time.
					if (state.Q(neighbor) == null && marked.M(neighbor))
					{
						state.H(neighbor, queued);
						queue.I(neighbor);
					}

					if (!marked.M(neighbor) || state.Q(neighbor) == placed)
					{
						sumX = (int) (sumX + nodeData[neighbor.U].X);
						sumY = (int) (sumY + nodeData[neighbor.U].Y);
						count++;
					}
				}

				if (count > 0)
				{
					nodeData[node.U].X = sumX / count;
					nodeData[node.U].Y = sumY / count;
				}

				state.H(node, placed);
			}

			// The temporary map is handed back through graph.EC.
			graph.EC(state);
		}

		/// <summary>
		/// Fisher–Yates pattern over activeNodes driven by random, so the order depends only on
		/// random's sequence.
		/// </summary>
		private void Shuffle()
		{
			for (int i = activeNodes.Length - 1; i > 0; i--)
			{
				int j = random.L(i + 1);
				NodeData swap = activeNodes[j];
				activeNodes[j] = activeNodes[i];
				activeNodes[i] = swap;
			}

		}

		/// <summary>
		/// Adds the forces along the edges of the node, using the per-edge lengths.
		/// </summary>
		internal void AddEdgeForces(NodeData node, ForceVector force, bool[] visited)
		{
			// Marking the node itself keeps the repulsion pass from pairing the node with itself.
			visited[node.Node.U] = true;
			double compactness = 0;
			// Example: ChildExtent 120 and GroupRadius 100 give 1.2^3 = 1.728 times
			// groupCompactnessFactor.
			if (node.Children != null && node.GroupRadius > 0)
				compactness = Math.Pow(node.ChildExtent / node.GroupRadius, 3) * groupCompactnessFactor;
			bool untyped = edgeTypes == null;
			ForceVector sum = new ForceVector();
			// Fixed groups also collect forces from edges that leave their contents.
			if (node.Type == NodeFixedGroup)
				AddFixedGroupEdges(node, sum, visited);
			// Incoming and outgoing edges both add a term toward the other end; outgoing tells
			// AddEdgeTerm which end may be the parent group.
			for (ABE edge = node.Node.IE; edge != null; edge = edge.CE)
				AddEdgeTerm(node, edge, edge.O.U, false, compactness, untyped, sum, visited);
			for (ABE edge = node.Node.AE; edge != null; edge = edge.SE)
				AddEdgeTerm(node, edge, edge.G.U, true, compactness, untyped, sum, visited);
			force.X += sum.X;
			force.Y += sum.Y;
			force.Z += sum.Z;
		}

		/// <summary>
		/// Adds one edge's force to sum and marks the other end visited, so AddNodeRepulsion skips
		/// it; a normal edge already carries its own repulsion term. Coincident ends add nothing.
		/// </summary>
		private void AddEdgeTerm(NodeData node, ABE edge, int otherIndex, bool outgoing, double compactness, bool untyped, ForceVector sum, bool[] visited)
		{
			NodeData other = nodeData[otherIndex];
			visited[otherIndex] = true;
			double dx, dy, dz;
			GetOffset(node, other, out dx, out dy, out dz);
			double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
			if (distance == 0)
				return;
			// With node sizes the gap between the two radii is used, kept at least 1e-6 so that
			// overlapping nodes never divide by zero.
			double gap = considerNodeSize ? Math.Max(1e-06, distance - (node.Radius + other.Radius)) : distance;
			double strength;
			if (!untyped && edgeTypes[edge.U] != EdgeNormal)
			{
				switch (edgeTypes[edge.U])
				{
					case EdgeToParent:
						// When this node is the child, compactness comes from the parent group's
						// own extent ratio.
						if (outgoing)
							compactness = Math.Pow(other.ChildExtent / other.GroupRadius, 3) * groupCompactnessFactor;
						strength = compactness * Math.Pow(distance, compactnessExponent + 1);
						break;
					// Ancestors beyond the parent only get marked visited.
					case EdgeToAncestor:
						return;
					case EdgeCrossing:
						strength = groupAttraction * Math.Pow(distance, groupAttractionExponent + 1)
							- edgeRepulsion[edge.U] / Power(gap, repulsionExponent + 1);
						break;
					default:
						strength = 0;
						break;
				}
			}
			else
			{
				// Attraction minus repulsion, zero when the gap equals the edge's preferred
				// length: for length 80 and exponents 1 it is gap² / 80² − 80² / gap², which is 0
				// at gap 80. A shorter gap pushes the ends apart and a longer one pulls them
				// together.
				strength = Power(gap, attractionExponent + 1) * edgeAttraction[edge.U]
					- edgeRepulsion[edge.U] / Power(gap, repulsionExponent + 1);
			}

			// Dividing by distance turns the offset into a unit direction, so strength is the
			// magnitude of the force.
			strength /= distance;
			sum.X += dx * strength;
			sum.Y += dy * strength;
			sum.Z += dz * strength;
		}

		/// <summary>
		/// Adds the forces along the edges that leave the contents of a group with fixed contents.
		/// </summary>
		private void AddFixedGroupEdges(NodeData node, ForceVector sum, bool[] visited)
		{
			// The lists from grouping.U and grouping.O supply the edges that cross the group's
			// boundary, one list per direction; each outer end is marked visited and each edge
			// adds a group-attraction term.
			for (QEE cell = grouping.U(node.Node).LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE) cell.K;
				NodeData inner = nodeData[edge.O.U];
				int outerIndex = edge.G.U;
				NodeData outer = nodeData[outerIndex];
				visited[outerIndex] = true;
				AddGroupEdgeTerm(node, inner, outer, sum);
			}

			for (QEE cell = grouping.O(node.Node).LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE) cell.K;
				NodeData inner = nodeData[edge.G.U];
				int outerIndex = edge.O.U;
				NodeData outer = nodeData[outerIndex];
				visited[outerIndex] = true;
				AddGroupEdgeTerm(node, inner, outer, sum);
			}
		}

		/// <summary>
		/// Adds a pull scaled by groupAttraction for one boundary edge; with node sizes it pulls
		/// only while the ends are separated beyond their radii.
		/// </summary>
		private void AddGroupEdgeTerm(NodeData node, NodeData inner, NodeData outer, ForceVector sum)
		{
			double dx, dy, dz;
			NodeData parent = inner.Parent;
			if (parent != null && parent.Type == NodeFixedGroup)
			{
				dx = parent.X + inner.X - (node.X + outer.X);
				dy = parent.Y + inner.Y - (node.Y + outer.Y);
				dz = parent.Z + inner.Z - (node.Z + outer.Z);
			}
			else
			{
				dx = inner.X - (node.X + outer.X);
				dy = inner.Y - (node.Y + outer.Y);
				dz = inner.Z - (node.Z + outer.Z);
			}

			double distanceSquared = dx * dx + dy * dy + dz * dz;
			double strength;
			if (considerNodeSize)
			{
				double distance = Math.Sqrt(distanceSquared);
				double gap = distance - (inner.Radius + outer.Radius);
				if (gap <= 0)
					return;
				strength = groupAttraction * Math.Pow(gap, groupAttractionExponent + 1) / distance;
			}
			else
			{
				strength = groupAttraction * Math.Pow(distanceSquared, groupAttractionExponent * 0.5);
			}

			sum.X += dx * strength;
			sum.Y += dy * strength;
			sum.Z += dz * strength;
		}

		/// <summary>
		/// Adds the repulsion of all other nodes on the node and, for groups with fixed contents,
		/// on its children.
		/// </summary>
		internal void AddNodeRepulsion(NodeData node, ForceVector force, bool[] visited)
		{
			// For a fixed group, each child also repels from its absolute position, and all of it
			// adds to the group's force, since the group moves as one body.
			ForceVector position = new ForceVector();
			if (node.Type == NodeFixedGroup)
			{
				for (QEE cell = node.Children.LE; cell != null; cell = cell.T())
				{
					int index = ((KSE) cell.K).U;
					NodeData child = nodeData[index];
					position.X = child.X + node.X;
					position.Y = child.Y + node.Y;
					position.Z = child.Z + node.Z;
					visited[index] = true;
					AddNodeRepulsionAt(child, position, force, visited);
				}
			}

			position.X = node.X;
			position.Y = node.Y;
			position.Z = node.Z;
			AddNodeRepulsionAt(node, position, force, visited);
		}

		/// <summary>
		/// Sums repulsion from every unvisited node on a body at position. Members of node itself,
		/// or of the same fixed group as node, are skipped because they move with it.
		/// </summary>
		private void AddNodeRepulsionAt(NodeData node, ForceVector position, ForceVector force, bool[] visited)
		{
			double fx = 0, fy = 0, fz = 0;
			for (int i = nodeCount - 1; i >= 0; i--)
			{
				if (visited[i])
					continue;
				NodeData other = nodeData[i];
				NodeData parent = other.Parent;
				double dx, dy, dz;
				if (parent != null && parent.Type == NodeFixedGroup)
				{
					// parent == node means other lies inside this fixed group; parent ==
					// node.Parent means both share one.
					if (parent == node || parent == node.Parent)
						continue;
					dx = position.X - (parent.X + other.X);
					dy = position.Y - (parent.Y + other.Y);
					dz = position.Z - (parent.Z + other.Z);
				}
				else
				{
					dx = position.X - other.X;
					dy = position.Y - other.Y;
					dz = position.Z - other.Z;
				}

				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0)
					continue;
				double distance = Math.Sqrt(distanceSquared);
				double gap = considerNodeSize ? Math.Max(1e-06, distance - (node.Radius + other.Radius)) : distance;
				// Example with L = 80, exponent 1 and gap 40: 6400 / 40^2 = 4, since dividing by
				// distance normalizes the direction.
				double strength = repulsionFactor / (Power(gap, repulsionExponent + 1) * distance);
				fx += dx * strength;
				fy += dy * strength;
				fz += dz * strength;
			}

			force.X += fx;
			force.Y += fy;
			force.Z += fz;
		}

		/// <summary>
		/// Adds the attractive forces along the edges of the node with the given exponent.
		/// </summary>
		internal void AddAttraction(int exponent, NodeData node, ForceVector force, bool[] visited)
		{
			// Same edge walk as AddEdgeForces but with the global attractionFactor and attraction
			// only; all repulsion comes from AddRepulsion.
			ForceVector sum = new ForceVector();
			visited[node.Node.U] = true;
			double compactness = 0;
			// Unlike AddEdgeForces, only NodeGroup nodes derive a compactness here.
			if (node.Type == NodeGroup)
				compactness = Math.Pow(node.ChildExtent / node.GroupRadius, 3) * groupCompactnessFactor;
			bool typed = edgeTypes != null;
			if (node.Type == NodeFixedGroup)
				AddFixedGroupEdges(node, sum, visited);
			for (ABE edge = node.Node.IE; edge != null; edge = edge.CE)
				AddAttractionTerm(exponent, node, edge, edge.O.U, false, compactness, typed, sum, visited);
			for (ABE edge = node.Node.AE; edge != null; edge = edge.SE)
				AddAttractionTerm(exponent, node, edge, edge.G.U, true, compactness, typed, sum, visited);
			force.X += sum.X;
			force.Y += sum.Y;
			force.Z += sum.Z;
		}

		/// <summary>
		/// In the untyped path the other end is not marked visited, so AddRepulsion still repels
		/// neighbors; typed parent and ancestor edges do mark theirs.
		/// </summary>
		private void AddAttractionTerm(int exponent, NodeData node, ABE edge, int otherIndex, bool outgoing, double compactness, bool typed, ForceVector sum, bool[] visited)
		{
			NodeData other = nodeData[otherIndex];
			double dx, dy, dz;
			GetOffset(node, other, out dx, out dy, out dz);
			double distanceSquared = dx * dx + dy * dy + dz * dz;
			double strength;
			if (typed && edgeTypes[edge.U] != EdgeNormal)
			{
				switch (edgeTypes[edge.U])
				{
					case EdgeToParent:
						visited[otherIndex] = true;
						if (outgoing)
							compactness = Math.Pow(other.ChildExtent / other.GroupRadius, 3) * groupCompactnessFactor;
						strength = compactness * Math.Pow(distanceSquared, compactnessExponent * 0.5);
						break;
					case EdgeToAncestor:
						visited[otherIndex] = true;
						return;
					case EdgeCrossing:
						if (considerNodeSize)
						{
							double distance = Math.Sqrt(distanceSquared);
							double gap = distance - (other.Radius + node.Radius);
							if (!(gap > 0))
								return;
							strength = groupAttraction * Math.Pow(gap, groupAttractionExponent + 1) / distance;
						}
						else
						{
							strength = groupAttraction * Math.Pow(distanceSquared, groupAttractionExponent * 0.5);
						}

						break;
					default:
						return;
				}
			}
			else if (considerNodeSize)
			{
				double distance = Math.Sqrt(distanceSquared);
				double gap = distance - (other.Radius + node.Radius);
				if (gap <= 0)
					return;
				strength = Power(gap, exponent + 1) * attractionFactor / distance;
			}
			else
			{
				// Magnitude is attractionFactor * d^(e+1): with L = 80 and exponent 1, d = 80
				// gives 1, matching the repulsion of AddRepulsionAt at the same distance.
				strength = attractionFactor * RootPower(distanceSquared, exponent);
			}

			sum.X += dx * strength;
			sum.Y += dy * strength;
			sum.Z += dz * strength;
		}

		/// <summary>
		/// Adds the repulsion of all other nodes with the given exponent on the node and, for groups
		/// with fixed contents, on its children.
		/// </summary>
		internal void AddRepulsion(int exponent, NodeData node, ForceVector force, bool[] visited)
		{
			ForceVector position = new ForceVector();
			if (node.Type == NodeFixedGroup)
			{
				for (QEE cell = node.Children.LE; cell != null; cell = cell.T())
				{
					int index = ((KSE) cell.K).U;
					NodeData child = nodeData[index];
					position.X = child.X + node.X;
					position.Y = child.Y + node.Y;
					position.Z = child.Z + node.Z;
					visited[index] = true;
					AddRepulsionAt(exponent, child, position, force, visited);
				}
			}

			position.X = node.X;
			position.Y = node.Y;
			position.Z = node.Z;
			AddRepulsionAt(exponent, node, position, force, visited);
		}

		/// <summary>
		/// In ungrouped layouts visited is ignored, so neighbors repel as well; the node itself
		/// drops out through the zero-distance check.
		/// </summary>
		private void AddRepulsionAt(int exponent, NodeData node, ForceVector position, ForceVector force, bool[] visited)
		{
			double fx = 0, fy = 0, fz = 0;
			bool typed = edgeTypes != null;
			for (int i = nodeCount - 1; i >= 0; i--)
			{
				if (typed && visited[i])
					continue;
				NodeData other = nodeData[i];
				NodeData parent = other.Parent;
				double dx, dy, dz;
				if (parent != null && parent.Type == NodeFixedGroup)
				{
					if (parent == node || parent == node.Parent)
						continue;
					dx = position.X - (parent.X + other.X);
					dy = position.Y - (parent.Y + other.Y);
					dz = position.Z - (parent.Z + other.Z);
				}
				else
				{
					dx = position.X - other.X;
					dy = position.Y - other.Y;
					dz = position.Z - other.Z;
				}

				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0)
					continue;
				double strength;
				if (considerNodeSize)
				{
					double distance = Math.Sqrt(distanceSquared);
					double gap = distance - (node.Radius + other.Radius);
					// Overlapping bodies get a very large push, repulsionFactor / 1e-8, to drive
					// them apart.
					if (gap <= 0)
						strength = repulsionFactor / (1e-08 * distance);
					else
						strength = repulsionFactor / (Power(gap, exponent + 1) * distance);
				}
				else
				{
					// Without sizes the direction is not normalized, so the divisor carries one
					// extra power of distance: exponent 1 gives magnitude repulsionFactor / d^2,
					// for example 6400 / 80^2 = 1.
					switch (exponent)
					{
						case 0:
							strength = repulsionFactor / distanceSquared;
							break;
						case 1:
							strength = repulsionFactor / (distanceSquared * Math.Sqrt(distanceSquared));
							break;
						case 2:
							strength = repulsionFactor / (distanceSquared * distanceSquared);
							break;
						default:
							strength = repulsionFactor / Math.Pow(distanceSquared, (exponent + 2) * 0.5);
							break;
					}
				}

				fx += dx * strength;
				fy += dy * strength;
				fz += dz * strength;
			}

			force.X += fx;
			force.Y += fy;
			force.Z += fz;
		}

		/// <summary>
		/// Pulls the node towards the mean depth of the active nodes.
		/// </summary>
		internal void AddCentering(NodeData node, ForceVector force)
		{
			// Pulls only along Z toward the mean depth of the active nodes; dividing by
			// totalHeatSquared makes the pull grow as heats fall. Example: offset 10, 50 nodes and
			// totalHeatSquared 50 give 10.
			double offset = barycenterSum.Z / activeNodes.Length - node.Z;
			force.Z += offset * activeNodes.Length / totalHeatSquared;
		}

		/// <summary>
		/// Pulls the node towards the barycenter of the active nodes.
		/// </summary>
		internal void AddGravity(NodeData node, ForceVector force)
		{
			// Example: RRE 1 and L = 80 give gravity 1/480, so a node 480 away from the barycenter
			// feels a pull of 1.
			if (gravity != 0)
			{
				double dx = barycenterSum.X / activeNodes.Length - node.X;
				double dy = barycenterSum.Y / activeNodes.Length - node.Y;
				double dz = barycenterSum.Z / activeNodes.Length - node.Z;
				force.X += dx * gravity;
				force.Y += dy * gravity;
				force.Z += dz * gravity;
			}
		}

		/// <summary>
		/// Sets the force to a small random vector.
		/// </summary>
		internal void SetRandomForce(NodeData node, ForceVector force, JJC generator)
		{
			// Overwrites the force components rather than adding to them, so Compute calls it
			// first; the jitter gives coincident nodes a direction in which to move.
			double range = JitterFactor * (node.Heat + 2);
			if (range > 0)
			{
				force.X = generator.T(-range, range);
				force.Y = generator.T(-range, range);
				force.Z = generator.T(-range, range);
			}
		}

		/// <summary>
		/// Eases a group's Radius toward the smaller of ChildExtent and GroupRadius: more than 10
		/// below, it closes a tenth of the gap (50 toward 150 gives 60); more than 10 above, a
		/// quarter (200 toward 140 gives 185); within 10 it stays.
		/// </summary>
		private void AdjustRadius(NodeData node)
		{
			if (node.GroupRadius == 0)
				return;
			double target = Math.Min(node.ChildExtent, node.GroupRadius);
			if (!(target > 0))
				return;
			int growDamping = 10;
			int shrinkDamping = 4;
			if (node.Radius < target - 10)
			{
				node.Radius = ((growDamping - 1) * node.Radius + target) / growDamping;
				return;
			}

			if (node.Radius > target + 10)
				node.Radius = ((shrinkDamping - 1) * node.Radius + target) / shrinkDamping;
		}

		/// <summary>
		/// Sets the parent group's ChildExtent to the farthest child reach, at least L + 1: with L
		/// = 80, a child 100 away with radius 20 gives 120. Only NodeGroup parents are updated.
		/// </summary>
		private void UpdateGroupExtent(NodeData node)
		{
			NodeData group = node.Parent;
			if (group == null || group.Type != NodeGroup)
				return;
			double extent = preferredEdgeLength + 1;
			for (QEE cell = group.Children.LE; cell != null; cell = cell.T())
			{
				NodeData child = nodeData[((KSE) cell.K).U];
				double dx = group.X - child.X;
				double dy = group.Y - child.Y;
				double dz = group.Z - child.Z;
				double reach = Math.Sqrt(dx * dx + dy * dy + dz * dz) + child.Radius;
				if (reach > extent)
					extent = reach;
			}

			group.ChildExtent = extent;
		}

		/// <summary>
		/// Adapts the step width of the node to the angle between its current and its last force.
		/// </summary>
		internal virtual void ARE(NodeData node, ForceVector force, double length)
		{
			// Must run before IRE for the same force, since IRE overwrites the last force this
			// compares with.
			node.HeatDelta = 0;
			node.HeatSquaredDelta = 0;
			// A zero force or no previous force leaves heat unchanged and both deltas at 0.
			if (length == 0 || node.LastForceLength == 0)
				return;
			double cosine = (force.X * node.LastForceX + force.Y * node.LastForceY + force.Z * node.LastForceZ) / (length * node.LastForceLength);
			// The deltas start as minus the old values and get the new ones added, so they end as
			// new minus old for ApplyForce.
			node.HeatSquaredDelta = -node.Heat * node.Heat;
			node.HeatDelta = -node.Heat;
			// A cosine with the same sign as last time adds cosine * 0.45, otherwise cosine *
			// 0.15. Example: heat 10, last cosine 0.5 and cosine 0.8 give 10.36; cosine -0.9 after
			// 0.8 gives 9.865.
			if (node.LastCosine * cosine > 0)
				node.Heat += cosine * 0.45;
			else
				node.Heat += cosine * 0.15;
			if (node.Heat > maxHeat)
				node.Heat = maxHeat;
			else if (node.Heat < MinHeat)
				node.Heat = MinHeat;
			// In mode 1, unmovable nodes lose heat each step by level: level 0 keeps 93.4% and
			// level 4 keeps 67%.
			if (mode == 1 && !node.Movable)
				node.Heat *= 1d - 6.6E-2 * (node.Level + 1);
			node.HeatDelta += node.Heat;
			node.HeatSquaredDelta += node.Heat * node.Heat;
			node.LastCosine = cosine;
		}

		/// <summary>
		/// Shifts the node along the computed force.
		/// </summary>
		internal virtual void IRE(NodeData node, ForceVector force, double length)
		{
			// The step length equals Heat whatever the force's magnitude: force (3, 4, 0) with
			// heat 10 moves the node by (6, 8, 0). The force is saved for the next ARE, and
			// barycenterSum follows the move.
			if (length > 0)
			{
				double scale = node.Heat / length;
				double dx = force.X * scale;
				node.X += dx;
				barycenterSum.X += dx;
				double dy = force.Y * scale;
				node.Y += dy;
				barycenterSum.Y += dy;
				double dz = force.Z * scale;
				node.Z += dz;
				barycenterSum.Z += dz;
				node.LastForceLength = length;
				node.LastForceX = force.X;
				node.LastForceY = force.Y;
				node.LastForceZ = force.Z;
			}

		}

		/// <summary>
		/// Releases the data used by the last layout.
		/// </summary>
		public virtual void CZ()
		{
			// The next TK rebuilds all of these through Initialize.
			graph = null;
			nodeData = null;
			activeNodes = null;
			edgeRepulsion = null;
			edgeAttraction = null;
		}

		private void WriteCoordinates()
		{
			// Children of fixed groups hold offsets; adding the group's position turns them into
			// absolute coordinates before writing.
			if (grouping != null)
			{
				for (QEE cell = grouping.M(grouping.Z).LE; cell != null; cell = cell.T())
				{
					NodeData data = nodeData[((KSE) cell.K).U];
					NodeData parent = data.Parent;
					if (parent != null && parent.Type == NodeFixedGroup)
					{
						data.X += parent.X;
						data.Y += parent.Y;
						data.Z += parent.Z;
					}
				}
			}

			for (int i = nodeData.Length - 1; i >= 0; i--)
			{
				NodeData data = nodeData[i];
				// Only X and Y reach graph.LN; Z exists only during the iteration.
				graph.LN(data.Node, data.X, data.Y);
			}
		}

		/// <summary>
		/// Returns the preferred length of the given edge.
		/// </summary>
		private double GetPreferredLength(ABE edge)
		{
			// Positive values from the XT provider replace the default length; zero or negative
			// values fall back to preferredEdgeLength.
			double length = preferredEdgeLength;
			OBE lengths = graph.RE(XT);
			if (lengths != null && lengths.J(edge) > 0)
				length = lengths.J(edge);
			if (mode == 1)
			{
				OBE marked = graph.RE(WT);
				if (marked.M(edge.O) || marked.M(edge.G))
					return length;
				// In mode 1, edges away from marked nodes keep about their current drawn length:
				// ends 200 apart give 191, and radii of 15 and 15 reduce that to 161, never below
				// 1.
				double dx = graph.YC(edge.O) - graph.YC(edge.G);
				double dy = graph.OC(edge.O) - graph.OC(edge.G);
				length = Math.Sqrt(dx * dx + dy * dy) * 0.95 + 1;
				if (!considerNodeSize)
					return length;
				length -= nodeData[edge.O.U].Radius + nodeData[edge.G.U].Radius;
				length = Math.Max(1, length);
			}

			return length;
		}

		/// <summary>
		/// The offset uses other's absolute position when other sits inside a fixed group; node's
		/// own position is taken as stored.
		/// </summary>
		private static void GetOffset(NodeData node, NodeData other, out double dx, out double dy, out double dz)
		{
			NodeData parent = other.Parent;
			if (parent != null && parent.Type == NodeFixedGroup)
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
		}

		/// <summary>
		/// Multiplies directly for the small exponents the settings allow and falls back to
		/// Math.Pow otherwise; RootPower does the same for a squared distance raised to half the
		/// exponent.
		/// </summary>
		private static double Power(double value, int exponent)
		{
			switch (exponent)
			{
				case 1:
					return value;
				case 2:
					return value * value;
				case 3:
					return value * value * value;
				default:
					return Math.Pow(value, exponent);
			}
		}

		private static double RootPower(double squared, int exponent)
		{
			switch (exponent)
			{
				case 0:
					return 1;
				case 1:
					return Math.Sqrt(squared);
				case 2:
					return squared;
				default:
					return Math.Pow(squared, exponent * 0.5);
			}
		}

		private static int Sqr(int value)
		{
			return value * value;
		}

		private static double Sqr(double value)
		{
			return value * value;
		}

		/// <summary>
		/// Each NodeData owns one instance in Force, which Compute resets and refills for every
		/// step.
		/// </summary>
		internal sealed class ForceVector
		{
			public double X;
			public double Y;
			public double Z;

			public double Length()
			{
				return Math.Sqrt(X * X + Y * Y + Z * Z);
			}

		}

		/// <summary>
		/// Applies the selected group policy around the core layout.
		/// </summary>
		private sealed class GroupPolicyStage : JG
		{
			private readonly EQC owner;

			internal GroupPolicyStage(EQC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// A null S or AV is accepted; otherwise AV.RF decides.
			/// </summary>
			public override bool RF(FZE S)
			{
				if (S == null || AV == null)
					return true;
				return AV.RF(S);
			}

			public override void PF(FZE S)
			{
				if (AV == null)
					return;
				if (!OIC.EE(S))
				{
					AV.PF(S);
					return;
				}

				// Policy 1 without an existing UT provider temporarily registers one that marks
				// each node of info.Q(info.Z) by info.D, so the core layout sees those nodes as
				// fixed groups; afterwards the provider is removed through TC and EC. An existing
				// UT provider is used as it is.
				switch ((sbyte) owner.NRE)
				{
					case 1:
						IEE fixedGroups = null;
						if (S.RE(UT) == null)
						{
							fixedGroups = S.XS();
							S.LC(UT, fixedGroups);
							OIC info = new OIC(S);
							for (QEE cell = info.Q(info.Z).LE; cell != null; cell = cell.T())
							{
								KSE node = (KSE) cell.K;
								fixedGroups.U(node, info.D(node));
							}

							info.W();
						}

						AV.PF(S);
						if (fixedGroups != null)
						{
							S.TC(UT);
							S.EC(fixedGroups);
						}

						return;
					case 2:
						// Policy 2 runs a WIC around AV with a node model built from NM.
						WIC layouter = new WIC(AV);
						layouter.NM = new LMC.NMC(owner.NM);
						layouter.PF(S);
						return;
					default:
						AV.PF(S);
						return;
				}
			}
		}

		private sealed class GroupBoxModel : SZC
		{
			/// <summary>
			/// When L.G is true, the result is built from the four fields of S.JC(P); otherwise the
			/// base SZC behavior applies.
			/// </summary>
			public override JY I(FZE S, KSE P, VSE L)
			{
				if (!L.G)
					return base.I(S, P, L);
				FQE box = S.JC(P);
				return new JY.DY(box.R, box.K, box.F, box.V);
			}
		}

		/// <summary>
		/// Per-node iteration state: X, Y and Z are absolute unless Parent is a fixed group, the
		/// LastForce fields hold the force of the last move, and HeatDelta and HeatSquaredDelta
		/// carry ARE's change over to ApplyForce.
		/// </summary>
		internal class NodeData
		{
			public readonly KSE Node;
			public double LastForceX;
			public double LastForceY;
			public double LastForceZ;
			public double LastForceLength;
			public double Heat;
			public double X;
			public double Y;
			public double Z;
			public double Radius;
			public double LastCosine;
			public readonly bool Movable;
			public int Level;
			public sbyte Type;
			public NodeData Parent;
			public double ChildExtent;
			public double GroupRadius;
			public MBE Children;
			public ForceVector Force;
			public double HeatDelta;
			public double HeatSquaredDelta;

			internal NodeData(KSE node, double heat, bool movable, double preferredLength, int nodeCount, JJC random, FZE graph, sbyte placement)
			{
				Node = node;
				// A small nonzero start lets ARE run from the first step; the stored force
				// components are zero, so the first cosine is 0.
				LastForceLength = JitterFactor;
				Movable = movable;

				Heat = heat;
				LastCosine = 1;
				// Radius is a quarter of the node's SN plus CN.
				Radius = (graph.SN(node) + graph.CN(node)) / 4d;
				ChildExtent = preferredLength;
				Force = new ForceVector();

				switch (placement)
				{
					case 0:
						// Example: L = 80 and 100 nodes give a range of 0.45 * 80 * 10 = 360 as
						// the bounds passed to random.T.
						double range = 0.45 * preferredLength * Math.Sqrt((double) nodeCount);
						X = random.T(-range, range);
						Y = random.T(-range, range);
						Z = random.T(-range, range);
						break;
					case 1:
						// All nodes start at the origin; the zero-distance checks skip coincident
						// pairs, and the jitter still gives each node a direction.
						X = Y = Z = 0;
						break;
					case 2:
					default:
						X = graph.WC(node).T;
						Y = graph.WC(node).R;
						// Only movable nodes get a random depth within ±0.3 L, so nodes that stay
						// put lie in the plane.
						if (Movable)
							Z = random.T(-preferredLength * 0.3, preferredLength * 0.3);
						else
							Z = 0;
						break;
				}

			}

		}

		/// <summary>
		/// Computes the force acting on one node.
		/// </summary>
		private class NodeForceTask : KQS
		{
			private NodeData data;
			private double forceLength;
			/// <summary>
			/// Drawn from owner.random when the task is built; R seeds a separate generator with
			/// it.
			/// </summary>
			private int seed;
			private readonly EQC owner;

			public NodeForceTask(EQC owner, NodeData data)
			{
				this.owner = owner;
				this.data = data;
				seed = owner.random.L();
			}

			public virtual void SetData(NodeData data)
			{
				this.data = data;
			}

			public virtual NodeData Data
			{
				get { return data; }
			}

			public virtual double ForceLength
			{
				get { return forceLength; }
			}

			/// <summary>
			/// Parallel entry point: it uses a fresh visited array and its own generator, so tasks
			/// share neither the marks nor a generator.
			/// </summary>
			public virtual void R()
			{
				bool[] visited = new bool[owner.graph.XE];
				Compute(visited, new JJC((long) seed));
			}

			public virtual void Compute(bool[] visited, JJC random)
			{
				data.Force.X = 0;
				data.Force.Y = 0;
				data.Force.Z = 0;
				ForceVector force = data.Force;
				// In mode 1, unmovable nodes get no jitter, gravity or centering, only edge and
				// repulsion forces.
				if (owner.mode != 1 || data.Movable)
				{
					owner.SetRandomForce(data, force, random);
					owner.AddGravity(data, force);
					owner.AddCentering(data, force);
				}

				// Two force models: per-edge terms that combine attraction and repulsion, or
				// global attraction plus repulsion against all nodes.
				if (owner.useEdgeTerms)
				{
					owner.AddEdgeForces(data, force, visited);
					owner.AddNodeRepulsion(data, force, visited);
				}

				else
				{
					owner.AddAttraction((int) owner.attractionExponent, data, force, visited);
					owner.AddRepulsion((int) owner.repulsionExponent, data, force, visited);
				}

				forceLength = force.Length();
				// ARE updates the heat from this force before ApplyForce moves the node.
				owner.ARE(data, force, forceLength);
			}

		}
	}
}
