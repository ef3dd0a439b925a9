/*
 * Lays out a graph with a force-directed simulation in three coordinates, of which only the first
 * two are written back to the graph. WU builds one NNF record per node through InitNodes, or
 * through InitGrouped for hierarchies, then repeatedly shuffles the movable nodes. For each one, a
 * NodeTask sums spring forces along edges, repulsion from nodes not marked visited, jitter,
 * gravity and a pull toward the mean z; CNB adapts the node's heat and MNB moves it by that heat.
 * The loop ends on low total heat, a step limit, the time limit or the abort handler.
 * ApplyPositions then writes coordinates back and, for hierarchies, RestoreGroups reinstates edges
 * and routes them. GroupStage wraps the core run according to the group policy.
 */
using System;

namespace A
{
	/// The summary description for OrganicLayouter.
	public class INF:IA
	{
			/// <summary>
			/// Takes effect only when at least MinNodesForThreads nodes are movable; smaller runs
			/// stay on the sequential path in WU.
			/// </summary>
			public virtual bool ESB
			{
				get{return multiThreaded;}
				set{multiThreaded = value;}
			}
		/// <summary>
		/// Distance bound in layout mode 1: non-active nodes with a distance in [0, cfs) are moved,
		/// and farther ones stay where they are.
		/// </summary>
		internal const int cfs = 5;
		/// <summary>
		/// With fewer movable nodes than this, WU stays sequential even when ESB is true.
		/// </summary>
		private const double MinNodesForThreads = 20;
		/// <summary>
		/// Lower clamp for a node's heat in CNB; only the mode-1 damping of non-active nodes can
		/// take a heat below it.
		/// </summary>
		private const double MinHeat = 0.1;
		/// <summary>
		/// Jitter half-range per axis is JitterFactor*(heat+2); with heat 52 that is 0.0054.
		/// </summary>
		private const double JitterFactor = 0.0001;
		
		/// <summary>
		/// Edge kinds kept in edgeTypes for grouped graphs; they choose the force term in both
		/// spring calculations, and EdgeToAncestor edges add no force at all.
		/// </summary>
		private const sbyte EdgeDefault = 0;
		private const sbyte EdgeToParent = 1;
		private const sbyte EdgeToAncestor = 2;
		private const sbyte EdgeAcrossGroups = 3;

		/// <summary>
		/// Kinds kept in NNF.G. A fixed group moves as one body, with its content stored relative
		/// to it; a plain group only collects children for sizing.
		/// </summary>
		private const sbyte NodeDefault = 0;
		private const sbyte NodeGroup = 1;
		private const sbyte NodeFixedGroup = 3;

		/// <summary>
		/// 0, 1 or 2 as used in InitNodes: 0 moves every node, 2 only nodes reported by the OS
		/// provider, and 1 those nodes plus nodes within cfs of them by distance.
		/// </summary>
		private sbyte layoutMode;
		/// <summary>
		/// WU stops once total heat falls to stopTemperature squared times the movable count.
		/// </summary>
		private double stopTemperature;
		private double squaredEdgeLength;
		/// <summary>
		/// Sum of the heats of the movable nodes, kept current from each NNF.RB delta in ApplyTask;
		/// drives the stop test in WU.
		/// </summary>
		private double totalHeat;
		/// <summary>
		/// Sum of squared heats, kept current from NNF.BB; the z-pull divides by it, so that pull
		/// grows as the heats fall.
		/// </summary>
		private double totalSquaredHeat;
		/// <summary>
		/// Running sum of movable node positions. MNB adds each displacement, so the mean used by
		/// gravity and the z-pull never needs re-summing.
		/// </summary>
		private WNF positionSum;
		/// <summary>
		/// Upper clamp for heat, set in InitNodes to max(20*preferredEdgeLength, 10).
		/// </summary>
		private double maxHeat;
		private int stage;
		private XSB currentGraph;
		/// <summary>
		/// Indexed by node index (LD.V), with an entry for every node, whether movable or not.
		/// </summary>
		private NNF[] nodeInfos;
		private int nodeCount;
		/// <summary>
		/// The subset of nodeInfos that WU moves; Shuffle reorders it every round.
		/// </summary>
		private NNF[] movableNodes;
		/// <summary>
		/// Shared random source for shuffling, initial placement and the seeds of NodeTask; seeded
		/// with a fixed value when WNB is set.
		/// </summary>
		internal KCF MB;

		private double gravityFactor;
		/// <summary>
		/// gravityFactor/(6*preferredEdgeLength); stays zero while gravityFactor is at its default
		/// of 0, which switches gravity off.
		/// </summary>
		private double gravity;
		private QOB timer;
		private DX abortHandler;
		/// <summary>
		/// With preferred length L, attractionScale is L^-(a+1) and repulsionScale is L^(r+1). For
		/// L = 80 and both exponents 1 they are 1/6400 and 6400, so attraction and repulsion
		/// balance when nodes are L apart.
		/// </summary>
		private double attractionScale;
		private double repulsionScale;
		/// <summary>
		/// Per-edge versions of the two scales; they are built only when per-edge lengths are in
		/// use (see InitNodes).
		/// </summary>
		private double[] attractionWeights;
		private double[] repulsionWeights;
		private bool preprocess;
		private bool deterministic;
		private WSF groups;
		/// <summary>
		/// Helper edges from nodes to their enclosing groups, added in InitGrouped and taken out
		/// again at the end of the run.
		/// </summary>
		private OH groupEdges;
		/// <summary>
		/// Edges inside one fixed group, taken out during the run and put back in RestoreGroups.
		/// </summary>
		private OH hiddenEdges;
		/// <summary>
		/// Graph position of each fixed group at the start; RestoreGroups shifts the points of
		/// hidden edges by how far the group has moved.
		/// </summary>
		private VJF fixedGroupPositions;
		private sbyte[] edgeTypes;
		private double interGroupScale;
		private double groupScale;
		private NSF router;
		/// <summary>
		/// For each node index, the index of the outermost fixed group that contains the node, or
		/// -1.
		/// </summary>
		private int[] fixedGroupOf;
		private sbyte groupPolicy;
		private bool multiThreaded;
		private sbyte initialPlacement = 1;
		private double initialTemperature = 0.65;
		private double preferredEdgeLength = 80;
		private double iterationFactor = 3;
		private bool considerNodeSizes = true;
		private bool useEdgeLengths = true;
		private long maxTime = 30000;
		private sbyte attractionExponent = 1;
		private sbyte repulsionExponent = 1;
		/// <summary>
		/// Reset in InitNodes to 1 + 100000/nodeCount; WU polls time and abort only after about
		/// this many node moves.
		/// </summary>
		private int roundSize = 1000;
		private int interGroupExponent = 1;
		private int compactnessExponent = 1;
		private int groupExponent = 1;
		/// <summary>
		/// Range [0,1]; InitGrouped maps it to the strength of the pull between nodes and their
		/// group.
		/// </summary>
		private double groupCompactness = 0.2;
		public virtual int RNB
		{
			get{return repulsionExponent;
			}
			set{
				// Only 0, 1 and 2 are accepted, and the force code has unrolled paths for exactly
				// these values.
				if ((0 > value) || (value > 2))
				{
					throw new ArgumentException("Repulsion must lie within [0,2]");
				}
				repulsionExponent = (sbyte) value;
			}
		}
		public virtual int BNB
		{
			get{return attractionExponent;
			}
			set{
				if ((0 > value) || (value > 2))
				{
					throw new ArgumentException("Attraction must lie within [0,2]");
				}
				attractionExponent = (sbyte) value;
			}
		}
			public virtual NSF ZL
			{
				get{return router;}
				set{router = value;}
			}
			public virtual double ZNB
			{
				get{return groupCompactness;}
				set{
					if ((0 <= value) && (value <= 1))
					{
						groupCompactness = value;
						return;
					}
					throw new ArgumentException(value + " not in [0,1]");
				}
			}
			public virtual GSF FNB
			{
				get{return (GSF) groupPolicy;}
				set{
					// Only GSF.Z, 0 and GSF.F are stored; GroupStage switches on the stored value.
					if (value == GSF.Z || value == 0 || value == GSF.F)
					{
						groupPolicy = (sbyte) value;
						return;
					}
					throw new ArgumentException(System.Convert.ToString((sbyte) value));
				}
			}
			public virtual double GSB
			{
				get{return initialTemperature;}
				set{initialTemperature = value;}
			}
			public virtual double JNB
			{
				get{return stopTemperature;}
				set{stopTemperature = value;}
			}
			public virtual bool WNB
			{
				get{return deterministic;}
				set{deterministic = value;}
			}
			public virtual bool PNB
			{
				get{return preprocess;}
				set{preprocess = value;}
			}
		/// <summary>
		/// Key of the data provider that marks the nodes to lay out; InitNodes requires it whenever
		/// MI is not 0.
		/// </summary>
		public static readonly object OS = "SPHERE_OF_ACTION_NODES";
			public virtual double SNB
			{
				get{return gravityFactor;}
				set{gravityFactor = value;}
			}
			public virtual DSF MI
			{
				get{return (DSF) layoutMode;}
				set{
					// Any mode other than 0 also resets the initial placement to HSF.F.
					layoutMode = (sbyte) value;
					if (layoutMode != 0)
					{
						NNB = HSF.F;
					}
				}
			}
			public virtual HSF NNB
			{
				get{return (HSF) initialPlacement;}
				set{initialPlacement = (sbyte) value;}
			}
			public virtual long WI
			{
				get{return maxTime;}
				set{maxTime = value;}
			}
			public virtual double UNB
			{
				get{return iterationFactor;}
				set{iterationFactor = value;}
			}
		/// <summary>
		/// Key of a provider that marks fixed groups; InitGrouped reads it, and GroupStage may
		/// install one for the length of a run.
		/// </summary>
		public static readonly object HS = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
			public virtual int UPB
			{
				get{return TWF.R(preferredEdgeLength);}
				set{preferredEdgeLength = value;}
			}
			public virtual bool INB
			{
				get{return considerNodeSizes;}
				set{considerNodeSizes = value;}
			}
		/// <summary>
		/// Key of an optional provider of per-edge preferred lengths; PreferredEdgeLength uses its
		/// value only when it is greater than 0.
		/// </summary>
		public static readonly object KS = "OrganicLayouter.EDGE_LENGTH_DATA";
		
