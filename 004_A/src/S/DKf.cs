/*
 * Lays out graph nodes by simulated forces. NodeSequenceOptimizer keeps a node order between calls
 * to hm, runs every improver in P on each node it visits and then reorders by swaps. In
 * OrganicForceLayouter, eh repeatedly picks a NodeInfo from shuffledInfos and builds one shared
 * Force from jitter, gravity, a plane pull, attraction (H or Q) and repulsion. It then updates
 * that node's heat and moves it. The shared totals positionSum, totalHeat and totalHeatSquared are
 * kept current step by step, and the loop ends when totalHeat cools to a limit, the step budget
 * runs out or the time limit passes. Its finally blocks always write X and Y back through
 * ApplyCoordinates, then restore edges or the preserved data.
 */
using System;

namespace S
{
	/// <summary>
	/// Caches a node order across hm calls and rebuilds it only when nodeOrder is null or the
	/// graph's node count differs from nodeCount.
	/// </summary>
	internal sealed class NodeSequenceOptimizer : DeM
	{
		private eP[] nodeOrder;
		/// <summary>
		/// Used only in randomized mode: a node whose h6 value exceeds limit*(2-threshold) is
		/// swapped forward, so the default 0.25 gives 1.75 times the limit.
		/// </summary>
		private double threshold = 0.25;
		/// <summary>
		/// Set to -1 by ej; CreateNodeOrder stores the real count as a side effect.
		/// </summary>
		private int nodeCount;
		private bool randomized;
		/// <summary>
		/// Window of positions ahead of the current index that randomized swaps reach, set in
		/// CreateNodeOrder to A/3+1; for example, A = 10 gives 4.
		/// </summary>
		private int swapRange;
		/// <summary>
		/// Both scratch objects are cleared with ei right before each improver call or final SN
		/// call that receives them.
		/// </summary>
		private DDn finalData;
		private DDn stepData;

		internal NodeSequenceOptimizer() : this(false)
		{
		}

		internal NodeSequenceOptimizer(bool randomized)
		  : base()
		{
			finalData = new DDG();
			stepData = new DDG();
			this.randomized = randomized;
		}

		public double Threshold
		{
			get
			{
				return threshold;
			}
			set
			{
				threshold = value;
			}
		}

		public bool Randomized
		{
			get
			{
				return randomized;
			}
			set
			{
				randomized = value;
			}
		}

		public override void ej()
		{
			nodeOrder = null;
			nodeCount = -1;
		}

		/// <summary>
		/// Because ShuffleOrder swaps entries while the loop runs, a node can land on an index the
		/// loop has already passed, so one call may visit some nodes twice and skip others. Items
		/// whose h9 is exactly 1.0 get only P and e, with no improvers or swaps.
		/// </summary>
		public override void hm(DDe context)
		{
			DDK graph = context.Q();
			// A graph with the same node count but different nodes keeps the old order.
			if (nodeOrder == null || nodeCount != graph.de())
			{
				nodeOrder = CreateNodeOrder(graph);
			}
			for (int i = 0; i < nodeOrder.Length; i++)
			{
				DDK.NXz item = graph.Aj(nodeOrder[i]);
				if (item.h9() != 1.0)
				{
					ApplyImprovers(item, context);
					ShuffleOrder(i, item, context);
				}
				else
				{
					item.P();
					item.e(cgo.eT(item, context));
				}
			}
		}

		private void ShuffleOrder(int index, DDj item, DDe context)
		{
			double limit = context.d().dp();
			double value = item.h6();
			if (!randomized)
			{
				// Swap returns without change when both positions are equal.
				Swap(index, context.j().SN(index + 1));
			}
			else
			{
				if (value > limit * (2.0 - threshold))
				{
					// Wraps by modulo: with length 10, index 8 and swapRange 4, the target is 13 %
					// 10 = 3, which is behind the loop.
					Swap(index, (index + swapRange + 1) % nodeOrder.Length);
				}
				// Runs only with more than two nodes and when U(0,2) returns 1. Two separate U
				// draws pick both positions, so they can coincide and make Swap a no-op.
				if (nodeOrder.Length > 2 && context.j().U(0, 2) == 1)
				{
					Swap(context.j().U(index + 1, index + swapRange) % nodeOrder.Length, context.j().U(index + 1, index + swapRange) % nodeOrder.Length);
				}
			}
		}

		/// <summary>
		/// Each improver in P runs in index order with a freshly cleared stepData, and its result
		/// is fed into item.d. The BeforeImprover and AfterImprover hooks wrap every call. The
		/// final e(cgo.eT) and p.SN run once after all improvers.
		/// </summary>
		protected void ApplyImprovers(DDK.NXz item, DDe context)
		{
			item.P();
			for (int i = 0; i < P.c; i++)
			{
				DDH improver = (DDH)P.A(i);
				stepData.ei();
				BeforeImprover(item);
				item.d(improver.SS(item, context, stepData));
				AfterImprover(improver);
			}
			item.e(cgo.eT(item, context));
			finalData.ei();
			p.SN(item, context, finalData);
		}

