/*
 * Runs a layout on a graph after marking which nodes and edges may move, then puts the graph back
 * as it found it. Ok builds node and edge marks in MarkScope from the scope key cdw and the
 * group-mode key cdx, and remembers where the first unmarked node sits. When clustering is on, it
 * wraps clusters in temporary group nodes, then registers any missing component data and edge
 * filter before calling base.Ok. Its finally block undoes each of these steps and passes that
 * node's offset to RG.U. The shared field groupModeState, set by PrepareGroupModes, lets one
 * graph-wide mode take precedence over per-node cdx values in IsFixBoundsGroup, IsFixContentsGroup
 * and HasRestrictions.
 */
using S;
using System;
using Object = System.Object;
namespace S
{
   /// <summary>Organic layout algorithm with support for group node modes, a layout scope,
   /// node labels and automatic clustering.
   /// </summary>
   public partial class DDO:Oq
	{
		/// <summary>The data key that marks the nodes that belong to the layout scope.
		/// </summary>
		public static readonly Object cdw = DKH.h;
		
		/// <summary>The data key that is used to store and retrieve the group node
		/// mode of each group node. Possible values are <code>GROUP_NODE_MODE_NORMAL</code>,
		/// <code>GROUP_NODE_MODE_FIX_BOUNDS</code>, and
		/// <code>GROUP_NODE_MODE_FIX_CONTENTS</code>.
		/// </summary>
		public static readonly Object cdx = "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";
		
		/// <summary>The group node mode that applies when no mode is given.
		/// </summary>
		public static readonly Object cdy = "GROUP_NODE_MODE_NORMAL";
		
		/// <summary>The group node mode that keeps the bounds of a group.
		/// </summary>
		public static readonly Object cdz = "GROUP_NODE_MODE_FIX_BOUNDS";
		
		/// <summary>The group node mode that keeps the contents of a group.
		/// </summary>
		public static readonly Object cea = "GROUP_NODE_MODE_FIX_CONTENTS";
		
		public static readonly Object ceb = DKH.chp;
		
		/// <summary>
		/// Values of groupModeState: NORMAL leaves the decision to per-node cdx values, and
		/// PrepareGroupModes switches to one of the other two when it finds a group with that mode.
		/// </summary>
		private const short NORMAL = 1;
		private const short FIX_CONTENTS = 2;
		private const short FIX_BOUNDS = 3;
		
		/// <summary>
		/// Set by StartTimer and read by IsTimeExceeded; the two values from eC.L are subtracted,
		/// so both calls must use the same clock.
		/// </summary>
		private long startTime;
		private double ratio = 0.6;
		private long maximumDuration = 30000L;
		
		/// <summary>
		/// Read in Ok and PrepareGroupModes: 0 puts every node in scope, 1 also lets MarkScope take
		/// nodes near the selection, and any other non-zero value uses selection membership alone.
		/// </summary>
		private sbyte scope;
		private double compactness = 0.5;
		private double edgeRatio = 0.4;
		/// <summary>
		/// Copied into preferredEdgeLength only by the constructor, so setting k later leaves R
		/// unchanged.
		/// </summary>
		private double defaultEdgeLength = 40;
		
		private double preferredEdgeLength;
		private double valueY;
		
		/// <summary>
		/// Reset to NORMAL at the start of PrepareGroupModes and by ResetGroupModes, so a mode from
		/// one run does not carry into the next.
		/// </summary>
		private short groupModeState = NORMAL;
		private bool optionJ;
		private bool optionB;
		private bool optionK;
		private CR shapeProvider;
		private DKy restriction;
		/// <summary>
		/// Filled by EnlargeNodesByLabels, then read and handed to graph.DX by RestoreNodeSizes;
		/// the two must run as a pair with labelsConsidered unchanged between them.
		/// </summary>
		private eX originalSizes;
		/// <summary>
		/// Written back into the stage's H by v once the layout finishes.
		/// </summary>
		private double stageValue;
		private bool clusteringEnabled;
		/// <summary>
		/// Passed to Ms.v when clusters are computed in ClusterGroupBuilder.CreateGroups.
		/// </summary>
		private double clusteringQuality = 0.5;
		private bool optionC;
		private bool optionM;
		private bool optionH = true;
		private bool labelsConsidered;
		
