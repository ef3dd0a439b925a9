/*
 * Runs a layout over a grouped graph in separate passes: one for each group laid out separately,
 * and a final one for the top level. Each pass sees only the nodes laid out together. Before a
 * pass, edges that cross into a separately laid out group are redirected to the group node, and
 * their port candidates are translated into the group's frame. After the pass these edges are
 * reconnected, and the point where each path leaves a node is recorded to steer later candidate
 * placement. Each group then gets bounds from its content and its location is remembered, so that
 * after the top-level pass MoveContents can shift the nested content by how far each group moved.
 * Most state lives in fields filled and released inside AJ, and at its end every data provider
 * that was removed or replaced is put back.
 */
#region Using directives

using System;

#endregion

namespace A
{

	/// <summary>
	/// Lays out a grouped graph recursively: the content of each group node is
	/// arranged with its own layouter, starting with the innermost groups. After
	/// that the bounds of the group node are calculated from its content. Edges
	/// that cross a group boundary are temporarily attached to the group node
	/// and get port candidates on its sides.
	/// </summary>
	public class JCL : ZE
	{
		/// <summary>
		/// Base cost of generated port candidates; CreateCandidatesAlongSide adds one for every
		/// candidate that is not in the middle of its side.
		/// </summary>
		private const double DefaultCandidateCost = 1d;
		/// <summary>
		/// Added to a candidate's cost when it lies within CrossingTolerance of a point where a
		/// path left that side of the node in an earlier pass.
		/// </summary>
		private const double CrossingPenalty = 10d;
		/// <summary>
		/// Margin by which ContainsWithTolerance enlarges a node box on every side.
		/// </summary>
		private const double BoundsTolerance = 0.1;
		/// <summary>
		/// Half-width of the open interval in which a candidate position counts as near a recorded
		/// crossing.
		/// </summary>
		private const double CrossingTolerance = 2d;

		// the graph that is currently laid out
		private JCR graph;
		// location of each group node right after its content has been laid out
		private KRR groupLocations;
		// edges whose paths have already been moved together with a group
		private NXR movedEdges;
		// points where edge paths leave a node, per side
		private KRR sideCrossings;
		private bool createPortCandidates;
		/// <summary>
		/// Provider registered under PM that maps group nodes to their layouters; it is removed
		/// from the graph for the duration of AJ. When it is null, every group is laid out
		/// separately with the core layouter.
		/// </summary>
		private BXR groupLayouterProvider;
		private bool keepNodeCenters;
		/// <summary>
		/// Computes the box of a group from its children; when null, the group is only reinserted
		/// and keeps its box.
		/// </summary>
		private XCL groupBoundsCalculator;
		/// <summary>
		/// Grouping providers found on the graph at the start of AJ; they are removed during the
		/// passes and put back at the end.
		/// </summary>
		private BXR savedNodeIdProvider;
		private BXR savedParentNodeIdProvider;
		private BXR savedGroupProvider;
		/// <summary>
		/// Node centers stored at the start of AJ; filled only when KMR is set.
		/// </summary>
		private KRR nodeCenters;
		/// <summary>
		/// Original end node of each edge that PrepareGroupEdges redirected to a group node;
		/// RestoreGroupEdges reconnects edges by these entries.
		/// </summary>
		private CTL originalSources;
		private CTL originalTargets;
		/// <summary>
		/// Port offsets of edges with strong port constraints, saved before the passes and written
		/// back afterwards.
		/// </summary>
		private CTL savedSourceOffsets;
		private CTL savedTargetOffsets;
		/// <summary>
		/// Port constraint providers found on the graph; while constraints are converted they are
		/// removed, so the layouters see only candidates.
		/// </summary>
		private BXR sourcePortConstraints;
		private BXR targetPortConstraints;
		/// <summary>
		/// Candidate providers the caller registered; at the end they are restored, or their keys
		/// are cleared if there were none.
		/// </summary>
		private BXR sourceCandidatesProvider;
		private BXR targetCandidatesProvider;
		/// <summary>
		/// Per-edge copies of the candidates collected at the start. GetCandidates uses them as
		/// templates, because the entries of the candidate maps are replaced with translated lists
		/// during the passes.
		/// </summary>
		private NXR sourceCandidateCopies;
		private NXR targetCandidateCopies;
		/// <summary>
		/// Maps registered as the candidate providers while the passes run.
		/// </summary>
		private NXR sourceCandidateMap;
		private NXR targetCandidateMap;
		/// <summary>
		/// Degree of each node before any edge is redirected; it sets how many candidates are
		/// generated per side.
		/// </summary>
		private KRR nodeDegrees;
		/// <summary>
		/// Per node, the candidate lists last generated for each side.
		/// </summary>
		private KRR sideCandidateMap;
		/// <summary>
		/// Candidate set of each group node that had redirected edges with candidates; registered
		/// on the graph only when the caller supplied no candidate sets.
		/// </summary>
		private KRR nodeCandidateSets;

		/// <summary>
		/// Uses no core layouter and a new LCL as bounds calculator.
		/// </summary>
		public JCL() :
			this((PLR) null, new LCL())
		{
		}

		public JCL(PLR coreLayouter) :
			this(coreLayouter, new LCL())
		{
		}

		private bool convertPortConstraints = true;
		private bool considerAllGroups = true;

		/// <summary>
		/// Stores the core layouter in IT, which lays out the top level and, when there is no group
		/// layouter provider, every group.
		/// </summary>
		public JCL(PLR coreLayouter, XCL boundsCalculator)
		{
			IT = coreLayouter;
			groupBoundsCalculator = boundsCalculator;
		}

		/// <summary>
		/// Key of the data provider that maps a group node to the layouter of its content; a group
		/// whose value is null is laid out together with its parent.
		/// </summary>
		public static readonly System.Object PM = "y.layout.grouping.RecursiveGroupLayouter.GROUP_NODE_LAYOUTER_DPKEY";
		/// <summary>
		/// Layouter that does nothing; assigning it to a group keeps the group in its own pass but
		/// leaves its content where it is.
		/// </summary>
		public static readonly PLR BM = new NoOpLayouter();

		/// <summary>
		/// Whether the node centers found before the layout are restored before each group is laid out.
		/// </summary>
		public virtual bool KMR
		{
			get
			{
				return keepNodeCenters;
			}
			set
			{
				keepNodeCenters = value;
			}
		}

