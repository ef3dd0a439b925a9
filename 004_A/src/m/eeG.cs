/*
 * Holds validated settings for a layout run and the steps that prepare a graph before the run and
 * undo those changes afterwards. The preparation and undo steps come in pairs that share fields:
 * ConfigureScope and RestoreScope share savedValue, EnlargeNodesByLabels and RestoreNodeSizes
 * share originalSizes, and PrepareGroupModes and CleanUpGroupModes share groupMode. Each pair must
 * run around the layout in that order. CreateLayouter builds and tunes an eeN from the current
 * fields. The nested classes answer per-node or per-edge lookups from scope subsets, group modes
 * and bounds.
 */
using System;

namespace m
{
	public class eeG:RJ
	{
		private long startTime = 0L;
		private double qualityTimeRatio = 1d;
		private long maximumDuration = Wi.W(30) * 1000L;
		/// <summary>
		/// Zero means no scope restriction. Any other value makes CreateLayouter add a ScopeHandler
		/// and makes CreateComponentLayout return null.
		/// </summary>
		private sbyte scope;
		private double compactness = 0.85;
		private double balance = 0.85;
		private double preferredEdgeLength = 250d;
		private double spacing = 1d;
		private bool componentLayout = true;
		private bool deterministic = true;
		private double lowerBound = 0d;
		private bool strictScope = false;
		private aR nodeBoundsProvider;
		private eDx stageConfigurator;
		private bool exactMode = false;
		public static readonly object NodeSubsetKey = eDL.btr;
		public static readonly object GroupNodeModeKey = "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";
		public static readonly object GroupNodeModeNormal = "GROUP_NODE_MODE_NORMAL";
		public static readonly object GroupNodeModeFixBounds = "GROUP_NODE_MODE_FIX_BOUNDS";
		public static readonly object GroupNodeModeFixContents = "GROUP_NODE_MODE_FIX_CONTENTS";
		public static readonly object AdditionalDataKey = eDL.bts;
		/// <summary>
		/// Set to 1 (normal), 2 (fixed-contents map registered under eDL.a) or 3 (fixed-bounds map
		/// registered under eTU.S) by PrepareGroupModes. CleanUpGroupModes removes the map and puts
		/// it back to 1.
		/// </summary>
		private short groupMode = 1;
		private bool restrictToScope;
		/// <summary>
		/// Holds settings.V from ConfigureScope until RestoreScope writes it back.
		/// </summary>
		private double savedValue;
		private bool autoClustering = false;
		private double quality = 1d;
		private bool avoidOverlaps = false;
		private bool considerNodeLabels = false;
		/// <summary>
		/// Filled by EnlargeNodesByLabels with each resized node's previous size, then read and
		/// disposed by RestoreNodeSizes.
		/// </summary>
		private WR originalSizes;

		public virtual double Balance {
			get {
				return balance;
			}
			set {
				// Both ends are allowed, so 0 and 1 are accepted. The same inclusive check guards
				// Quality, QualityTimeRatio and Compactness.
				if (value < 0d || value > 1d) {
					throw new ArgumentException(yJ.RRz.V<object, object>(value, " not in [0,1]", 381, 370));
				}
				else {
					balance = value;
				}
			}
		}


		public virtual bool AvoidOverlaps {
			get {
				return avoidOverlaps;
			}
			set {
				avoidOverlaps = value;
			}
		}


		public virtual bool AutoClustering {
			get {
				return autoClustering;
			}
			set {
				autoClustering = value;
			}
		}


		public virtual double Quality {
			get {
				return quality;
			}
			set {
				if (value < 0d || value > 1d) {
					throw new ArgumentException("Quality must be within [0,1]");
				}
				else {
					quality = value;
				}
			}
		}


		public virtual bool ConsiderNodeLabels {
			get {
				return considerNodeLabels;
			}
			set {
				considerNodeLabels = value;
			}
		}


		public virtual aR NodeBoundsProvider {
			get {
				return nodeBoundsProvider;
			}
			set {
				// Null is rejected here, so the field can only be null while it still holds its
				// default.
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				else {
					nodeBoundsProvider = value;
				}
			}
		}


		public virtual bool RestrictToScope {
			get {
				return restrictToScope;
			}
			set {
				restrictToScope = value;
			}
		}


		public virtual bool ExactMode {
			get {
				return exactMode;
			}
			set {
				exactMode = value;
			}
		}