		public virtual double E
		{
			get
			{
				return edgeRatio;
			}
			
			set
			{
				// Both bounds are inclusive, so 0 and 1 are accepted and the old value is kept
				// when an exception is thrown.
				if (value >= 0 && value <= 1)
				{
					edgeRatio = value;
				}
				else
				{
					throw new System.ArgumentException(value + " not in [0,1]");
				}
			}
			
		}
		public virtual bool h
		{
			get
			{
				return optionH;
			}
			
			set
			{
				optionH = value;
			}
			
		}
		public virtual bool N
		{
			get
			{
				return clusteringEnabled;
			}
			
			set
			{
				clusteringEnabled = value;
			}
			
		}
		public virtual double G
		{
			get
			{
				return clusteringQuality;
			}
			
			set
			{
				// Same inclusive range [0,1] as E; a rejected value leaves clusteringQuality
				// unchanged.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentException("Quality must be within [0,1]");
				}
				clusteringQuality = value;
			}
			
		}
		public virtual bool a
		{
			get
			{
				return labelsConsidered;
			}
			
			set
			{
				labelsConsidered = value;
			}
			
		}
		public DDO()
		{
			// Takes the field initializer value of 40, which has already run when the constructor
			// body starts.
			preferredEdgeLength = defaultEdgeLength;
			shapeProvider = new Cu();
			restriction = DKy.b;
			base.t = false;
			((ne) base.I).h = nK.H;
		}
		
        public virtual CR ShapeProvider
		{
			get
			{
				return shapeProvider;
			}
			
			set
			{
				// Null is rejected, so shapeProvider is never null after construction.
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				shapeProvider = value;
			}
			
		}

		public virtual bool m
		{
			get
			{
				return optionM;
			}
			
			set
			{
				optionM = value;
			}
			
		}
		public virtual bool C
		{
			get
			{
				return optionC;
			}
			
			set
			{
				optionC = value;
			}
			
		}
		
		/// <summary>Performs the layout on the provided graph instance and keeps the
		/// first node outside the scope at its original location.
		/// </summary>
		public override void Ok(KX graph)
		{
			// nm receives the edge marks and reversedEdges the node marks, because MarkScope takes
			// its edge map first and its node map second.
			eL nm = graph.pb();
			eX reversedEdges = graph.pN();
			MarkScope(graph, nm, reversedEdges, (int) (sbyte) e);
			eP fixedNode = null;
			DR fixedNodeLocation = null;
			eR it = graph.pL();
			// Skips every node whose mark is true, so the loop stops at the first node outside the
			// scope, or runs off the end when all nodes are marked.
			while (it.L)
			{
				eP n = it.A;
				if (reversedEdges.q(n))
				{
					it.h();
				}
				else
				{
					break;
				}
			}
			// With no unmarked node, fixedNode stays null and the finally block does not move the
			// graph.
			if (it.L)
			{
				eP n = it.A;
				fixedNode = n;
				fixedNodeLocation = graph.H(n);
			}
			ClusterGroupBuilder nodeHider = null;
			if (clusteringEnabled)
			{
				// CreateGroups receives the node marks and also marks the cluster nodes it adds,
				// so they count as in scope for base.Ok.
				nodeHider = new ClusterGroupBuilder(this, graph);
				nodeHider.CreateGroups(reversedEdges);
			}
			Oy stage = base.o as Oy;
			if (stage != null)
			{
				J(graph, stage);
			}
			Db componentData = null;
			if (base.g && base.B is Ow)
			{
				// Data is registered only when no provider exists under Ow.auf, and componentData
				// records that this method added it, so the finally block removes only what was
				// added here.
				if (graph.Od(Ow.auf) == null)
				{
					componentData = nm;
					((zaldaNia.jalsaTro.Algorithms.Graph) graph).B(Ow.auf, nm);
				}
			}
			KO edgeFilter = null;
			if (base.K && base.I is ne)
			{
				// Same rule as the component data: an existing provider under ne.a is left alone,
				// and edgeFilter is non-null only when this method registered one.
				if (graph.Od(ne.a) == null)
				{
					edgeFilter = new FixedSourceEdgeFilter(reversedEdges);
					((zaldaNia.jalsaTro.Algorithms.Graph) graph).B(ne.a, edgeFilter);
				}
			}
			
			try
			{
				// Everything after this call sits in a finally block, so registered providers,
				// marks and cluster nodes are undone even when the layout throws.
				base.Ok(graph);
			}
			finally
			{
				if (stage != null)
				{
					v(graph, stage);
				}
				if (componentData != null)
				{
					graph.DH(Ow.auf);
				}
				if (edgeFilter != null)
				{
					graph.DH(ne.a);
				}
				// The maps from pb and pN are handed to DQ and DX only after the cluster groups
				// and providers that point at them have been dealt with above.
				graph.DQ(nm);
				graph.DX(reversedEdges);
				if (clusteringEnabled)
				{
					nodeHider.Restore();
				}
				if (fixedNode != null)
				{
					// Offset of the remembered node from its recorded position; for example, a
					// recorded S of 100 against a current U of 80 gives tx = 20.
					double tx = fixedNodeLocation.S - graph.U(fixedNode);
					double ty = fixedNodeLocation.J - graph.Q(fixedNode);
					// A zero offset on both axes skips the call to RG.U over all nodes.
					if (tx != 0 || ty != 0)
					{
						RG.U(graph, graph.pL(), tx, ty);
					}
				}
			}
		}