		/// <summary>
		/// Whether port candidates on the sides of a group node are created for edges without own candidates.
		/// </summary>
		public virtual bool CMR
		{
			get
			{
				return createPortCandidates;
			}
			set
			{
				createPortCandidates = value;
			}
		}

		/// <summary>
		/// Whether port constraints are converted to port candidates during the layout.
		/// </summary>
		public virtual bool GMR
		{
			get
			{
				return convertPortConstraints;
			}
			set
			{
				convertPortConstraints = value;
			}
		}

		/// <summary>
		/// Whether every group node is handled recursively, not only those the hierarchy reports as such.
		/// </summary>
		public virtual bool FMR
		{
			get
			{
				return considerAllGroups;
			}
			set
			{
				considerAllGroups = value;
			}
		}

		public virtual XCL SF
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

		/// <summary>
		/// Any non-null graph is accepted.
		/// </summary>
		public override bool SJ(JCR layoutGraph)
		{
			return layoutGraph != null;
		}

		/// <summary>
		/// Without a group layouter provider every group is laid out separately; with one, only the
		/// groups it maps to a non-null layouter are.
		/// </summary>
		internal bool IsLaidOutSeparately(VAR node)
		{
			return groupLayouterProvider == null || groupLayouterProvider.O(node) != null;
		}

		/// <summary>
		/// A node counts as a group only if the hierarchy reports it as one; unless FMR is set,
		/// hierarchy.F must also hold.
		/// </summary>
		internal bool IsGroup(VAR node, EKL hierarchy)
		{
			return hierarchy.G(node) && (FMR || hierarchy.F(node));
		}

		/// <summary>
		/// Walks the content of the group breadth-first, descending into nested groups laid out in
		/// the same pass, and moves each node that has a stored center back to it.
		/// </summary>
		private void RestoreCenters(VAR group, EKL hierarchy)
		{
			TAR queue = new TAR(hierarchy.O(group));
			while (!queue.P)
			{
				VAR node = queue.XL();
				if (IsGroup(node, hierarchy) && !IsLaidOutSeparately(node))
					queue.G((DRA) hierarchy.O(node));
				IP center = (IP) nodeCenters.O(node);
				if (center != null)
					graph.US(node, center);
			}
		}

		/// <summary>
		/// Gives every descendant of the group a context: the nearest enclosing group laid out
		/// separately, or the root object. Nodes with the same context are laid out in the same
		/// pass, which CollectInterContextEdges relies on.
		/// </summary>
		private void AssignContexts(VAR group, object context, KRR contexts, EKL hierarchy)
		{
			TAR children = hierarchy.O(group);
			for (IRR it = children.EA(); it.Q; it.P())
			{
				VAR child = it.IR;
				contexts.D(child, context);
				if (!IsGroup(child, hierarchy))
					continue;
				if (IsLaidOutSeparately(child))
					AssignContexts(child, (object) child, contexts, hierarchy);
				else
					AssignContexts(child, context, contexts, hierarchy);
			}
		}

		/// <summary>
		/// The top level (null node) always uses IT; a group uses the provider's value, or IT when
		/// there is no provider.
		/// </summary>
		private PLR GetLayouter(VAR node)
		{
			if (groupLayouterProvider == null || node == null)
				return IT;
			PLR layouter = (PLR) groupLayouterProvider.O(node);
			return layouter;
		}

		/// <summary>
		/// Collects each edge's source and target candidates, converting port constraints when GMR
		/// is set, and registers the results as the candidate providers. The port constraint
		/// providers are then removed, so the layouters see the converted candidates only.
		/// </summary>
		private void PreparePortCandidates()
		{
			sourceCandidateCopies = graph.RL();
			targetCandidateCopies = graph.RL();
			sourceCandidateMap = graph.RL();
			targetCandidateMap = graph.RL();
			for (PXR cursor = graph.GA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				DRA sourceCandidates = PUA.L((zaldaNia.jalsaTro.Algorithms.Graph) graph, edge, true);
				if (convertPortConstraints)
					sourceCandidates = PUA.L(graph, edge, sourceCandidates, true);
				DRA targetCandidates = PUA.L((zaldaNia.jalsaTro.Algorithms.Graph) graph, edge, false);
				if (convertPortConstraints)
					targetCandidates = PUA.L(graph, edge, targetCandidates, false);
				// For edges with XR set, empty or missing lists are replaced by new lists before
				// both lists are passed to PUA.L together.
				if (edge.XR)
				{
					if (sourceCandidates == null || sourceCandidates.P)
						sourceCandidates = new KRA(1);
					if (targetCandidates == null || targetCandidates.P)
						targetCandidates = new KRA(1);
					PUA.L(graph, edge, sourceCandidates, targetCandidates);
				}
				sourceCandidateMap.D(edge, sourceCandidates);
				targetCandidateMap.D(edge, targetCandidates);
				// The copies keep the unchanged candidates, because PrepareGroupEdges may later
				// replace the map entries.
				if (sourceCandidates != null)
					sourceCandidateCopies.D(edge, new FXR(sourceCandidates));
				if (targetCandidates != null)
					targetCandidateCopies.D(edge, new FXR(targetCandidates));
			}
			graph.WL(RQR.V, sourceCandidateMap);
			graph.WL(RQR.J, targetCandidateMap);
			if (sourcePortConstraints != null && convertPortConstraints)
				graph.ML(TQR.R);
			if (targetPortConstraints != null && convertPortConstraints)
				graph.ML(TQR.L);
		}

		/// <summary>
		/// Undoes PreparePortCandidates: user providers return under their keys, keys that had none
		/// are cleared, and the temporary maps are released.
		/// </summary>
		private void RestorePortCandidates()
		{
			if (sourceCandidatesProvider == null)
				graph.ML(RQR.V);
			else
				graph.WL(RQR.V, sourceCandidatesProvider);
			graph.LL(sourceCandidateMap);
			if (targetCandidatesProvider == null)
				graph.ML(RQR.J);
			else
				graph.WL(RQR.J, targetCandidatesProvider);
			graph.LL(targetCandidateMap);
			if (sourcePortConstraints != null && convertPortConstraints)
				graph.WL(TQR.R, sourcePortConstraints);
			if (targetPortConstraints != null && convertPortConstraints)
				graph.WL(TQR.L, targetPortConstraints);
			graph.LL(sourceCandidateCopies);
			graph.LL(targetCandidateCopies);
		}