		public INF()
		{
			// Evaluates to 1.
			stopTemperature = System.Math.Max(0.1, 1);
			router = new CSF();
			// Wraps the core run in GroupStage, which chooses the group handling from FNB.
			this.IU(new GroupStage(this));
			KU = false;
			((RYB) QU).IA = PIB.Z;
		}

		public override bool JU(XSB graph)
		{
			// Accepts every graph, null included.
			return true;
		}
		
		public override void WU(XSB graph)
		{
			if (graph == null)
			{
				return ;
			}
			currentGraph = graph;
			// Polled together with the timer once per round.
			abortHandler = DX.BB(currentGraph);
			var grouped = WSF.BB(graph);
			PMZ hider = null;
			if (grouped)
			{
				if (!InitGrouped(graph))
				{
					return;
				}
			}
			else
			{
				hider = new PMZ(graph);
				// hider.Z runs only when PNB is set, and the matching hider.R runs both on the
				// early return and after the layout.
				if (PNB)
				{
					hider.Z();
				}
				if (!InitNodes(graph, null))
				{
					if (PNB)
					{
						hider.R();
					}
					return;
				}
			}
			// Example: with ESB true, 25 movable nodes run in parallel and 15 do not.
			var parallel = multiThreaded && movableNodes.Length >= MinNodesForThreads;
			var executor = parallel ? HCF.W.J() : HCF.R.J();
			// Scratch array for the sequential path, cleared before each node.
			var visited = new bool[graph.TB];
			// A single task reused for every node on the sequential path; parallel rounds create
			// fresh tasks instead.
			var task = new NodeTask(this, null);
			var half = movableNodes.Length / 2;
			long steps = 0;
			// Example: iterationFactor 3 and 100 movable nodes give 3*10000 + 2000 = 32000 node
			// moves before conversion; any budget below 10000 is raised to 10000.
			var maxSteps = TWF.F(iterationFactor * Square(movableNodes.Length) + 20 * movableNodes.Length);
			maxSteps = System.Math.Max(maxSteps, 10000L);
			// With stopTemperature 1 and 100 movable nodes, the run stops once total heat is 100
			// or less, which is a mean heat of 1.
			var threshold = stopTemperature * stopTemperature * movableNodes.Length;
			var remaining = roundSize;
			try
			{
				while (totalHeat > threshold && steps < maxSteps)
				{
					// Time and abort are polled once a round's budget of node moves is used up,
					// not once per node.
					if (remaining <= 0)
					{
						if (timer.F() > maxTime || abortHandler.O())
						{
							break;
						}
						remaining = roundSize;
					}
					// Gives a new random update order every round.
					Shuffle();
					if (parallel)
					{
						var start = 0;
						var end = half;
						// Two passes: indices [0, half), then [half, length). Each task carries
						// its own visited array and seed (see NodeTask.W), and the moves of a pass
						// are applied only after executor.Z has returned.
						for (var pass = 0; pass < 2; pass++)
						{
							var tasks = new VGB(end - start + 1);
							for (var i = start; i < end; i++)
							{
								tasks.L(new NodeTask(this, movableNodes[i]));
							}
							executor.Z(tasks);
							for (var i = 0; i < tasks.Count; i++)
							{
								ApplyTask(grouped, (NodeTask) tasks.JZ(i));
							}
							start = end;
							end = movableNodes.Length;
						}
					}
					else
					{
						// Each node's move is applied before the next node's force is computed, so
						// later nodes see earlier moves of the same round.
						for (var i = 0; i < movableNodes.Length; i++)
						{
							task.R(movableNodes[i]);
							// visited must start all false, because the force methods mark the
							// node and its neighbours so that the repulsion loop skips them.
							BWF.R(visited, false);
							task.R(visited, MB);
							ApplyTask(grouped, task);
						}
					}
					// Steps count node moves, not rounds.
					steps += movableNodes.Length;
					remaining -= movableNodes.Length;
				}
			}
			finally
			{
				// Releases the executor even when a force computation throws.
				executor.F();
			}
			// Positions are written back even when the run stopped on time or abort.
			ApplyPositions();
			if (grouped)
			{
				RestoreGroups();
			}
			else if (PNB)
			{
				hider.R();
			}
		}
		
		/// Applies the movement computed by the given task and, for grouped graphs, updates the sizes.
		private void ApplyTask(bool grouped, NodeTask task)
		{
			var info = task.R();
			
			// RB and BB are the changes CNB made to this node's heat and squared heat.
			totalHeat += info.RB;
			totalSquaredHeat += info.BB;
			// Moves the node by its heat along the force left in info.T.
			this.MNB(info, info.T, task.Z());
			if (grouped)
			{
				// First the enclosing group's current size follows the moved node, then the node's
				// own radius moves toward its target.
				UpdateGroupSize(info);
				UpdateNodeSize(info);
			}
		}