		/// <summary>
		/// Must be followed by RestoreScope on the same settings and graph. With restrictToScope
		/// set and a scope chosen, j becomes 32 for a strict scope or 96 (32 + 64) otherwise, and a
		/// non-strict scope also replaces V with LowerBound. A NonFixedProvider is registered under
		/// CT.apg only when the graph has a node subset.
		/// </summary>
		protected virtual void ConfigureScope(TK graph, CT settings) {
			// The incoming value is saved so RestoreScope can put it back exactly.
			savedValue = settings.V;
			if (restrictToScope) {
				if (scope != 0) {
					settings.j = (UH) (sbyte) (32 + (strictScope ? 0 : 64));
					if (!strictScope) {
						settings.V = LowerBound;
					}
					WH subset = graph.Pt(NodeSubsetKey);
					if (subset != null) {
						graph.j(CT.apg, new eeG.NonFixedProvider(subset));
					}
				}
				else {
					// Masking with -33 clears only the bit of value 32 and keeps the other bits.
					settings.j = (UH) ((sbyte) settings.j & -33);
				}
			}
			// Until RestoreScope the settings value is raised to at least lowerBound.
			settings.V = eWG.L(settings.V, lowerBound, 489, 388);
		}


		protected virtual void RestoreScope(TK graph, CT settings) {
			// Removes CT.apg whenever restrictToScope is set, even on runs where ConfigureScope
			// registered no provider.
			if (restrictToScope) {
				graph.rI(CT.apg);
			}
			settings.V = savedValue;
		}


		public override bool RV(TK f) {
			return !(f == null);
		}


		/// <summary>
		/// For each non-group node, the node's box is merged with every label box. The node is then
		/// resized to twice a half-extent per axis, computed from the center-to-edge distances of
		/// that merged box plus 1e-05. Setting the center again keeps the node in place, so a label
		/// on one side grows both sides equally.
		/// </summary>
		private void EnlargeNodesByLabels(TK graph) {
			if (considerNodeLabels) {
				KK hierarchy = new KK(graph);
				originalSizes = graph.VP();
				WB nodes = graph.VD();
				while(nodes.Q) {
					WC node = nodes.f;
					if (!hierarchy.RR(node)) {
						WL bounds = graph.wj(node);
						xL[] labels = graph.Pn(node);
						int index = 0;
						while(index < labels.Length) {
							xL label = labels[index];
							bounds = Union(bounds, label.U);
							index++;
						}
						originalSizes.U((object) node, (object) graph.wm(node));
						ex center = graph.s(node);
						double halfWidth = pO.Uz.a(eWG.L(center.f - bounds.u, bounds.u + bounds.L - center.f, 991, 946) + 1e-05, 806, 830);
						double halfHeight = pO.Uz.a(eWG.L(center.a_ - bounds.V, bounds.V + bounds.a - center.a_, 388, 489) + 1e-05, 787, 779);
						graph.R(node, 2d * halfWidth, 2d * halfHeight);
						graph.V(node, center);
					}
					nodes.L();
				}
				hierarchy.p();
			}
		}


		/// <summary>
		/// Relies on originalSizes having been filled by EnlargeNodesByLabels in the same run. Only
		/// nodes with a stored size are touched, so group nodes keep their size. Each node is
		/// resized around its current center.
		/// </summary>
		private void RestoreNodeSizes(TK graph) {
			if (considerNodeLabels) {
				WB nodes = graph.VD();
				while(nodes.Q) {
					WC node = nodes.f;
					if (originalSizes.U((object) node) != null) {
						ex center = graph.s(node);
						graph.E(node, (WT) originalSizes.U((object) node));
						graph.V(node, center);
					}
					nodes.L();
				}
				graph.ra(originalSizes);
			}
		}


		/// <summary>
		/// A null on either side returns the other argument unchanged. Otherwise the result starts
		/// at minX, minY and spans maxX - minX by maxY - minY.
		/// </summary>
		private WL Union(WL first, WL second) {
			if (first == null) {
				return second;
			}
			if (second == null) {
				return first;
			}
			double minX = eTi.m(first.u, second.u, 'Ͷ', '͊');
			double maxX = eWG.L(first.u + first.L, second.u + second.L, 375, 282);
			double minY = eTi.m(first.V, second.V, 'Ŋ', 'Ŷ');
			double maxY = eWG.L(first.V + first.a, second.V + second.a, 53, 88);
			return new WL(minX, minY, maxX - minX, maxY - minY);
		}