		private eP[] CreateNodeOrder(DDK graph)
		{
			nodeCount = graph.de();
			swapRange = ((zaldaNia.jalsaTro.Algorithms.Graph)graph.@do()).A / 3 + 1;
			return graph.@do().ph();
		}

		protected void BeforeImprover(DDK.NXz item)
		{
		}

		protected void AfterImprover(DDH improver)
		{
		}

		/// <summary>
		/// Equal indices return early, so callers may pass identical positions.
		/// </summary>
		private void Swap(int first, int second)
		{
			if (first == second)
			{
				return;
			}
			eP node = nodeOrder[second];
			nodeOrder[second] = nodeOrder[first];
			nodeOrder[first] = node;
		}
	}
	public partial class OrganicForceLayouter : Oq
	{
		public static readonly object SphereOfActionNodesKey = "SPHERE_OF_ACTION_NODES";

		public static readonly object FixedGroupNodesKey = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";

		/// <summary>
		/// Per-edge values found under this key replace preferredEdgeLength in GetEdgeLength only
		/// when they are greater than zero.
		/// </summary>
		public static readonly object EdgeLengthKey = "OrganicLayouter.EDGE_LENGTH_DATA";

		/// <summary>
		/// Value 1 starts free nodes at the origin, clears their force instead of adding jitter,
		/// damps their heat and derives edge lengths from current positions. Value 0 scatters nodes
		/// randomly, and any other value takes their current coordinates.
		/// </summary>
		private sbyte initialPlacement;

		private double finalTemperatureFactor;

		private double timeFactor;

		/// <summary>
		/// Running sum of every NodeInfo.Heat; UpdateHeat removes a node's old heat and adds its
		/// new one, so the loop test needs no re-summing.
		/// </summary>
		private double totalHeat;

		/// <summary>
		/// Running sum of squared heats, kept like totalHeat; PullTowardsPlane divides by it.
		/// </summary>
		private double totalHeatSquared;

		/// <summary>
		/// Sum of node coordinates, advanced by each move in MoveNode; dividing by
		/// shuffledInfos.Length gives the current centroid.
		/// </summary>
		private OrganicForceLayouter.Force positionSum;

		private double maxHeat;

		private int passIndex;

		private KX graph;

		/// <summary>
		/// Indexed by each node's K; AddNodeRepulsion scans only indices below infoCount.
		/// </summary>
		private OrganicForceLayouter.NodeInfo[] nodeInfos;

		private int infoCount;

		/// <summary>
		/// Permuted in place by NextInfo, which picks the node for each step.
		/// </summary>
		private OrganicForceLayouter.NodeInfo[] shuffledInfos;

		private nD random;

		private double spacingFactor;

		private double gravityFactor;

		private DG timer;

		private double scaleFactor;

		private double forceConstant;

		private double[] xValues;

		private double[] yValues;

		private bool preserveData;

		private bool extendedMode;

		private jH groupingInfo;

		private eI hiddenEdges;

		private eI groupEdges;

		private KP originalPositions;

		private sbyte[] groupFlags;

		private double groupPadding;

		private double groupSpacing;

		private CR groupBoundsCalculator;

		private int[] groupIndices;

		private sbyte groupPolicy;

		private sbyte scope = 1;

		private double qualityRatio = 0.65;

		private double preferredEdgeLength = 80;

		private double iterationFactor = 3;

		private bool considerNodeSizes = true;

		private bool useDefaultForces = true;

		private long maximumDuration = 30000L;

		private sbyte attraction = 1;

		private sbyte repulsion = 1;

		/// <summary>
		/// Steps between checks of the timer and the abort flag in eh.
		/// </summary>
		private int checkInterval = 1000;

		private int stepCount = 1;

		private int roundCount = 1;

		private int passCount = 1;

		private double compactness = 0.2;

		public OrganicForceLayouter()
		{
			finalTemperatureFactor = PR.x(0.1, 1.0, 374, 272);
			groupBoundsCalculator = new Cu();
			base.v(new OrganicForceLayouter.CoreStage(this));
			t = false;
			((ne)(object)I).h = nK.H;
		}

		/// <summary>
		/// Values outside 0..2 throw, leaving the stored exponent unchanged.
		/// </summary>
		public virtual int Repulsion
		{
			get
			{
				return repulsion;
			}
			set
			{
				if (value >= 0 && value <= 2)
				{
					repulsion = (sbyte)value;
					return;
				}
				throw new ArgumentException("Repulsion must lie within [0,2]");
			}
		}

		public virtual int Attraction
		{
			get
			{
				return attraction;
			}
			set
			{
				if (value >= 0 && value <= 2)
				{
					attraction = (sbyte)value;
					return;
				}
				throw new ArgumentException("Attraction must lie within [0,2]");
			}
		}

		public virtual CR GroupBoundsCalculator
		{
			get
			{
				return groupBoundsCalculator;
			}
			set
			{
				groupBoundsCalculator = value;
			}
		}