		/// Prepares a grouped graph for the layout.
		/// <returns>false if there is nothing to lay out, true otherwise</returns>
		private bool InitGrouped(XSB graph)
		{
			currentGraph = graph;
			if (graph == null)
			{
				return false;
			}
			groups = new WSF(graph);
			groupEdges = new VGB(500);
			var fixedGroups = graph.NB(HS);
			int[] distances = null;
			// Mode 1 needs distances from the OS nodes; they are computed here over all nodes and
			// passed on to InitNodes.
			if (layoutMode == 1)
			{
				distances = new int[graph.TB];
				var distanceMap = YCF.R(distances);
				VX.R(graph, graph.NB(OS), distanceMap);
			}
			fixedGroupOf = new int[graph.TB];
			var root = groups.M;
			if (fixedGroups != null)
			{
				fixedGroupPositions = new GWF();
			}
			for (var nodes = graph.YZ(); nodes.O; nodes.K())
			{
				var node = nodes.NB;
				// Stays -1 unless an enclosing fixed group is found.
				fixedGroupOf[node.V] = -1;
				var parent = groups.I(node);
				if (parent == root)
				{
					continue;
				}
				var insideFixedGroup = false;
				if (fixedGroups != null)
				{
					// Walks up to the first fixed-group ancestor.
					while (parent != root)
					{
						if (fixedGroups.L(parent))
						{
							insideFixedGroup = true;
							break;
						}
						parent = groups.I(parent);
					}
				}
				if (insideFixedGroup)
				{
					// Keeps walking to the root so that the outermost fixed group wins. Example: a
					// node in fixed group B, which sits inside fixed group A, gets A.
					var outermost = parent;
					parent = groups.I(parent);
					while (parent != root)
					{
						if (fixedGroups.L(parent))
						{
							outermost = parent;
						}
						parent = groups.I(parent);
					}
					fixedGroupOf[node.V] = outermost.V;
				}
				else
				{
					// A node in no fixed group gets one helper edge to each enclosing group up to
					// the root. The loop at 414 types those whose K end is the direct group of the
					// O end as EdgeToParent, and the rest as EdgeToAncestor.
					for (parent = groups.I(node); parent != root; parent = groups.I(parent))
					{
						groupEdges.L(graph.QB(node, parent));
					}
				}
			}
			if (fixedGroups != null)
			{
				hiddenEdges = new VGB(32);
				for (var edges = graph.QZ(); edges.O; )
				{
					var edge = edges.WB;
					// Advances the cursor before the edge is handed to graph.DB, so the loop does
					// not stand on an edge it has just taken out.
					edges.K();
					var sourceGroup = fixedGroupOf[edge.O.V];
					// Only edges with both ends in the same outermost fixed group are taken out;
					// both ends move rigidly with that group.
					if (sourceGroup >= 0 && fixedGroupOf[edge.K.V] == sourceGroup)
					{
						graph.DB(edge);
						hiddenEdges.L(edge);
					}
				}
			}
			// Edges left untyped by the loop below stay EdgeDefault (0).
			edgeTypes = new sbyte[graph.BZ];
			for (var i = 0; i < groupEdges.Count; i++)
			{
				var edge = (XH) groupEdges.JZ(i);
				edgeTypes[edge.V] = groups.I(edge.O) == edge.K ? EdgeToParent : EdgeToAncestor;
			}
			for (var edges = graph.QZ(); edges.O; edges.K())
			{
				var edge = edges.WB;
				if (edgeTypes[edge.V] != EdgeDefault)
				{
					continue;
				}
				// groups.D decides whether each remaining edge stays EdgeDefault or becomes
				// EdgeAcrossGroups.
				edgeTypes[edge.V] = groups.D(edge) ? EdgeDefault : EdgeAcrossGroups;
			}
			var compactness = ZNB;
			double factor;
			// Maps compactness to factor: 0 gives 0.001, below 0.1 gives 0.001 + 0.01*c, and
			// otherwise 0.011 + 10*c³, so the default 0.2 gives 0.091.
			if (compactness == 0)
			{
				compactnessExponent = 0;
				interGroupExponent = 2;
				groupExponent = 0;
				factor = 0.001;
			}
			else if (compactness < 0.1)
			{
				compactnessExponent = 1;
				interGroupExponent = 0;
				groupExponent = 0;
				factor = 0.001 + 0.01 * compactness;
			}
			else
			{
				compactnessExponent = 1;
				interGroupExponent = 0;
				groupExponent = 0;
				factor = 0.011 + compactness * compactness * compactness * 10;
			}
			// Example with L = 80 and compactness 0.2: interGroupScale = 1/80 = 0.0125 and
			// groupScale = 0.091/80 ≈ 0.00114. Compactness 0 raises the inter-group exponent to 2,
			// giving 80^-3.
			interGroupScale = System.Math.Pow(preferredEdgeLength, -(interGroupExponent + 1));
			groupScale = factor * System.Math.Pow(preferredEdgeLength, -(groupExponent + 1));
			if (!InitNodes(graph, distances))
			{
				// On failure, everything InitGrouped changed is undone: helper edges that graph.WZ
				// still reports, the hierarchy and the hidden edges.
				for (var i = 0; i < groupEdges.Count; i++)
				{
					var edge = (XH) groupEdges.JZ(i);
					if (graph.WZ(edge))
					{
						graph.LB(edge);
					}
				}
				groupEdges = null;
				fixedGroupOf = null;
				edgeTypes = null;
				if (groups != null)
				{
					groups.T();
					groups = null;
				}
				if (hiddenEdges != null)
				{
					for (var i = 0; i < hiddenEdges.Count; i++)
					{
						graph.VB((XH) hiddenEdges.JZ(i));
					}
					hiddenEdges.Clear();
				}
				return false;
			}
			var assigned = new bool[graph.RZ];
			for (var nodes = groups.L(groups.M).VZ(); nodes.O; nodes.K())
			{
				var node = nodes.NB;
				var info = nodeInfos[node.V];
				if (!groups.H(node))
				{
					info.G = NodeDefault;
				}
				else if (fixedGroups != null && fixedGroups.L(node))
				{
					// Records the group's start position. Its children get offsets relative to the
					// group's graph position and a zero z, so they move with the group.
					fixedGroupPositions.H(node, graph.RJ(node));
					info.G = NodeFixedGroup;
					var content = groups.L(node);
					info.K = content;
					// assigned keeps a child's offsets from being written twice.
					if (!assigned[node.V])
					{
						for (var cell = content.PB; cell != null; cell = cell.J())
						{
							var child = (LD) cell.P;
							var childInfo = nodeInfos[child.V];
							childInfo.D = info;
							assigned[child.V] = true;
							childInfo.S = graph.DF(child) - graph.DF(node);
							childInfo.U = graph.VF(child) - graph.VF(node);
							childInfo.I = 0;
						}
					}
				}
				else
				{
					var children = groups.Q(node);
					if (children == null || children.Count == 0)
					{
						info.G = NodeDefault;
					}
					else
					{
						info.G = NodeGroup;
						info.K = children;
					}
				}
				// Links each node to the record of its direct group, unless a fixed group has
				// already claimed it.
				if (info.D == null && groups.I(node) != groups.M)
				{
					info.D = nodeInfos[groups.I(node).V];
				}
			}
			// Fills in target radii bottom-up now that every record exists.
			ComputeGroupRadius(groups, groups.M);
			return true;
		}

		/// Computes the radii of the given group and of all nested groups.
		private double ComputeGroupRadius(WSF hierarchy, LD group)
		{
			// Nested groups other than fixed ones are sized first, and their radius goes into both
			// O (target) and M (current radius); other children contribute their M. Example: two
			// children of radius 10 with L = 80 give 600/3 = 200, then (√200 + 72)² ≈ 7420, and
			// √(7420·2)·0.5 + 80 ≈ 140.9.
			var children = hierarchy.Q(group);
			double sum = 0;
			for (var cell = children.PB; cell != null; cell = cell.J())
			{
				var child = (LD) cell.P;
				var info = nodeInfos[child.V];
				double radius;
				if (hierarchy.H(child) && !hierarchy.Q(child).K && info.G != NodeFixedGroup)
				{
					radius = ComputeGroupRadius(hierarchy, child);
					info.O = radius;
					info.M = radius;
				}
				else
				{
					radius = nodeInfos[child.V].M;
				}
				sum += radius * radius * 3;
			}
			var mean = sum / (children.Count + 1);
			mean = Square(System.Math.Sqrt(mean) + preferredEdgeLength * 0.9);
			return System.Math.Sqrt(mean * children.Count) * 0.5 + preferredEdgeLength;
		}

		/// Removes the helper edges, restores hidden edges and routes the edges of the grouped graph.
		private void RestoreGroups()
		{
			if (groupEdges != null)
			{
				for (var i = 0; i < groupEdges.Count; i++)
				{
					var edge = (XH) groupEdges.JZ(i);
					if (currentGraph.WZ(edge))
					{
						currentGraph.LB(edge);
					}
				}
			}
			if (hiddenEdges != null)
			{
				for (var i = 0; i < hiddenEdges.Count; i++)
				{
					var edge = (XH) hiddenEdges.JZ(i);
					currentGraph.VB(edge);
					var path = currentGraph.YF(edge);
					// A restored edge's points are shifted by the displacement of its fixed group,
					// found through the source node's NNF.D, so the inner routing moves with the
					// group.
					if (path.J() > 0)
					{
						var groupNode = nodeInfos[edge.O.V].D.R;
						var now = currentGraph.RJ(groupNode);
						var before = (QQ) fixedGroupPositions.L(groupNode);
						var dx = now.R - before.R;
						var dy = now.Z - before.Z;
						for (var p = 0; p < path.J(); p++)
						{
							var point = path.W(p);
							path.P(p, point.R + dx, point.Z + dy);
						}
					}
				}
			}
			// Routes all edges with GroupEdgeRouter; its M is copied from CK of YU when YU is a
			// BCB.
			var edgeRouter = new GroupEdgeRouter();
			var option = false;
			var hierarchicStage = YU as BCB;
			if (hierarchicStage != null)
			{
				option = hierarchicStage.CK;
			}
			edgeRouter.M = option;
			new XSF((ZO) null, edgeRouter).ZI(currentGraph);
			// Drops all group state so that a later run starts clean.
			groupEdges = null;
			fixedGroupOf = null;
			edgeTypes = null;
			if (groups != null)
			{
				groups.T();
				groups = null;
			}
			hiddenEdges = null;
		}