		/// <summary>
		/// Returns a new map. Each node starts with its flag from movable. Every descendant of a
		/// group whose contents are fixed is then forced to false, while the group itself keeps its
		/// own flag. handled stops a group that is already a descendant of an outer fixed group
		/// from being walked again.
		/// </summary>
		private WH ExcludeFixedContents(TK graph, WH movable) {
			KK hierarchy = new KK(graph);
			WR handled = TJ.m();
			WR result = TJ.m();
			WB nodes = graph.VD();
			while(nodes.Q) {
				WC node = nodes.f;
				result.O((object) node, movable.O(node));
				nodes.L();
			}
			WH groupModes = graph.Pt(GroupNodeModeKey);
			WB groups = graph.VD();
			while(groups.Q) {
				WC groupNode = groups.f;
				if (hierarchy.RR(groupNode) && IsFixContents(groupNode, groupModes) && !handled.O((object) groupNode)) {
					Wp descendants = hierarchy.RH(groupNode);
					WB descendantCursor = descendants.r();
					while(descendantCursor.Q) {
						WC descendant = descendantCursor.f;
						result.O((object) descendant, false);
						handled.O((object) descendant, true);
						descendantCursor.L();
					}
				}
				groups.L();
			}
			hierarchy.p();
			return result;
		}


		/// <summary>
		/// In groupMode 2 every node counts as fixed-contents whatever the map says. Otherwise the
		/// map value is compared by reference with GroupNodeModeFixContents, so only that same
		/// object matches.
		/// </summary>
		internal bool IsFixContents(WC node, WH groupModes) {
			if (groupMode != 2) {
				if (groupModes == null) {
					return false;
				}
				return groupModes.U(node) == GroupNodeModeFixContents;
			}
			return true;
		}


		/// <summary>
		/// In groupMode 3 the answer comes from the map PrepareGroupModes registered under eTU.S.
		/// If that map is missing, every node counts as fixed-bounds.
		/// </summary>
		internal bool IsFixBounds(WC node, WH groupModes, TK graph) {
			if (groupMode == 3) {
				WH fixedBounds = graph.Pt(eTU.S);
				if (fixedBounds == null) {
					return true;
				}
				return fixedBounds.O(node);
			}
			if (groupModes == null) {
				return false;
			}
			return groupModes.U(node) == GroupNodeModeFixBounds;
		}


		private void CleanUpGroupModes(TK graph) {
			// Only the map for the current mode is removed. Mode 1 registered nothing, so it has
			// nothing to remove.
			switch (groupMode) {
				case 2: {
					graph.rI(eDL.a);
					break;
				}
				case 3: {
					graph.rI(eTU.S);
					break;
				}
				case 1: {
					break;
				}
			}
			groupMode = 1;
		}


