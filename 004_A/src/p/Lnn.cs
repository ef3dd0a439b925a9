/*
 * Holds the settings of a layout class and the helper steps used around its run. Property setters
 * keep compactness, quality, ratios and duration in range. DetermineGroupMode reads the group-mode
 * and subset maps on the graph, picks groupMode and registers a marker map that ResetGroupMode
 * removes again. MarkFixedElements sorts nodes into partitions to decide which nodes and edges are
 * marked. AdjustNodeSizesForLabels must be paired with RestoreNodeSizes, and Gm with GD, because
 * each pair saves state and then puts it back. CreateCoreLayout and ConfigureOrganicLayout turn
 * qualityTimeRatio and maximumDuration into time limits and iteration counts.
 */
using System;

namespace p
{
	public class Lnn : Uj
	{
		/// <summary>
		/// Data provider key that can be used to mark the nodes to be laid out.
		/// </summary>
		public static readonly object bxl = Lyy.cam;
		/// <summary>
		/// Data provider key that can be used to mark group nodes with their group node mode.
		/// </summary>
		public static readonly object R = "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";
		/// <summary>
		/// Mode of a group node
		/// The group node is laid out like a normal node
		/// </summary>
		public static readonly object bxm = "GROUP_NODE_MODE_NORMAL";
		/// <summary>
		/// Mode of a group node
		/// The group node bounds are fixed
		/// </summary>
		public static readonly object bxn = "GROUP_NODE_MODE_FIX_BOUNDS";
		/// <summary>
		/// Mode of a group node
		/// The group node contents are fixed
		/// </summary>
		public static readonly object L = "GROUP_NODE_MODE_FIX_CONTENTS";

		public static readonly object H = Lyy.cap;

		/// <summary>
		/// Wraps another bounds provider. When h.P is true it keeps the inner width and height but
		/// centres the box on the point given by b.V and b.i. For example, size 20×10 around (100,
		/// 50) gives a box starting at (90, 45).
		/// </summary>
		internal sealed class TKF : xO
		{
			/// <summary>
			/// The node bounds provider that is wrapped.
			/// </summary>
			private readonly xO inner;

			/// <summary>
			/// Returns the node bounds for the given node.
			/// </summary>
			/// <returns>the node bounds for the specified node.</returns>
			public Lj y(aq b, nD g, nn h)
			{
				if (h.P)
				{
					Lj bounds = inner.y(b, g, h);
					double centerX = b.V(g);
					double centerY = b.i(g);
					// The Lj returned by the inner provider is changed in place and returned, not
					// copied.
					bounds.K(centerX - bounds.E * 0.5, centerY - bounds.r * 0.5, bounds.E, bounds.r);
					return bounds;
				}
				return inner.y(b, g, h);
			}

			public TKF(xO b)
			{
				inner = b;
			}
		}

		/// <summary>
		/// Prepares graph for a run. It adds one dummy node per component found by Qv.t and
		/// registers providers for group flags, parents, an identity mapping and the subset. V
		/// removes the dummy nodes and providers again, so every call to p needs a later call to V.
		/// </summary>
		internal sealed class TKj
		{
			private aq graph;
			private gO.FL providers;
			private nD[] dummyNodes;
			private readonly Lnn owner;

			public TKj(Lnn b, aq g)
			{
				owner = b;
				providers = null;
				dummyNodes = null;
				graph = g;
			}