		/// Creates the node data.
		/// <returns>false if there is nothing to lay out, true otherwise</returns>
		private bool InitNodes(XSB graph, int[] distances)
		{
			if (graph == null || graph.TB < 1)
			{
				return false;
			}
			currentGraph = graph;
			stage = 1;
			timer = new QOB();
			nodeCount = graph.RZ;
			squaredEdgeLength = Square(preferredEdgeLength);
			nodeInfos = new NNF[nodeCount];
			// Example: 200 nodes give 501 node moves per round between time checks.
			roundSize = 1 + 100000 / nodeCount;
			gravity = gravityFactor / (preferredEdgeLength * 6);
			attractionScale = System.Math.Pow(preferredEdgeLength, -(attractionExponent + 1));
			repulsionScale = System.Math.Pow(preferredEdgeLength, repulsionExponent + 1);
			totalHeat = 0;
			totalSquaredHeat = 0;
			positionSum = new WNF();
			// Example: L = 80 gives maxHeat 1600.
			maxHeat = System.Math.Max(20 * preferredEdgeLength, 10);
			// WNB gives a fixed seed, so runs repeat.
			MB = WNB ? new KCF(666L) : new KCF();
			double heat;
			// Start heat is 0.65*80 = 52 by default; initial placement 2 scales it by 0.75 to 39.
			// It is always clamped to [0.1, maxHeat].
			if (initialPlacement != 2)
			{
				heat = System.Math.Max(0.1, System.Math.Min(initialTemperature * preferredEdgeLength, maxHeat));
			}
			else
			{
				heat = System.Math.Max(0.1, System.Math.Min(initialTemperature * preferredEdgeLength * 0.75, maxHeat));
			}
			var active = graph.NB(OS);
			// A non-zero mode cannot work without the provider that marks active nodes.
			if ((sbyte) MI != 0 && active == null)
			{
				throw new InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
			}
			if (distances == null && layoutMode == 1)
			{
				distances = new int[nodeCount];
				var distanceMap = YCF.R(distances);
				VX.R(graph, active, distanceMap);
			}
			var count = nodeCount;
			var activeCount = 0;
			// This pass only counts movable nodes. The placement loop below must agree with it
			// exactly, and the check after that loop enforces this.
			switch ((sbyte) MI)
			{
				case 1:
				{
					var marked = new bool[graph.TB];
					count = 0;
					for (var nodes = graph.YZ(); nodes.O; nodes.K())
					{
						var node = nodes.NB;
						if (fixedGroupOf != null && fixedGroupOf[node.V] >= 0)
						{
							continue;
						}
						if (active.L(node))
						{
							activeCount++;
							count++;
							marked[node.V] = true;
						}
						else if (distances[node.V] < cfs && distances[node.V] >= 0)
						{
							count++;
							marked[node.V] = true;
						}
					}
					// Without an active node there is nothing to lay out.
					if (activeCount < 1)
					{
						return false;
					}
					for (var edges = graph.QZ(); edges.O; edges.K())
					{
						var edge = edges.WB;
						if (marked[edge.O.V] || marked[edge.K.V])
						{
							UCB.K(graph, edge);
						}
					}
					break;
				}
				case 0:
				{
					UCB.O(graph);
					if (fixedGroupOf != null)
					{
						for (var i = 0; i < fixedGroupOf.Length; i++)
						{
							if (fixedGroupOf[i] >= 0)
							{
								// Mode 0 moves every node except the content of fixed groups.
								count--;
							}
						}
					}
					break;
				}
				case 2:
				{
					count = 0;
					for (var edges = graph.QZ(); edges.O; edges.K())
					{
						var edge = edges.WB;
						if (active.L(edge.O) || active.L(edge.K))
						{
							UCB.K(graph, edge);
						}
					}
					for (var nodes = graph.YZ(); nodes.O; nodes.K())
					{
						var node = nodes.NB;
						if (active.L(node) && (fixedGroupOf == null || fixedGroupOf[node.V] < 0))
						{
							count++;
						}
					}
					break;
				}
			}
			// Filled from the end using --count.
			movableNodes = new NNF[count];
			for (var nodes = graph.YZ(); nodes.O; nodes.K())
			{
				var node = nodes.NB;
				NNF info;
				switch (layoutMode)
				{
					case 2:
						if (!active.L(node))
						{
							// In mode 2, non-active nodes get heat 0 and are never put in
							// movableNodes.
							info = new NNF(node, 0, false, preferredEdgeLength, nodeCount, MB, graph, initialPlacement);
						}
						else
						{
							info = new NNF(node, heat, true, preferredEdgeLength, nodeCount, MB, graph, initialPlacement);
							if (fixedGroupOf != null && fixedGroupOf[node.V] >= 0)
							{
								info.P = 0;
							}
							else
							{
								movableNodes[--count] = info;
							}
						}
						break;
					case 1:
						if (active.L(node))
						{
							info = new NNF(node, heat, true, preferredEdgeLength, nodeCount, MB, graph, initialPlacement);
							if (fixedGroupOf != null && fixedGroupOf[node.V] >= 0)
							{
								info.P = 0;
							}
							else
							{
								movableNodes[--count] = info;
							}
						}
						else
						{
							// Heat shrinks with distance: distance 0 gives heat/2 and distance 3
							// gives heat/5. H keeps the distance for the damping in CNB.
							info = new NNF(node, heat / (distances[node.V] + 2), false, preferredEdgeLength, nodeCount, MB, graph, initialPlacement);
							info.H = distances[node.V];
							if ((fixedGroupOf != null && fixedGroupOf[node.V] >= 0) || distances[node.V] >= cfs || distances[node.V] < 0)
							{
								info.P = 0;
							}
							else
							{
								movableNodes[--count] = info;
							}
						}
						break;
					default:
						info = new NNF(node, heat, true, preferredEdgeLength, nodeCount, MB, graph, initialPlacement);
						if (fixedGroupOf != null && fixedGroupOf[node.V] >= 0)
						{
							// In mode 0, fixed-group content gets zero heat and zero z;
							// InitGrouped writes its relative offsets afterwards.
							info.P = 0;
							info.I = 0;
						}
						else
						{
							movableNodes[--count] = info;
						}
						break;
				}
				nodeInfos[node.V] = info;
			}
			for (var i = 0; i < movableNodes.Length; i++)
			{
				var info = movableNodes[i];
				// Initial sums for the stop test, the z-pull and gravity.
				totalHeat += info.P;
				totalSquaredHeat += Square(info.P);
				positionSum.cfw += info.S;
				positionSum.Z += info.U;
				positionSum.F += info.I;
			}
			// count must be back at 0; otherwise the counting switch and the placement loop
			// disagree.
			if (count > 0)
			{
				throw new Exception("Unexpected number of nodes allocated!");
			}
			// Per-edge weights are built when an edge-length provider exists or in mode 1;
			// otherwise NodeTask uses the fixed-exponent path.
			if (graph.NB(KS) != null || layoutMode == 1)
			{
				useEdgeLengths = true;
				attractionWeights = new double[graph.BZ];
				repulsionWeights = new double[graph.BZ];
				for (var edges = graph.QZ(); edges.O; edges.K())
				{
					var edge = edges.WB;
					var length = PreferredEdgeLength(edge);
					// Example: length 80 with exponents 1 gives the weights 1/6400 and 6400.
					attractionWeights[edge.V] = System.Math.Pow(length, -(attractionExponent + 1));
					repulsionWeights[edge.V] = System.Math.Pow(length, repulsionExponent + 1);
				}
			}
			else
			{
				useEdgeLengths = false;
			}
			// Non-zero modes first move active nodes to the barycentres of their neighbours.
			if ((sbyte) MI != 0)
			{
				PlaceAtBarycenters();
			}
			return movableNodes.Length > 0;
		}

		/// Moves nodes that are to be laid out to the barycenter of their neighbors.
		private void PlaceAtBarycenters()
		{
			var queue = new VH();
			var marks = currentGraph.TZ();
			var queued = new object();
			var placed = new object();
			var active = currentGraph.NB(OS);
			// Breadth-first search that starts from active nodes next to non-active ones. Each
			// dequeued active node takes the mean position of its neighbours that are non-active
			// or already placed; a node with no such neighbour keeps its position.
			for (var nodes = currentGraph.YZ(); nodes.O; nodes.K())
			{
				var node = nodes.NB;
				if (active.L(node))
				{
					continue;
				}
				for (var neighbors = node.HB(); neighbors.O; neighbors.K())
				{
					var neighbor = neighbors.NB;
					if (active.L(neighbor) && marks.Q(neighbor) == null)
					{
						marks.D(neighbor, queued);
						queue.I(neighbor);
					}
				}
			}
			while (!queue.K)
			{
				var node = (LD) queue.RB();
				var count = 0;
				var sumX = 0;
				var sumY = 0;
				for (var neighbors = node.HB(); neighbors.O; neighbors.K())
				{
					var neighbor = neighbors.NB;
					if (marks.Q(neighbor) == null && active.L(neighbor))
					{
						marks.D(neighbor, queued);
						queue.I(neighbor);
					}
					// A neighbor counts toward the barycenter if it is not active or has already been
					// placed. Its coordinates are read as they are at that moment, including any
					// update made earlier in this pass.
					if (!active.L(neighbor) || marks.Q(neighbor) == placed)
					{
						sumX = (int) (sumX + nodeInfos[neighbor.V].S);
						sumY = (int) (sumY + nodeInfos[neighbor.V].U);
						count++;
					}
				}
				if (count > 0)
				{
					nodeInfos[node.V].S = sumX / count;
					nodeInfos[node.V].U = sumY / count;
				}
				marks.D(node, placed);
			}
			// Releases the node map taken at the start.
			currentGraph.BF(marks);
		}