		public virtual double Compactness
		{
			get
			{
				return compactness;
			}
			set
			{
				if (value >= 0.0 && value <= 1.0)
				{
					compactness = value;
					return;
				}
				throw new ArgumentException(XR.I<object, object>(value, " not in [0,1]", 432, 498));
			}
		}

		/// <summary>
		/// Only DqH.G, zero and DqH.Q are accepted; anything else throws.
		/// </summary>
		public virtual DqH GroupPolicy
		{
			get
			{
				return (DqH)groupPolicy;
			}
			set
			{
				if (value == DqH.G || value == 0 || value == DqH.Q)
				{
					groupPolicy = (sbyte)value;
					return;
				}
				throw new ArgumentException(eK.qF.a((sbyte)value, '\u000E', 31));
			}
		}

		public virtual double QualityRatio
		{
			get
			{
				return qualityRatio;
			}
			set
			{
				qualityRatio = value;
			}
		}

		public virtual double FinalTemperatureFactor
		{
			get
			{
				return finalTemperatureFactor;
			}
			set
			{
				finalTemperatureFactor = value;
			}
		}

		public virtual bool ExtendedMode
		{
			get
			{
				return extendedMode;
			}
			set
			{
				extendedMode = value;
			}
		}

		public virtual bool PreserveData
		{
			get
			{
				return preserveData;
			}
			set
			{
				preserveData = value;
			}
		}

		public virtual double SpacingFactor
		{
			get
			{
				return spacingFactor;
			}
			set
			{
				spacingFactor = value;
			}
		}

		public virtual DqC InitialPlacement
		{
			get
			{
				return (DqC)initialPlacement;
			}
		}

		public virtual Dqf Scope
		{
			get
			{
				return (Dqf)scope;
			}
			set
			{
				scope = (sbyte)value;
			}
		}

		public virtual long MaximumDuration
		{
			get
			{
				return maximumDuration;
			}
			set
			{
				maximumDuration = value;
			}
		}

		public virtual double IterationFactor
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
		/// The setter stores the int as a double; the getter returns it through eC.De.
		/// </summary>
		public virtual int PreferredEdgeLength
		{
			get
			{
				return eC.De(preferredEdgeLength);
			}
			set
			{
				preferredEdgeLength = value;
			}
		}

		public virtual bool ConsiderNodeSizes
		{
			get
			{
				return considerNodeSizes;
			}
			set
			{
				considerNodeSizes = value;
			}
		}

		public override bool eA(KX layoutGraph)
		{
			return true;
		}

		/// <summary>
		/// A null graph returns at once. Grouped graphs need Hl to succeed. Otherwise r must
		/// succeed, and a failure restores preserved data before returning.
		/// </summary>
		public override void eh(KX layoutGraph)
		{
			if (layoutGraph == null)
			{
				return;
			}
			graph = layoutGraph;
			bool grouped = jH.I(layoutGraph);
			DKz layoutData = null;
			if (grouped)
			{
				if (!Hl(layoutGraph))
				{
					return;
				}
			}
			else
			{
				layoutData = new DKz(layoutGraph);
				if (PreserveData)
				{
					layoutData.B();
				}
				if (!r(layoutGraph, null))
				{
					if (PreserveData)
					{
						layoutData.Y();
					}
					return;
				}
			}
			// Nested finally blocks write coordinates first even when the loop throws, and only
			// then restore edges or preserved data.
			try
			{
				try
				{
					OrganicForceLayouter.Force force = new OrganicForceLayouter.Force();
					long step = 0L;
					// Step budget is iterationFactor*n²+20n: n = 10 and factor 3 give 300+200 =
					// 500 before eC.DD and Duv.a with 10000 adjust it.
					long maxSteps = eC.DD(iterationFactor * Square(shuffledInfos.Length) + 20 * shuffledInfos.Length);
					maxSteps = Duv.a(maxSteps, 10000L, 246, 216);
					// Stops once total heat falls to factor²·n; for example, factor 0.2 and 50
					// nodes give 2.0.
					double heatLimit = finalTemperatureFactor * finalTemperatureFactor * shuffledInfos.Length;
					int countdown = checkInterval;
					try
					{
						while (totalHeat > heatLimit && step < maxSteps)
						{
							// Masking with int.MaxValue keeps the cast index non-negative after
							// step exceeds the int range.
							OrganicForceLayouter.NodeInfo info = NextInfo((int)(step & int.MaxValue));
							// Post-decrement makes the first check happen on iteration
							// checkInterval+1. A timeout sets step to maxSteps so the loop ends
							// after this step, while an abort throws and is swallowed below.
							if (countdown-- == 0)
							{
								if (timer.c() > maximumDuration)
								{
									step = maxSteps;
								}
								zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.P();
								countdown = checkInterval;
							}
							// When initialPlacement is 1, a free node gets no jitter, gravity or
							// plane pull; its force is cleared to zero instead.
							if (initialPlacement != 1 || info.Fixed)
							{
								ResetForce(info, force);
								AddGravity(info, force);
								PullTowardsPlane(info, force);
							}
							else
							{
								force.X = force.Y = force.Z = 0.0;
							}
							// Both branches pass the same repulsion value. The explicit branch
							// differs in its attraction call and in how AddNodeRepulsion handles
							// component skipping and overlapping nodes.
							if (useDefaultForces)
							{
								H(info, force);
								AddRepulsion(info, force);
							}
							else
							{
								Q(attraction, info, force);
								AddRepulsion(repulsion, info, force);
							}
							// This length is handed to UpdateHeat and MoveNode, which both treat
							// zero as no movement.
							double length = aL.S(force.X * force.X + force.Y * force.Y + force.Z * force.Z, 535, 627);
							UpdateHeat(info, force, length);
							MoveNode(info, force, length);
							if (grouped)
							{
								UpdateGroupRadius(info);
								AdjustRadius(info);
							}
							step++;
						}
					}
					catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException)
					{
					}
				}
				finally
				{
					ApplyCoordinates();
				}
			}
			finally
			{
				if (grouped)
				{
					RestoreEdges();
				}
				else if (PreserveData)
				{
					layoutData.Y();
				}
			}
		}