		protected virtual void v(KX graph, Oy @do)
		{
			// Removes Oy.G from the graph only when optionM is set, and then writes stageValue
			// back into the stage.
			if (optionM)
			{
				graph.DH(Oy.G);
			}
			@do.H = stageValue;
		}
		public override bool eA(KX b)
		{
			// Any non-null graph is accepted.
			return b != null;
		}
		
		private void EnlargeNodesByLabels(KX graph)
		{
			if (labelsConsidered)
			{
				jH hierarchy = new jH(graph);
				originalSizes = graph.pN();
				for (eR it = graph.pL(); it.L; it.h())
				{
					eP node = it.A;
					// Nodes for which hierarchy.P is true keep their size and are given no entry
					// in originalSizes.
					if (hierarchy.P(node))
					{
						continue;
					}
					Da bounds = graph.Z(node);
					ue[] labels = graph.Oy((object) node);
					for (int i = 0; i < labels.Length; i++)
					{
						// Union returns the other box when one is null, so a node with no labels
						// keeps its bounds from graph.Z.
						bounds = Union(bounds, labels[i].E);
					}
					// The size is stored before the node is resized, so RestoreNodeSizes can bring
					// it back.
					originalSizes.h(node, graph.r(node));
					DR center = graph.H(node);
					// Built from the distances between the center and the two sides of the
					// combined box, plus 1e-05; for a center at x = 50 and a box from 20 to 90,
					// those distances are 30 and 40. The node gets twice the result as width.
					double halfWidth = Pn.I(PR.x(center.a_ - bounds.c_, bounds.c_ + ((Dy) bounds).L - center.a_, 617, 527) + 1e-05, 268, 'Ŭ');
					double halfHeight = Pn.I(PR.x(center.b_ - bounds.D, bounds.D + ((Dy) bounds).D - center.b_, 518, 608) + 1e-05, 560, 'ɐ');
					graph.H(node, 2d * halfWidth, 2d * halfHeight);
					// The center read before resizing is set again, so the node grows around its
					// old center.
					graph.E(node, center);
				}
				hierarchy.X();
			}
		}
		
		private void RestoreNodeSizes(KX graph)
		{
			if (labelsConsidered)
			{
				for (eR it = graph.pL(); it.L; it.h())
				{
					eP node = it.A;
					// Only nodes enlarged by EnlargeNodesByLabels have an entry, so other nodes
					// are not touched.
					if (originalSizes.u(node) != null)
					{
						DR center = graph.H(node);
						graph.r(node, (Dy) originalSizes.u(node));
						// The current center is restored after the size change, so any move made
						// by the layout is kept.
						graph.E(node, center);
					}
				}
				graph.DX(originalSizes);
			}
		}
		
		private Da Union(Da first, Da second)
		{
			// With both inputs null the result is null.
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = DXH.S(first.c_, second.c_, 'ù', 252);
			double maxX = PR.x(first.c_ + ((Dy) first).L, second.c_ + ((Dy) second).L, 246, 144);
			double minY = DXH.S(first.D, second.D, 'ȏ', 522);
			double maxY = PR.x(first.D + ((Dy) first).D, second.D + ((Dy) second).D, 110, 8);
			// Width and height are the differences between the combined far and near coordinates
			// on each axis.
			return new Da(minX, minY, maxX - minX, maxY - minY);
		}
		