		/// <summary>
		/// Gives each node a level: 0 is free, 1 is outside the scope, and 2 or more means inside a
		/// fixed-contents group. Each node flag is true only on level 0. Each edge flag is true
		/// when its source is on level 0 or its ends are on different levels. With no subset and no
		/// group modes, every edge and node is flagged true.
		/// </summary>
		private static void MarkEdgesAndNodes(TK graph, Tm edgeFlags, Tm nodeFlags, int scopeMode) {
			WH subset = graph.Pt(NodeSubsetKey);
			WH groupModes = graph.Pt(GroupNodeModeKey);
			if (groupModes == null && subset == null) {
				Wm edges = graph.VA();
				while(edges.Q) {
					edgeFlags.O(edges.M, true);
					edges.L();
				}
				WB nodes = graph.VD();
				while(nodes.Q) {
					nodeFlags.O(nodes.f, true);
					nodes.L();
				}
				return;
			}
			int[] levels = new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).A];
			if (subset != null && scopeMode != 0) {
				// In mode 1 the subset grows by nearby nodes. A node at distance 3 gets level 0,
				// while a node at distance 5, or at a negative (unreached) distance, gets level 1
				// unless it is in the subset.
				if (scopeMode == 1) {
					int[] distances = new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).A];
					WR distanceMap = TJ.q(distances);
					pJ.w((zaldaNia.jalsaTro.Algorithms.Graph) graph, subset, distanceMap);
					WB nodes = graph.VD();
					while(nodes.Q) {
						bool inSubset = subset.O(nodes.f);
						int distance = distances[nodes.f.s];
						levels[nodes.f.s] = inSubset || (distance >= 0 && distance < 5) ? 0 : 1;
						nodes.L();
					}
				}
				else {
					WB nodes = graph.VD();
					while(nodes.Q) {
						levels[nodes.f.s] = subset.O(nodes.f) ? 0 : 1;
						nodes.L();
					}
				}
			}
			if (KK.Rv(graph)) {
				KK hierarchy = new KK(graph);
				try {
					int fixedContentGroups = 0;
					WB groups = graph.VD();
					while(groups.Q) {
						WC groupNode = groups.f;
						if (hierarchy.RR(groupNode)) {
							bool inScope = scopeMode == 0 || subset == null || subset.O(groupNode);
							object mode = groupModes != null ? groupModes.U(groupNode) : null;
							mode = mode != null ? mode : GroupNodeModeNormal;
							// Only in-scope fixed-contents groups are counted. Fixed-bounds groups
							// are relabeled 0 or 1 by scope regardless of their earlier level.
							if (mode == GroupNodeModeFixContents && inScope) {
								fixedContentGroups++;
							}
							if (mode == GroupNodeModeFixBounds) {
								levels[groupNode.s] = inScope ? 0 : 1;
							}
						}
						groups.L();
					}
					// Reached only when some map value was GroupNodeModeFixContents, so groupModes
					// is non-null inside this block.
					if (fixedContentGroups > 0) {
						WB descendants = graph.VD();
						while(descendants.Q) {
							WC child = descendants.f;
							WC ancestor = hierarchy.p(child);
							WC outermost = null;
							// The walk goes up to the root J and keeps the last match, which is
							// the outermost fixed-contents ancestor.
							while(ancestor != hierarchy.J) {
								if (groupModes.U(ancestor) == GroupNodeModeFixContents) {
									outermost = ancestor;
								}
								ancestor = hierarchy.p(ancestor);
							}
							if (outermost != null) {
								// Offsetting by the group's s value plus 2 gives each outermost
								// group its own level. For example, if outer group H has s = 7,
								// everything inside H gets level 9. Edges within H are then
								// unflagged, while an edge from level 9 to level 0 is flagged.
								levels[child.s] = outermost.s + 2;
							}
							descendants.L();
						}
					}
				}
				finally {
					hierarchy.p();
				}
			}
			Wm edgeCursor = graph.VA();
			while(edgeCursor.Q) {
				Wv edge = edgeCursor.M;
				int sourceLevel = levels[edge.c.s];
				int targetLevel = levels[edge.M.s];
				edgeFlags.O(edge, sourceLevel == 0 || sourceLevel != targetLevel);
				edgeCursor.L();
			}
			WB nodeCursor = graph.VD();
			while(nodeCursor.Q) {
				nodeFlags.O(nodeCursor.f, levels[nodeCursor.f.s] == 0);
				nodeCursor.L();
			}
		}


		/// <summary>
		/// Runs only when the graph has group modes or a subset and also passes KK.Rv. Fixed-bounds
		/// groups are counted whatever their scope, but fixed-contents groups are counted only when
		/// in scope.
		/// </summary>
		private void PrepareGroupModes(TK graph) {
			groupMode = 1;
			WH subset = graph.Pt(NodeSubsetKey);
			WH groupModes = graph.Pt(GroupNodeModeKey);
			if ((groupModes != null || subset != null) && KK.Rv(graph)) {
				KK hierarchy = new KK(graph);
				try {
					int fixedContents = 0;
					int fixedBounds = 0;
					WB nodes = graph.VD();
					while(nodes.Q) {
						WC node = nodes.f;
						if (hierarchy.RR(node)) {
							bool inScope = scope == 0 || subset == null || subset.O(node);
							object mode = groupModes != null ? groupModes.U(node) : null;
							mode = mode != null ? mode : GroupNodeModeNormal;
							if (mode == GroupNodeModeFixContents && inScope) {
								fixedContents++;
							}
							if (mode == GroupNodeModeFixBounds) {
								fixedBounds++;
							}
						}
						nodes.L();
					}
					// Fixed bounds take precedence: if any fixed-bounds group exists, mode 3 is
					// chosen and fixed-contents groups get no map at all.
					if (fixedBounds > 0) {
						WR fixedBoundsMap = TJ.m();
						groupMode = 3;
						WB groups = graph.VD();
						while(groups.Q) {
							WC groupNode = groups.f;
							if (hierarchy.RR(groupNode) && groupModes.U(groupNode) == GroupNodeModeFixBounds) {
								fixedBoundsMap.O((object) groupNode, true);
							}
							groups.L();
						}
						graph.j(eTU.S, fixedBoundsMap);
					}
					else if (fixedContents > 0) {
						groupMode = 2;
						WR fixedContentsMap = TJ.m();
						WB groups = graph.VD();
						while(groups.Q) {
							WC groupNode = groups.f;
							if (hierarchy.RR(groupNode)
							    && (scope == 0 || subset == null || subset.O(groupNode))
							    && groupModes.U(groupNode) == GroupNodeModeFixContents) {
								fixedContentsMap.O((object) groupNode, true);
							}
							groups.L();
						}
						graph.j(eDL.a, fixedContentsMap);
					}
				}
				finally {
					hierarchy.p();
				}
			}
		}


		/// <summary>
		/// A configurator other than the eDx.O instance always forces true. After that, mode 3
		/// gives true, mode 2 gives false, and any other mode follows exactMode.
		/// </summary>
		private bool RequiresRestrictedLayout() {
			bool customConfigurator = !((object) stageConfigurator == (object) eDx.O);
			if (customConfigurator) {
				return true;
			}
			if (groupMode == 3) {
				return true;
			}
			if (groupMode == 2) {
				return false;
			}
			return exactMode;
		}


		/// <summary>
		/// Feeds the spacing field into the eWW it wraps. CreateLayouter adds this stage only in
		/// exact mode.
		/// </summary>
		private eez CreateStage() {
			eWW f = new eWW();
			f.a(true);
			f.a(spacing);
			eez h = new eez(f, eez.Y, 0d, 50d);
			h.a(eez.Y);
			h.b(0d);
			return h;
		}


		/// <summary>
		/// Requires StageConfigurator to be set, since its Ie is called unconditionally. The core
		/// type depends on KK.Ra(graph), and an eTU is added only on the eDT branch in groupMode 3.
		/// </summary>
		private eeN CreateLayouter(TK graph) {
			eeN layouter = new eeN(false);
			layouter.kW();
			if (scope != 0) {
				eeB handler = new eeG.ScopeHandler();
				layouter.b(handler);
			}
			eeU core;
			if (KK.Ra(graph)) {
				core = new eeU();
			}
			else {
				core = new eDT();
				if (groupMode == 3) {
					layouter.a((eeq) new eTU());
				}
			}
			core.f(compactness);
			layouter.a((eeq) core);
			layouter.c(PreferredEdgeLength);
			layouter.b(PreferredEdgeLength);
			layouter.d(deterministic);
			eey annealing = (eey) layouter.aj();
			// The time budget is 80% of the scaled duration. For example, a MaximumDuration of
			// 10000 with a ratio of 0.5 gives 4000.
			annealing.a(Wi.yV(maximumDuration * qualityTimeRatio * 0.8));
			double ratio = qualityTimeRatio;
			// Both annealing values fall as the ratio rises. In exact mode a ratio of 1 gives 0.03
			// and 0.01, and a ratio of 0 gives 0.6 and 0.3. The non-exact factors go lower, to
			// 0.015 and 0.005 at a ratio of 1.
			if (exactMode) {
				annealing.a(0.6 - 0.57 * ratio);
				annealing.b(0.3 - 0.29 * ratio);
				core.d(core.G() * 10d);
			}
			else {
				annealing.a(0.6 - 0.585 * ratio);
				annealing.b(0.3 - 0.295 * ratio);
			}
			// The configurator is called after all settings above are applied, and before the
			// exact-mode stage is appended.
			stageConfigurator.Ie(layouter);
			if (exactMode) {
				eez stage = CreateStage();
				stage.b(core.k());
				layouter.a((eWL) stage);
			}
			return layouter;
		}


		private void StartTimer() {
			startTime = Wi.w();
		}


		/// <summary>
		/// Compares the time elapsed since StartTimer with maximumDuration. Without an earlier
		/// StartTimer, it measures from the initial zero.
		/// </summary>
		private bool IsTimeExceeded() {
			return (Wi.w() - startTime) > maximumDuration;
		}


		private epT CreateComponentLayout() {
			// Callers must handle null here, because component layout is built only for runs
			// without a scope.
			if (scope != 0) {
				return null;
			}
			else {
				epT f = new epT();
				f.D = deterministic;
				return f;
			}
		}


		private eDL CreateHelper() {
			return new eDL();
		}


		public virtual double QualityTimeRatio {
			get {
				return qualityTimeRatio;
			}
			set {
				if (value < 0d || value > 1d) {
					throw new System.ArgumentException("Ratio must lie within [0,1]");
				}
				else {
					qualityTimeRatio = value;
				}
			}
		}


		/// <summary>
		/// Zero is accepted. Together with QualityTimeRatio, this value sets the annealing budget
		/// in CreateLayouter and the limit in IsTimeExceeded.
		/// </summary>
		public virtual long MaximumDuration {
			get {
				return maximumDuration;
			}
			set {
				if (value < 0L) {
					throw new System.ArgumentException("Maximum duration must be non-negative.");
				}
				else {
					maximumDuration = value;
				}
			}
		}


		public virtual epW Scope {
			get {
				return (epW) scope;
			}
			set {
				scope = (sbyte) value;
			}
		}


		public virtual double Compactness {
			get {
				return compactness;
			}
			set {
				if (value < 0d || value > 1d) {
					throw new ArgumentException("Compactness must lie within [0,1]");
				}
				else {
					compactness = value;
				}
			}
		}


		public virtual double PreferredEdgeLength {
			get {
				return preferredEdgeLength;
			}
			set {
				preferredEdgeLength = value;
			}
		}


		public virtual double Spacing {
			get {
				return spacing;
			}
			set {
				spacing = value;
			}
		}


		public virtual bool ComponentLayout {
			get {
				return componentLayout;
			}
			set {
				componentLayout = value;
			}
		}


		public virtual bool Deterministic {
			get {
				return deterministic;
			}
			set {
				deterministic = value;
			}
		}


		/// <summary>
		/// ConfigureScope uses this value twice: as the replacement for V under a non-strict scope,
		/// and in the final update of V.
		/// </summary>
		public virtual double LowerBound {
			get {
				return lowerBound;
			}
			set {
				lowerBound = value;
			}
		}


		public virtual bool StrictScope {
			get {
				return strictScope;
			}
			set {
				strictScope = value;
			}
		}


		public virtual eDx StageConfigurator {
			get {
				return stageConfigurator;
			}
			set {
				stageConfigurator = value;
			}
		}
		/// <summary>
		/// When i.k is set, it keeps the inner result's t and w extents and moves the box so the
		/// node's w and m coordinates sit at its middle. Otherwise it passes the inner result
		/// through unchanged.
		/// </summary>
		internal sealed class CenteredBoundsProvider:aR
		{
			private readonly aR inner;

			public CenteredBoundsProvider(aR f) {
				inner = f;
			}


			public eJ n(TK f, WC h, Wp i) {
				if (i.k) {
					eJ bounds = inner.n(f, h, i);
					double centerX = f.w(h);
					double centerY = f.m(h);
					bounds.O(centerX - bounds.t * 0.5, centerY - bounds.w * 0.5, bounds.t, bounds.w);
					return bounds;
				}
				return inner.n(f, h, i);
			}
		}

		/// <summary>
		/// Registered by ConfigureScope under CT.apg. It returns the marker string for nodes
		/// outside the subset and null for subset members.
		/// </summary>
		private sealed class NonFixedProvider:Tp
		{
			private readonly WH subset;

			public NonFixedProvider(WH f) {
				subset = f;
			}


			public override object U(object f) {
				if (!subset.O(f)) {
					return "nonfixed";
				}
				return null;
			}


		}

		/// <summary>
		/// Apply groups marked nodes under new cluster nodes through temporary data providers, and
		/// Restore removes those nodes and providers. Restore must follow Apply before the graph is
		/// used normally again.
		/// </summary>
		internal sealed class ClusterHelper
		{
			private TK graph;
			private Ty.Fc dataProviders;
			private WC[] clusterNodes = null;
			private readonly eeG owner;

			public ClusterHelper(eeG f, TK h) {
				owner = f;
				dataProviders = null;
				clusterNodes = null;
				graph = h;
			}


			/// <summary>
			/// Every node starts with cluster id -1 and keeps its hierarchy parent.
			/// </summary>
			public void Apply(WR marks) {
				Wp candidates = new Wp();
				Wp topLevelGroups = new Wp();
				WR groupFlags = TJ.m();
				WR clusterIds = TJ.m();
				WR parents = TJ.m();
				KK hierarchy = new KK(graph);
				WB nodes = graph.VD();
				while(nodes.Q) {
					WC node = nodes.f;
					clusterIds.L((object) node, -1);
					if (marks == null || marks.O((object) node)) {
						candidates.Add(node);
					}
					groupFlags.O((object) node, hierarchy.RR(node));
					parents.U((object) node, (object) hierarchy.p(node));
					if (hierarchy.RR(node) && hierarchy.p(node) == hierarchy.J) {
						topLevelGroups.Add(node);
					}
					nodes.L();
				}
				Ws helperEdges = new Ws();
				WB groupCursor = topLevelGroups.r();
				// For each top-level group, helper edges are added between the group and the
				// outside ends of its contents' edges. The group then carries its contents'
				// connections while those contents are hidden during clustering.
				while(groupCursor.Q) {
					WC groupNode = groupCursor.f;
					Wm incoming = hierarchy.Ry(groupNode).m();
					while(incoming.Q) {
						Wv edge = incoming.M;
						if (edge.M != groupNode) {
							helperEdges.Add(graph.x(edge.c, groupNode));
						}
						incoming.L();
					}
					groupCursor.L();
				}
				hierarchy.p();
				KK innerHierarchy = new KK(graph);
				WB outerCursor = topLevelGroups.r();
				while(outerCursor.Q) {
					WC groupNode = outerCursor.f;
					Wm outgoing = innerHierarchy.RJ(groupNode).m();
					while(outgoing.Q) {
						Wv edge = outgoing.M;
						if (edge.c != groupNode) {
							helperEdges.Add(graph.x(groupNode, edge.M));
						}
						outgoing.L();
					}
					outerCursor.L();
				}
				TU hider = new TU(graph);
				WB hideCursor = topLevelGroups.r();
				while(hideCursor.Q) {
					hider.gJ(innerHierarchy.RH(hideCursor.f));
					hideCursor.L();
				}
				innerHierarchy.p();
				hider.ff();
				// Clustering runs on the reduced graph with the owner's quality. The contents are
				// unhidden and the helper edges removed right after, so later steps see the
				// original edges.
				int clusterCount = Bs.d(graph, clusterIds, owner.quality, 0, int.MaxValue, false);
				hider.fM();
				Wm helperCursor = helperEdges.m();
				while(helperCursor.Q) {
					graph.rq(helperCursor.M);
					helperCursor.L();
				}
				// Each cluster gets a new 1 x 1 node, flagged as a group and added to marks.
				// Candidates with a cluster id of 0 or more are reparented to their cluster node,
				// while those still at -1 keep their old parent.
				clusterNodes = new WC[clusterCount];
				dataProviders = new Ty.Fc(graph);
				int index = 0;
				while(index < clusterNodes.Length) {
					clusterNodes[index] = graph.w();
					graph.R(clusterNodes[index], 1d, 1d);
					groupFlags.O((object) clusterNodes[index], true);
					marks.O((object) clusterNodes[index], true);
					++index;
				}
				dataProviders.c(Dz.N, groupFlags);
				WB candidateCursor = candidates.r();
				while(candidateCursor.Q) {
					WC node = candidateCursor.f;
					int cluster = clusterIds.L((object) node);
					if (cluster >= 0) {
						parents.U((object) node, (object) clusterNodes[cluster]);
					}
					candidateCursor.L();
				}
				dataProviders.c(Dz.c, parents);
				dataProviders.c(Dz.w, new eeG.ClusterHelper.IdentityProvider());
				dataProviders.c(eeG.NodeSubsetKey, marks);
			}


			/// <summary>
			/// Either step is skipped if Apply did not create it, so calling Restore early does not
			/// touch the graph.
			/// </summary>
			public void Restore() {
				int index;
				if (clusterNodes != null) {
					for (index = 0; index < clusterNodes.Length; index++) {
						graph.r(clusterNodes[index]);
					}
				}
				if (dataProviders != null) {
					dataProviders.o();
				}
			}


			private sealed class IdentityProvider:Tp
			{
				public IdentityProvider() {
				}


				/// <summary>
				/// Returns the key itself, so each node serves as its own id.
				/// </summary>
				public override object U(object f) {
					return f;
				}


			}
		}

		private sealed class SourceFilter:Tp
		{
			private readonly WR flags;

			public SourceFilter(WR f) {
				flags = f;
			}


			/// <summary>
			/// True only for edges whose source node is unflagged. Any other object gives false.
			/// </summary>
			public override bool O(object f) {
				if (f is Wv) {
					Wv edge = (Wv) f;
					return !flags.O((object) edge.c);
				}
				return false;
			}


		}

		private sealed class LayouterProvider:Tp
		{
			private readonly TR members;
			private readonly eeN layouter;

			public LayouterProvider(TR h, eeN l) {
				members = h;
				layouter = l;
			}


			/// <summary>
			/// Hands the shared layouter to members of the set and null to everything else.
			/// </summary>
			public override object U(object h) {
				if (members.Contains(h)) {
					return layouter;
				}
				return null;
			}


		}

		private sealed class LayoutBoundsProvider:aR
		{
			public LayoutBoundsProvider() {
			}


			/// <summary>
			/// Copies the node's PM box into a new eJ.pF.
			/// </summary>
			public eJ n(TK f, WC h, Wp i) {
				DW bounds = f.PM(h);
				return new eJ.pF(bounds.q, bounds.C, bounds.O, bounds.m);
			}


		}

		private sealed class NegatedProvider:Tp
		{
			private readonly WH provider;

			public NegatedProvider(WH f) {
				provider = f;
			}


			/// <summary>
			/// Inverts every answer of the wrapped provider.
			/// </summary>
			public override bool O(object f) {
				return !provider.O(f);
			}


		}

		private sealed class ScopeHandler:eeB
		{
			public ScopeHandler() {
			}


			/// <summary>
			/// Without a node subset nothing changes. Otherwise every node outside the subset gets
			/// d(1d) on its aO entry.
			/// </summary>
			public void dg(eeR f, eeC h) {
				TK graph = h.@do();
				WH subset = graph.Pt(eeG.NodeSubsetKey);
				if (subset != null) {
					WB nodes = graph.VD();
					while(nodes.Q) {
						WC node = nodes.f;
						if (!subset.O(node)) {
							h.aO(node).d(1d);
						}
						nodes.L();
					}
				}
			}


		}

		internal sealed class FixedNodeProvider:Tp
		{
			private WH groupModes = null;
			private WH subset = null;
			private TK graph = null;
			private readonly eeG owner;

			internal FixedNodeProvider(eeG f, TK h) {
				owner = f;
				graph = h;
				groupModes = h.Pt(eeG.GroupNodeModeKey);
				subset = h.Pt(eeG.NodeSubsetKey);
			}


			/// <summary>
			/// Checks in order: fixed bounds, then fixed contents, then outside the subset. The
			/// group-mode and subset maps were captured in the constructor, but IsFixBounds reads
			/// eTU.S from the graph on each call. In groupMode 2 every node counts as fixed.
			/// </summary>
			public override bool O(object f) {
				WC node = (WC) f;
				bool isFixed;
				if (owner.IsFixBounds(node, groupModes, graph)) {
					isFixed = true;
				}
				else {
					if (owner.IsFixContents(node, groupModes)) {
						isFixed = true;
					}
					else {
						if (subset != null) {
							isFixed = !subset.O(node);
						}
						else {
							isFixed = false;
						}
					}
				}
				return isFixed;
			}


		}

		internal sealed class GroupBoundsProvider:aR
		{
			private readonly aR baseProvider;
			private WH marker = null;
			private object markerKey = null;

			public GroupBoundsProvider(aR f, WH h) {
				marker = null;
				markerKey = null;
				marker = h;
				baseProvider = f;
			}


			public eJ n(TK f, WC h, Wp i) {
				// markerKey stays null in the shown code, so the map given to the constructor is
				// the one used.
				if (markerKey != null) {
					marker = f.Pt(markerKey);
				}
				if (marker == null || !marker.O(h)) {
					return baseProvider.n(f, h, i);
				}
				// A marked node with i.k set reports its own PW box. A zero O or m extent is first
				// filled in from the base provider's t and w.
				if (i.k) {
					DW bounds = f.PW(h);
					if (bounds.O == 0d || bounds.m == 0d) {
						eJ computed = baseProvider.n(f, h, i);
						bounds.x(computed.t, computed.w);
					}
					return new eJ.pF(bounds.q, bounds.C, bounds.O, bounds.m);
				}
				// Otherwise the result is the merge of the base provider's box and the node's own
				// box, written back into the base result.
				eJ result = baseProvider.n(f, h, i);
				DW nodeBounds = f.PW(h);
				double minX = eTi.m(result.m, nodeBounds.q, 'Ǫ', 'ǖ');
				double minY = eTi.m(result.a, nodeBounds.C, 'ʶ', 'ʊ');
				double maxX = eWG.L(result.L, nodeBounds.q + nodeBounds.O, 585, 548);
				double maxY = eWG.L(result.I, nodeBounds.C + nodeBounds.m, 980, 953);
				result.O(minX, minY, maxX - minX, maxY - minY);
				return result;
			}
		}
	}
}