		/// Shuffles the elements in the NNF array.
		private void Shuffle()
		{
			// Each slot from the end is swapped with index MB.F(i + 1); the loop stops before slot
			// 0.
			for (var i = movableNodes.Length - 1; (i > 0); i--)
			{
				var j = MB.F(i + 1);
				var swap = movableNodes[j];
				movableNodes[j] = movableNodes[i];
				movableNodes[i] = swap;
			}
		}
		
		/// Calculates the spring forces of the edges at the given node using the preferred edge lengths.
		internal void Z(NNF info, WNF force, bool[] visited)
		{
			// Marking the node and every neighbour keeps AddRepulsion from counting them again;
			// their repulsion comes from the per-edge Repulsion term below.
			visited[info.R.V] = true;
			var sum = new WNF();
			// Cubic in current size over target radius: V/O = 1.5 makes the pull 3.375 times
			// groupScale.
			var groupFactor = info.K != null && info.O > 0 ? System.Math.Pow(info.V / info.O, 3) * groupScale : 0;
			var untyped = edgeTypes == null;
			if (info.G == NodeFixedGroup)
			{
				AddFixedGroupAttraction(info, visited, sum);
			}
			// The first loop takes the other node from edge.O, and the second from edge.K.
			for (var edge = info.R.YB; edge != null; edge = edge.FB)
			{
				var otherIndex = edge.O.V;
				var other = nodeInfos[otherIndex];
				visited[otherIndex] = true;
				double dx, dy, dz;
				Offset(info, other, out dx, out dy, out dz);
				var distance = System.Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz));
				// Coincident nodes give no direction, so they are skipped.
				if (distance == 0)
				{
					continue;
				}
				// The gap is clamped to 1e-06, so overlapping nodes still get a finite but very
				// large repulsion.
				var gap = considerNodeSizes ? System.Math.Max(1e-06, distance - (info.M + other.M)) : distance;
				var type = untyped ? EdgeDefault : edgeTypes[edge.V];
				double factor;
				switch (type)
				{
					case EdgeDefault:
						// With exponents 1 and length 80: gap 80 gives 1 - 1 = 0, gap 40 gives
						// 0.25 - 4 = -3.75 (push apart), and gap 160 gives 4 - 0.25 = 3.75 (pull
						// together).
						factor = Attraction(gap, edge.V) - Repulsion(gap, edge.V);
						break;
					case EdgeToParent:
						// At this end the group pull uses this node's own size ratio; the second
						// loop uses the other end's ratio.
						factor = groupFactor * System.Math.Pow(distance, groupExponent + 1);
						break;
					case EdgeToAncestor:
						continue;
					case EdgeAcrossGroups:
						factor = interGroupScale * System.Math.Pow(distance, interGroupExponent + 1) - Repulsion(gap, edge.V);
						break;
					default:
						factor = 0;
						break;
				}
				// Dividing by distance makes (dx,dy,dz) a unit direction, so factor is the
				// magnitude of the force.
				factor /= distance;
				sum.cfw += dx * factor;
				sum.Z += dy * factor;
				sum.F += dz * factor;
			}
			for (var edge = info.R.MB; edge != null; edge = edge.ZB)
			{
				var otherIndex = edge.K.V;
				var other = nodeInfos[otherIndex];
				visited[otherIndex] = true;
				double dx, dy, dz;
				Offset(info, other, out dx, out dy, out dz);
				var distance = System.Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz));
				if (distance == 0)
				{
					continue;
				}
				var gap = considerNodeSizes ? System.Math.Max(1e-06, distance - (info.M + other.M)) : distance;
				var type = untyped ? EdgeDefault : edgeTypes[edge.V];
				double factor;
				switch (type)
				{
					case EdgeDefault:
						factor = Attraction(gap, edge.V) - Repulsion(gap, edge.V);
						break;
					case EdgeToParent:
						factor = System.Math.Pow(other.V / other.O, 3) * groupScale * System.Math.Pow(distance, groupExponent + 1);
						break;
					case EdgeToAncestor:
						continue;
					case EdgeAcrossGroups:
						factor = interGroupScale * System.Math.Pow(distance, interGroupExponent + 1) - Repulsion(gap, edge.V);
						break;
					default:
						factor = 0;
						break;
				}
				factor /= distance;
				sum.cfw += dx * factor;
				sum.Z += dy * factor;
				sum.F += dz * factor;
			}
			force.cfw += sum.cfw;
			force.Z += sum.Z;
			force.F += sum.F;
		}

		/// Calculates the vector from the given node to the other node, taking fixed groups into account.
		private static void Offset(NNF from, NNF to, out double dx, out double dy, out double dz)
		{
			var parent = to.D;
			// Content of a fixed group holds offsets relative to the group, so its absolute
			// position is the group position plus the offset.
			if (parent != null && parent.G == NodeFixedGroup)
			{
				dx = parent.S + to.S - from.S;
				dy = parent.U + to.U - from.U;
				dz = parent.I + to.I - from.I;
			}
			else
			{
				dx = to.S - from.S;
				dy = to.U - from.U;
				dz = to.I - from.I;
			}
		}

		/// The attracting part of the spring force of the given edge.
		private double Attraction(double distance, int edgeIndex)
		{
			switch (attractionExponent)
			{
				// The default branch is the general form of the three unrolled cases.
				case 0:
					return distance * attractionWeights[edgeIndex];
				case 1:
					return distance * distance * attractionWeights[edgeIndex];
				case 2:
					return distance * distance * distance * attractionWeights[edgeIndex];
				default:
					return System.Math.Pow(distance, attractionExponent + 1) * attractionWeights[edgeIndex];
			}
		}

		/// The repelling part of the spring force of the given edge.
		private double Repulsion(double distance, int edgeIndex)
		{
			switch (repulsionExponent)
			{
				case 0:
					return repulsionWeights[edgeIndex] / distance;
				case 1:
					return repulsionWeights[edgeIndex] / (distance * distance);
				case 2:
					return repulsionWeights[edgeIndex] / (distance * distance * distance);
				default:
					return repulsionWeights[edgeIndex] / System.Math.Pow(distance, repulsionExponent + 1);
			}
		}

		/// Adds the forces of the edges inside the given fixed group.
		private void AddFixedGroupAttraction(NNF group, bool[] visited, WNF sum)
		{
			// Walks the edges that groups.V and groups.O report for the fixed group, marks their
			// far ends as visited, and pulls each one with the inter-group law.
			for (var cell = groups.V(group.R).PB; cell != null; cell = cell.J())
			{
				var edge = (XH) cell.P;
				var source = nodeInfos[edge.O.V];
				var targetIndex = edge.K.V;
				var target = nodeInfos[targetIndex];
				visited[targetIndex] = true;
				AddInnerEdgeForce(group, source, target, sum);
			}
			for (var cell = groups.O(group.R).PB; cell != null; cell = cell.J())
			{
				var edge = (XH) cell.P;
				var target = nodeInfos[edge.K.V];
				var sourceIndex = edge.O.V;
				var source = nodeInfos[sourceIndex];
				visited[sourceIndex] = true;
				AddInnerEdgeForce(group, target, source, sum);
			}
		}

		private void AddInnerEdgeForce(NNF group, NNF far, NNF inner, WNF sum)
		{
			double dx, dy, dz;
			// The inner node's absolute position is group plus offset; the far node is resolved
			// the same way when it sits in a fixed group.
			if (far.D != null && far.D.G == NodeFixedGroup)
			{
				dx = far.D.S + far.S - (group.S + inner.S);
				dy = far.D.U + far.U - (group.U + inner.U);
				dz = far.D.I + far.I - (group.I + inner.I);
			}
			else
			{
				dx = far.S - (group.S + inner.S);
				dy = far.U - (group.U + inner.U);
				dz = far.I - (group.I + inner.I);
			}
			var squared = (dx * dx) + (dy * dy) + (dz * dz);
			double factor;
			if (!considerNodeSizes)
			{
				factor = interGroupScale * System.Math.Pow(squared, interGroupExponent * 0.5);
			}
			else
			{
				var distance = System.Math.Sqrt(squared);
				var gap = distance - (far.M + inner.M);
				// Overlapping nodes add no force.
				if (gap <= 0)
				{
					return;
				}
				// Example: interGroupScale 0.0125, exponent 0, gap 40, distance 100 give factor
				// 0.005, which is a magnitude of 0.5.
				factor = interGroupScale * System.Math.Pow(gap, interGroupExponent + 1) / distance;
			}
			sum.cfw += dx * factor;
			sum.Z += dy * factor;
			sum.F += dz * factor;
		}

		/// Calculates the repulsive forces on the given node and, for fixed groups, on its content.
		internal void R(NNF info, WNF force, bool[] visited)
		{
			var position = new WNF();
			// For a fixed group, each child is repelled at its absolute position and the result is
			// added to the group's force. The child is marked visited, and the group's own
			// position is repelled last.
			if (info != null && info.G == NodeFixedGroup)
			{
				for (var cell = info.K.PB; cell != null; cell = cell.J())
				{
					var index = ((LD) cell.P).V;
					var child = nodeInfos[index];
					position.cfw = child.S+info.S;
					position.Z = child.U+info.U;
					position.F = child.I+info.I;
					visited[index] = true;
					AddRepulsion(child, position, force, visited);
				}
			}
			position.cfw = info.S;
			position.Z = info.U;
			position.F = info.I;
			AddRepulsion(info, position, force, visited);
		}
		
		private void AddRepulsion(NNF info, WNF position, WNF force, bool[] visited)
		{
			double x = 0, y = 0, z = 0;
			// Covers every node index except visited ones.
			for (var i = nodeCount - 1; i >= 0; i--)
			{
				if (visited[i])
				{
					continue;
				}
				var other = nodeInfos[i];
				var parent = other.D;
				double dx, dy, dz;
				if (parent != null && parent.G == NodeFixedGroup)
				{
					// Content of this fixed group, or of the fixed group this node belongs to,
					// does not repel it.
					if (parent == info || parent == info.D)
					{
						continue;
					}
					dx = position.cfw-(parent.S+other.S);
					dy = position.Z-(parent.U+other.U);
					dz = position.F-(parent.I+other.I);
				}
				else
				{
					dx = position.cfw-other.S;
					dy = position.Z-other.U;
					dz = position.F-other.I;
				}
				var squared = (dx * dx) + (dy * dy) + (dz * dz);
				if (squared == 0)
				{
					continue;
				}
				var distance = System.Math.Sqrt(squared);
				var gap = considerNodeSizes ? System.Math.Max(1e-06, distance - (info.M + other.M)) : distance;
				double factor;
				switch (repulsionExponent)
				{
					case 0:
						// Example: exponent 1, L = 80, gap 40 gives 6400/(1600·d); multiplied by
						// dx, that is a magnitude of 4.
						factor = repulsionScale / (gap * distance);
						break;
					case 1:
						factor = repulsionScale / (gap * gap * distance);
						break;
					case 2:
						factor = repulsionScale / (gap * gap * gap * distance);
						break;
					default:
						factor = repulsionScale / (System.Math.Pow(gap, repulsionExponent + 1) * distance);
						break;
				}
				x += dx*factor;
				y += dy*factor;
				z += dz*factor;
			}
			force.cfw += x;
			force.Z += y;
			force.F += z;
		}

		/// Calculates the spring forces of the edges at the given node using the given exponent.
		internal void R(int exponent, NNF info, WNF force, bool[] visited)
		{
			var sum = new WNF();
			// Fixed-exponent version used when no per-edge lengths exist. Ordinary neighbours are
			// not marked visited here, so they also feel the global repulsion.
			visited[info.R.V] = true;
			// Unlike the per-edge version, only NodeGroup nodes get a group factor here.
			var groupFactor = info.G == NodeGroup ? System.Math.Pow(info.V / info.O, 3) * groupScale : 0;
			var typed = edgeTypes != null;
			if (info.G == NodeFixedGroup)
			{
				AddFixedGroupAttraction(info, visited, sum);
			}
			for (var edge = info.R.YB; edge != null; edge = edge.FB)
			{
				var otherIndex = edge.O.V;
				var other = nodeInfos[otherIndex];
				double dx, dy, dz;
				Offset(info, other, out dx, out dy, out dz);
				var squared = (dx * dx) + (dy * dy) + (dz * dz);
				var type = typed ? edgeTypes[edge.V] : EdgeDefault;
				double factor;
				switch (type)
				{
					case EdgeDefault:
						// Skips the edge when the nodes overlap (gap <= 0).
						if (!SimpleAttraction(exponent, squared, other.M + info.M, out factor))
						{
							continue;
						}
						break;
					case EdgeToParent:
						visited[otherIndex] = true;
						// squared^(groupExponent/2) is distance^groupExponent; multiplied by dx,
						// the magnitude becomes distance^(groupExponent+1).
						factor = groupFactor * System.Math.Pow(squared, groupExponent * 0.5);
						break;
					case EdgeToAncestor:
						visited[otherIndex] = true;
						continue;
					case EdgeAcrossGroups:
						if (!InterGroupAttraction(squared, other.M + info.M, out factor))
						{
							continue;
						}
						break;
					default:
						continue;
				}
				sum.cfw += dx * factor;
				sum.Z += dy * factor;
				sum.F += dz * factor;
			}
			for (var edge = info.R.MB; edge != null; edge = edge.ZB)
			{
				var otherIndex = edge.K.V;
				var other = nodeInfos[otherIndex];
				double dx, dy, dz;
				Offset(info, other, out dx, out dy, out dz);
				var squared = (dx * dx) + (dy * dy) + (dz * dz);
				var type = typed ? edgeTypes[edge.V] : EdgeDefault;
				double factor;
				switch (type)
				{
					case EdgeDefault:
						if (!SimpleAttraction(exponent, squared, other.M + info.M, out factor))
						{
							continue;
						}
						break;
					case EdgeToParent:
						visited[otherIndex] = true;
						factor = System.Math.Pow(other.V / other.O, 3) * groupScale * System.Math.Pow(squared, groupExponent * 0.5);
						break;
					case EdgeToAncestor:
						visited[otherIndex] = true;
						continue;
					case EdgeAcrossGroups:
						if (!InterGroupAttraction(squared, other.M + info.M, out factor))
						{
							continue;
						}
						break;
					default:
						continue;
				}
				sum.cfw += dx * factor;
				sum.Z += dy * factor;
				sum.F += dz * factor;
			}
			force.cfw += sum.cfw;
			force.Z += sum.Z;
			force.F += sum.F;
		}

		/// Spring factor of an ordinary edge; false if the nodes overlap.
		private bool SimpleAttraction(int exponent, double squared, double radii, out double factor)
		{
			// The factor multiplies the raw offset, so it already includes 1/distance. For
			// exponent 1 without node sizes it is d/L², which makes the magnitude d²/L².
			if (!considerNodeSizes)
			{
				switch (exponent)
				{
					case 0:
						factor = attractionScale;
						break;
					case 1:
						factor = attractionScale * System.Math.Sqrt(squared);
						break;
					case 2:
						factor = attractionScale * squared;
						break;
					default:
						factor = attractionScale * System.Math.Pow(squared, exponent * 0.5);
						break;
				}
				return true;
			}
			var distance = System.Math.Sqrt(squared);
			var gap = distance - radii;
			if (gap <= 0)
			{
				factor = 0;
				return false;
			}
			// The magnitude is gap^(e+1)·attractionScale. Example: L = 80, gap 40, exponent 1 give
			// 1600/6400 = 0.25.
			switch (exponent)
			{
				case 0:
					factor = gap * attractionScale / distance;
					break;
				case 1:
					factor = gap * gap * attractionScale / distance;
					break;
				case 2:
					factor = gap * gap * gap * attractionScale / distance;
					break;
				default:
					factor = attractionScale * System.Math.Pow(gap, exponent + 1) / distance;
					break;
			}
			return true;
		}

		/// Spring factor of an edge that crosses group borders; false if the nodes overlap.
		private bool InterGroupAttraction(double squared, double radii, out double factor)
		{
			if (!considerNodeSizes)
			{
				factor = interGroupScale * System.Math.Pow(squared, interGroupExponent * 0.5);
				return true;
			}
			var distance = System.Math.Sqrt(squared);
			var gap = distance - radii;
			// The negated test also rejects a NaN gap.
			if (!(gap > 0))
			{
				factor = 0;
				return false;
			}
			factor = interGroupScale * System.Math.Pow(gap, interGroupExponent + 1) / distance;
			return true;
		}
		
		/// Calculates the repulsive forces on the given node and, for fixed groups, on its content,
		/// using the given exponent.
		internal void Z(int exponent, NNF info, WNF force, bool[] visited)
		{
			var position = new WNF();
			// Same handling of fixed-group content as the per-edge version, using the given
			// exponent.
			if (info != null && info.G == NodeFixedGroup)
			{
				for (var cell = info.K.PB; cell != null; cell = cell.J())
				{
					var index = ((LD) cell.P).V;
					var child = nodeInfos[index];
					position.cfw = child.S+info.S;
					position.Z = child.U+info.U;
					position.F = child.I+info.I;
					visited[index] = true;
					AddRepulsion(exponent, child, position, force, visited);
				}
			}
			position.cfw = info.S;
			position.Z = info.U;
			position.F = info.I;
			AddRepulsion(exponent, info, position, force, visited);
		}
		
		private void AddRepulsion(int exponent, NNF info, WNF position, WNF force, bool[] visited)
		{
			double x = 0, y = 0, z = 0;
			var typed = edgeTypes != null;
			for (var i = nodeCount - 1; i >= 0; i--)
			{
				// Visited nodes are skipped only when edgeTypes exists; otherwise every node
				// repels, and the node itself drops out through squared == 0.
				if (typed && visited[i])
				{
					continue;
				}
				var other = nodeInfos[i];
				var parent = other.D;
				double dx, dy, dz;
				if (parent != null && parent.G == NodeFixedGroup)
				{
					if (parent == info || parent == info.D)
					{
						continue;
					}
					dx = position.cfw-(parent.S+other.S);
					dy = position.Z-(parent.U+other.U);
					dz = position.F-(parent.I+other.I);
				}
				else
				{
					dx = position.cfw-other.S;
					dy = position.Z-other.U;
					dz = position.F-other.I;
				}
				var squared = (dx * dx) + (dy * dy) + (dz * dz);
				if (squared == 0)
				{
					continue;
				}
				double factor;
				if (!considerNodeSizes)
				{
					switch (exponent)
					{
						case 0:
							// Without node sizes the factor is scale/d^(e+2), so the magnitude is
							// scale/d^(e+1); e = 1, L = 80 and d = 80 give 1.
							factor = repulsionScale / squared;
							break;
						case 1:
							factor = repulsionScale / (squared * System.Math.Sqrt(squared));
							break;
						case 2:
							factor = repulsionScale / (squared * squared);
							break;
						default:
							factor = repulsionScale / System.Math.Pow(squared, (exponent + 2) * 0.5);
							break;
					}
				}
				else
				{
					var distance = System.Math.Sqrt(squared);
					var gap = distance - (info.M + other.M);
					if (gap <= 0)
					{
						// When the nodes overlap, the gap is replaced by 1e-08, which gives a very
						// large push.
						factor = repulsionScale / (1e-08 * distance);
					}
					else
					{
						switch (exponent)
						{
							case 0:
								factor = repulsionScale / (gap * distance);
								break;
							case 1:
								factor = repulsionScale / (gap * gap * distance);
								break;
							case 2:
								factor = repulsionScale / (gap * gap * gap * distance);
								break;
							default:
								factor = repulsionScale / (System.Math.Pow(gap, exponent + 1) * distance);
								break;
						}
					}
				}
				x += dx*factor;
				y += dy*factor;
				z += dz*factor;
			}
			force.cfw += x;
			force.Z += y;
			force.F += z;
		}
		
		/// Pulls the node towards the mean z-coordinate.
		internal void R(NNF info, WNF force)
		{
			// Example: mean z 0, node z 10, 100 movable nodes and totalSquaredHeat 2500 give
			// force.F += -10·100/2500 = -0.4.
			double offset = positionSum.F/movableNodes.Length-info.I;
			force.F += offset*movableNodes.Length/totalSquaredHeat;
		}

		/// Pulls the node towards the barycenter of all movable nodes.
		internal void Z(NNF info, WNF force)
		{
			if (gravity != 0)
			{
				// Pulls toward the mean position of the movable nodes, scaled linearly by the
				// offset.
				var dx = positionSum.cfw/movableNodes.Length-info.S;
				var dy = positionSum.Z/movableNodes.Length-info.U;
				var dz = positionSum.F/movableNodes.Length-info.I;
				force.cfw += dx*gravity;
				force.Z += dy*gravity;
				force.F += dz*gravity;
			}
		}
		
		/// Sets a small random start force.
		internal void R(NNF info, WNF force, KCF random)
		{
			// Assigns rather than adds, so it must run first on a freshly zeroed force, as
			// NodeTask does. Coincident nodes are skipped by every other term, so this is what
			// separates them.
			double range = JitterFactor*(info.P+2);
			if (range > 0)
			{
				force.cfw = random.J(-range, range);
				force.Z = random.J(-range, range);
				force.F = random.J(-range, range);
			}
		}

		/// Updates the node size for *this* node.
		private void UpdateNodeSize(NNF info)
		{
			// O is 0 unless ComputeGroupRadius gave the node a target, so only such nodes adapt.
			if (info.O == 0)
			{
				return;
			}
			var target = System.Math.Min(info.V, info.O);
			if (!(target > 0))
			{
				return;
			}
			var growth = 10;
			var shrink = 4;
			// Grows a tenth of the way and shrinks a quarter, with a dead band of ±10. Example: M
			// 20, target 100 gives (9·20 + 100)/10 = 28.
			if (info.M < target-10)
			{
				info.M = ((growth-1)*info.M+target)/growth;
				return;
			}
			if (info.M > target+10)
			{
				info.M = ((shrink-1)*info.M+target)/shrink;
			}
		}

		/// Updates the virtual size of the group that contains *this* node.
		private void UpdateGroupSize(NNF info)
		{
			var group = info.D;
			if (group == null || group.G != NodeGroup)
			{
				return;
			}
			// Size is the farthest child extent (distance plus child radius), and at least L + 1.
			double size = preferredEdgeLength+1;
			for (var cell = group.K.PB;
				cell != null;
				cell = cell.J())
			{
				var child = nodeInfos[((LD) cell.P).V];
				var dx = group.S-child.S;
				var dy = group.U-child.U;
				var dz = group.I-child.I;
				var extent = System.Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz))+child.M;
				if (extent > size)
				{
					size = extent;
				}
			}
			group.V = size;
		}

		/// Adapts the heat of the node to the angle between the current and the last movement.
		/// <param name="info">the node whose heat is updated</param>
		/// <param name="force">the force vector</param>
		/// <param name="length">the length of the force vector</param>
		internal virtual void CNB(NNF info, WNF force, double length)
		{
			// RB and BB end up as the new heat and squared heat minus the old ones, or 0 when
			// nothing changes.
			info.RB = info.BB = 0;
			if (length == 0 || info.W == 0)
			{
				return;
			}
			// Cosine between this force and the last applied one, which MNB stored in Z, F and J
			// with length W; the first call gives 0 because that vector starts at zero.
			var cosine = (force.cfw*info.Z+force.Z*info.F+force.F*info.J)/(length*info.W);
			info.BB = -info.P*info.P;
			info.RB = -info.P;
			// Q is the previous cosine. The same sign as last time adds 0.45·cos, otherwise
			// 0.15·cos. Example: heat 52, cos 0.5, Q 0.2 gives 52.225; cos -0.5 with Q 0.2 gives
			// 51.925.
			if (info.Q*cosine > 0)
			{
				info.P += cosine*0.45;
			}
			else
			{
				info.P += cosine*0.15;
			}
			if (info.P > maxHeat)
			{
				info.P = maxHeat;
			}
			else if (info.P < MinHeat)
			{
				info.P = MinHeat;
			}
			// Non-active nodes in mode 1 cool faster the farther away they are: H = 2 multiplies
			// the heat by 0.802 on every update.
			if (layoutMode == 1 && !info.L)
			{
				info.P *= 1-0.066*(info.H+1);
			}
			info.RB += info.P;
			info.BB += info.P*info.P;
			info.Q = cosine;
		}

		/// Updates the position for the given node, i.e, adds the given movement
		/// vector to the node's coordinates.
		/// <param name="info">the node that is moved</param>
		/// <param name="force">the movement vector</param>
		/// <param name="length">the length of the movement vector</param>
		internal virtual void MNB(NNF info, WNF force, double length)
		{
			if (length > 0)
			{
				// The step length equals the heat. Example: heat 52 and force (3,4,0) of length 5
				// move the node by (31.2, 41.6, 0).
				var scale = info.P/length;
				var dx = force.cfw*scale;
				info.S += dx;
				positionSum.cfw += dx;
				var dy = force.Z*scale;
				info.U += dy;
				positionSum.Z += dy;
				var dz = force.F*scale;
				info.I += dz;
				positionSum.F += dz;
				// Stored for the cosine in the next CNB call.
				info.W = length;
				info.Z = force.cfw;
				info.F = force.Z;
				info.J = force.F;
			}
		}
		
		public virtual void BQ()
		{
			// Drops references to the graph and the per-run arrays; other fields keep their last
			// values.
			currentGraph = null;
			nodeInfos = null;
			movableNodes = null;
			repulsionWeights = null;
			attractionWeights = null;
		}
		
		/// Writes the computed positions back to the graph, placing the content of fixed groups relative to them.
		private void ApplyPositions()
		{
			if (groups != null)
			{
				// Turns the offsets of fixed-group content back into absolute positions before
				// writing.
				for (var cell = groups.L(groups.M).PB; cell != null; cell = cell.J())
				{
					var info = nodeInfos[((LD) cell.P).V];
					var parent = info.D;
					if (parent != null && parent.G == NodeFixedGroup)
					{
						info.S += parent.S;
						info.U += parent.U;
						info.I += parent.I;
					}
				}
			}
			for (var i = nodeInfos.Length-1; i >= 0; i--)
			{
				var info = nodeInfos[i];
				currentGraph.WJ(info.R, info.S, info.U);
			}
		}

		/// Quickly returns the square of the given argument.
		private static int Square(int value)
		{
			return value*value;
		}

		/// Quickly returns the square of the given argument.
		private static double Square(double value)
		{
			return value*value;
		}
		
		/// Computes a preferred edge distance for *this* edge
		private double PreferredEdgeLength(XH edge)
		{
			// The provider value is used only when greater than 0. In mode 1, an edge between two
			// non-active nodes instead keeps 95% of its current length, taken from graph.DF and
			// graph.VF, plus 1; with node sizes on, both radii are subtracted and the result is at
			// least 1. Example: ends 200 apart with radii 10 and 10 give 191 - 20 = 171.
			double length = preferredEdgeLength;
			var lengths = currentGraph.NB(KS);
			if (lengths != null && lengths.G(edge) > 0)
			{
				length = lengths.G(edge);
			}
			if (layoutMode == 1)
			{
				var active = currentGraph.NB(OS);
				if (!active.L(edge.O) && !active.L(edge.K))
				{
					var dx = currentGraph.DF(edge.O)-currentGraph.DF(edge.K);
					var dy = currentGraph.VF(edge.O)-currentGraph.VF(edge.K);
					length = System.Math.Sqrt((dx * dx) + (dy * dy))*0.95+1;
					if (considerNodeSizes)
					{
						length -= nodeInfos[edge.O.V].M + nodeInfos[edge.K.V].M;
						length = System.Math.Max(1, length);
					}
				}
			}
			return length;
		}
		
		/// Short internal data structure with a constant semantic.
		internal sealed class WNF
		{
			/// <summary>
			/// Components of a three-dimensional vector, used for forces, positions and sums.
			/// </summary>
			public double cfw;
			public double Z;
			public double F;
			
			[System.Runtime.CompilerServices.SpecialName]
			public double R()
			{
				// Euclidean length.
				return System.Math.Sqrt((cfw*cfw)+(Z*Z)+(F*F));
			}
		}
		
		private sealed class GroupStage:KL
		{
			/// <summary>
			/// Kept to read the group policy and router at run time.
			/// </summary>
			private readonly INF layouter;
			internal GroupStage(INF layouter)
			{
				this.layouter = layouter;
			}
			
			public override bool JI(XSB graph)
			{
				// Delegates the check to the core layouter NC when there is one.
				if (graph != null && NC != null)
				{
					return NC.JI(graph);
				}
				return true;
			}
			
			public override void ZI(XSB graph)
			{
				// Without a core layouter NC, the stage does nothing.
				if (NC == null)
				{
					return;
				}
				// When WSF.BB is false, the core runs directly.
				if (!WSF.BB(graph))
				{
					NC.ZI(graph);
					return;
				}
				switch ((sbyte) layouter.FNB)
				{
					case 2 :
					{
						// Policy 2: the core runs inside an SSF whose ZL wraps the layouter's
						// router.
						var staged = new SSF(NC);
						staged.ZL = new AUF.YUF(layouter.ZL);
						staged.ZI(graph);
						return ;
					}
					case 1 :
					{
						HG fixedMap = null;
						// Policy 1: when no fixed-group provider exists, a temporary one is built
						// that marks each child of the root with hierarchy.H. It is removed and
						// released after the core has run.
						if (graph.NB(INF.HS) == null)
						{
							fixedMap = graph.TZ();
							graph.WF(INF.HS, fixedMap);
							var hierarchy = new WSF(graph);
							for (var cell = hierarchy.Q(hierarchy.M).PB; cell != null; cell = cell.J())
							{
								var node = (LD) cell.P;
								fixedMap.V(node, hierarchy.H(node));
							}
							hierarchy.T();
						}
						
						NC.ZI(graph);
						
						if (fixedMap != null)
						{
							graph.PF(INF.HS);
							graph.BF(fixedMap);
						}
						return ;
					}
					default :
						NC.ZI(graph);
						return;
				}
			}
		}
		
		private sealed class GroupEdgeRouter:CSF
		{
			public GroupEdgeRouter()
			{
			}
			
			public override KQ I(XSB graph, LD node, XD children)
			{
				// When children.K is true, the result is the box of graph.XF(node) itself.
				if (!children.K)
				{
					return base.I(graph, node, children);
				}
				var box = graph.XF(node);
				return new KQ.OQ(box.W, box.P, box.S, box.U);
			}
		}
		
		/// Data structure that holds layout-relevant information for each node.
		internal class NNF
		{
			/// <summary>
			/// The node this record belongs to.
			/// </summary>
			public readonly LD R;
			/// <summary>
			/// Z, F and J hold the last applied force vector; W is its length and starts at 0.0001.
			/// </summary>
			public double Z;
			public double F;
			public double J;
			public double W;
			/// <summary>
			/// Heat, which is the step length of the next move.
			/// </summary>
			public double P;
			public double S;
			public double U;
			public double I;
			/// <summary>
			/// Radius used to turn distances into gaps; groups adapt it in UpdateNodeSize.
			/// </summary>
			public double M;
			/// <summary>
			/// Previous cosine for CNB, starting at 1.
			/// </summary>
			public double Q;
			public readonly bool L;
			/// <summary>
			/// Distance used for mode-1 damping.
			/// </summary>
			public int H;
			public sbyte G;
			/// <summary>
			/// Record of the enclosing group, if any.
			/// </summary>
			public NNF D;
			/// <summary>
			/// Current group size, starting at the preferred edge length.
			/// </summary>
			public double V;
			/// <summary>
			/// Target radius from ComputeGroupRadius, or 0.
			/// </summary>
			public double O;
			public VH K;
			/// <summary>
			/// Force buffer reused by each task for this node.
			/// </summary>
			public WNF T = new WNF();
			/// <summary>
			/// RB and BB hold the heat deltas reported to ApplyTask.
			/// </summary>
			public double RB;
			public double BB;

			internal NNF(LD node, double heat, bool active, double edgeLength, int nodeCount, KCF random, XSB graph, sbyte placement)
			{
				R = node;
				W = 0.0001;
				L = active;
				P = heat;
				Q = 1;
				// A quarter of graph.BJ plus graph.ZJ for the node.
				M = (graph.BJ(node)+graph.ZJ(node))/4;
				V = edgeLength;
				// Placement 1 puts every node at the origin. Placement 0 spreads nodes randomly in
				// ±0.45·L·√n; for 100 nodes and L = 80 that is ±360.
				switch (placement)
				{
					case 1:
						S = U = I = 0;
						return ;
					
					case 0:
					{
						var range = 0.45*edgeLength*System.Math.Sqrt(nodeCount);
						S = random.J(-range, range);
						U = random.J(-range, range);
						I = random.J(-range, range);
						return ;
					}
					
					default:
						// Other placements start from graph.OF; only active nodes get a random z
						// in ±0.3·L, so non-active nodes stay at z 0.
						S = graph.OF(node).J;
						U = graph.OF(node).W;
						if (!L)
						{
							I = 0;
							return ;
						}
						I = random.J(-edgeLength*0.3, edgeLength*0.3);
						return ;
				}
			}
		}
		
		private class NodeTask:XNZ
		{
			private NNF node;
			private double forceLength;
			private int seed;
			private readonly INF layouter;
			
			public NodeTask(INF layouter, NNF node)
			{
				this.layouter = layouter;
				this.node = node;
				// The seed is drawn from MB when the task is created; W later builds a private KCF
				// from it.
				seed = layouter.MB.F();
			}
			
			public virtual void R(NNF node)
			{
				this.node = node;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual NNF R()
			{
				return node;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual double Z()
			{
				return forceLength;
			}
			
			public virtual void W()
			{
				// Each task gets its own visited array, so parallel tasks share no scratch state.
				var visited = new bool[layouter.currentGraph.TB];
				R(visited, new KCF((long) seed));
			}

			/// Calculates the force on the node at its current position.
			public virtual void R(bool[] visited, KCF random)
			{
				// The force buffer is zeroed first, because the jitter below assigns rather than
				// adds.
				node.T.cfw = node.T.Z = node.T.F = 0;
				var force = node.T;
				// In mode 1, non-active nodes get no jitter, gravity or z-pull, only edge forces
				// and repulsion.
				if (layouter.layoutMode != 1 || node.L)
				{
					layouter.R(node, force, random);
					layouter.Z(node, force);
					layouter.R(node, force);
				}
				// Per-edge lengths use the weighted pair; otherwise the fixed-exponent pair runs.
				if (layouter.useEdgeLengths)
				{
					layouter.Z(node, force, visited);
					layouter.R(node, force, visited);
				}
				else
				{
					layouter.R(layouter.attractionExponent, node, force, visited);
					layouter.Z(layouter.repulsionExponent, node, force, visited);
				}
				forceLength = force.R();
				// CNB runs here, before MNB in ApplyTask, so the cosine compares this force with
				// the previous move.
				layouter.CNB(node, force, forceLength);
			}
		}
	}

}