		private Db ExcludeFixContentsDescendants(KX graph, Db nodes)
		{
			jH hierarchy = new jH(graph);
			eX visited = Kw.I();
			eX result = Kw.I();
			for (eR it = graph.pL(); it.L; it.h())
			{
				eP node = it.A;
				// Starts as a copy of the nodes mask for every node; only descendants of
				// fix-contents groups are changed afterwards.
				result.C(node, nodes.q(node));
			}
			Db modes = graph.Od(cdx);
			for (eR it = graph.pL(); it.L; it.h())
			{
				eP node = it.A;
				// visited skips a group whose descendants an outer group has already cleared; the
				// group itself keeps its value from nodes.
				if (hierarchy.P(node) && IsFixContentsGroup(node, modes) && !visited.q(node))
				{
					for (eR descendants = hierarchy.X(node).H(); descendants.L; descendants.h())
					{
						eP descendant = descendants.A;
						result.C(descendant, false);
						visited.C(descendant, true);
					}
				}
			}
			hierarchy.X();
			return result;
		}
		
		internal bool IsFixContentsGroup(eP node, Db modes)
		{
			// In FIX_CONTENTS state every node counts, whatever its cdx value.
			if (groupModeState == FIX_CONTENTS)
			{
				return true;
			}
			if (modes == null)
			{
				return false;
			}
			// The comparison uses == on object, which is reference equality, so the map must
			// return the cea instance itself.
			return modes.u(node) == cea;
		}
		
		internal bool IsFixBoundsGroup(eP node, Db modes, KX graph)
		{
			if (groupModeState == FIX_BOUNDS)
			{
				// In FIX_BOUNDS state the registered DKs.N map decides; without that map, every
				// node counts.
				Db fixedBounds = graph.Od(DKs.N);
				if (fixedBounds == null)
				{
					return true;
				}
				return fixedBounds.q(node);
			}
			if (modes == null)
			{
				return false;
			}
			return modes.u(node) == cdz;
		}
		
		private void ResetGroupModes(KX graph)
		{
			// Removes whichever provider PrepareGroupModes registered for the current state;
			// NORMAL registered nothing, so nothing is removed.
			switch (groupModeState)
			{
				case FIX_CONTENTS:
					graph.DH(DKH.cho);
					break;
				case FIX_BOUNDS:
					graph.DH(DKs.N);
					break;
			}
			groupModeState = NORMAL;
		}
		