			/// <summary>
			/// b is the subset map. A null b selects every node in the first loop, but b is also
			/// written for each dummy node near the end.
			/// </summary>
			public void p(ny b)
			{
				nn subsetNodes = new nn();
				nn topGroups = new nn();
				ny groupFlags = gU.p();
				ny components = gU.p();
				ny parents = gU.p();
				kU hierarchy = new kU(graph);
				ng nodes = graph.gp();
				// First pass: every node starts in component -1. The group flag and parent are
				// copied from hierarchy, and groups whose parent is hierarchy.b are collected as
				// top groups.
				while (((LU)nodes).u)
				{
					nD node = nodes.u;
					components.J(node, -1);
					if (b == null || b.L(node))
					{
						subsetNodes.Add(node);
					}
					groupFlags.L(node, hierarchy.F(node));
					parents.n(node, hierarchy.l(node));
					if (hierarchy.F(node) && (object)hierarchy.l(node) == (object)hierarchy.b)
					{
						topGroups.Add(node);
					}
					nodes.s();
				}
				// Each top group gets a temporary edge from the source of every edge in
				// hierarchy.ss(group) whose w is not the group. These edges are kept in tempEdges
				// so they can be handed back to graph.e after the component pass.
				nk tempEdges = new nk();
				ng groups = topGroups.p();
				while (((LU)groups).u)
				{
					nD group = groups.u;
					nL inEdges = hierarchy.ss(group).e();
					while (inEdges.u)
					{
						LZ edge = inEdges.X;
						if ((object)edge.w != (object)group)
						{
							tempEdges.Add(graph.t(edge.b, group));
						}
						inEdges.s();
					}
					groups.s();
				}
				// The first kU is released with l() before a second one is built for the
				// outgoing-edge pass.
				hierarchy.l();
				kU groupedGraph = new kU(graph);
				groups = topGroups.p();
				while (((LU)groups).u)
				{
					nD group = groups.u;
					nL outEdges = groupedGraph.so(group).e();
					while (outEdges.u)
					{
						LZ edge = outEdges.X;
						if ((object)edge.b != (object)group)
						{
							tempEdges.Add(graph.t(group, edge.w));
						}
						outEdges.s();
					}
					groups.s();
				}
				// hider gathers groupedGraph.U(group) for each top group. T is called just before
				// Qv.t and N just after, so the component count is taken while those nodes are
				// gathered.
				gW hider = new gW(graph);
				groups = topGroups.p();
				while (((LU)groups).u)
				{
					hider.rf(groupedGraph.U(groups.u));
					groups.s();
				}
				groupedGraph.l();
				hider.T();
				// Qv.t writes component indexes into components and returns their count, which
				// sizes dummyNodes. Nodes it leaves at -1 keep their original parent below.
				int count = Qv.t(graph, components, owner.quality, 0, int.MaxValue, false);
				hider.N();
				nL created = tempEdges.e();
				while (created.u)
				{
					graph.e(created.X);
					created.s();
				}
				dummyNodes = new nD[count];
				providers = new gO.FL(graph);
				// Each dummy node gets size 1×1, is flagged as a group in groupFlags and is added
				// to subset b.
				for (int index = 0; index < dummyNodes.Length; index++)
				{
					dummyNodes[index] = graph.U();
					graph.j(dummyNodes[index], 1.0, 1.0);
					groupFlags.L(dummyNodes[index], true);
					b.L(dummyNodes[index], true);
				}
				providers.e(yZ.q, groupFlags);
				// Subset nodes with a component index are reparented to that component's dummy
				// node. For example, a node with index 2 gets dummyNodes[2] as its parent in the
				// parents map.
				ng subset = subsetNodes.p();
				while (((LU)subset).u)
				{
					nD node = subset.u;
					int component = components.J(node);
					if (component >= 0)
					{
						parents.n(node, dummyNodes[component]);
					}
					subset.s();
				}
				providers.e(yZ.b, parents);
				providers.e(yZ.R, new IdentityProvider());
				providers.e(bxl, b);
			}

			/// <summary>
			/// Both fields are null until p runs, so calling V first does nothing.
			/// </summary>
			public void V()
			{
				if (dummyNodes != null)
				{
					for (int index = 0; index < dummyNodes.Length; index++)
					{
						((zaldaNia.jalsaTro.Algorithms.Graph)graph).p(dummyNodes[index]);
					}
				}
				if (providers != null)
				{
					providers.o();
				}
			}

			/// <summary>
			/// Maps every key to itself.
			/// </summary>
			private sealed class IdentityProvider : gD
			{
				public override object n(object b)
				{
					return b;
				}
			}
		}

		/// <summary>
		/// Any non-null graph is accepted.
		/// </summary>
		public override bool Gt(aq b)
		{
			return b != null;
		}

		/// <summary>
		/// qualityTimeRatio and maximumDuration together set the time budget in CreateCoreLayout.
		/// With the defaults, 30000 * 0.6 * 0.8 = 14400 is passed to nS.EC.
		/// </summary>
		private double qualityTimeRatio = 0.6;
		private long maximumDuration = 30000L;
		private double compactness = 0.5;
		private double groupNodeCompactness = 0.4;
		private double preferredEdgeLength = 40.0;
		private double nodeDistance;
		private bool deterministic;
		private bool nodeSizeAware;
		private double minimalNodeDistance;
		private bool keepComponentSpacing;
		private xO nodeBoundsProvider;
		private LyS stageMode;
		private bool nodeEdgeOverlapAvoided;
		private bool smartComponentLayout;
		private double savedComponentSpacing;
		private bool consistentLayout;
		/// <summary>
		/// Starts at 1. DetermineGroupMode sets 3 when any group has fix-bounds mode, or 2 when an
		/// in-scope group has fix-contents mode. ResetGroupMode sets it back to 1.
		/// </summary>
		private short groupMode = 1;
		private long startTime;
		/// <summary>
		/// When scope is 0, DetermineGroupMode counts every group as in the subset,
		/// CreateCoreLayout adds no FixedNodeConfigurator, and CreateOrganicLayout builds a layout
		/// instead of returning null.
		/// </summary>
		private sbyte scope;
		private bool nodeLabelsConsidered;
		/// <summary>
		/// Created by AdjustNodeSizesForLabels, then read and released by RestoreNodeSizes.
		/// </summary>
		private ny originalNodeSizes;
		private double quality = 0.5;
		private bool considerGroupEdges = true;