		/// <summary>
		/// A graph without groups goes straight to the core layouter, if there is one.
		/// </summary>
		public override void AJ(JCR layoutGraph)
		{
			graph = layoutGraph;
			if (!EKL.RR(layoutGraph))
			{
				PLR coreLayouter = IT;
				if (coreLayouter != null)
					coreLayouter.AJ(layoutGraph);
				return;
			}
			// The provider is removed while the passes run so the inner layouters do not see it;
			// it is put back at the end.
			groupLayouterProvider = layoutGraph.IR(PM);
			if (groupLayouterProvider != null)
				layoutGraph.ML(PM);
			sideCrossings = layoutGraph.XL();
			for (IRR nodeCursor = layoutGraph.CA(); nodeCursor.Q; nodeCursor.P())
				sideCrossings.D(nodeCursor.IR, new SideCrossings());

			EKL hierarchy = new EKL(layoutGraph);
			InitMaps();
			groupLocations = layoutGraph.XL();
			KRR contexts = layoutGraph.XL();
			object rootContext = new object();
			AssignContexts(hierarchy.T, rootContext, contexts, hierarchy);
			SubgraphSelector selector = new SubgraphSelector(this, layoutGraph, hierarchy);
			nodeCenters = layoutGraph.XL();
			// Centers are taken before any pass moves nodes, so RestoreCenters can put them back
			// ahead of each pass.
			if (keepNodeCenters)
				StoreCenters();
			// The order matters: InitMaps has captured the original providers, then the grouping
			// keys are cleared, strong port offsets are saved, and only then are the candidate
			// maps installed.
			SaveGroupingProviders();
			SaveStrongPorts();
			PreparePortCandidates();
			nodeDegrees = layoutGraph.XL();
			sideCandidateMap = layoutGraph.XL();
			for (IRR nodeCursor = layoutGraph.CA(); nodeCursor.Q; nodeCursor.P())
			{
				VAR node = nodeCursor.IR;
				// Degrees are captured here, before PrepareGroupEdges redirects edges to group
				// nodes.
				nodeDegrees.P(node, node.VR);
				sideCandidateMap.D(node, new SideCandidates());
			}
			nodeCandidateSets = layoutGraph.XL();
			// A caller's own candidate sets take precedence; the sets built for group nodes are
			// registered only when none exist.
			BXR userCandidateSets = layoutGraph.IR(MQR.R);
			if (userCandidateSets == null)
				layoutGraph.WL(MQR.R, nodeCandidateSets);
			movedEdges = layoutGraph.RL();

			// bottom up: the innermost groups are laid out first
			TAR descendants = hierarchy.K(hierarchy.T);
			GN subgraphState = GN.RR(layoutGraph);
			for (GRR cell = descendants.MR; cell != null; cell = cell.W())
			{
				VAR group = (VAR) cell.M;
				// Groups laid out with their parent are handled in the parent's pass.
				if (!IsGroup(group, hierarchy) || !IsLaidOutSeparately(group))
					continue;
				subgraphState.Q();
				PLR layouter = GetLayouter(group);
				// Hides everything except the group's content for this pass.
				selector.Show(group);
				if (layouter != null)
				{
					// Crossing edges are redirected before the layouter runs, so it routes them to
					// the group node.
					PrepareGroupEdges(hierarchy);
					if (keepNodeCenters)
						RestoreCenters(group, hierarchy);
					RegisterGroupingProviders(hierarchy);
					layouter.AJ(layoutGraph);
					RemoveGroupingProviders();
				}
				if (groupBoundsCalculator != null)
				{
					// The group node is reinserted and given the box computed from its content.
					ZP bounds = groupBoundsCalculator.J(layoutGraph, group, hierarchy.O(group));
					layoutGraph.ER(group);
					layoutGraph.WS(group, bounds.H, bounds.XR);
					layoutGraph.MS(group, bounds.Q, bounds.P);
				}
				else
				{
					// Without a calculator the group is only reinserted and keeps its existing
					// box.
					layoutGraph.ER(group);
				}
				if (layouter != null)
				{
					// The location is recorded after the bounds are set and before
					// RestoreGroupEdges. This keeps the group's own offset at zero while its edges
					// are restored; MoveContents later compares against the same location.
					JGR groupBox = layoutGraph.KL(group);
					groupLocations.D(group, new GP.CP(groupBox.W, groupBox.M));
					RestoreGroupEdges(hierarchy);
				}
			}

			// The top level always uses IT; with no core layouter the top level is left as it is
			// and nested contents are not shifted.
			PLR rootLayouter = GetLayouter(null);
			selector.Show(hierarchy.T);
			if (rootLayouter != null)
			{
				subgraphState.Q();
				PrepareGroupEdges(hierarchy);
				if (keepNodeCenters)
					RestoreCenters(hierarchy.T, hierarchy);
				RegisterGroupingProviders(hierarchy);
				rootLayouter.AJ(layoutGraph);
				RemoveGroupingProviders();
				RestoreGroupEdges(hierarchy);
			}
			selector.Reset();
			// Top-level nodes are not moved; each group's content is shifted by how far the group
			// moved since its own pass.
			if (rootLayouter != null)
				MoveContents(hierarchy, hierarchy.T, 0d, 0d);

			// The moved-edge marks and the candidate and provider state are released or restored
			// only after all moving is done.
			layoutGraph.LL(movedEdges);
			movedEdges = null;
			RestorePortCandidates();
			RestoreStrongPorts();
			RestoreGroupingProviders();
			if (userCandidateSets == null)
				layoutGraph.ML(MQR.R);
			// Edges whose two ends got their coordinates in different passes are checked last,
			// once every node is in its final place.
			YXR interContextEdges = CollectInterContextEdges((BXR) contexts);
			DMR(layoutGraph, interContextEdges);
			if (groupLayouterProvider != null)
				layoutGraph.WL(PM, groupLayouterProvider);
			layoutGraph.AL(nodeCenters);
			layoutGraph.AL(nodeDegrees);
			layoutGraph.AL(sideCandidateMap);
			layoutGraph.AL(nodeCandidateSets);
			layoutGraph.AL(contexts);
			layoutGraph.AL(sideCrossings);
			layoutGraph.AL(groupLocations);
			groupLocations = null;
			hierarchy.H();
		}

		/// <summary>
		/// Collects the edges whose end nodes have different contexts.
		/// </summary>
		private YXR CollectInterContextEdges(BXR contexts)
		{
			YXR result = new YXR();
			for (PXR cursor = graph.GA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				if (contexts.O(edge.Q) != contexts.O(edge.P))
					result.K((object) edge);
			}
			return result;
		}