		/// <summary>
		/// Recurses into child groups that are not empty and not Kind 3, overwriting their Radius
		/// and ComputedRadius. For two plain children of radius 10, the sum is 2·100·3 = 600, and
		/// dividing by 2+1 gives 200 before the edge-length terms are added. Dividing by count+1
		/// keeps an empty group from dividing by zero.
		/// </summary>
		private double ComputeGroupRadius(jH grouping, eP node)
		{
			eK children = grouping.n(node);
			double sum = 0.0;
			for (Dn cell = ((DX)children).L; cell != null; cell = cell.c())
			{
				eP child = (eP)cell.a;
				OrganicForceLayouter.NodeInfo info = nodeInfos[child.K];
				double radius;
				if (grouping.P(child) && !((DX)grouping.n(child)).E && info.Kind != 3)
				{
					radius = ComputeGroupRadius(grouping, child);
					info.ComputedRadius = radius;
					info.Radius = radius;
				}
				else
				{
					radius = info.Radius;
				}
				sum += radius * radius * 3.0;
			}
			double mean = sum / (children.c + 1);
			mean = Square(aL.S(mean, 799, 891) + preferredEdgeLength * 0.9);
			return aL.S(mean * children.c, 255, 155) * 0.5 + preferredEdgeLength;
		}

		/// <summary>
		/// Hidden edges are put back through graph.H only where graph.OR allows it. Each group
		/// edge's path points are shifted by how far its source's parent group node moved from
		/// originalPositions. That shift must happen before OG recomputes bounds and the grouping
		/// data is cleared.
		/// </summary>
		private void RestoreEdges()
		{
			if (hiddenEdges != null)
			{
				for (int i = 0; i < hiddenEdges.c; i++)
				{
					Dz edge = (Dz)hiddenEdges.A(i);
					if (graph.OR(edge))
					{
						graph.H(edge);
					}
				}
			}
			if (groupEdges != null)
			{
				for (int i = 0; i < groupEdges.c; i++)
				{
					Dz edge = (Dz)groupEdges.A(i);
					graph.Op(edge);
					Ra path = graph.OC(edge);
					if (path.SS() <= 0)
					{
						continue;
					}
					eP groupNode = nodeInfos[edge.c.K].Parent.Node;
					DR current = graph.F(groupNode);
					DR original = (DR)originalPositions.Ox(groupNode);
					double dx = current.S - original.S;
					double dy = current.J - original.J;
					for (int j = 0; j < path.SS(); j++)
					{
						DR point = path.Sf(j);
						path.S(j, point.S + dx, point.J + dy);
					}
				}
			}
			new OG((Rq)null, new OrganicForceLayouter.EmptyGroupBoundsCalculator()).Ok(graph);
			hiddenEdges = null;
			groupIndices = null;
			groupFlags = null;
			if (groupingInfo != null)
			{
				groupingInfo.X();
				groupingInfo = null;
			}
			groupEdges = null;
		}