		public Lnn()
		{
			// nodeDistance starts equal to preferredEdgeLength, which is 40.
			nodeDistance = preferredEdgeLength;
			nodeBoundsProvider = new xW();
			stageMode = LyS.u;
			base.P = false;
			((kE)(object)base.I).b = kZ.D;
		}

		public virtual double m
		{
			get
			{
				return groupNodeCompactness;
			}
			set
			{
				// Values outside [0,1] throw and leave the stored value unchanged.
				if (value >= 0.0 && value <= 1.0)
				{
					groupNodeCompactness = value;
					return;
				}

				throw new ArgumentException(SW.P<object, object>(value, " not in [0,1]", 677, 726));
			}
		}

		public virtual bool P
		{
			get
			{
				return considerGroupEdges;
			}
			set
			{
				considerGroupEdges = value;
			}
		}

		public virtual bool Y
		{
			get
			{
				return consistentLayout;
			}
			set
			{
				consistentLayout = value;
			}
		}

		public virtual double j
		{
			get
			{
				return quality;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new ArgumentException("Quality must be within [0,1]");
				}

				quality = value;
			}
		}

		public virtual bool v
		{
			get
			{
				return nodeLabelsConsidered;
			}
			set
			{
				nodeLabelsConsidered = value;
			}
		}