		/// <summary>
		/// Resets the paths of the given edges whose end points do not lie on their nodes.
		/// </summary>
		protected virtual void DMR(JCR layoutGraph, YXR edges)
		{
			// A path is reset if either end point falls outside its node's box enlarged by
			// BoundsTolerance.
			for (PXR cursor = edges.ZA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				JGR sourceBox = layoutGraph.KL(edge.Q);
				JGR targetBox = layoutGraph.KL(edge.P);
				if (!ContainsWithTolerance(sourceBox, layoutGraph.YS(edge))
					|| !ContainsWithTolerance(targetBox, layoutGraph.PS(edge)))
					RZR.P(layoutGraph, edge);
			}
		}

		/// <summary>
		/// Open test against the box widened by 0.1 on each side: for a box at x 0 with width 10, x
		/// must lie strictly between -0.1 and 10.1.
		/// </summary>
		private static bool ContainsWithTolerance(JGR box, IP point)
		{
			return box.W - BoundsTolerance < point.R
				&& box.W + box.I + BoundsTolerance > point.R
				&& box.M - BoundsTolerance < point.L
				&& box.M + box.V + BoundsTolerance > point.L;
		}

		/// <summary>
		/// Each child box moves by dx, dy. An edge is translated once, when its other end lies
		/// anywhere inside the same group, and is then marked in movedEdges. For a nested group
		/// with a recorded location, the shift becomes its final location minus the recorded one:
		/// recorded at (100, 50) and now at (300, 80) gives (200, 30). Otherwise dx, dy are passed
		/// on.
		/// </summary>
		private void MoveContents(EKL hierarchy, VAR group, double dx, double dy)
		{
			for (GRR cell = hierarchy.O(group).WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				JGR box = graph.KL(node);
				box.J(box.W + dx, box.M + dy);
				for (PXR edgeCursor = node.DR(); edgeCursor.Q; edgeCursor.P())
				{
					OXR edge = edgeCursor.UR;
					if (movedEdges.K(edge))
						continue;
					VAR opposite = edge.H(node);
					if (hierarchy.J(opposite) == group || hierarchy.P(opposite, hierarchy.J(node)) != null)
					{
						TranslatePath(edge, dx, dy);
						movedEdges.Z(edge, true);
					}
				}
				if (!IsGroup(node, hierarchy))
					continue;
				MoveCrossingEdges(hierarchy, hierarchy.Z(node).ZA(), dx, dy);
				MoveCrossingEdges(hierarchy, hierarchy.Q(node).ZA(), dx, dy);
				GP.CP location = (GP.CP) groupLocations.O(node);
				if (location != null)
					MoveContents(hierarchy, node, box.W - location.R, box.M - location.L);
				else
					MoveContents(hierarchy, node, dx, dy);
				// Clearing the location makes GetGroupOffset return zero for this group from now
				// on.
				groupLocations.D(node, null);
			}
		}

		/// <summary>
		/// Translates inter-edges of a group that were not yet moved, skipping those where either
		/// end lies inside the other end's parent.
		/// </summary>
		private void MoveCrossingEdges(EKL hierarchy, PXR edgeCursor, double dx, double dy)
		{
			for (; edgeCursor.Q; edgeCursor.P())
			{
				OXR edge = edgeCursor.UR;
				if (movedEdges.K(edge))
					continue;
				VAR source = edge.Q;
				VAR target = edge.P;
				if (hierarchy.P(source, hierarchy.J(target)) != null)
					continue;
				if (hierarchy.P(target, hierarchy.J(source)) != null)
					continue;
				TranslatePath(edge, dx, dy);
				movedEdges.Z(edge, true);
			}
		}

		/// <summary>
		/// Moves every control point of the edge path by dx, dy.
		/// </summary>
		private void TranslatePath(OXR edge, double dx, double dy)
		{
			SGR points = graph.CL(edge);
			for (int i = 0; i < points.U(); i++)
			{
				IP point = points.W(i);
				points.M(i, point.R + dx, point.L + dy);
			}
		}

		private void StoreCenters()
		{
			for (IRR it = graph.CA(); it.Q; it.P())
			{
				VAR node = it.IR;
				nodeCenters.D(node, graph.EL(node));
			}
		}

		/// <summary>
		/// Saves and clears the grouping keys so the layouters treat each pass as flat unless
		/// RegisterGroupingProviders adds them back.
		/// </summary>
		private void SaveGroupingProviders()
		{
			savedGroupProvider = graph.IR(HKL.S);
			savedNodeIdProvider = graph.IR(HKL.R);
			savedParentNodeIdProvider = graph.IR(HKL.L);
			graph.ML(HKL.S);
			graph.ML(HKL.R);
			graph.ML(HKL.L);
		}

		/// <summary>
		/// Clears the grouping keys only if RegisterGroupingProviders set them in this pass.
		/// </summary>
		private void RemoveGroupingProviders()
		{
			if (graph.IR(HKL.S) != null)
			{
				graph.ML(HKL.S);
				graph.ML(HKL.R);
				graph.ML(HKL.L);
			}
		}

		// groups that are laid out together with their parent stay groups for the layouter
		private void RegisterGroupingProviders(EKL hierarchy)
		{
			// Marks groups laid out with their parent and maps their children to the parent's
			// original id; node ids come from the saved provider through NodeIdProvider. Nothing
			// is registered when no such group exists.
			KRR groups = UZL.S();
			KRR parents = UZL.S();
			bool hasGroups = false;
			for (IRR it = graph.CA(); it.Q; it.P())
			{
				VAR node = it.IR;
				if (!IsGroup(node, hierarchy) || IsLaidOutSeparately(node))
					continue;
				hasGroups = true;
				groups.Z(node, true);
				for (IRR children = hierarchy.O(node).EA(); children.Q; children.P())
				{
					VAR child = children.IR;
					parents.D(child, savedNodeIdProvider.O(node));
				}
			}
			if (hasGroups)
			{
				graph.WL(HKL.S, groups);
				graph.WL(HKL.L, parents);
				graph.WL(HKL.R, new NodeIdProvider(this));
			}
		}

		private void RestoreGroupingProviders()
		{
			// Writes back the three providers saved by SaveGroupingProviders.
			graph.WL(HKL.S, savedGroupProvider);
			graph.WL(HKL.R, savedNodeIdProvider);
			graph.WL(HKL.L, savedParentNodeIdProvider);
		}