		/// <summary>
		/// Breadth-first pass starting from the sphere neighbours of the nodes outside the sphere.
		/// Each sphere node dequeued is placed at the integer-truncated average of its neighbours
		/// outside the sphere and its already finished neighbours. Nodes are marked when queued so
		/// that none is enqueued twice.
		/// </summary>
		private void AlignSphereNodes()
		{
			DX queue = new DX();
			eX marks = graph.pN();
			// Two distinct sentinel objects let marks.u tell queued nodes from finished ones by
			// reference.
			object queued = new object();
			object done = new object();
			Db sphere = graph.Od(SphereOfActionNodesKey);
			for (eR nodes = graph.pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (sphere.q(node))
				{
					continue;
				}
				for (eR neighbors = node.DL(); neighbors.L; neighbors.h())
				{
					eP neighbor = neighbors.A;
					if (sphere.q(neighbor) && marks.u(neighbor) == null)
					{
						marks.h(neighbor, queued);
						queue.K(neighbor);
					}
				}
			}
			while (!queue.E)
			{
				eP current = (eP)queue.J();
				int count = 0;
				int sumX = 0;
				int sumY = 0;
				for (eR neighbors = current.DL(); neighbors.L; neighbors.h())
				{
					eP neighbor = neighbors.A;
					if (marks.u(neighbor) == null && sphere.q(neighbor))
					{
						marks.h(neighbor, queued);
						queue.K(neighbor);
					}
					if (!sphere.q(neighbor) || marks.u(neighbor) == done)
					{
						// Each addition is truncated to int: X values 10.7 and 20.6 give 10, then
						// (int)(10+20.6) = 30.
						sumX = (int)(sumX + nodeInfos[neighbor.K].X);
						sumY = (int)(sumY + nodeInfos[neighbor.K].Y);
						count++;
					}
				}
				// A sphere node with no placed neighbour keeps its position.
				if (count > 0)
				{
					nodeInfos[current.K].X = sumX / count;
					nodeInfos[current.K].Y = sumY / count;
				}
				marks.h(current, done);
			}
			graph.DX(marks);
		}

		/// <summary>
		/// Partial shuffle: last cycles from length-1 down to 0 as step grows, and the chosen
		/// record is swapped into slot last. With length 4, steps 0 to 3 use last 3, 2, 1, 0, and
		/// step 4 uses 3 again.
		/// </summary>
		private OrganicForceLayouter.NodeInfo NextInfo(int step)
		{
			int length = shuffledInfos.Length;
			int last = length - step % length - 1;
			int picked = random.SN(last + 1);
			OrganicForceLayouter.NodeInfo result = shuffledInfos[picked];
			shuffledInfos[picked] = shuffledInfos[last];
			shuffledInfos[last] = result;
			return result;
		}

		/// <summary>
		/// Children of a Kind 3 node store offsets from it, so each is shifted to absolute
		/// coordinates, repelled into the same force and shifted back. Its ComponentId stays set to
		/// the parent's afterwards.
		/// </summary>
		private void AddRepulsion(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			if (info != null && info.Kind == 3)
			{
				for (Dn cell = info.Children.L; cell != null; cell = cell.c())
				{
					OrganicForceLayouter.NodeInfo child = nodeInfos[((eP)cell.a).K];
					double x = child.X;
					double y = child.Y;
					double z = child.Z;
					child.X += info.X;
					child.Y += info.Y;
					child.Z += info.Z;
					child.ComponentId = info.ComponentId;
					AddNodeRepulsion(child, force);
					child.X = x;
					child.Y = y;
					child.Z = z;
				}
			}
			AddNodeRepulsion(info, force);
		}