		public virtual double c
		{
			get
			{
				return qualityTimeRatio;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new ArgumentException("Ratio must lie within [0,1]");
				}

				qualityTimeRatio = value;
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
				// Zero is accepted; IsTimeExceeded then holds as soon as nS.p() moves past
				// startTime.
				if (value < 0L)
				{
					throw new ArgumentException("Maximum duration must be non-negative.");
				}

				maximumDuration = value;
			}
		}

		public virtual Ljk K
		{
			get
			{
				return (Ljk)scope;
			}
			set
			{
				// The value is stored as a signed byte, so only its low 8 bits are kept.
				scope = (sbyte)value;
			}
		}

		public virtual double y
		{
			get
			{
				return compactness;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new ArgumentException("Compactness must lie within [0,1]");
				}

				compactness = value;
			}
		}

		public virtual double i
		{
			get
			{
				return preferredEdgeLength;
			}
			set
			{
				preferredEdgeLength = value;
			}
		}

		public virtual double D
		{
			get
			{
				return nodeDistance;
			}
			set
			{
				nodeDistance = value;
			}
		}

		public virtual bool t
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

		public virtual bool f
		{
			get
			{
				return nodeSizeAware;
			}
			set
			{
				nodeSizeAware = value;
			}
		}

		public virtual double W
		{
			get
			{
				return minimalNodeDistance;
			}
			set
			{
				minimalNodeDistance = value;
			}
		}

		public virtual bool B
		{
			get
			{
				return keepComponentSpacing;
			}
			set
			{
				keepComponentSpacing = value;
			}
		}

		public virtual xO u
		{
			get
			{
				return nodeBoundsProvider;
			}
			set
			{
				// Null is rejected, so nodeBoundsProvider is never null after construction.
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				nodeBoundsProvider = value;
			}
		}

		public virtual bool S
		{
			get
			{
				return smartComponentLayout;
			}
			set
			{
				smartComponentLayout = value;
			}
		}

		public virtual LyS I
		{
			get
			{
				return stageMode;
			}
			set
			{
				stageMode = value;
			}
		}

		public virtual bool O
		{
			get
			{
				return nodeEdgeOverlapAvoided;
			}
			set
			{
				nodeEdgeOverlapAvoided = value;
			}
		}

		/// <summary>
		/// Saves g.K so that GD can restore it. With smartComponentLayout and scope 0, only a flag
		/// in g.C is cleared. With a non-zero scope, g.C is set outright, W replaces the spacing
		/// unless component spacing is kept, and a NonSubsetMarker is registered under UB.P when a
		/// subset map exists.
		/// </summary>
		protected virtual void Gm(aq b, UB g)
		{
			savedComponentSpacing = g.K;
			if (smartComponentLayout)
			{
				if (scope == 0)
				{
					// -33 has every bit set except 32, so the AND clears only that flag.
					g.C = (BP)(sbyte)((sbyte)g.C & -33);
				}
				else
				{
					UB uB = g;
					int num = 32;
					int num2 = (keepComponentSpacing ? 0 : 64);
					// For example, keepComponentSpacing false gives 32 + 64 = 96; true gives 32.
					uB.C = (BP)(sbyte)(num + num2);
					if (!keepComponentSpacing)
					{
						g.K = W;
					}
					Lc lc = b.nh(bxl);
					if (lc != null)
					{
						b.X(UB.P, new NonSubsetMarker(lc));
					}
				}
			}
			g.K = vE.oU.n(g.K, minimalNodeDistance, '˙', 671);
		}

		/// <summary>
		/// Removes a temporary annotation of the given graph after laying it out with
		/// the service provided by the <seealso cref="M:p.Lnn.Gm(p.aq,p.UB)" /> method.
		/// </summary>
		protected virtual void GD(aq b, UB g)
		{
			if (smartComponentLayout)
			{
				// UB.P is removed only under the same flag that lets Gm add it. g.K is restored
				// last, undoing both Gm assignments.
				b.RI(UB.P);
			}
			g.K = savedComponentSpacing;
		}

		/// <summary>
		/// Callback that determines whether a node should be fixed.
		/// </summary>
		private sealed class NonSubsetMarker : gD
		{
			private readonly Lc subset;

			public override object n(object b)
			{
				// Nodes outside the subset map to the string "nonfixed"; subset members map to
				// null.
				if (!subset.L(b))
				{
					return "nonfixed";
				}
				return null;
			}

			public NonSubsetMarker(Lc b)
			{
				subset = b;
			}
		}

		/// <summary>
		/// For each non-group node, the node box is merged with every label box from b.nO. The node
		/// is then resized around its unchanged centre, and the old size is saved for
		/// RestoreNodeSizes.
		/// </summary>
		private void AdjustNodeSizesForLabels(aq b)
		{
			if (nodeLabelsConsidered)
			{
				kU hierarchy = new kU(b);
				originalNodeSizes = b.gn();
				ng nodes = b.gp();
				while (((LU)nodes).u)
				{
					nD node = nodes.u;
					if (!hierarchy.F(node))
					{
						LM bounds = b.aV(node);
						DT[] labels = b.nO(node);
						for (int index = 0; index < labels.Length; index++)
						{
							bounds = Union(bounds, labels[index].u);
						}
						originalNodeSizes.n(node, b.aa(node));
						Ly center = b.p(node);
						// Each half extent comes from the centre's distances to the two sides of
						// the union. These are combined by vE.oU.n, padded by 1e-05 and passed
						// through LyB.TcN.h; the node is then set to twice those values and
						// recentred with b.N.
						double halfWidth = LyB.TcN.h(vE.oU.n(center.u - bounds.b_, bounds.b_ + bounds.K - center.u, '˰', 694) + 1e-05, 416, 'ǿ');
						double halfHeight = LyB.TcN.h(vE.oU.n(center.E - bounds.c_, bounds.c_ + bounds.n - center.E, 'Y', 31) + 1e-05, 324, 'ě');
						b.j(node, 2.0 * halfWidth, 2.0 * halfHeight);
						b.N(node, center);
					}
					nodes.s();
				}
				hierarchy.l();
			}
		}

		/// <summary>
		/// Only nodes with a saved size are restored, each keeping its current centre, and the map
		/// is then released with b.RS. This must follow AdjustNodeSizesForLabels under the same
		/// nodeLabelsConsidered value, because originalNodeSizes is only created there.
		/// </summary>
		private void RestoreNodeSizes(aq b)
		{
			if (nodeLabelsConsidered)
			{
				ng nodes = b.gp();
				while (((LU)nodes).u)
				{
					nD node = nodes.u;
					if (originalNodeSizes.n(node) != null)
					{
						Ly center = b.p(node);
						b.l(node, (LW)originalNodeSizes.n(node));
						b.N(node, center);
					}
					nodes.s();
				}
				b.RS(originalNodeSizes);
			}
		}

		/// <summary>
		/// Gets the union of two given rectangles.
		/// </summary>
		private LM Union(LM b, LM g)
		{
			// If either rectangle is null the other is returned, so two nulls give null.
			if (b == null)
			{
				return g;
			}
			if (g == null)
			{
				return b;
			}
			double minX = vE.oU.n(b.b_, g.b_, '\u0344', 769);
			double maxX = vE.oU.n(b.b_ + b.K, g.b_ + g.K, '5', 115);
			double minY = vE.oU.n(b.c_, g.c_, 'ɶ', 563);
			double maxY = vE.oU.n(b.c_ + b.n, g.c_ + g.n, '͵', 819);
			return new LM(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Determines group node fixed nodes
		/// </summary>
		private Lc DetermineFixedNodes(aq b, Lc g)
		{
			kU hierarchy = new kU(b);
			ny visited = gU.p();
			ny result = gU.p();
			ng nodes = b.gp();
			while (((LU)nodes).u)
			{
				nD node = nodes.u;
				result.L(node, g.L(node));
				nodes.s();
			}
			Lc modes = b.nh(R);
			ng groups = b.gp();
			while (((LU)groups).u)
			{
				nD group = groups.u;
				// visited skips a group already reached as a descendant, so a nested subtree is
				// walked only once.
				if (hierarchy.F(group) && Gf(group, modes) && !visited.L(group))
				{
					nn descendants = hierarchy.U(group);
					ng children = descendants.p();
					while (((LU)children).u)
					{
						nD child = children.u;
						result.L(child, false);
						visited.L(child, true);
						children.s();
					}
				}
				groups.s();
			}
			hierarchy.l();
			return result;
		}

		/// <summary>
		/// In mode 2 every node counts. Otherwise only a node that g maps to L counts, compared by
		/// reference, so an equal but distinct string does not match; a null g gives false.
		/// </summary>
		internal bool Gf(nD b, Lc g)
		{
			if (groupMode != 2)
			{
				if (g != null)
				{
					return g.n(b) == L;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Outside mode 3, a node counts when g maps it to bxn by reference. In mode 3 the map
		/// under LyT.R decides, and if that map is missing every node counts.
		/// </summary>
		internal bool X(nD b, Lc g, aq h)
		{
			if (groupMode != 3)
			{
				if (g != null)
				{
					return g.n(b) == bxn;
				}
				return false;
			}
			Lc lc = h.nh(LyT.R);
			if (lc != null)
			{
				return lc.L(b);
			}
			return true;
		}

		/// <summary>
		/// Removes whichever map DetermineGroupMode registered for the current mode, so the two
		/// calls must be paired.
		/// </summary>
		private void ResetGroupMode(aq b)
		{
			switch (groupMode)
			{
				case 2:
					b.RI(Lyy.can);
					break;
				case 3:
					b.RI(LyT.R);
					break;
			}
			groupMode = 1;
		}

		/// <summary>
		/// With neither a subset map nor a mode map, every edge and node is marked true and the
		/// method returns early. Otherwise partitions start at 0 and are set as follows: subset
		/// handling moves outside nodes to 1, fix-bounds groups get 0 or 1, and nodes under a
		/// fix-contents group get that ancestor's index plus 2.
		/// </summary>
		private static void MarkFixedElements(aq b, gL g, gL h, int k)
		{
			Lc subset = b.nh(bxl);
			Lc modes = b.nh(R);
			if (modes == null && subset == null)
			{
				nL allEdges = b.gD();
				while (allEdges.u)
				{
					g.L(allEdges.X, true);
					allEdges.s();
				}
				ng allNodes = b.gp();
				while (((LU)allNodes).u)
				{
					h.L(allNodes.u, true);
					allNodes.s();
				}
				return;
			}
			int[] partitions = new int[((zaldaNia.jalsaTro.Algorithms.Graph)b).e];
			if (subset != null && k != 0)
			{
				if (k == 1)
				{
					int[] distances = new int[((zaldaNia.jalsaTro.Algorithms.Graph)b).e];
					ny distanceMap = gU.o(distances);
					vU.U((zaldaNia.jalsaTro.Algorithms.Graph)b, subset, distanceMap);
					ng nodes = b.gp();
					while (((LU)nodes).u)
					{
						int distance = distances[nodes.u.Q];
						// A node is near when it is in the subset or its distance is 0 to 4.
						// Negative distances fail the check and go to partition 1.
						bool near = subset.L(nodes.u) || (distance >= 0 && distance < 5);
						partitions[nodes.u.Q] = near ? 0 : 1;
						nodes.s();
					}
				}
				else
				{
					ng nodes = b.gp();
					while (((LU)nodes).u)
					{
						partitions[nodes.u.Q] = subset.L(nodes.u) ? 0 : 1;
						nodes.s();
					}
				}
			}
			if (kU.sb(b))
			{
				kU hierarchy = new kU(b);
				try
				{
					int fixedContents = 0;
					ng nodes = b.gp();
					while (((LU)nodes).u)
					{
						nD node = nodes.u;
						if (hierarchy.F(node))
						{
							bool inSubset = k == 0 || subset == null || subset.L(node);
							object mode = (modes != null) ? modes.n(node) : null;
							if (mode == null)
							{
								mode = bxm;
							}
							// Groups without an entry in the mode map default to bxm and so never
							// count here.
							if (mode == L && inSubset)
							{
								fixedContents++;
							}
							if (mode == bxn)
							{
								partitions[node.Q] = inSubset ? 0 : 1;
							}
						}
						nodes.s();
					}
					if (fixedContents > 0)
					{
						ng groups = b.gp();
						while (((LU)groups).u)
						{
							nD node = groups.u;
							nD parent = hierarchy.l(node);
							nD fixedAncestor = null;
							// modes is non-null here, because fixedContents can only grow from a
							// mode read from it. The walk continues to the root after a match, so
							// fixedAncestor ends as the outermost fix-contents ancestor.
							while ((object)parent != (object)hierarchy.b)
							{
								if (modes.n(parent) == L)
								{
									fixedAncestor = parent;
								}
								parent = hierarchy.l(parent);
							}
							if (fixedAncestor != null)
							{
								// Adding 2 keeps these ids clear of 0 and 1. For example, an
								// ancestor with index 7 gives partition 9 to everything under it,
								// so edges inside that group are not marked.
								partitions[node.Q] = fixedAncestor.Q + 2;
							}
							groups.s();
						}
					}
				}
				finally
				{
					hierarchy.l();
				}
			}
			nL edges = b.gD();
			while (edges.u)
			{
				LZ edge = edges.X;
				int sourcePartition = partitions[edge.b.Q];
				int targetPartition = partitions[edge.w.Q];
				// An edge is marked when either end is in partition 0 or its ends lie in different
				// partitions.
				g.L(edge, sourcePartition == 0 || targetPartition == 0 || sourcePartition != targetPartition);
				edges.s();
			}
			ng remaining = b.gp();
			while (((LU)remaining).u)
			{
				h.L(remaining.u, partitions[remaining.u.Q] == 0);
				remaining.s();
			}
		}

		/// <summary>
		/// Fix-bounds takes priority. Any group with mode bxn gives mode 3 and a marker map under
		/// LyT.R, whether or not it is in the subset. Failing that, in-scope fix-contents groups
		/// give mode 2 and a map under Lyy.can.
		/// </summary>
		private void DetermineGroupMode(aq b)
		{
			groupMode = 1;
			Lc subset = b.nh(bxl);
			Lc modes = b.nh(R);
			if ((modes != null || subset != null) && kU.sb(b))
			{
				kU hierarchy = new kU(b);
				try
				{
					int fixedContents = 0;
					int fixedBounds = 0;
					ng nodes = b.gp();
					while (((LU)nodes).u)
					{
						nD node = nodes.u;
						if (hierarchy.F(node))
						{
							bool inSubset = scope == 0 || subset == null || subset.L(node);
							object mode = (modes != null) ? modes.n(node) : null;
							if (mode == null)
							{
								mode = bxm;
							}
							if (mode == L && inSubset)
							{
								fixedContents++;
							}
							if (mode == bxn)
							{
								fixedBounds++;
							}
						}
						nodes.s();
					}
					if (fixedBounds > 0)
					{
						ny marked = gU.p();
						groupMode = 3;
						ng groups = b.gp();
						while (((LU)groups).u)
						{
							nD group = groups.u;
							// modes is non-null here, since fixedBounds can only count modes read
							// from it.
							if (hierarchy.F(group) && modes.n(group) == bxn)
							{
								marked.L(group, true);
							}
							groups.s();
						}
						b.X(LyT.R, marked);
					}
					else if (fixedContents > 0)
					{
						groupMode = 2;
						ny marked = gU.p();
						ng groups = b.gp();
						while (((LU)groups).u)
						{
							nD group = groups.u;
							if (hierarchy.F(group) && (scope == 0 || subset == null || subset.L(group)) && modes.n(group) == L)
							{
								marked.L(group, true);
							}
							groups.s();
						}
						b.X(Lyy.can, marked);
					}
				}
				finally
				{
					hierarchy.l();
				}
			}
		}

		private bool NeedsPostProcessing()
		{
			// stageMode is compared by reference. Mode 2 returns false even when
			// nodeEdgeOverlapAvoided is set.
			if ((object)stageMode != (object)LyS.u || groupMode == 3)
			{
				return true;
			}
			if (groupMode == 2)
			{
				return false;
			}
			return nodeEdgeOverlapAvoided;
		}

		private Lng CreateRoutingStage()
		{
			Lnk lnk = new Lnk();
			lnk.a(true);
			lnk.a(nodeDistance);
			Lng lng = new Lng(lnk, Lng.D, 0.0, 50.0);
			lng.a(Lng.D);
			lng.b(0.0);
			return lng;
		}

		private LLh CreateCoreLayout(aq b)
		{
			LLh lLh = new LLh(false);
			lLh.EI();
			if (scope != 0)
			{
				LLx lLx = new FixedNodeConfigurator();
				lLh.b(lLx);
			}
			LnT lnT;
			// The kU.sM result chooses between Lyi and LnT; a LyT stage is added only with Lyi and
			// only in mode 3.
			if (!kU.sM(b))
			{
				lnT = new Lyi();
				if (groupMode == 3)
				{
					lLh.a((LnL)new LyT());
				}
			}
			else
			{
				lnT = new LnT();
			}
			lnT.f(compactness);
			lLh.a((LnL)lnT);
			lLh.c(i);
			lLh.b(i);
			lLh.d(nodeSizeAware);
			LLZ lLZ = (LLZ)(object)lLh.aj();
			lLZ.a(nS.EC(maximumDuration * qualityTimeRatio * 0.8));
			double num = qualityTimeRatio;
			if (!nodeEdgeOverlapAvoided)
			{
				// Both values fall linearly with qualityTimeRatio. Ratio 0.6 gives 0.249 and 0.123
				// without overlap avoidance, and 0.258 and 0.126 with it.
				lLZ.a(0.6 - 0.585 * num);
				lLZ.b(0.3 - 0.295 * num);
			}
			else
			{
				lLZ.a(0.6 - 0.57 * num);
				lLZ.b(0.3 - 0.29 * num);
				// With overlap avoidance, lnT.d receives ten times the value from lnT.V().
				lnT.d(lnT.V() * 10.0);
			}
			stageMode.xx(lLh);
			if (nodeEdgeOverlapAvoided)
			{
				// The routing stage takes the value of lnT.k() and is added after stageMode.xx has
				// run.
				Lng lng = CreateRoutingStage();
				lng.b(lnT.k());
				lLh.a((Lny)lng);
			}
			return lLh;
		}

		/// <summary>
		/// Sets start time
		/// </summary>
		private void StartTimer()
		{
			startTime = nS.p();
		}

		/// <summary>
		/// Tests whether maximal running time is reached
		/// </summary>
		/// <returns>whether maximal running time is reached</returns>
		private bool IsTimeExceeded()
		{
			return nS.p() - startTime > maximumDuration;
		}

		private Lji CreateOrganicLayout()
		{
			// Returns null whenever scope is non-zero, so callers must handle a missing layout.
			if (scope != 0)
			{
				return null;
			}
			Lji result = new Lji();
			result.E = nodeSizeAware;
			return result;
		}

		private Lyy CreateHelperStage()
		{
			return new Lyy();
		}

		private void ConfigureOrganicLayout(Lji b)
		{
			b.EI();
			if (!base.f)
			{
				b.f = true;
			}
			b.Gu(new Ljn());
			// b.u is true for any qualityTimeRatio above zero.
			b.u = qualityTimeRatio > 0.0;
			b.d = nS.Ep(preferredEdgeLength);
			b.E = nodeSizeAware;
			b.j = deterministic;
			// The two branches do not join smoothly. At exactly 0.1 the lower branch passes 28 and
			// 92 to nS.Ep, while just above 0.1 the upper branch passes about 0.8 and 2.2.
			if (qualityTimeRatio > 0.1)
			{
				b.R = 2 + nS.Ep(qualityTimeRatio * 8.0);
				b.e = 8 + nS.Ep(qualityTimeRatio * 22.0);
				b.x = 15;
			}
			else
			{
				b.R = 2 + nS.Ep(28.0 * qualityTimeRatio / 0.1);
				b.e = 25 + nS.Ep(92.0 * qualityTimeRatio / 0.1);
				b.x = 15;
			}
		}

		private sealed class EdgeSourceFilter : gD
		{
			private readonly ny marks;

			public EdgeSourceFilter(ny b)
			{
				marks = b;
			}

			/// <summary>
			/// Accepts only edges whose source b is not marked; objects that are not edges are
			/// rejected.
			/// </summary>
			public override bool L(object b)
			{
				if (b is LZ)
				{
					LZ edge = (LZ)b;
					return !marks.L(edge.b);
				}
				return false;
			}
		}

		private sealed class LayoutLookup : gD
		{
			private readonly gS nodes;
			private readonly LLh layout;

			public LayoutLookup(gS b, LLh g)
			{
				nodes = b;
				layout = g;
			}

			public override object n(object b)
			{
				// Gives the stored layout for objects in nodes and null for every other object.
				if (nodes.Contains(b))
				{
					return layout;
				}
				return null;
			}
		}

		private sealed class LayoutBoundsProvider : xO
		{
			/// <summary>
			/// Bounds come straight from the node layout returned by b.nI; h is not used.
			/// </summary>
			public Lj y(aq b, nD g, nn h)
			{
				yn nodeLayout = b.nI(g);
				return new Lj.Ae(nodeLayout.u, nodeLayout.V, nodeLayout.h, nodeLayout.R);
			}
		}

		private sealed class InverseProvider : gD
		{
			private readonly Lc source;

			public InverseProvider(Lc b)
			{
				source = b;
			}

			public override bool L(object b)
			{
				// Returns the negation of source for every key.
				return !source.L(b);
			}
		}

		private sealed class FixedNodeConfigurator : LLx
		{
			/// <summary>
			/// Calls d(1.0) on the g.jn entry of every node outside the subset under bxl. When
			/// there is no subset map, nothing changes.
			/// </summary>
			public void cB(LLM b, LLF g)
			{
				aq graph = g.@do();
				Lc subset = graph.nh(bxl);
				if (subset != null)
				{
					ng nodes = graph.gp();
					while (((LU)nodes).u)
					{
						nD node = nodes.u;
						if (!subset.L(node))
						{
							g.jn(node).d(1.0);
						}
						nodes.s();
					}
				}
			}
		}

		internal sealed class TKo : gD
		{
			private Lc modes;
			private Lc subset;
			private aq graph;
			private readonly Lnn owner;

			internal TKo(Lnn b, aq g)
			{
				owner = b;
				graph = g;
				modes = g.nh(R);
				subset = g.nh(bxl);
			}

			/// <summary>
			/// A node counts when X or Gf accepts it, or when a subset map exists and the node is
			/// not in it. Both maps are read once in the constructor, so maps registered later are
			/// not seen.
			/// </summary>
			public override bool L(object b)
			{
				nD node = (nD)b;
				if (owner.X(node, modes, graph) || owner.Gf(node, modes))
				{
					return true;
				}
				if (subset == null)
				{
					return false;
				}
				return !subset.L(node);
			}
		}

		internal sealed class TKb : xO
		{
			private readonly xO inner;
			private Lc selection;
			private object selectionKey;

			public TKb(xO b, Lc g)
			{
				selection = null;
				selectionKey = null;
				selection = g;
				inner = b;
			}

			/// <summary>
			/// Nodes outside selection use inner unchanged. For selected nodes with h.P false, the
			/// inner bounds are merged with the layout from b.nv through vE.oU.n, changed in place.
			/// </summary>
			public Lj y(aq b, nD g, nn h)
			{
				if (selectionKey != null)
				{
					selection = b.nh(selectionKey);
				}
				if (selection == null || !selection.L(g))
				{
					return inner.y(b, g, h);
				}
				if (!h.P)
				{
					Lj bounds = inner.y(b, g, h);
					yn layout = b.nv(g);
					double minX = vE.oU.n(bounds.u, layout.u, 'ǘ', 413);
					double minY = vE.oU.n(bounds.h, layout.V, 'ϟ', 922);
					double maxX = vE.oU.n(bounds.P, layout.u + layout.h, '˄', 642);
					double maxY = vE.oU.n(bounds.D, layout.V + layout.R, 'ʍ', 715);
					bounds.K(minX, minY, maxX - minX, maxY - minY);
					return bounds;
				}
				yn nodeLayout = b.nv(g);
				// A zero width or height in the layout is first filled from the inner provider's
				// size, so the returned box takes that size.
				if (nodeLayout.h == 0.0 || nodeLayout.R == 0.0)
				{
					Lj size = inner.y(b, g, h);
					nodeLayout.a(size.E, size.r);
				}
				return new Lj.Ae(nodeLayout.u, nodeLayout.V, nodeLayout.h, nodeLayout.R);
			}
		}
	}
}