		private void SaveStrongPorts()
		{
			for (PXR cursor = graph.GA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				// An edge's port offset at an end is saved only if that end has a strong
				// constraint.
				if (sourcePortConstraints != null && IsStrong(edge, sourcePortConstraints))
					savedSourceOffsets.G(edge, graph.FS(edge));
				if (targetPortConstraints != null && IsStrong(edge, targetPortConstraints))
					savedTargetOffsets.G(edge, graph.DS(edge));
			}
		}

		private void RestoreStrongPorts()
		{
			for (PXR cursor = graph.GA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				IP offset = (IP) savedSourceOffsets.K(edge);
				// Offsets are written back only where the passes changed them.
				if (offset != null && graph.FS(edge).CompareTo(offset) != 0)
					graph.ZS(edge, offset);
				offset = (IP) savedTargetOffsets.K(edge);
				if (offset != null && graph.DS(edge).CompareTo(offset) != 0)
					graph.QS(edge, offset);
			}
		}

		private void InitMaps()
		{
			// Must run before SaveStrongPorts and PreparePortCandidates, which read the maps and
			// providers set up here.
			originalSources = new OOL();
			originalTargets = new OOL();
			savedSourceOffsets = new OOL();
			savedTargetOffsets = new OOL();
			sourcePortConstraints = graph.IR(TQR.R);
			targetPortConstraints = graph.IR(TQR.L);
			sourceCandidatesProvider = graph.IR(RQR.V);
			targetCandidatesProvider = graph.IR(RQR.J);
		}

		private FXR TranslateCandidate(RQR candidate, IP offset, OXR edge, bool atSource)
		{
			FXR result = new FXR();
			// A fixed candidate is shifted by the offset and keeps its side and cost. Otherwise
			// candidates are generated on each side the candidate allows, using its cost as the
			// base and that node's recorded crossings for penalties.
			if (candidate.D)
			{
				result.K((object) RQR.SR(candidate.Z + offset.R, candidate.Q + offset.L, candidate.F, candidate.XR));
				return result;
			}
			VAR node = atSource ? edge.Q : edge.P;
			SideCrossings crossings = (SideCrossings) sideCrossings.O(node);
			if (candidate.G(FFR.R))
				result.G((DRA) CreateNorthCandidates(edge, atSource, offset, candidate.XR, crossings.North));
			if (candidate.G(FFR.U))
				result.G((DRA) CreateSouthCandidates(edge, atSource, offset, candidate.XR, crossings.South));
			if (candidate.G(FFR.S))
				result.G((DRA) CreateWestCandidates(edge, atSource, offset, candidate.XR, crossings.West));
			if (candidate.G(FFR.L))
				result.G((DRA) CreateEastCandidates(edge, atSource, offset, candidate.XR, crossings.East));
			return result;
		}

		private FXR GetCandidates(VAR node, OXR edge, IP offset)
		{
			// Checks the target end first, then the source end. Stored candidates are translated
			// one by one into the group's frame. Without them, default candidates are created only
			// when CMR is set, and a null result makes the caller count the edge toward the
			// generic candidate set.
			if (edge.P == node)
			{
				FXR stored = (FXR) targetCandidateCopies.O(edge);
				if (stored != null && !stored.P)
				{
					FXR result = new FXR();
					for (ZY cursor = stored.QR(); cursor.Q; cursor.P())
						result.RA(TranslateCandidate((RQR) cursor.AR, offset, edge, false));
					return result;
				}
				if (!createPortCandidates)
					return null;
				return CreateDefaultCandidates(edge, false, offset, DefaultCandidateCost);
			}
			if (edge.Q == node)
			{
				FXR stored = (FXR) sourceCandidateCopies.O(edge);
				if (stored != null && !stored.P)
				{
					FXR result = new FXR();
					for (ZY cursor = stored.QR(); cursor.Q; cursor.P())
						result.RA(TranslateCandidate((RQR) cursor.AR, offset, edge, true));
					return result;
				}
				if (!createPortCandidates)
					return null;
				return CreateDefaultCandidates(edge, true, offset, DefaultCandidateCost);
			}
			return null;
		}

		private static IP Difference(IP point, IP origin)
		{
			// Offset of a point from the origin, component by component.
			return new IP(point.U - origin.U, point.W - origin.W);
		}

		// records on which side the path leaves the node box
		private void RecordCrossing(OP box, TP path, SideCrossings crossings)
		{
			// Skips leading segments whose two ends are inside the box; a null segment leaves
			// nothing to record.
			int index = 0;
			LP segment = path.F(index);
			while (index < path.O() - 1 && box.MR(segment.H) && box.MR(segment.XR))
				segment = path.F(++index);
			if (segment == null)
				return;
			IP start = segment.H;
			IP corner = box.VA;
			IP center = new IP(corner.U + box.YR * 0.5, corner.W + box.PR * 0.5);
			// A segment starting inside the box is intersected with the top, bottom, left and
			// right borders in that order, and the first hit is recorded relative to the center.
			if (box.MR(start))
			{
				IP crossing = LP.RL(segment, new LP(corner, new IP(corner.R + box.YR, corner.L)));
				if (crossing != null)
				{
					crossings.North.K((object) Difference(crossing, center));
					return;
				}
				crossing = LP.RL(segment, new LP(new IP(corner.R, corner.L + box.PR), new IP(corner.R + box.YR, corner.L + box.PR)));
				if (crossing != null)
				{
					crossings.South.K((object) Difference(crossing, center));
					return;
				}
				crossing = LP.RL(segment, new LP(new IP(corner.R, corner.L), new IP(corner.R, corner.L + box.PR)));
				if (crossing != null)
				{
					crossings.West.K((object) Difference(crossing, center));
					return;
				}
				crossing = LP.RL(segment, new LP(new IP(corner.R + box.YR, corner.L), new IP(corner.R + box.YR, corner.L + box.PR)));
				if (crossing != null)
				{
					crossings.East.K((object) Difference(crossing, center));
					return;
				}
			}
			// A start point outside the box is classified by position: above, then below, then
			// left, then right. A start point on no such side records nothing.
			if (start.W <= corner.W)
			{
				crossings.North.K((object) Difference(start, center));
				return;
			}
			if (start.W >= corner.W + box.PR)
			{
				crossings.South.K((object) Difference(start, center));
				return;
			}
			if (start.U <= corner.U)
			{
				crossings.West.K((object) Difference(start, center));
				return;
			}
			if (start.U >= corner.U + box.YR)
				crossings.East.K((object) Difference(start, center));
		}