		/// <summary>
		/// Nodes sharing info's ComponentId are skipped, and so are nodes in info's own or parent's
		/// Kind 3 group. Coincident nodes add nothing. Since dx/distance is a unit vector,
		/// repulsion 1 gives a push of forceConstant/gap², so gap 10 yields forceConstant/100.
		/// </summary>
		private void AddNodeRepulsion(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			double sumX = 0.0;
			double sumY = 0.0;
			double sumZ = 0.0;
			for (int index = infoCount - 1; index >= 0; index--)
			{
				OrganicForceLayouter.NodeInfo other = nodeInfos[index];
				if (other.ComponentId == info.ComponentId)
				{
					continue;
				}
				OrganicForceLayouter.NodeInfo parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent == null || parent.Kind != 3)
				{
					dx = info.X - other.X;
					dy = info.Y - other.Y;
					dz = info.Z - other.Z;
				}
				else
				{
					if (parent == info || parent == info.Parent)
					{
						continue;
					}
					dx = info.X - (parent.X + other.X);
					dy = info.Y - (parent.Y + other.Y);
					dz = info.Z - (parent.Z + other.Z);
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0.0)
				{
					continue;
				}
				double distance = aL.S(distanceSquared, 344, 316);
				double gap;
				if (considerNodeSizes)
				{
					// PR.x receives 1.0E-06 together with the surface-to-surface gap, which is the
					// centre distance minus both radii.
					gap = PR.x(1.0E-06, distance - (info.Radius + other.Radius), 792, 894);
				}
				else
				{
					gap = distance;
				}
				double factor;
				switch (repulsion)
				{
				case 0:
					factor = forceConstant / (gap * distance);
					break;
				case 1:
					factor = forceConstant / (gap * gap * distance);
					break;
				case 2:
					factor = forceConstant / (gap * gap * gap * distance);
					break;
				default:
					factor = forceConstant / (Dez.P(gap, repulsion + 1, 703, 644) * distance);
					break;
				}
				sumX += dx * factor;
				sumY += dy * factor;
				sumZ += dz * factor;
			}
			force.X += sumX;
			force.Y += sumY;
			force.Z += sumZ;
		}

		private void AddRepulsion(int exponent, OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			if (info != null && info.Kind == 3)
			{
				for (Dn cell = info.Children.L; cell != null; cell = cell.c())
				{
					OrganicForceLayouter.NodeInfo child = nodeInfos[((eP)cell.a).K];
					double x = child.X;
					double y = child.Y;
					double z = child.Z;
					child.X += info.X;
					child.Y += info.Y;
					child.Z += info.Z;
					child.ComponentId = info.ComponentId;
					AddNodeRepulsion(exponent, child, force);
					child.X = x;
					child.Y = y;
					child.Z = z;
				}
			}
			AddNodeRepulsion(exponent, info, force);
		}

		/// <summary>
		/// Same-component nodes are skipped only when groupFlags exist. When node sizes are
		/// considered, overlapping or touching nodes (gap ≤ 0) get factor
		/// forceConstant/(1e-8·distance), a push of forceConstant·1e8.
		/// </summary>
		private void AddNodeRepulsion(int exponent, OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			double sumX = 0.0;
			double sumY = 0.0;
			double sumZ = 0.0;
			bool grouped = groupFlags != null;
			for (int index = infoCount - 1; index >= 0; index--)
			{
				OrganicForceLayouter.NodeInfo other = nodeInfos[index];
				if (grouped && other.ComponentId == info.ComponentId)
				{
					continue;
				}
				OrganicForceLayouter.NodeInfo parent = other.Parent;
				double dx;
				double dy;
				double dz;
				if (parent == null || parent.Kind != 3)
				{
					dx = info.X - other.X;
					dy = info.Y - other.Y;
					dz = info.Z - other.Z;
				}
				else
				{
					if (parent == info || parent == info.Parent)
					{
						continue;
					}
					dx = info.X - (parent.X + other.X);
					dy = info.Y - (parent.Y + other.Y);
					dz = info.Z - (parent.Z + other.Z);
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0.0)
				{
					continue;
				}
				double factor;
				if (!considerNodeSizes)
				{
					switch (exponent)
					{
					case 0:
						// Exponent 0 gives a push of forceConstant/distance, and exponent 2 gives
						// forceConstant/distance³.
						factor = forceConstant / distanceSquared;
						break;
					case 1:
						factor = forceConstant / (distanceSquared * aL.S(distanceSquared, 308, 336));
						break;
					case 2:
						factor = forceConstant / (distanceSquared * distanceSquared);
						break;
					default:
						// Raising the squared distance to (exponent+2)/2 equals distance to the
						// power exponent+2, a push of forceConstant/distance^(exponent+1).
						factor = forceConstant / Dez.P(distanceSquared, (exponent + 2) * 0.5, 790, 813);
						break;
					}
				}
				else
				{
					double distance = aL.S(distanceSquared, 1008, 916);
					double gap = distance - (info.Radius + other.Radius);
					if (gap <= 0.0)
					{
						factor = forceConstant / (1.0E-08 * distance);
					}
					else
					{
						switch (exponent)
						{
						case 0:
							factor = forceConstant / (gap * distance);
							break;
						case 1:
							factor = forceConstant / (gap * gap * distance);
							break;
						case 2:
							factor = forceConstant / (gap * gap * gap * distance);
							break;
						default:
							factor = forceConstant / (Dez.P(gap, exponent + 1, 320, 379) * distance);
							break;
						}
					}
				}
				sumX += dx * factor;
				sumY += dy * factor;
				sumZ += dz * factor;
			}
			force.X += sumX;
			force.Y += sumY;
			force.Z += sumZ;
		}

		private void PullTowardsPlane(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			// Pulls toward the mean Z, scaled by n/totalHeatSquared, so the pull grows as the
			// nodes cool.
			double offset = positionSum.Z / shuffledInfos.Length - info.Z;
			force.Z += offset * shuffledInfos.Length / totalHeatSquared;
		}

		private void AddGravity(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			if (gravityFactor != 0.0)
			{
				double dx = positionSum.X / shuffledInfos.Length - info.X;
				double dy = positionSum.Y / shuffledInfos.Length - info.Y;
				double dz = positionSum.Z / shuffledInfos.Length - info.Z;
				force.X += dx * gravityFactor;
				force.Y += dy * gravityFactor;
				force.Z += dz * gravityFactor;
			}
		}

		/// <summary>
		/// Overwrites the force rather than adding to it, which is why eh calls it first. Heat 1
		/// gives components within ±0.0003.
		/// </summary>
		private void ResetForce(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force)
		{
			double range = 0.0001 * (info.Heat + 2.0);
			if (range > 0.0)
			{
				force.X = random.H(-range, range);
				force.Y = random.H(-range, range);
				force.Z = random.H(-range, range);
			}
		}

		/// <summary>
		/// ComputedRadius 0 means ComputeGroupRadius never set it, so the radius is left alone.
		/// Growth moves a tenth of the way to the target: radius 50 toward target 100 gives
		/// (9·50+100)/10 = 55. Shrinking moves a quarter of the way: 150 toward 100 gives 137.5.
		/// Within ±10 of the target, nothing changes.
		/// </summary>
		private void AdjustRadius(OrganicForceLayouter.NodeInfo info)
		{
			if (info.ComputedRadius == 0.0)
			{
				return;
			}
			double target = DXH.S(info.TargetRadius, info.ComputedRadius, 'ɑ', 596);
			if (!(target > 0.0))
			{
				return;
			}
			int growWeight = 10;
			int shrinkWeight = 4;
			if (info.Radius < target - 10.0)
			{
				info.Radius = ((growWeight - 1) * info.Radius + target) / growWeight;
			}
			else if (info.Radius > target + 10.0)
			{
				info.Radius = ((shrinkWeight - 1) * info.Radius + target) / shrinkWeight;
			}
		}

		/// <summary>
		/// Only Kind 1 parents are handled. Their target radius is the largest child distance plus
		/// child radius, but never below preferredEdgeLength+1.
		/// </summary>
		private void UpdateGroupRadius(OrganicForceLayouter.NodeInfo info)
		{
			OrganicForceLayouter.NodeInfo parent = info.Parent;
			if (parent != null && parent.Kind == 1)
			{
				double radius = preferredEdgeLength + 1.0;
				for (Dn cell = parent.Children.L; cell != null; cell = cell.c())
				{
					OrganicForceLayouter.NodeInfo child = nodeInfos[((eP)cell.a).K];
					double dx = parent.X - child.X;
					double dy = parent.Y - child.Y;
					double dz = parent.Z - child.Z;
					double distance = aL.S(dx * dx + dy * dy + dz * dz, 508, 408) + child.Radius;
					if (distance > radius)
					{
						radius = distance;
					}
				}
				parent.TargetRadius = radius;
			}
		}

		/// <summary>
		/// Heat rises faster (0.45) while the direction cosine keeps its sign and slower (0.15)
		/// when it flips. For example, heat 1 with cosine 0.5 after a positive cosine gives 1.225.
		/// The result is clamped to [0.1, maxHeat], and the later damping for free nodes under
		/// initialPlacement 1 can still take it below 0.1.
		/// </summary>
		internal virtual void UpdateHeat(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force, double length)
		{
			// A first call still runs because LastForceLength starts at 0.0001, but the zero
			// LastForce components make the cosine 0.
			if (length != 0.0 && info.LastForceLength != 0.0)
			{
				double cosine = (force.X * info.LastForceX + force.Y * info.LastForceY + force.Z * info.LastForceZ) / (length * info.LastForceLength);
				totalHeatSquared -= info.Heat * info.Heat;
				totalHeat -= info.Heat;
				if (info.LastCosine * cosine > 0.0)
				{
					info.Heat += cosine * 0.45;
				}
				else
				{
					info.Heat += cosine * 0.15;
				}
				if (info.Heat > maxHeat)
				{
					info.Heat = maxHeat;
				}
				else if (info.Heat < 0.1)
				{
					info.Heat = 0.1;
				}
				if (initialPlacement == 1 && !info.Fixed)
				{
					info.Heat *= 1.0 - 0.066 * (info.OscillationCount + 1);
				}
				totalHeat += info.Heat;
				totalHeatSquared += info.Heat * info.Heat;
				info.LastCosine = cosine;
			}
		}

		/// <summary>
		/// Scaling by Heat/length makes the step follow heat, not force size: force (3,4,0) with
		/// length 5 and heat 2 moves (1.2,1.6,0).
		/// </summary>
		internal virtual void MoveNode(OrganicForceLayouter.NodeInfo info, OrganicForceLayouter.Force force, double length)
		{
			if (length > 0.0)
			{
				double scale = info.Heat / length;
				double moveX = force.X * scale;
				info.X += moveX;
				positionSum.X += moveX;
				double moveY = force.Y * scale;
				info.Y += moveY;
				positionSum.Y += moveY;
				double moveZ = force.Z * scale;
				info.Z += moveZ;
				positionSum.Z += moveZ;
				info.LastForceLength = length;
				info.LastForceX = force.X;
				info.LastForceY = force.Y;
				info.LastForceZ = force.Z;
			}
		}

		public virtual void Reset()
		{
			graph = null;
			nodeInfos = null;
			shuffledInfos = null;
			yValues = null;
			xValues = null;
		}

		/// <summary>
		/// Children of Kind 3 groups are turned from offsets into absolute positions before
		/// writing. Only X and Y reach the graph, so Z is dropped.
		/// </summary>
		private void ApplyCoordinates()
		{
			if (groupingInfo != null)
			{
				for (Dn cell = ((DX)groupingInfo.X(groupingInfo.o)).L; cell != null; cell = cell.c())
				{
					OrganicForceLayouter.NodeInfo info = nodeInfos[((eP)cell.a).K];
					OrganicForceLayouter.NodeInfo parent = info.Parent;
					if (parent != null && parent.Kind == 3)
					{
						info.X += parent.X;
						info.Y += parent.Y;
						info.Z += parent.Z;
					}
				}
			}
			for (int index = nodeInfos.Length - 1; index >= 0; index--)
			{
				OrganicForceLayouter.NodeInfo info = nodeInfos[index];
				graph.A(info.Node, info.X, info.Y);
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

		/// <summary>
		/// Under initialPlacement 1, an edge with both ends outside the sphere gets 0.95 times the
		/// aL.S of its current squared length, plus 1. With node sizes on, both radii are
		/// subtracted and PR.x is applied with 1.0.
		/// </summary>
		private double GetEdgeLength(Dz edge)
		{
			double length = preferredEdgeLength;
			Db lengths = graph.Od(EdgeLengthKey);
			if (lengths != null && lengths.m(edge) > 0)
			{
				length = lengths.m(edge);
			}
			if (initialPlacement == 1)
			{
				Db sphere = graph.Od(SphereOfActionNodesKey);
				if (!sphere.q(edge.c) && !sphere.q(edge.J))
				{
					double dx = graph.U(edge.c) - graph.U(edge.J);
					double dy = graph.Q(edge.c) - graph.Q(edge.J);
					length = aL.S(dx * dx + dy * dy, 487, 387) * 0.95 + 1.0;
					if (considerNodeSizes)
					{
						length -= nodeInfos[edge.c.K].Radius + nodeInfos[edge.J.K].Radius;
						length = PR.x(1.0, length, 876, 778);
					}
				}
			}
			return length;
		}

		#region Nested type: Force

		/// <summary>
		/// eh creates one instance and reuses it for every step, so each step must reset it before
		/// adding forces.
		/// </summary>
		internal sealed class Force
		{
			public double X;

			public double Y;

			public double Z;
		}
		#endregion
		#region Nested type: CoreStage

		private sealed class CoreStage : Kz
		{
			private readonly OrganicForceLayouter owner;

			internal CoreStage(OrganicForceLayouter owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Defers to H when both the graph and H are non-null; otherwise returns true.
			/// </summary>
			public override bool Om(KX layoutGraph)
			{
				if (layoutGraph != null && H != null)
				{
					return H.Om(layoutGraph);
				}
				return true;
			}
		}
		#endregion
		#region Nested type: EmptyGroupBoundsCalculator

		private sealed class EmptyGroupBoundsCalculator : Cu
		{
			/// <summary>
			/// An empty group keeps its current bounds from Oi, and a non-empty one uses the base
			/// calculation.
			/// </summary>
			public override Ds u(KX layoutGraph, eP groupNode, eK children)
			{
				if (!((DX)children).E)
				{
					return base.u(layoutGraph, groupNode, children);
				}
				RR bounds = layoutGraph.Oi(groupNode);
				return new Ds.Nt(bounds.A, bounds.L, bounds.h, bounds.N);
			}
		}

		#endregion

		#region Nested type: NodeInfo

		/// <summary>
		/// X, Y and Z are absolute, except for children of a Kind 3 parent, where they are offsets
		/// from the parent until ApplyCoordinates adds them back.
		/// </summary>
		internal sealed class NodeInfo
		{
			public readonly eP Node;

			public double LastForceX;

			public double LastForceY;

			public double LastForceZ;

			public double LastForceLength = 0.0001;

			public int ComponentId;

			public double Heat;

			public double X;

			public double Y;

			public double Z;

			public double Radius;

			public double LastCosine = 1.0;

			public readonly bool Fixed;

			public int OscillationCount;

			public sbyte Kind;

			public OrganicForceLayouter.NodeInfo Parent;

			public DX Children;

			public double TargetRadius;

			public double ComputedRadius;

			internal NodeInfo(eP node, double heat, bool isFixed, double spread, int nodeCount, nD random, KX graph, sbyte placement)
			{
				Node = node;
				Fixed = isFixed;
				Heat = heat;
				// Starts at a quarter of graph.J(node)+graph.Y(node).
				Radius = (graph.J(node) + graph.Y(node)) / 4.0;
				TargetRadius = spread;
				switch (placement)
				{
				case 1:
					X = Y = Z = 0.0;
					return;
				case 0:
				{
					// Random start inside a cube whose half-width is 0.45·spread times aL.S of the
					// node count.
					double range = 0.45 * spread * aL.S(nodeCount, 904, 1004);
					X = random.H(-range, range);
					Y = random.H(-range, range);
					Z = random.H(-range, range);
					return;
				}
				default:
					X = graph.H(node).a_;
					Y = graph.H(node).b_;
					// Free nodes start on Z = 0, and fixed nodes get a random Z within
					// ±0.3·spread.
					if (!Fixed)
					{
						Z = 0.0;
					}
					else
					{
						Z = random.H(-spread * 0.3, spread * 0.3);
					}
					return;
				}
			}
		}
		#endregion
	}
}