		private static void MarkScope(KX graph, KM edgeMarks, KM nodeMarks, int scope)
		{
			Db selection = graph.Od(cdw);
			Db modes = graph.Od(cdx);
			// With neither key present, every edge and node is marked and no classes are computed.
			if (modes == null && selection == null)
			{
				for (eD ec = graph.pj(); ec.L; ((Df) ec).h())
				{
					edgeMarks.C(ec.h, true);
				}
				for (eR nc = graph.pL(); nc.L; nc.h())
				{
					nodeMarks.C(nc.A, true);
				}
				return;
			}
			// Class per node index: 0 means in scope, 1 means outside, and k + 2 means inside the
			// outermost fix-contents group whose K is k. The array starts at 0, so every node is
			// in scope unless a step below changes it.
			int[] classes = new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).A];
			if (selection != null && scope != 0)
			{
				if (scope == 1)
				{
					int[] distances = new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).A];
					eX distanceMap = Kw.v(distances);
					sO.L(graph, selection, distanceMap);
					for (eR nc = graph.pL(); nc.L; nc.h())
					{
						bool selected = selection.q(nc.A);
						int distance = distances[nc.A.K];
						// Selected nodes, and nodes whose entry written through distanceMap by
						// sO.L is from 0 to 4, get class 0; with scope 0 this block is skipped and
						// all nodes stay 0.
						classes[nc.A.K] = selected || (distance >= 0 && distance < 5) ? 0 : 1;
					}
				}
				else
				{
					for (eR nc = graph.pL(); nc.L; nc.h())
					{
						classes[nc.A.K] = selection.q(nc.A) ? 0 : 1;
					}
				}
			}
			if (jH.I(graph))
			{
				jH hierarchy = new jH(graph);
				try
				{
					int fixContentsCount = 0;
					for (eR nc = graph.pL(); nc.L; nc.h())
					{
						eP node = nc.A;
						if (!hierarchy.P(node))
						{
							continue;
						}
						// With scope 0 or no selection every group counts as in scope.
						bool inScope = scope == 0 || selection == null || selection.q(node);
						object mode = modes != null ? modes.u(node) : null;
						if (mode == null)
						{
							mode = cdy;
						}
						if (mode == cea && inScope)
						{
							fixContentsCount++;
						}
						if (mode == cdz)
						{
							// Fix-bounds groups override the earlier class: 0 when in scope, 1
							// otherwise.
							classes[node.K] = inScope ? 0 : 1;
						}
					}
					// modes is non-null here, since a positive count needs a mode equal to cea,
					// which only a non-null modes can give.
					if (fixContentsCount > 0)
					{
						for (eR nc = graph.pL(); nc.L; nc.h())
						{
							eP node = nc.A;
							eP outermost = null;
							// The walk goes up to the root and keeps overwriting outermost, so the
							// last fix-contents ancestor found, the outermost one, wins.
							for (eP parent = hierarchy.K(node); parent != hierarchy.o; parent = hierarchy.K(parent))
							{
								if (modes.u(parent) == cea)
								{
									outermost = parent;
								}
							}
							if (outermost != null)
							{
								// Adding 2 keeps group-derived classes apart from 0 and 1; a node
								// under a group with K = 7 gets class 9.
								classes[node.K] = outermost.K + 2;
							}
						}
					}
				}
				finally
				{
					hierarchy.X();
				}
			}
			for (eD ec = graph.pj(); ec.L; ((Df) ec).h())
			{
				Dz edge = ec.h;
				int sourceClass = classes[edge.c.K];
				int targetClass = classes[edge.J.K];
				// An edge is marked when either end is in scope or its ends lie in different
				// classes; two nodes both in class 9 give an unmarked edge.
				edgeMarks.C(edge, sourceClass == 0 || targetClass == 0 || sourceClass != targetClass);
			}
			for (eR nc = graph.pL(); nc.L; nc.h())
			{
				nodeMarks.C(nc.A, classes[nc.A.K] == 0);
			}
		}
		
		private void PrepareGroupModes(KX graph)
		{
			groupModeState = NORMAL;
			Db selection = graph.Od(cdw);
			Db modes = graph.Od(cdx);
			// Without cdx or cdw data, or when jH.I is false, groupModeState stays NORMAL and
			// nothing is registered.
			if ((modes != null || selection != null) && jH.I(graph))
			{
				jH hierarchy = new jH(graph);
				try
				{
					int fixContentsCount = 0;
					int fixBoundsCount = 0;
					for (eR nc = graph.pL(); nc.L; nc.h())
					{
						eP node = nc.A;
						if (!hierarchy.P(node))
						{
							continue;
						}
						bool inScope = scope == 0 || selection == null || selection.q(node);
						object mode = modes != null ? modes.u(node) : null;
						if (mode == null)
						{
							mode = cdy;
						}
						if (mode == cea && inScope)
						{
							fixContentsCount++;
						}
						if (mode == cdz)
						{
							// Fix-bounds groups are counted whether or not they are in scope,
							// unlike fix-contents groups.
							fixBoundsCount++;
						}
					}
					// Fix-bounds mode takes precedence: when any such group exists, fix-contents
					// groups are not registered at all.
					if (fixBoundsCount > 0)
					{
						eX fixedBounds = Kw.I();
						groupModeState = FIX_BOUNDS;
						for (eR nc = graph.pL(); nc.L; nc.h())
						{
							eP node = nc.A;
							if (hierarchy.P(node) && modes.u(node) == cdz)
							{
								fixedBounds.C(node, true);
							}
						}
						((zaldaNia.jalsaTro.Algorithms.Graph) graph).B(DKs.N, fixedBounds);
					}
					else if (fixContentsCount > 0)
					{
						groupModeState = FIX_CONTENTS;
						eX fixedContents = Kw.I();
						for (eR nc = graph.pL(); nc.L; nc.h())
						{
							eP node = nc.A;
							// Only in-scope fix-contents groups go into the map registered under
							// DKH.cho.
							if (hierarchy.P(node)
								&& (scope == 0 || selection == null || selection.q(node))
								&& modes.u(node) == cea)
							{
								fixedContents.C(node, true);
							}
						}
						((zaldaNia.jalsaTro.Algorithms.Graph) graph).B(DKH.cho, fixedContents);
					}
				}
				finally
				{
					hierarchy.X();
				}
			}
		}
		
		private bool HasRestrictions()
		{
			// The checks run in order: a restriction other than DKy.b or FIX_BOUNDS state gives
			// true, FIX_CONTENTS state gives false even when optionC is set, and only then does
			// optionC decide.
			bool restricted = restriction != DKy.b;
			if (restricted)
			{
				return true;
			}
			if (groupModeState == FIX_BOUNDS)
			{
				return true;
			}
			if (groupModeState == FIX_CONTENTS)
			{
				return false;
			}
			return optionC;
		}
		
		private DDf CreateStage()
		{
			DDa settings = new DDa();
			settings.a(true);
			settings.a(preferredEdgeLength);
			// The preferredEdgeLength read here is the one current at call time, not the
			// constructor value.
			DDf stage = new DDf(settings, DDf.E, 0d, 50d);
			stage.a(DDf.E);
			stage.b(0d);
			return stage;
		}
		
		private void StartTimer()
		{
			startTime = eC.L();
		}
		
		private bool IsTimeExceeded()
		{
			// Strictly greater, so elapsed time equal to maximumDuration is not yet exceeded; with
			// maximumDuration 0, any positive elapsed time is.
			return eC.L() - startTime > maximumDuration;
		}
		
		private DqG CreateScopeData()
		{
			// Scope data is built only for scope 0; any other scope gives null.
			if (scope != 0)
			{
				return null;
			}
			DqG data = new DqG();
			data.N = optionB;
			return data;
		}
		
		private DKH CreateCore()
		{
			return new DKH();
		}
		
		public virtual double Q
		{
			get
			{
				return ratio;
			}
			
			set
			{
				// Inclusive range [0,1], as with the other ratio settings.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentException("Ratio must lie within [0,1]");
				}
				ratio = value;
			}
			
		}
		public virtual long S
		{
			get
			{
				return maximumDuration;
			}
			
			set
			{
				// Zero is allowed; only negative values are rejected.
				if (value < 0L)
				{
					throw new System.ArgumentException("Maximum duration must be non-negative.");
				}
				maximumDuration = value;
			}
			
		}
		public virtual Dqa e
		{
			get
			{
				return (Dqa) scope;
			}
			
			set
			{
				// Stored as sbyte; Ok and MarkScope read it back as an int through the same casts.
				scope = (sbyte) value;
			}
			
		}
		public virtual double P
		{
			get
			{
				return compactness;
			}
			
			set
			{
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentException("Compactness must lie within [0,1]");
				}
				compactness = value;
			}
			
		}
		public virtual double k
		{
			get
			{
				return defaultEdgeLength;
			}
			
			set
			{
				defaultEdgeLength = value;
			}
			
		}
		public virtual double R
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
		public virtual bool j
		{
			get
			{
				return optionJ;
			}
			
			set
			{
				optionJ = value;
			}
			
		}
		public virtual bool B
		{
			get
			{
				return optionB;
			}
			
			set
			{
				optionB = value;
			}
			
		}
		public virtual double y
		{
			get
			{
				return valueY;
			}
			
			set
			{
				valueY = value;
			}
			
		}
		public virtual bool OptionK
		{
			get
			{
				return optionK;
			}
			
			set
			{
				optionK = value;
			}
			
		}
		public virtual DKy Restriction
		{
			get
			{
				return restriction;
			}
			
			set
			{
				restriction = value;
			}
			
		}
		
		internal sealed class CenteringShapeProvider : CR
		{
			private readonly CR inner;
			
			public CenteringShapeProvider(CR inner)
			{
				this.inner = inner;
			}
			
			public Ds u(KX graph, eP node, eK nodes)
			{
				// When nodes.E is true, shape.p gets the node's U and Q minus half of shape.u and
				// shape.G; for U = 100 and u = 20 the first coordinate is 90. Otherwise the inner
				// shape is returned as is.
				if (((DX) nodes).E)
				{
					Ds shape = inner.u(graph, node, nodes);
					double x = graph.U(node);
					double y = graph.Q(node);
					shape.p(x - shape.u * 0.5, y - shape.G * 0.5, shape.u, shape.G);
					return shape;
				}
				return inner.u(graph, node, nodes);
			}
		}
		
		private sealed class NonFixedMarker : KO
		{
			private readonly Db fixedNodes;
			
			public NonFixedMarker(Db fixedNodes)
			{
				this.fixedNodes = fixedNodes;
			}
			
			public override object u(object b)
			{
				// Nodes missing from fixedNodes map to the string "nonfixed"; all others map to
				// null.
				if (!fixedNodes.q(b))
				{
					return "nonfixed";
				}
				return null;
			}
		}
		
		internal sealed class ClusterGroupBuilder
		{
			private KX graph;
			private KI.XL grouping;
			private eP[] clusterNodes;
			private readonly DDO owner;
			
			public ClusterGroupBuilder(DDO owner, KX graph)
			{
				this.owner = owner;
				grouping = null;
				clusterNodes = null;
				this.graph = graph;
			}
			
			/// <summary>
			/// Node marks come from the caller and also receive the new cluster nodes, so a null
			/// marks works only for the candidate check.
			/// </summary>
			public void CreateGroups(eX marks)
			{
				eK candidates = new eK();
				eK topGroups = new eK();
				eX groupFlags = Kw.I();
				eX clusterIds = Kw.I();
				eX parents = Kw.I();
				jH hierarchy = new jH(graph);
				for (eR it = graph.pL(); it.L; it.h())
				{
					eP node = it.A;
					// -1 means no cluster; after Ms.v runs, only nodes with an id of 0 or more are
					// moved under a cluster node.
					clusterIds.G(node, -1);
					if (marks == null || marks.q(node))
					{
						candidates.Add(node);
					}
					groupFlags.C(node, hierarchy.P(node));
					parents.h(node, hierarchy.K(node));
					// Only groups whose parent is the hierarchy root hierarchy.o are collected as
					// top groups.
					if (hierarchy.P(node) && hierarchy.K(node) == hierarchy.o)
					{
						topGroups.Add(node);
					}
				}
				eM helperEdges = new eM();
				for (eR it = topGroups.H(); it.L; it.h())
				{
					eP group = it.A;
					for (eD ec = hierarchy.H(group).c(); ec.L; ((Df) ec).h())
					{
						Dz edge = ec.h;
						if (edge.J != group)
						{
							// For each top group, an edge listed by hierarchy.H(group) whose
							// target is not the group gives a new edge from that edge's source to
							// the group; these edges are passed to graph.H once clustering is
							// done.
							helperEdges.Add(graph.Q(edge.c, group));
						}
					}
				}
				hierarchy.X();
				jH groupHierarchy = new jH(graph);
				for (eR it = topGroups.H(); it.L; it.h())
				{
					eP group = it.A;
					for (eD ec = groupHierarchy.v(group).c(); ec.L; ((Df) ec).h())
					{
						Dz edge = ec.h;
						if (edge.c != group)
						{
							// Mirror of the first pass, using groupHierarchy.v: an edge whose
							// source is not the group gives a new edge from the group to that
							// edge's target.
							helperEdges.Add(graph.Q(group, edge.J));
						}
					}
				}
				Kb hider = new Kb(graph);
				for (eR it = topGroups.H(); it.L; it.h())
				{
					hider.SO(groupHierarchy.X(it.A));
				}
				groupHierarchy.X();
				hider.X();
				// The ids are filled while the top groups' contents from groupHierarchy.X are
				// passed to the hider, and hider.U runs right after; the value returned sets how
				// many cluster nodes are created.
				int clusterCount = Ms.v(graph, clusterIds, owner.clusteringQuality, 0, int.MaxValue, false);
				hider.U();
				for (eD ec = helperEdges.c(); ec.L; ((Df) ec).h())
				{
					graph.H(ec.h);
				}
				clusterNodes = new eP[clusterCount];
				grouping = new KI.XL(graph);
				for (int i = 0; i < clusterNodes.Length; i++)
				{
					clusterNodes[i] = graph.W();
					// Each cluster node is flagged in groupFlags and set in marks, so the grouping
					// treats it as a group and MarkScope-style checks see it as in scope.
					graph.H(clusterNodes[i], 1d, 1d);
					groupFlags.C(clusterNodes[i], true);
					marks.C(clusterNodes[i], true);
				}
				grouping.Q(uD.S, groupFlags);
				for (eR it = candidates.H(); it.L; it.h())
				{
					eP node = it.A;
					int cluster = clusterIds.m(node);
					if (cluster >= 0)
					{
						// Only candidates with a cluster id are moved; every other node keeps the
						// parent read from the hierarchy.
						parents.h(node, clusterNodes[cluster]);
					}
				}
				grouping.Q(uD.y, parents);
				grouping.Q(uD.W, new IdentityProvider());
				// The node marks are registered under cdw, so the layout's scope includes the new
				// cluster nodes.
				grouping.Q(DDO.cdw, marks);
			}
			
			public void Restore()
			{
				// Both null checks allow Restore to run even when CreateGroups never ran or failed
				// part way.
				if (clusterNodes != null)
				{
					for (int i = 0; i < clusterNodes.Length; i++)
					{
						graph.X(clusterNodes[i]);
					}
				}
				if (grouping != null)
				{
					grouping.c();
				}
			}
			
			private sealed class IdentityProvider : KO
			{
				public IdentityProvider()
				{
				}
				
				public override object u(object b)
				{
					return b;
				}
			}
		}
		
		private sealed class FixedSourceEdgeFilter : KO
		{
			private readonly eX movableNodes;
			
			public FixedSourceEdgeFilter(eX movableNodes)
			{
				this.movableNodes = movableNodes;
			}
			
			public override bool q(object b)
			{
				if (b is Dz)
				{
					Dz edge = (Dz) b;
					// Accepts an edge only when its source is unmarked; any object that is not an
					// edge is rejected.
					return !movableNodes.q(edge.c);
				}
				return false;
			}
		}
		
		private sealed class MembershipValueProvider : KO
		{
			private readonly KH members;
			private readonly DDX value;
			
			public MembershipValueProvider(KH members, DDX value)
			{
				this.members = members;
				this.value = value;
			}
			
			public override object u(object b)
			{
				// Members map to the shared value; all other objects map to null.
				if (members.Contains(b))
				{
					return value;
				}
				return null;
			}
		}
		
		private sealed class BoundsShapeProvider : CR
		{
			public BoundsShapeProvider()
			{
			}
			
			public Ds u(KX graph, eP node, eK nodes)
			{
				// The shape is built from the four components of graph.Oi for the node.
				RR bounds = graph.Oi(node);
				return new Ds.Nt(bounds.A, bounds.L, bounds.h, bounds.N);
			}
		}
		
		private sealed class NegatedProvider : KO
		{
			private readonly Db source;
			
			public NegatedProvider(Db source)
			{
				this.source = source;
			}
			
			public override bool q(object b)
			{
				return !source.q(b);
			}
		}
		
		private sealed class UnfixedNodeHandler : DDD
		{
			public UnfixedNodeHandler()
			{
			}
			
			public void wR(DDe b, DDK d)
			{
				KX graph = d.@do();
				Db selection = graph.Od(DDO.cdw);
				// Without a cdw map nothing is set; otherwise each node outside the selection has
				// d.Aj(node).d called with 1.
				if (selection != null)
				{
					for (eR it = graph.pL(); it.L; it.h())
					{
						eP node = it.A;
						if (!selection.q(node))
						{
							d.Aj(node).d(1d);
						}
					}
				}
			}
		}
		
		internal sealed class GroupFixedFilter : KO
		{
			private Db modes;
			private Db selection;
			private KX graph;
			private readonly DDO owner;
			
			internal GroupFixedFilter(DDO owner, KX graph)
			{
				this.owner = owner;
				this.graph = graph;
				// Both maps are read once here, so providers registered after construction are not
				// seen by q.
				modes = graph.Od(DDO.cdx);
				selection = graph.Od(DDO.cdw);
			}
			
			public override bool q(object b)
			{
				eP node = (eP) b;
				// Fix-bounds and fix-contents groups are always accepted; other nodes are accepted
				// only when a selection exists and does not contain them.
				if (owner.IsFixBoundsGroup(node, modes, graph) || owner.IsFixContentsGroup(node, modes))
				{
					return true;
				}
				if (selection == null)
				{
					return false;
				}
				return !selection.q(node);
			}
		}
		
		internal sealed class FixedGroupShapeProvider : CR
		{
			private readonly CR inner;
			private readonly Db marks;
			
			public FixedGroupShapeProvider(CR inner, Db marks)
			{
				this.marks = marks;
				this.inner = inner;
			}
			
			public Ds u(KX graph, eP node, eK nodes)
			{
				// Nodes without a mark fall through to the inner provider.
				if (marks == null || !marks.q(node))
				{
					return inner.u(graph, node, nodes);
				}
				if (((DX) nodes).E)
				{
					RR bounds = graph.Oh(node);
					// A zero width or height makes bounds take the inner shape's u and G, so the
					// shape never comes out empty.
					if (bounds.h == 0d || bounds.N == 0d)
					{
						Ds shape = inner.u(graph, node, nodes);
						bounds.q(shape.u, shape.G);
					}
					return new Ds.Nt(bounds.A, bounds.L, bounds.h, bounds.N);
				}
				Ds result = inner.u(graph, node, nodes);
				RR current = graph.Oh(node);
				// Otherwise the inner shape's coordinates are combined with the node's current box
				// on each axis, and result.p gets the combined origin and the differences as width
				// and height.
				double minX = DXH.S(result.K, current.A, 'ť', 352);
				double minY = DXH.S(result.R, current.L, 'ɒ', 599);
				double maxX = PR.x(result.A, current.A + current.h, 18, 116);
				double maxY = PR.x(result.j, current.L + current.N, 275, 373);
				result.p(minX, minY, maxX - minX, maxY - minY);
				return result;
			}
		}
	}
}