		private void RecordEdgeCrossing(OXR edge, bool atSource, TP path)
		{
			VAR node = atSource ? edge.Q : edge.P;
			SideCrossings crossings = (SideCrossings) sideCrossings.O(node);
			OP box = graph.SS(node);
			// For the target end the path is reversed so that it begins at the node, as
			// RecordCrossing expects.
			if (!atSource)
				path = path.T();
			RecordCrossing(box, path, crossings);
		}

		private bool IsNear(double position, double other)
		{
			// Open interval: with a tolerance of 2, position 10 is near 11.5 but not near 12.
			return position + CrossingTolerance > other && position - CrossingTolerance < other;
		}

		private static double GetCrossing(ZY cursor, bool alongWidth)
		{
			// An exhausted cursor yields double.MaxValue, which no position is near; alongWidth
			// selects the coordinate that runs along a horizontal side.
			if (!cursor.Q)
				return double.MaxValue;
			IP point = (IP) cursor.AR;
			return alongWidth ? point.U : point.W;
		}

		// distributes an odd number of candidates along one side; candidates off the middle
		// or close to a crossing path get higher costs
		private FXR CreateCandidatesAlongSide(OXR edge, bool atSource, double cost, FXR crossings, bool alongWidth, Func<double, WP, double, RQR> createCandidate)
		{
			// The count is the node's original degree rounded up to an odd number, so one
			// candidate sits in the middle. For degree 4 on a side 60 long: 5 candidates with
			// spacing 10, at -20, -10, 0, 10 and 20 from the center. The middle one keeps the base
			// cost and the others cost one more. Degree 0 gives a single centered candidate.
			VAR node = atSource ? edge.Q : edge.P;
			int degree = nodeDegrees.F(node);
			int count = degree % 2 == 0 ? degree + 1 : degree;
			WP size = graph.LS(node);
			double length = alongWidth ? size.YR : size.PR;
			double halfLength = length / 2d;
			double spacing = length / (count + 1);
			int middle = (count - 1) / 2;
			FXR candidates = new FXR();
			ZY crossingCursor = crossings.QR();
			double crossing = GetCrossing(crossingCursor, alongWidth);
			for (int i = 0; i < count; i++)
			{
				double position = -halfLength + spacing * (i + 1);
				// Crossings passed by more than the tolerance are skipped, so each candidate is
				// compared only with the current crossing in list order.
				while (position > crossing + CrossingTolerance)
				{
					crossingCursor.P();
					crossing = GetCrossing(crossingCursor, alongWidth);
				}
				double candidateCost = cost;
				if (i != middle)
					candidateCost++;
				if (IsNear(position, crossing))
					candidateCost += CrossingPenalty;
				candidates.K((object) createCandidate(position, size, candidateCost));
			}
			return candidates;
		}

		private FXR CreateNorthCandidates(OXR edge, bool atSource, IP offset, double cost, FXR crossings)
		{
			// North candidates sit on the top border at -height/2 relative to the center, shifted
			// by offset; the list also replaces the node's stored north candidates.
			FXR candidates = CreateCandidatesAlongSide(edge, atSource, cost, crossings, true,
				(position, size, candidateCost) => RQR.SR(position + offset.R, -size.PR / 2d + offset.L, FFR.R, candidateCost));
			SideCandidates sides = (SideCandidates) sideCandidateMap.O(atSource ? edge.Q : edge.P);
			if (sides != null)
				sides.North = candidates;
			return candidates;
		}

		private FXR CreateSouthCandidates(OXR edge, bool atSource, IP offset, double cost, FXR crossings)
		{
			// Same as the north side, but on the bottom border at +height/2.
			FXR candidates = CreateCandidatesAlongSide(edge, atSource, cost, crossings, true,
				(position, size, candidateCost) => RQR.SR(position + offset.R, size.PR / 2d + offset.L, FFR.U, candidateCost));
			SideCandidates sides = (SideCandidates) sideCandidateMap.O(atSource ? edge.Q : edge.P);
			if (sides != null)
				sides.South = candidates;
			return candidates;
		}

		private FXR CreateWestCandidates(OXR edge, bool atSource, IP offset, double cost, FXR crossings)
		{
			// Candidates run down the left border at -width/2.
			FXR candidates = CreateCandidatesAlongSide(edge, atSource, cost, crossings, false,
				(position, size, candidateCost) => RQR.SR(-size.YR / 2d + offset.R, position + offset.L, FFR.S, candidateCost));
			SideCandidates sides = (SideCandidates) sideCandidateMap.O(atSource ? edge.Q : edge.P);
			if (sides != null)
				sides.West = candidates;
			return candidates;
		}

		private FXR CreateEastCandidates(OXR edge, bool atSource, IP offset, double cost, FXR crossings)
		{
			// Candidates run down the right border at +width/2.
			FXR candidates = CreateCandidatesAlongSide(edge, atSource, cost, crossings, false,
				(position, size, candidateCost) => RQR.SR(size.YR / 2d + offset.R, position + offset.L, FFR.L, candidateCost));
			SideCandidates sides = (SideCandidates) sideCandidateMap.O(atSource ? edge.Q : edge.P);
			if (sides != null)
				sides.East = candidates;
			return candidates;
		}

		private FXR CreateDefaultCandidates(OXR edge, bool atSource, IP offset, double cost)
		{
			VAR node = atSource ? edge.Q : edge.P;
			SideCrossings crossings = (SideCrossings) sideCrossings.O(node);
			// The side methods store their lists in the node's SideCandidates, and the result is
			// read from there; it is null only when the node has no such entry.
			CreateNorthCandidates(edge, atSource, offset, cost, crossings.North);
			CreateSouthCandidates(edge, atSource, offset, cost, crossings.South);
			CreateWestCandidates(edge, atSource, offset, cost, crossings.West);
			CreateEastCandidates(edge, atSource, offset, cost, crossings.East);
			SideCandidates sides = (SideCandidates) sideCandidateMap.O(node);
			if (sides == null)
				return null;
			return sides.All();
		}

		private MQR CreateCandidateSet(VAR node, int edgeCount)
		{
			// Builds the generic candidates of a group node: an odd count on every side, so 4 ×
			// count candidates with no cost given. For edgeCount 2 and width 80 the count is 3,
			// and the top and bottom candidates sit at x -20, 0 and 20. Zero edges give an empty
			// set.
			MQR candidateSet = new MQR();
			if (edgeCount == 0)
				return candidateSet;
			WP size = graph.LS(node);
			int count = edgeCount % 2 == 0 ? edgeCount + 1 : edgeCount;
			double halfHeight = size.PR / 2d;
			double halfWidth = size.YR / 2d;
			double spacing = size.YR / (count + 1);
			for (int i = 0; i < count; i++)
			{
				double x = -halfWidth + spacing * (i + 1);
				candidateSet.W(RQR.SR(x, -halfHeight, FFR.R));
				candidateSet.W(RQR.SR(x, halfHeight, FFR.U));
			}
			spacing = size.PR / (count + 1);
			for (int i = 0; i < count; i++)
			{
				double y = -halfHeight + spacing * (i + 1);
				candidateSet.W(RQR.SR(-halfWidth, y, FFR.S));
				candidateSet.W(RQR.SR(halfWidth, y, FFR.L));
			}
			return candidateSet;
		}

		// attaches edges that cross the boundary of a separately laid out group to the group node itself
		private void PrepareGroupEdges(EKL hierarchy)
		{
			// For each separately laid out group, incoming crossing edges get the group as their
			// target and outgoing ones get it as their source.
			for (IRR nodeCursor = graph.CA(); nodeCursor.Q; nodeCursor.P())
			{
				VAR group = nodeCursor.IR;
				FXR candidates = new FXR();
				if (!IsGroup(group, hierarchy) || !IsLaidOutSeparately(group))
					continue;
				IP groupCenter = graph.EL(group);
				// Starts from the group's own degree; each redirected edge without candidates adds
				// one more slot to the generic set.
				int edgeCount = group.VR;

				for (PXR edgeCursor = hierarchy.Z(group).ZA(); edgeCursor.Q; edgeCursor.P())
				{
					OXR edge = edgeCursor.UR;
					if (edge.P == group)
						continue;
					// Candidates of the original target are relative to its center, so they are
					// shifted by that center's offset from the group center plus the accumulated
					// movement of the groups in between.
					IP targetCenter = graph.EL(edge.P);
					IP targetOffset = new IP(targetCenter.R - groupCenter.R, targetCenter.L - groupCenter.L);
					// If the source is hidden, the edge is handled only when the source's
					// representative in the group's parent is shown.
					bool sourceHidden = edge.Q.D == null;
					if (sourceHidden)
					{
						VAR representative = hierarchy.P(edge.Q, hierarchy.J(group));
						if (representative == null || representative.D == null)
							continue;
					}
					originalTargets.G(edge, edge.P);
					IP targetPoint = graph.PS(edge);
					IP offset = GetAccumulatedOffset(hierarchy, edge.P, group);
					FXR targetCandidates = GetCandidates(edge.P, edge, IP.V(offset, targetOffset));
					if (targetCandidates != null)
					{
						targetCandidateMap.D(edge, targetCandidates);
						candidates.G((DRA) targetCandidates);
					}
					else
					{
						edgeCount++;
					}
					ChangeEdge(edge, edge.Q, group);
					// The old target point, shifted by the accumulated offset, becomes the edge's
					// target point at the group.
					graph.ES(edge, new IP(targetPoint.R + offset.R, targetPoint.L + offset.L));
					// A hidden edge whose source is shown is reinserted for the pass.
					if (!sourceHidden && edge.D == null)
						graph.ER(edge);
				}

				for (PXR edgeCursor = hierarchy.Q(group).ZA(); edgeCursor.Q; edgeCursor.P())
				{
					OXR edge = edgeCursor.UR;
					if (edge.Q == group)
						continue;
					IP sourceCenter = graph.EL(edge.Q);
					IP sourceOffset = new IP(sourceCenter.R - groupCenter.R, sourceCenter.L - groupCenter.L);
					bool targetHidden = edge.P.D == null;
					if (targetHidden)
					{
						VAR representative = hierarchy.P(edge.P, hierarchy.J(group));
						if (representative == null || representative.D == null)
							continue;
					}
					originalSources.G(edge, edge.Q);
					IP sourcePoint = graph.YS(edge);
					IP offset = GetAccumulatedOffset(hierarchy, edge.Q, group);
					FXR sourceCandidates = GetCandidates(edge.Q, edge, IP.V(offset, sourceOffset));
					if (sourceCandidates != null)
					{
						sourceCandidateMap.D(edge, sourceCandidates);
						candidates.G((DRA) sourceCandidates);
					}
					else
					{
						edgeCount++;
					}
					ChangeEdge(edge, group, edge.P);
					graph.BS(edge, new IP(sourcePoint.R + offset.R, sourcePoint.L + offset.L));
					if (!targetHidden && edge.D == null)
						graph.ER(edge);
				}

				// Groups without translated candidates get no candidate set.
				if (candidates.P)
					continue;
				// The generic candidates come first, followed by the translated ones.
				MQR candidateSet = CreateCandidateSet(group, edgeCount);
				for (ZY cursor = candidates.QR(); cursor.Q; cursor.P())
					candidateSet.W((RQR) cursor.AR);
				nodeCandidateSets.D(group, candidateSet);
			}
		}

		// changes the end points of an edge; hidden elements are reinserted for the change only
		private void ChangeEdge(OXR edge, VAR newSource, VAR newTarget)
		{
			// Hidden end nodes and a hidden edge are reinserted before the change and hidden again
			// afterwards, the edge first, so the change leaves visibility as it was.
			bool sourceReinserted = false;
			VAR source = edge.Q;
			if (source.D == null)
			{
				graph.ER(source);
				sourceReinserted = true;
			}
			bool targetReinserted = false;
			VAR target = edge.P;
			if (target.D == null)
			{
				graph.ER(target);
				targetReinserted = true;
			}
			bool edgeReinserted = false;
			if (edge.D == null)
			{
				graph.ER(edge);
				edgeReinserted = true;
			}
			graph.YR(edge, newSource, newTarget);
			if (edgeReinserted)
				graph.BR(edge);
			if (sourceReinserted)
				graph.BR(source);
			if (targetReinserted)
				graph.BR(target);
		}

		private static TP MovePath(TP path, IP offset)
		{
			// Returns a new path with every point moved back by the offset; a null offset gives an
			// unchanged copy.
			if (offset == null)
				offset = new IP(0d, 0d);
			IP[] points = new IP[path.O()];
			int index = 0;
			for (AP cursor = path.U(); cursor.Q; cursor.P())
			{
				IP point = cursor.SR;
				points[index++] = new IP(point.R - offset.R, point.L - offset.L);
			}
			return new TP(points);
		}

		// reconnects edges that were attached to a group node to their original end nodes
		private void RestoreGroupEdges(EKL hierarchy)
		{
			// The edges are copied into a list first, because ChangeEdge reinserts and hides edges
			// during the loop.
			YXR edges = new YXR(graph.GA());
			for (PXR cursor = edges.ZA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				VAR originalSource = (VAR) originalSources.K(edge);
				// Edges not redirected at this end only have their source-side crossing recorded.
				if (originalSource == null)
				{
					RecordEdgeCrossing(edge, true, MovePath(graph.TS(edge), null));
					continue;
				}
				IP sourcePoint = graph.YS(edge);
				// Offset of the groups between the original source and the group's parent,
				// including the group itself; the path is moved back by it into the content's
				// frame.
				IP offset = GetAccumulatedOffset(hierarchy, originalSource, hierarchy.J(edge.Q));
				TP path = MovePath(graph.TS(edge), offset);
				ChangeEdge(edge, originalSource, edge.P);
				graph.BS(edge, new IP(sourcePoint.R - offset.R, sourcePoint.L - offset.L));
				RecordEdgeCrossing(edge, true, path);
				// A reconnected edge that is shown is hidden again.
				if (edge.D != null)
					graph.BR(edge);
			}
			for (PXR cursor = edges.ZA(); cursor.Q; cursor.P())
			{
				OXR edge = cursor.UR;
				VAR originalTarget = (VAR) originalTargets.K(edge);
				if (originalTarget == null)
				{
					RecordEdgeCrossing(edge, false, MovePath(graph.TS(edge), null));
					continue;
				}
				IP targetPoint = graph.PS(edge);
				IP offset = GetAccumulatedOffset(hierarchy, originalTarget, hierarchy.J(edge.P));
				TP path = MovePath(graph.TS(edge), offset);
				ChangeEdge(edge, edge.Q, originalTarget);
				graph.ES(edge, new IP(targetPoint.R - offset.R, targetPoint.L - offset.L));
				RecordEdgeCrossing(edge, false, path);
				if (edge.D != null)
					graph.BR(edge);
			}
		}

		private bool IsStrong(OXR edge, BXR constraints)
		{
			// Strong means a constraint exists and its G flag is set.
			IQR constraint = (IQR) constraints.O(edge);
			if (constraint == null)
				return false;
			return constraint.G;
		}

		private IP GetGroupOffset(VAR node)
		{
			// How far the group box has moved since its location was recorded; zero if it was
			// never recorded or has already been cleared.
			IP offset = null;
			JGR box = graph.KL(node);
			if (groupLocations != null)
			{
				GP.CP location = (GP.CP) groupLocations.O(node);
				if (location != null)
					offset = new IP(box.W - location.R, box.M - location.L);
			}
			if (offset == null)
				return new IP();
			return offset;
		}

		private IP GetAccumulatedOffset(EKL hierarchy, VAR node, VAR stop)
		{
			// Sums GetGroupOffset over the ancestors of node below stop; if stop is not an
			// ancestor, the walk ends at the top. Zero when no locations are tracked.
			IP offset = new IP();
			if (groupLocations != null)
			{
				for (VAR ancestor = hierarchy.J(node); ancestor != null && ancestor != stop; ancestor = hierarchy.J(ancestor))
					offset = IP.V(offset, GetGroupOffset(ancestor));
			}
			return offset;
		}

		/// <summary>
		/// Accepts every graph and changes nothing.
		/// </summary>
		private class NoOpLayouter : PLR
		{
			public NoOpLayouter()
			{
			}

			public virtual bool SJ(JCR layoutGraph)
			{
				return true;
			}

			public virtual void AJ(JCR layoutGraph)
			{
			}
		}

		// shows only the part of the graph that is laid out together with a group
		internal class SubgraphSelector
		{
			private EKL hierarchy;
			private VDL hider;
			private readonly JCL owner;

			internal SubgraphSelector(JCL owner, zaldaNia.jalsaTro.Algorithms.Graph graph, EKL hierarchy)
			{
				this.owner = owner;
				this.hierarchy = hierarchy;
				this.hider = new VDL(graph);
			}

			/// <summary>
			/// Shows everything first. For a group laid out separately, only its content is then
			/// kept shown, including the content of nested groups laid out in the same pass; nested
			/// separate groups stay visible as single nodes.
			/// </summary>
			public virtual void Show(VAR group)
			{
				hider.M();
				if (group != null && !owner.IsLaidOutSeparately(group))
				{
					hider.P(group, false);
					return;
				}
				TAR visible = new TAR();
				TAR queue = new TAR(hierarchy.O(group));
				while (!queue.P)
				{
					VAR node = queue.XL();
					visible.K((object) node);
					if (owner.IsGroup(node, hierarchy) && !owner.IsLaidOutSeparately(node))
						queue.G((DRA) hierarchy.O(node));
				}
				hider.K(visible, true);
			}

			public virtual void Reset()
			{
				hider.O();
			}
		}

		/// <summary>
		/// Answers ids through the saved id provider, which is read at each call.
		/// </summary>
		private sealed class NodeIdProvider : UB
		{
			private readonly JCL owner;

			public NodeIdProvider(JCL owner)
			{
				this.owner = owner;
			}

			public override object O(object key)
			{
				return owner.savedNodeIdProvider.O(key);
			}
		}

		/// <summary>
		/// Offsets from the node center where edge paths left each side; RecordCrossing appends
		/// them and candidate generation reads them.
		/// </summary>
		internal class SideCrossings
		{
			internal FXR North;
			internal FXR South;
			internal FXR West;
			internal FXR East;

			internal SideCrossings()
			{
				North = new FXR();
				South = new FXR();
				West = new FXR();
				East = new FXR();
			}
		}

		/// <summary>
		/// Latest candidate list per side; a side stays null until candidates have been generated
		/// for it.
		/// </summary>
		internal class SideCandidates
		{
			internal FXR North;
			internal FXR South;
			internal FXR West;
			internal FXR East;

			public SideCandidates()
			{
				North = null;
				South = null;
				West = null;
				East = null;
			}

			/// <summary>
			/// Concatenates the non-null lists in north, south, west, east order.
			/// </summary>
			public virtual FXR All()
			{
				FXR all = new FXR();
				if (North != null)
					all.G((DRA) North);
				if (South != null)
					all.G((DRA) South);
				if (West != null)
					all.G((DRA) West);
				if (East != null)
					all.G((DRA) East);
				return all;
			}
		}
	}
}
