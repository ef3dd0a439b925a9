/*
 * Lays out a grouped graph one group at a time: each qualifying group with its own layouter is
 * isolated through a graph hider, laid out, resized and has its new origin recorded, and then the
 * top level is laid out with AV. Before each pass, edges that cross the group's border are
 * reconnected to the group node and given port candidates. These come from their original
 * candidates or from evenly spaced side slots, with higher cost near recorded border crossings.
 * RestoreEdges reconnects those edges afterwards and records where paths cross node borders. After
 * the last pass, MoveChildren shifts group contents by how far each group moved from its recorded
 * origin. Port, grouping and group-layouter providers saved at the start are then reinstalled, and
 * the temporary maps are disposed. All per-run state lives in instance fields that PF initializes,
 * so every other private method depends on being called from within PF.
 */
using System;
namespace A
{
	/// <summary> Layouter that recursively calls its core layouter first on the leaf groups and
	/// then on their parent groups until it reaches the groups that are directly
	/// reachable by the root graph.
	/// </summary>
	public class KZC:JG
	{
		/// <summary>
		/// Data-provider key for per-group layouters; PF takes the provider off the graph for the
		/// run, so nested layouters never see it, and puts it back near the end.
		/// </summary>
		public static readonly System.Object OT = "y.layout.grouping.RecursiveGroupLayouter.GROUP_NODE_LAYOUTER_DPKEY";
		/// <summary>
		/// Layouter that accepts any graph and does nothing; when a provider returns it for a
		/// group, the group's contents keep their positions, but the group is still resized and its
		/// origin recorded.
		/// </summary>
		public static readonly YCE GT = new EmptyLayouter();

		/// <summary>
		/// When true, PF stores every node center up front and, before each pass,
		/// RestoreGroupCenters puts back the centers of the nodes that pass will lay out.
		/// </summary>
		public virtual bool ITE
		{
			set
			{
				keepGroupPositions = value;
			}

			get
			{
				return keepGroupPositions;
			}

		}

		/// <summary>
		/// When true, an edge end without usable original candidates gets generated side
		/// candidates; when false, GetCandidates returns null and CalculatePortCandidates raises
		/// the group's degree instead.
		/// </summary>
		public virtual bool ZTE
		{
			get
			{
				return createDefaultCandidates;
			}

			set
			{
				createDefaultCandidates = value;
			}

		}

		/// <summary>
		/// Defaults to true; when set, port constraints are merged into the candidate lists, and
		/// the constraint providers are removed for the run and reinstalled by
		/// RestorePortProviders.
		/// </summary>
		public virtual bool QTE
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
		/// Defaults to true; when false, IsProcessedGroup also requires hierarchy.J to accept the
		/// node.
		/// </summary>
		public virtual bool MTE
		{
			get
			{
				return processAllGroups;
			}

			set
			{
				processAllGroups = value;
			}

		}

		/// <summary>
		/// True when no group-layouter provider was found or it yields non-null for the node; a
		/// processed group failing this test is not laid out on its own, and its contents join the
		/// pass of its nearest ancestor that has a layouter.
		/// </summary>
		internal bool HasGroupLayouter(KSE node)
		{
			return groupLayouterProvider == null || groupLayouterProvider.Q(node) != null;
		}

		/// <summary>
		/// A node counts as processed only if hierarchy.D accepts it; after that, MTE alone decides
		/// unless it is false, in which case hierarchy.J decides.
		/// </summary>
		internal bool IsProcessedGroup(KSE node, OIC hierarchy)
		{
			if (hierarchy.D(node))
			{
				return MTE?true:hierarchy.J(node);
			}
			return false;
		}

		/// <summary>
		/// Accepts any non-null graph, grouped or not; ungrouped graphs are passed straight to AV
		/// in PF.
		/// </summary>
		public override bool RF(FZE graph)
		{
			return !(graph == null);
		}

		/// <summary>
		/// Without a provider every group uses AV; with one, the provider's value is returned,
		/// which may be null. A null node, as used for the top-level pass, always gets AV.
		/// </summary>
		private YCE GetGroupLayouter(KSE node)
		{
			if (groupLayouterProvider == null)
			{
				return AV;
			}
			else
			{
				if (node != null)
				{
					YCE layouter = (YCE) groupLayouterProvider.Q(node);
					return layouter;
				}
			}
			return AV;
		}

		/// <summary>
		/// Builds four edge maps: working source and target candidate maps, installed as the
		/// graph's candidate providers, and copies of the lists that GetCandidates later treats as
		/// the edges' original candidates.
		/// </summary>
		private void ConvertPortConstraints()
		{
			originalSourceCandidates = layoutGraph.BC();
			originalTargetCandidates = layoutGraph.BC();
			sourceCandidates = layoutGraph.BC();
			targetCandidates = layoutGraph.BC();
			YBE edges = layoutGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Existing candidates for the source end are read, then, when QTE is set, passed
				// through YPS.P together with the edge so its port constraint can be merged in.
				DES sourceList = YPS.P((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, edge, true);
				if (convertPortConstraints)
				{
					sourceList = YPS.P(layoutGraph, edge, sourceList, true);
				}
				DES targetList = YPS.P((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, edge, false);
				if (convertPortConstraints)
				{
					targetList = YPS.P(layoutGraph, edge, targetList, false);
				}
				// For edges where edge.BE holds, a null or empty list on either end is replaced by
				// a new IES(1) before both lists are passed to YPS.P.
				if (edge.BE)
				{
					if (sourceList == null || sourceList.G)
					{
						sourceList = new IES(1);
					}
					if (targetList == null || targetList.G)
					{
						targetList = new IES(1);
					}
					YPS.P(layoutGraph, edge, sourceList, targetList);
				}
				sourceCandidates.H(edge, sourceList);
				targetCandidates.H(edge, targetList);
				// Only non-null lists get a copy, so GetCandidates finds null for edge ends that
				// had no candidates.
				if (sourceList != null)
				{
					originalSourceCandidates.H(edge, new MBE(sourceList));
				}
				if (targetList != null)
				{
					originalTargetCandidates.H(edge, new MBE(targetList));
				}
				edges.G();
			}
			layoutGraph.LC(EHE.V, sourceCandidates);
			layoutGraph.LC(EHE.I, targetCandidates);
			// Removing the constraint providers leaves inner layouters with the candidate lists
			// only; the same condition guards their reinstatement in RestorePortProviders.
			if (sourcePortConstraintProvider != null && convertPortConstraints)
			{
				layoutGraph.TC(VHE.S);
			}
			if (targetPortConstraintProvider != null && convertPortConstraints)
			{
				layoutGraph.TC(VHE.P);
			}
		}

		/// <summary>
		/// Undoes ConvertPortConstraints: reinstalls the saved candidate providers, or removes the
		/// keys when none existed, disposes all four edge maps, and puts back the constraint
		/// providers under the condition used to remove them.
		/// </summary>
		private void RestorePortProviders()
		{
			if (sourcePortCandidateProvider == null)
			{
				layoutGraph.TC(EHE.V);
			}
			else
			{
				layoutGraph.LC(EHE.V, sourcePortCandidateProvider);
			}
			layoutGraph.SC(sourceCandidates);
			if (targetPortCandidateProvider == null)
			{
				layoutGraph.TC(EHE.I);
			}
			else
			{
				layoutGraph.LC(EHE.I, targetPortCandidateProvider);
			}
			layoutGraph.SC(targetCandidates);
			if (sourcePortConstraintProvider != null && convertPortConstraints)
			{
				layoutGraph.LC(VHE.S, sourcePortConstraintProvider);
			}
			if (targetPortConstraintProvider != null && convertPortConstraints)
			{
				layoutGraph.LC(VHE.P, targetPortConstraintProvider);
			}
			layoutGraph.SC(originalSourceCandidates);
			layoutGraph.SC(originalTargetCandidates);
		}

		/// <summary>
		/// Runs the whole layout; each step below sets up state that later steps read, so their
		/// order matters.
		/// </summary>
		public override void PF(FZE graph)
		{
			layoutGraph = graph;
			// When OIC.EE rejects the graph, only AV runs (if set) and none of the grouping state
			// is created or restored.
			if (!OIC.EE(graph))
			{
				YCE coreLayouter = AV;
				if (coreLayouter != null)
				{
					coreLayouter.PF(graph);
				}
				return;
			}
			// Taken off the graph so nested layouters cannot see it; reinstalled after all passes.
			groupLayouterProvider = graph.RE(OT);
			if (groupLayouterProvider != null)
			{
				graph.TC(OT);
			}
			// One SideCrossings per node, filled by RestoreEdges after each pass and read when
			// candidates are generated in later passes.
			nodeCrossings = graph.XS();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				nodeCrossings.H(nodes.RE, new SideCrossings());
				nodes.G();
			}
			OIC hierarchy = new OIC(graph);
			// Must come before StorePortConstraints and ConvertPortConstraints, which read the
			// edge maps and provider fields it creates.
			InitEdgeData();
			groupOrigins = graph.XS();
			IEE groupIds = graph.XS();
			// A fresh object cannot equal any node, so it marks nodes that have no ancestor group
			// with its own layouter.
			object rootId = new object();
			AssignGroupIds(hierarchy.Z, rootId, groupIds, hierarchy);
			GroupHider hider = new GroupHider(this, graph, hierarchy);
			originalCenters = graph.XS();
			// Centers are stored before any pass moves a node, so RestoreGroupCenters can put back
			// the caller's positions.
			if (keepGroupPositions)
			{
				StoreNodeCenters();
			}
			BackupGroupingProviders();
			// Strong constraints are saved from the provider fields before ConvertPortConstraints
			// removes the providers from the graph.
			StorePortConstraints();
			ConvertPortConstraints();
			nodeDegrees = graph.XS();
			nodeCandidateSets = graph.XS();
			REE allNodes = graph.IS();
			while (allNodes.O)
			{
				KSE node = allNodes.RE;
				// Degrees are recorded once, before any edge is reconnected to a group node, so
				// slot counts in the candidate builders use the original degrees.
				nodeDegrees.G(node, node.KE);
				nodeCandidateSets.H(node, new SideCandidates());
				allNodes.G();
			}
			portCandidateSets = graph.XS();
			// portCandidateSets is published only when the graph had no provider under this key,
			// and only then is the key removed at the end.
			OBE oldPortCandidateSets = graph.RE(THE.S);
			if (oldPortCandidateSets == null)
			{
				graph.LC(THE.S, portCandidateSets);
			}
			movedEdges = graph.BC();
			VSE groups = hierarchy.M(hierarchy.Z);
			QX progress = QX.EE(graph);
			QEE cell = groups.TE;
			while (cell != null)
			{
				KSE group = (KSE) cell.K;
				// A group gets its own pass only if it is processed and its layouter lookup
				// succeeds; other groups are laid out with the contents of an ancestor.
				if (IsProcessedGroup(group, hierarchy) && HasGroupLayouter(group))
				{
					progress.O();
					YCE layouter = GetGroupLayouter(group);
					// Isolate runs before CalculatePortCandidates because that method and
					// ReconnectEdge branch on the H values of nodes and edges, which depend on
					// what was hidden.
					hider.Isolate(group);
					if (layouter != null)
					{
						CalculatePortCandidates(hierarchy);
						if (keepGroupPositions)
						{
							RestoreGroupCenters(group, hierarchy);
						}
						// Grouping providers are published only for the duration of the layouter
						// call and are removed right after it.
						PublishGroupingProviders(hierarchy);
						layouter.PF(graph);
						RemoveGroupingProviders();
					}
					// Without a bounds calculator the group only gets graph.OE; with one, its
					// bounds are computed from hierarchy.Q(group) and applied with TN and RN.
					if (groupBoundsCalculator == null)
					{
						graph.OE(group);
					}
					else
					{
						JY bounds = groupBoundsCalculator.I(graph, group, hierarchy.Q(group));
						graph.OE(group);
						graph.TN(group, bounds.W, bounds.BE);
						graph.RN(group, bounds.O, bounds.G);
					}
					if (layouter != null)
					{
						// The group's layout coordinates after resizing are stored as its origin;
						// GetGroupOffset and MoveChildren later measure how far the group moved
						// from them.
						FQE groupLayout = graph.IC(group);
						groupOrigins.H(group, new QY.ZY(groupLayout.R, groupLayout.K));
						RestoreEdges(hierarchy);
					}
				}
				cell = cell.R();
			}
			// Always AV, because GetGroupLayouter returns AV for a null node.
			YCE rootLayouter = GetGroupLayouter(null);
			hider.Isolate(hierarchy.Z);
			if (rootLayouter != null)
			{
				progress.O();
				CalculatePortCandidates(hierarchy);
				if (keepGroupPositions)
				{
					RestoreGroupCenters(hierarchy.Z, hierarchy);
				}
				PublishGroupingProviders(hierarchy);
				rootLayouter.PF(graph);
				RemoveGroupingProviders();
				RestoreEdges(hierarchy);
			}
			// Everything the hider removed comes back before MoveChildren, so the whole hierarchy
			// can be walked.
			hider.Restore();
			if (rootLayouter != null)
			{
				// Top-level children start with a zero shift; each processed group below them adds
				// its own movement.
				MoveChildren(hierarchy, hierarchy.Z, 0d, 0d);
			}
			// Edge bookkeeping for moved bends is disposed here because MoveChildren was its last
			// user.
			graph.SC(movedEdges);
			movedEdges = null;
			RestorePortProviders();
			RestorePortConstraints();
			RestoreGroupingProviders();
			if (oldPortCandidateSets == null)
			{
				graph.TC(THE.S);
			}
			// Edges whose endpoints carry different ids from AssignGroupIds, meaning their nearest
			// ancestors with their own layouter differ, go to DTE.
			UBE interGroupEdges = GetInterGroupEdges((OBE) groupIds);
			DTE(graph, interGroupEdges);
			if (groupLayouterProvider != null)
			{
				graph.LC(OT, groupLayouterProvider);
			}
			graph.EC(originalCenters);
			graph.EC(nodeDegrees);
			graph.EC(nodeCandidateSets);
			graph.EC(portCandidateSets);
			graph.EC(groupIds);
			graph.EC(nodeCrossings);
			graph.EC(groupOrigins);
			groupOrigins = null;
			hierarchy.W();
		}

		/// <summary>
		/// Example: two nodes directly under the top level both carry rootId and are skipped, while
		/// a node inside a group with its own layouter carries that group as its id, so its edges
		/// to the top level are returned.
		/// </summary>
		private UBE GetInterGroupEdges(OBE groupIds)
		{
			UBE result = new UBE();
			YBE edges = layoutGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (groupIds.Q(edge.O) != groupIds.Q(edge.G))
				{
					result.M(edge);
				}
				edges.G();
			}
			return result;
		}

		/// <summary>
		/// For each given edge whose source point lies outside its source box, or whose target
		/// point lies outside its target box (with Epsilon slack), EJE.G is called on the edge;
		/// virtual so subclasses can handle such edges differently.
		/// </summary>
		protected virtual void DTE(FZE graph, UBE edges)
		{
			YBE cursor = edges.DS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				FQE sourceLayout = graph.IC(edge.O);
				FQE targetLayout = graph.IC(edge.G);
				if (!ContainsPoint(sourceLayout, graph.YN(edge)) || !ContainsPoint(targetLayout, graph.ON(edge)))
				{
					EJE.G(graph, edge);
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Strict comparisons with 0.1 slack on every side: for a box with R = 0 and F = 10, S =
		/// 10.05 passes and S = 10.2 fails.
		/// </summary>
		private static bool ContainsPoint(FQE box, RY point)
		{
			return box.R - Epsilon < point.S && box.R + box.F + Epsilon > point.S
				&& box.K - Epsilon < point.P && box.K + box.V + Epsilon > point.P;
		}

		/// <summary>
		/// Recursively shifts every child of parent by (dx, dy), including bends of attached edges.
		/// Each edge is shifted at most once, tracked by movedEdges.
		/// </summary>
		private void MoveChildren(OIC hierarchy, KSE parent, double dx, double dy)
		{
			QEE cell = hierarchy.Q(parent).LE;
			while (cell != null)
			{
				KSE child = (KSE) cell.K;
				FQE childLayout = layoutGraph.IC(child);
				childLayout.I(childLayout.R + dx, childLayout.K + dy);
				YBE edges = child.ME();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (!movedEdges.M(edge))
					{
						KSE opposite = edge.W(child);
						// A child's edge is moved only when the opposite node's parent is this
						// parent, or hierarchy.G returns a node for it and the child's parent.
						if (hierarchy.I(opposite) == parent || hierarchy.G(opposite, hierarchy.I(child)) != null)
						{
							MoveBends(edge, dx, dy);
							movedEdges.U(edge, true);
						}
					}
					edges.G();
				}
				// For a processed group, edges listed by hierarchy.U and hierarchy.O are moved
				// when hierarchy.G returns null both ways.
				if (IsProcessedGroup(child, hierarchy))
				{
					YBE innerEdges = hierarchy.U(child).DS();
					while (innerEdges.O)
					{
						ABE edge = innerEdges.PE;
						if (!movedEdges.M(edge))
						{
							KSE source = edge.O;
							KSE target = edge.G;
							if (hierarchy.G(source, hierarchy.I(target)) == null && hierarchy.G(target, hierarchy.I(source)) == null)
							{
								MoveBends(edge, dx, dy);
								movedEdges.U(edge, true);
							}
						}
						innerEdges.G();
					}
					YBE outerEdges = hierarchy.O(child).DS();
					while (outerEdges.O)
					{
						ABE edge = outerEdges.PE;
						if (!movedEdges.M(edge))
						{
							KSE source = edge.O;
							KSE target = edge.G;
							if (hierarchy.G(source, hierarchy.I(target)) == null && hierarchy.G(target, hierarchy.I(source)) == null)
							{
								MoveBends(edge, dx, dy);
								movedEdges.U(edge, true);
							}
						}
						outerEdges.G();
					}
					// The child's coordinates already include this call's shift, so its children
					// move by the parent shift plus the group's own movement. Example: recorded
					// origin (100, 50), position after its pass (130, 40), dx = 5: now at 135, so
					// its children move by (35, -10).
					QY.ZY origin = (QY.ZY) groupOrigins.Q(child);
					if (origin != null)
					{
						MoveChildren(hierarchy, child, childLayout.R - origin.S, childLayout.K - origin.P);
					}
					else
					{
						MoveChildren(hierarchy, child, dx, dy);
					}
					groupOrigins.H(child, null);
				}
				cell = cell.T();
			}
		}

		/// <summary>
		/// Shifts every point of the edge's point list by the same delta.
		/// </summary>
		private void MoveBends(ABE edge, double dx, double dy)
		{
			NQE points = layoutGraph.ZC(edge);
			for (int i = 0; i < points.T(); i++)
			{
				RY point = points.R(i);
				points.K(i, point.S + dx, point.P + dy);
			}
		}

		/// <summary>
		/// Bounds calculator used after each group's pass; null makes PF skip it and only call
		/// graph.OE on the group.
		/// </summary>
		public virtual XIC NM
		{
			set
			{
				groupBoundsCalculator = value;
			}

			get
			{
				return groupBoundsCalculator;
			}

		}

		/// <summary>
		/// Walks the children of root, descending into processed groups without their own layouter,
		/// since those are laid out in the same pass, and puts back each stored center.
		/// </summary>
		private void RestoreGroupCenters(KSE root, OIC hierarchy)
		{
			VSE queue = new VSE(hierarchy.Q(root));
			while (!queue.G)
			{
				KSE node = queue.XS();
				if (IsProcessedGroup(node, hierarchy) && !HasGroupLayouter(node))
				{
					queue.D((DES) hierarchy.Q(node));
				}
				RY center = (RY) originalCenters.Q(node);
				if (center != null)
				{
					layoutGraph.LN(node, center);
				}
			}
		}

		/// <summary>
		/// Each node gets the nearest ancestor group with its own layouter as its id, or groupId
		/// when there is none. Example: G1 with a layouter holds G2 without one, which holds n: G1
		/// gets rootId, and G2 and n get G1.
		/// </summary>
		private void AssignGroupIds(KSE parent, System.Object groupId, IEE groupIds, OIC hierarchy)
		{
			VSE children = hierarchy.Q(parent);
			REE cursor = children.OS();
			while (cursor.O)
			{
				KSE child = cursor.RE;
				groupIds.H(child, groupId);
				if (IsProcessedGroup(child, hierarchy))
				{
					if (HasGroupLayouter(child))
					{
						AssignGroupIds(child, child, groupIds, hierarchy);
					}
					else
					{
						AssignGroupIds(child, groupId, groupIds, hierarchy);
					}
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Exposes as groups to the next layouter only the processed groups without their own
		/// layouter, since they are part of this pass; their children map to the group's id from
		/// the saved node-id provider. Nothing is installed when none exist, which
		/// RemoveGroupingProviders relies on.
		/// </summary>
		private void PublishGroupingProviders(OIC hierarchy)
		{
			IEE groupFlags = TJC.L();
			IEE parentIds = TJC.L();
			bool hasGroups = false;
			REE nodes = layoutGraph.IS();
			while (nodes.O)
			{
				KSE group = nodes.RE;
				if (IsProcessedGroup(group, hierarchy) && !HasGroupLayouter(group))
				{
					hasGroups = true;
					groupFlags.U(group, true);
					REE children = hierarchy.Q(group).OS();
					while (children.O)
					{
						KSE child = children.RE;
						parentIds.H(child, nodeIdProviderBackup.Q(group));
						children.G();
					}
				}
				nodes.G();
			}
			if (hasGroups)
			{
				layoutGraph.LC(GIC.L, groupFlags);
				layoutGraph.LC(GIC.P, parentIds);
				// NodeIdProvider reads the saved provider at query time, so it must stay valid
				// until RestoreGroupingProviders.
				layoutGraph.LC(GIC.S, new NodeIdProvider(this));
			}
		}

		/// <summary>
		/// Picks the edge end's node and its crossing lists; for the target end the path is
		/// replaced by path.Z() before scanning.
		/// </summary>
		private void CollectCrossings(ABE edge, bool atSource, VY path)
		{
			KSE node;
			if (atSource)
			{
				node = edge.O;
			}
			else
			{
				node = edge.G;
			}
			SideCrossings crossings = (SideCrossings) nodeCrossings.Q(node);
			AY box = layoutGraph.PN(node);
			if (!atSource)
			{
				path = path.Z();
			}
			CollectBoxCrossings(box, path, crossings);
		}

		/// <summary>
		/// Final layout coordinates minus the recorded origin, or a zero point when groupOrigins is
		/// null or has no origin for the node.
		/// </summary>
		private RY GetGroupOffset(KSE node)
		{
			RY offset = null;
			FQE layout = layoutGraph.IC(node);
			if (groupOrigins != null)
			{
				QY.ZY origin = (QY.ZY) groupOrigins.Q(node);
				if (origin != null)
				{
					offset = new RY(layout.R - origin.S, layout.K - origin.P);
				}
			}
			if (offset == null)
			{
				return new RY();
			}
			return offset;
		}

		/// <summary>
		/// Sums the offsets of the node's ancestors, starting at its parent and stopping before
		/// ancestor. If ancestor is not on that chain, the walk continues until hierarchy.I returns
		/// null.
		/// </summary>
		private RY GetAccumulatedOffset(OIC hierarchy, KSE node, KSE ancestor)
		{
			RY offset = new RY();
			if (groupOrigins != null)
			{
				KSE parent = hierarchy.I(node);
				while (parent != null && parent != ancestor)
				{
					offset = RY.V(offset, GetGroupOffset(parent));
					parent = hierarchy.I(parent);
				}
			}
			return offset;
		}

		private static RY Subtract(RY point, RY origin)
		{
			return new RY(point.T - origin.T, point.R - origin.R);
		}

		/// <summary>
		/// Skips leading segments whose both ends lie in the box, never past the last one, and
		/// records one point for the first remaining segment, relative to the box center.
		/// </summary>
		private void CollectBoxCrossings(AY box, VY path, SideCrossings crossings)
		{
			int index = 0;
			CY segment = path.J(index);
			while (index < path.Q() - 1 && box.TE(segment.W) && box.TE(segment.BE))
			{
				segment = path.J(++index);
			}
			if (segment == null)
			{
				return;
			}
			RY start = segment.W;
			RY topLeft = box.RS;
			RY center = new RY(topLeft.T + box.HE * 0.5, topLeft.R + box.UE * 0.5);
			// If the segment starts inside, the first border it intersects is recorded, tested in
			// the order top, bottom, left, right.
			if (box.TE(start))
			{
				CY top = new CY(topLeft, new RY(topLeft.S + box.HE, topLeft.P));
				RY crossing = CY.BC(segment, top);
				if (crossing != null)
				{
					crossings.North.M(Subtract(crossing, center));
					return;
				}
				CY bottom = new CY(new RY(topLeft.S, topLeft.P + box.UE), new RY(topLeft.S + box.HE, topLeft.P + box.UE));
				crossing = CY.BC(segment, bottom);
				if (crossing != null)
				{
					crossings.South.M(Subtract(crossing, center));
					return;
				}
				CY left = new CY(new RY(topLeft.S, topLeft.P), new RY(topLeft.S, topLeft.P + box.UE));
				crossing = CY.BC(segment, left);
				if (crossing != null)
				{
					crossings.West.M(Subtract(crossing, center));
					return;
				}
				CY right = new CY(new RY(topLeft.S + box.HE, topLeft.P), new RY(topLeft.S + box.HE, topLeft.P + box.UE));
				crossing = CY.BC(segment, right);
				if (crossing != null)
				{
					crossings.East.M(Subtract(crossing, center));
					return;
				}
			}
			// Otherwise the start point is classified by the side it lies beyond. Points beyond a
			// corner go north or south, because those tests come first.
			if (start.R <= topLeft.R)
			{
				crossings.North.M(Subtract(start, center));
			}
			else if (start.R >= topLeft.R + box.UE)
			{
				crossings.South.M(Subtract(start, center));
			}
			else if (start.T <= topLeft.T)
			{
				crossings.West.M(Subtract(start, center));
			}
			else if (start.T >= topLeft.T + box.HE)
			{
				crossings.East.M(Subtract(start, center));
			}
		}

		/// <summary>
		/// Open interval of plus or minus Tolerance: position 10 is close to crossing 11.9 but not
		/// to 12.
		/// </summary>
		private bool IsClose(double position, double crossing)
		{
			return position + Tolerance > crossing && position - Tolerance < crossing;
		}

		/// <summary>
		/// Places count slots at y = -halfHeight, where count is degree rounded up to odd so there
		/// is a middle slot. Example: degree 4, width 60: count 5, spacing 10, x = -20, -10, 0, 10,
		/// 20, with the middle slot at 0. Each slot costs cost, plus 1 if not middle, plus
		/// CrossingPenalty if within Tolerance of a crossing; the result also overwrites the node's
		/// North list.
		/// </summary>
		private MBE CreateNorthCandidates(ABE edge, bool atSource, RY offset, double cost, MBE crossings)
		{
			KSE node = atSource ? edge.O : edge.G;
			SideCandidates candidateSet = (SideCandidates) nodeCandidateSets.Q(node);
			MBE result = new MBE();
			int degree = nodeDegrees.J(node);
			int count = degree % 2 == 0 ? degree + 1 : degree;
			LY box = layoutGraph.NN(node);
			JU cursor = crossings.JE();
			double crossing = (cursor.O)?((RY) cursor.SE).T:System.Double.MaxValue;
			double halfHeight = box.UE / 2d;
			double halfWidth = box.HE / 2d;
			double spacing = box.HE / (count + 1);
			int middle = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfWidth + spacing * (i + 1);
				// The cursor only moves forward, so crossings are matched correctly only when the
				// list is in ascending x order.
				while (position > crossing + Tolerance)
				{
					cursor.G();
					crossing = (cursor.O)?((RY) cursor.SE).T:System.Double.MaxValue;
				}
				double candidateCost = cost;
				if (i != middle)
				{
					candidateCost++;
				}
				if (IsClose(position, crossing))
				{
					candidateCost += CrossingPenalty;
				}
				result.M(EHE.NE(position + offset.S, -halfHeight + offset.P, MME.S, candidateCost));
			}
			if (candidateSet != null)
			{
				candidateSet.North = result;
			}
			return result;
		}

		/// <summary>
		/// Same as the north builder, but slots lie at y = +halfHeight with MME.T, and the list
		/// overwrites South.
		/// </summary>
		private MBE CreateSouthCandidates(ABE edge, bool atSource, RY offset, double cost, MBE crossings)
		{
			KSE node = atSource ? edge.O : edge.G;
			SideCandidates candidateSet = (SideCandidates) nodeCandidateSets.Q(node);
			MBE result = new MBE();
			int degree = nodeDegrees.J(node);
			int count = degree % 2 == 0 ? degree + 1 : degree;
			LY box = layoutGraph.NN(node);
			JU cursor = crossings.JE();
			double crossing = (cursor.O)?((RY) cursor.SE).T:System.Double.MaxValue;
			double halfHeight = box.UE / 2d;
			double halfWidth = box.HE / 2d;
			double spacing = box.HE / (count + 1);
			int middle = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfWidth + spacing * (i + 1);
				while (position > crossing + Tolerance)
				{
					cursor.G();
					crossing = (cursor.O)?((RY) cursor.SE).T:System.Double.MaxValue;
				}
				double candidateCost = cost;
				if (i != middle)
				{
					candidateCost++;
				}
				if (IsClose(position, crossing))
				{
					candidateCost += CrossingPenalty;
				}
				result.M(EHE.NE(position + offset.S, halfHeight + offset.P, MME.T, candidateCost));
			}
			if (candidateSet != null)
			{
				candidateSet.South = result;
			}
			return result;
		}

		/// <summary>
		/// Slots run along the height at x = -halfWidth, spaced by height / (count + 1); crossings
		/// are compared on their R coordinate, and the list overwrites West.
		/// </summary>
		private MBE CreateWestCandidates(ABE edge, bool atSource, RY offset, double cost, MBE crossings)
		{
			KSE node = atSource ? edge.O : edge.G;
			SideCandidates candidateSet = (SideCandidates) nodeCandidateSets.Q(node);
			MBE result = new MBE();
			int degree = nodeDegrees.J(node);
			int count = degree % 2 == 0 ? degree + 1 : degree;
			LY box = layoutGraph.NN(node);
			JU cursor = crossings.JE();
			double crossing = (cursor.O)?((RY) cursor.SE).R:System.Double.MaxValue;
			double halfHeight = box.UE / 2d;
			double halfWidth = box.HE / 2d;
			double spacing = box.UE / (count + 1);
			int middle = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfHeight + spacing * (i + 1);
				while (position > crossing + Tolerance)
				{
					cursor.G();
					crossing = (cursor.O)?((RY) cursor.SE).R:System.Double.MaxValue;
				}
				double candidateCost = cost;
				if (i != middle)
				{
					candidateCost++;
				}
				if (IsClose(position, crossing))
				{
					candidateCost += CrossingPenalty;
				}
				result.M(EHE.NE(-halfWidth + offset.S, position + offset.P, MME.L, candidateCost));
			}
			if (candidateSet != null)
			{
				candidateSet.West = result;
			}
			return result;
		}

		/// <summary>
		/// Same as the west builder, but at x = +halfWidth with MME.P, and the list overwrites
		/// East.
		/// </summary>
		private MBE CreateEastCandidates(ABE edge, bool atSource, RY offset, double cost, MBE crossings)
		{
			KSE node = atSource ? edge.O : edge.G;
			SideCandidates candidateSet = (SideCandidates) nodeCandidateSets.Q(node);
			MBE result = new MBE();
			int degree = nodeDegrees.J(node);
			int count = degree % 2 == 0 ? degree + 1 : degree;
			LY box = layoutGraph.NN(node);
			JU cursor = crossings.JE();
			double crossing = (cursor.O)?((RY) cursor.SE).R:System.Double.MaxValue;
			double halfHeight = box.UE / 2d;
			double halfWidth = box.HE / 2d;
			double spacing = box.UE / (count + 1);
			int middle = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfHeight + spacing * (i + 1);
				while (position > crossing + Tolerance)
				{
					cursor.G();
					crossing = (cursor.O)?((RY) cursor.SE).R:System.Double.MaxValue;
				}
				double candidateCost = cost;
				if (i != middle)
				{
					candidateCost++;
				}
				if (IsClose(position, crossing))
				{
					candidateCost += CrossingPenalty;
				}
				result.M(EHE.NE(halfWidth + offset.S, position + offset.P, MME.P, candidateCost));
			}
			if (candidateSet != null)
			{
				candidateSet.East = result;
			}
			return result;
		}

		/// <summary>
		/// Builds all four sides with the same base cost, each stored in the node's SideCandidates,
		/// and returns them joined in the order north, south, west, east; returns null only when
		/// the node has no SideCandidates entry.
		/// </summary>
		private MBE CreateSideCandidates(ABE edge, bool atSource, RY offset, double cost)
		{
			KSE node;
			if (atSource)
			{
				node = edge.O;
			}
			else
			{
				node = edge.G;
			}
			SideCrossings crossings = (SideCrossings) nodeCrossings.Q(node);
			CreateNorthCandidates(edge, atSource, offset, cost, crossings.North);
			CreateSouthCandidates(edge, atSource, offset, cost, crossings.South);
			CreateWestCandidates(edge, atSource, offset, cost, crossings.West);
			CreateEastCandidates(edge, atSource, offset, cost, crossings.East);
			SideCandidates candidateSet = (SideCandidates) nodeCandidateSets.Q(node);
			if (candidateSet != null)
			{
				return candidateSet.GetAll();
			}
			return null;
		}

		/// <summary>
		/// Cost-free slots on all four sides, count per side. Example: degree 3, width 40: count 3,
		/// spacing 10, x = -10, 0, 10, for 12 candidates overall. Degree 0 gives an empty set.
		/// </summary>
		private THE CreatePortCandidateSet(KSE node, int degree)
		{
			THE result = new THE();
			if (degree == 0)
			{
				return result;
			}
			LY box = layoutGraph.NN(node);
			int count = degree % 2 == 0 ? degree + 1 : degree;
			double halfHeight = box.UE / 2d;
			double halfWidth = box.HE / 2d;
			double spacing = box.HE / (count + 1);
			for (int i = 0; i < count; i++)
			{
				double x = -halfWidth + spacing * (i + 1);
				result.R(EHE.NE(x, -halfHeight, MME.S));
				result.R(EHE.NE(x, halfHeight, MME.T));
			}
			spacing = box.UE / (count + 1);
			for (int i = 0; i < count; i++)
			{
				double y = -halfHeight + spacing * (i + 1);
				result.R(EHE.NE(-halfWidth, y, MME.L));
				result.R(EHE.NE(halfWidth, y, MME.P));
			}
			return result;
		}

		/// <summary>
		/// For each group with its own pass, edges crossing its border are reconnected to the group
		/// so the group's layouter treats them as its own; their candidates are shifted by the
		/// far-side node's position relative to the group center plus the accumulated offsets of
		/// groups in between.
		/// </summary>
		private void CalculatePortCandidates(OIC hierarchy)
		{
			REE nodes = layoutGraph.IS();
			while (nodes.O)
			{
				KSE group = nodes.RE;
				MBE collected = new MBE();
				if (IsProcessedGroup(group, hierarchy) && HasGroupLayouter(group))
				{
					RY groupCenter = layoutGraph.WC(group);
					int degree = group.KE;
					YBE inEdges = hierarchy.U(group).DS();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						if (edge.G != group)
						{
							RY center = layoutGraph.WC(edge.G);
							RY relativeCenter = new RY(center.S - groupCenter.S, center.P - groupCenter.P);
							bool sourceVisible = edge.O.H != null;
							KSE ancestor = sourceVisible ? null : hierarchy.G(edge.O, hierarchy.I(group));
							// Handled only if the source, or the node hierarchy.G returns for it,
							// has a non-null H.
							if (sourceVisible || (ancestor != null && ancestor.H != null))
							{
								// The original target is remembered so RestoreEdges can reconnect
								// it; the port point is moved by the same offset that RestoreEdges
								// later subtracts.
								targetEndNodes.D(edge, edge.G);
								RY port = layoutGraph.ON(edge);
								RY offset = GetAccumulatedOffset(hierarchy, edge.G, group);
								MBE candidates = GetCandidates(edge.G, edge, RY.V(offset, relativeCenter));
								if (candidates != null)
								{
									targetCandidates.H(edge, candidates);
									collected.D((DES) candidates);
								}
								else
								{
									// An end without candidates widens the group's slot count
									// instead.
									degree++;
								}
								ReconnectEdge(edge, edge.O, group);
								layoutGraph.WN(edge, new RY(port.S + offset.S, port.P + offset.P));
								if (sourceVisible && edge.H == null)
								{
									layoutGraph.OE(edge);
								}
							}
						}
						inEdges.G();
					}
					YBE outEdges = hierarchy.O(group).DS();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						if (edge.O != group)
						{
							RY center = layoutGraph.WC(edge.O);
							RY relativeCenter = new RY(center.S - groupCenter.S, center.P - groupCenter.P);
							bool targetVisible = edge.G.H != null;
							KSE ancestor = targetVisible ? null : hierarchy.G(edge.G, hierarchy.I(group));
							if (targetVisible || (ancestor != null && ancestor.H != null))
							{
								sourceEndNodes.D(edge, edge.O);
								RY port = layoutGraph.YN(edge);
								RY offset = GetAccumulatedOffset(hierarchy, edge.O, group);
								MBE candidates = GetCandidates(edge.O, edge, RY.V(offset, relativeCenter));
								if (candidates != null)
								{
									sourceCandidates.H(edge, candidates);
									collected.D((DES) candidates);
								}
								else
								{
									degree++;
								}
								ReconnectEdge(edge, group, edge.G);
								layoutGraph.GN(edge, new RY(port.S + offset.S, port.P + offset.P));
								if (targetVisible && edge.H == null)
								{
									layoutGraph.OE(edge);
								}
							}
						}
						outEdges.G();
					}
					// A candidate set is stored only when something was collected; it combines
					// degree-based slots with the collected candidates.
					if (!collected.G)
					{
						THE candidateSet = CreatePortCandidateSet(group, degree);
						JU cursor = collected.JE();
						while (cursor.O)
						{
							candidateSet.R((EHE) cursor.SE);
							cursor.G();
						}
						portCandidateSets.H(group, candidateSet);
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Elements with a null H are passed to OE before the change and to YE afterwards, so their
		/// prior state is kept; endpoints go first, and the edge is handled first on the way back.
		/// </summary>
		private void ReconnectEdge(ABE edge, KSE source, KSE target)
		{
			bool sourceReinserted = false;
			KSE oldSource = edge.O;
			if (oldSource.H == null)
			{
				layoutGraph.OE(oldSource);
				sourceReinserted = true;
			}
			bool targetReinserted = false;
			KSE oldTarget = edge.G;
			if (oldTarget.H == null)
			{
				layoutGraph.OE(oldTarget);
				targetReinserted = true;
			}
			bool edgeReinserted = false;
			if (edge.H == null)
			{
				layoutGraph.OE(edge);
				edgeReinserted = true;
			}
			layoutGraph.HE(edge, source, target);
			if (edgeReinserted)
			{
				layoutGraph.YE(edge);
			}
			if (sourceReinserted)
			{
				layoutGraph.YE(oldSource);
			}
			if (targetReinserted)
			{
				layoutGraph.YE(oldTarget);
			}
		}

		/// <summary>
		/// The end is chosen by checking the edge's target before its source. Each original
		/// candidate is expanded through CreateCandidates; a missing or empty list falls back to
		/// side candidates when ZTE is set, and otherwise yields null. A node at neither end yields
		/// null.
		/// </summary>
		private MBE GetCandidates(KSE node, ABE edge, RY offset)
		{
			if (edge.G == node)
			{
				MBE candidates = (MBE) originalTargetCandidates.Q(edge);
				if (candidates != null && !candidates.G)
				{
					MBE result = new MBE();
					JU cursor = candidates.JE();
					while (cursor.O)
					{
						EHE candidate = (EHE) cursor.SE;
						result.BS(CreateCandidates(candidate, offset, edge, false));
						cursor.G();
					}
					return result;
				}
				if (createDefaultCandidates)
				{
					return CreateSideCandidates(edge, false, offset, DefaultCost);
				}
				return null;
			}
			if (edge.O == node)
			{
				MBE candidates = (MBE) originalSourceCandidates.Q(edge);
				if (candidates != null && !candidates.G)
				{
					MBE result = new MBE();
					JU cursor = candidates.JE();
					while (cursor.O)
					{
						EHE candidate = (EHE) cursor.SE;
						result.BS(CreateCandidates(candidate, offset, edge, true));
						cursor.G();
					}
					return result;
				}
				if (createDefaultCandidates)
				{
					return CreateSideCandidates(edge, true, offset, DefaultCost);
				}
				return null;
			}
			return null;
		}

		private void StoreNodeCenters()
		{
			REE nodes = layoutGraph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				originalCenters.H(node, layoutGraph.WC(node));
				nodes.G();
			}
		}

		/// <summary>
		/// Saved, then removed, so inner layouters see only what PublishGroupingProviders installs;
		/// RestoreGroupingProviders reinstalls the saved values, including nulls.
		/// </summary>
		private void BackupGroupingProviders()
		{
			groupProviderBackup = layoutGraph.RE(GIC.L);
			nodeIdProviderBackup = layoutGraph.RE(GIC.S);
			parentNodeIdProviderBackup = layoutGraph.RE(GIC.P);
			layoutGraph.TC(GIC.L);
			layoutGraph.TC(GIC.S);
			layoutGraph.TC(GIC.P);
		}

		/// <summary>
		/// Only GIC.L is checked because PublishGroupingProviders installs all three keys together.
		/// </summary>
		private void RemoveGroupingProviders()
		{
			if (layoutGraph.RE(GIC.L) != null)
			{
				layoutGraph.TC(GIC.L);
				layoutGraph.TC(GIC.S);
				layoutGraph.TC(GIC.P);
			}
		}

		private void RestoreGroupingProviders()
		{
			layoutGraph.LC(GIC.L, groupProviderBackup);
			layoutGraph.LC(GIC.S, nodeIdProviderBackup);
			layoutGraph.LC(GIC.P, parentNodeIdProviderBackup);
		}

		/// <summary>
		/// Only constraints for which IsStrong holds are saved, along with the edge's current DN or
		/// JN value.
		/// </summary>
		private void StorePortConstraints()
		{
			YBE edges = layoutGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (sourcePortConstraintProvider != null && IsStrong(edge, sourcePortConstraintProvider))
				{
					sourcePortConstraints.D(edge, layoutGraph.DN(edge));
				}
				if (targetPortConstraintProvider != null && IsStrong(edge, targetPortConstraintProvider))
				{
					targetPortConstraints.D(edge, layoutGraph.JN(edge));
				}
				edges.G();
			}
		}

		/// <summary>
		/// Reapplies a saved constraint only when the current value compares unequal to it.
		/// </summary>
		private void RestorePortConstraints()
		{
			YBE edges = layoutGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				RY constraint = (RY) sourcePortConstraints.M(edge);
				if (constraint != null)
				{
					if (layoutGraph.DN(edge).CompareTo(constraint) != 0)
					{
						layoutGraph.HN(edge, constraint);
					}
				}
				constraint = (RY) targetPortConstraints.M(edge);
				if (constraint != null)
				{
					if (layoutGraph.JN(edge).CompareTo(constraint) != 0)
					{
						layoutGraph.UN(edge, constraint);
					}
				}
				edges.G();
			}
		}

		/// <summary>
		/// Provider fields are read here once; StorePortConstraints, ConvertPortConstraints and
		/// RestorePortProviders rely on them.
		/// </summary>
		private void InitEdgeData()
		{
			sourceEndNodes = new VAC();
			targetEndNodes = new VAC();
			sourcePortConstraints = new VAC();
			targetPortConstraints = new VAC();
			sourcePortConstraintProvider = layoutGraph.RE(VHE.S);
			targetPortConstraintProvider = layoutGraph.RE(VHE.P);
			sourcePortCandidateProvider = layoutGraph.RE(EHE.V);
			targetPortCandidateProvider = layoutGraph.RE(EHE.I);
		}

		/// <summary>
		/// A null constraint counts as not strong; otherwise RHE.D decides.
		/// </summary>
		private bool IsStrong(ABE edge, OBE provider)
		{
			RHE constraint = (RHE) provider.Q(edge);
			if (constraint == null)
			{
				return false;
			}
			return constraint.D;
		}

		/// <summary>
		/// A candidate for which H holds is copied once at the shifted position, keeping J and cost
		/// BE. Otherwise, every side candidate.D accepts gets a full generated set with BE as its
		/// base cost.
		/// </summary>
		private MBE CreateCandidates(EHE candidate, RY offset, ABE edge, bool atSource)
		{
			MBE result = new MBE();
			if (candidate.H)
			{
				result.M(EHE.NE(candidate.U + offset.S, candidate.O + offset.P, candidate.J, candidate.BE));
				return result;
			}
			KSE node = atSource ? edge.O : edge.G;
			SideCrossings crossings = (SideCrossings) nodeCrossings.Q(node);
			if (candidate.D(MME.S))
			{
				result.D((DES) CreateNorthCandidates(edge, atSource, offset, candidate.BE, crossings.North));
			}
			if (candidate.D(MME.T))
			{
				result.D((DES) CreateSouthCandidates(edge, atSource, offset, candidate.BE, crossings.South));
			}
			if (candidate.D(MME.L))
			{
				result.D((DES) CreateWestCandidates(edge, atSource, offset, candidate.BE, crossings.West));
			}
			if (candidate.D(MME.P))
			{
				result.D((DES) CreateEastCandidates(edge, atSource, offset, candidate.BE, crossings.East));
			}
			return result;
		}

		/// <summary>
		/// Two passes over a list built from the edges, source ends first, then target ends. Ends
		/// recorded in CalculatePortCandidates are reconnected, with the port point shifted back by
		/// the current accumulated offset; every end's path is then scanned for border crossings.
		/// </summary>
		private void RestoreEdges(OIC hierarchy)
		{
			UBE edges = new UBE(layoutGraph.ZS());
			YBE cursor = edges.DS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				KSE source = (KSE) sourceEndNodes.M(edge);
				if (source == null)
				{
					CollectCrossings(edge, true, Translate(layoutGraph.AN(edge), (RY) null));
				}
				else
				{
					RY port = layoutGraph.YN(edge);
					RY offset = GetAccumulatedOffset(hierarchy, source, hierarchy.I(edge.O));
					VY path = Translate(layoutGraph.AN(edge), offset);
					ReconnectEdge(edge, source, edge.G);
					layoutGraph.GN(edge, new RY(port.S - offset.S, port.P - offset.P));
					CollectCrossings(edge, true, path);
					if (edge.H != null)
					{
						layoutGraph.YE(edge);
					}
				}
				cursor.G();
			}
			cursor = edges.DS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				KSE target = (KSE) targetEndNodes.M(edge);
				if (target == null)
				{
					CollectCrossings(edge, false, Translate(layoutGraph.AN(edge), (RY) null));
				}
				else
				{
					RY port = layoutGraph.ON(edge);
					RY offset = GetAccumulatedOffset(hierarchy, target, hierarchy.I(edge.G));
					VY path = Translate(layoutGraph.AN(edge), offset);
					ReconnectEdge(edge, edge.O, target);
					layoutGraph.WN(edge, new RY(port.S - offset.S, port.P - offset.P));
					CollectCrossings(edge, false, path);
					if (edge.H != null)
					{
						layoutGraph.YE(edge);
					}
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Subtracts offset from every point, treating null as zero, and returns a new path.
		/// </summary>
		private static VY Translate(VY path, RY offset)
		{
			if (offset == null)
			{
				offset = new RY(0d, 0d);
			}
			RY[] points = new RY[path.Q()];
			int index = 0;
			SY cursor = path.T();
			while (cursor.O)
			{
				RY point = cursor.NE;
				points[index++] = new RY(point.S - offset.S, point.P - offset.P);
				cursor.G();
			}
			return new VY(points);
		}

		/// <summary>
		/// Answers node ids from the saved provider, so published parent ids and node ids agree.
		/// </summary>
		private sealed class NodeIdProvider : PO
		{
			public NodeIdProvider(KZC owner)
			{
				this.owner = owner;
			}
			private readonly KZC owner;

			public override System.Object Q(System.Object dataHolder)
			{
				return owner.nodeIdProviderBackup.Q(dataHolder);
			}
		}

		private class EmptyLayouter : YCE
		{

			public virtual bool RF(FZE graph)
			{
				return true;
			}

			public virtual void PF(FZE graph)
			{
			}

			public EmptyLayouter()
			{
			}
		}
		/// <summary>
		/// Controls which nodes are visible during a pass; Restore undoes all hiding once the
		/// passes are over.
		/// </summary>
		internal class GroupHider
		{
			private OIC hierarchy;
			private KDC hider;
			private readonly KZC layouter;

			/// <summary>
			/// For a group without its own layouter, Isolate calls hider.G(group, false) and stops;
			/// otherwise it collects the group's children plus the contents of nested processed
			/// groups without a layouter, then calls hider.M(visible, true).
			/// </summary>
			public virtual void Isolate(KSE group)
			{
				hider.K();
				if (group != null && !layouter.HasGroupLayouter(group))
				{
					hider.G(group, false);
					return;
				}
				VSE visible = new VSE();
				VSE queue = new VSE(hierarchy.Q(group));
				while (!queue.G)
				{
					KSE node = queue.XS();
					visible.M(node);
					if (layouter.IsProcessedGroup(node, hierarchy) && !layouter.HasGroupLayouter(node))
					{
						queue.D((DES) hierarchy.Q(node));
					}
				}
				hider.M(visible, true);
			}

			public virtual void Restore()
			{
				hider.Q();
			}

			internal GroupHider(KZC layouter, zaldaNia.jalsaTro.Algorithms.Graph graph, OIC hierarchy)
			{
				this.layouter = layouter;
				this.hierarchy = hierarchy;
				hider = new KDC(graph);
			}
		}
		/// <summary>
		/// Per node, the border crossings found by CollectBoxCrossings, stored relative to the node
		/// center and grouped by the side they fall on.
		/// </summary>
		internal class SideCrossings
		{
			internal MBE North;
			internal MBE South;
			internal MBE West;
			internal MBE East;

			internal SideCrossings()
			{
				North = new MBE();
				South = new MBE();
				West = new MBE();
				East = new MBE();
			}
		}
		/// <summary>
		/// The latest generated candidates per side for a node; sides stay null until generated,
		/// and GetAll skips them.
		/// </summary>
		internal class SideCandidates
		{
			internal MBE North;
			internal MBE South;
			internal MBE West;
			internal MBE East;

			public SideCandidates()
			{
				North = null;
				South = null;
				West = null;
				East = null;
			}

			public virtual MBE GetAll()
			{
				MBE result = new MBE();
				if (North != null)
				{
					result.D((DES) North);
				}
				if (South != null)
				{
					result.D((DES) South);
				}
				if (West != null)
				{
					result.D((DES) West);
				}
				if (East != null)
				{
					result.D((DES) East);
				}
				return result;
			}
		}
		/// <summary>
		/// Uses no core layouter and a new SZC as the bounds calculator.
		/// </summary>
		public KZC()
			: this((YCE) null, new SZC())
		{
		}
		public KZC(YCE coreLayouter)
			: this(coreLayouter, new SZC())
		{
		}
		private bool convertPortConstraints = true;
		private bool processAllGroups = true;

		public KZC(YCE coreLayouter, XIC groupBoundsCalculator)
		{
			AV = coreLayouter;
			this.groupBoundsCalculator = groupBoundsCalculator;
		}
		/// <summary>
		/// DefaultCost is the base cost of generated side candidates, CrossingPenalty is added near
		/// a crossing, Epsilon is the slack in ContainsPoint, and Tolerance drives IsClose and the
		/// crossing cursor.
		/// </summary>
		private const double DefaultCost = 1d;
		private const double CrossingPenalty = 10d;
		private const double Epsilon = 0.1;
		private const double Tolerance = 2d;
		/// <summary>
		/// Graph of the current run, set first thing in PF.
		/// </summary>
		private FZE layoutGraph;
		/// <summary>
		/// Group origins recorded after each pass; null outside a run, which makes the offset
		/// helpers return zero.
		/// </summary>
		private IEE groupOrigins;
		private XBE movedEdges;
		private IEE nodeCrossings;
		private bool createDefaultCandidates;
		private OBE groupLayouterProvider;
		private bool keepGroupPositions;
		private XIC groupBoundsCalculator;
		private OBE nodeIdProviderBackup;
		private OBE parentNodeIdProviderBackup;
		private OBE groupProviderBackup;
		private IEE originalCenters;
		/// <summary>
		/// Original end nodes of edges reconnected to a group, keyed by edge; RestoreEdges reads
		/// them to reconnect.
		/// </summary>
		private IVC sourceEndNodes;
		private IVC targetEndNodes;
		private IVC sourcePortConstraints;
		private IVC targetPortConstraints;
		private OBE sourcePortConstraintProvider;
		private OBE targetPortConstraintProvider;
		private OBE sourcePortCandidateProvider;
		private OBE targetPortCandidateProvider;
		private XBE originalSourceCandidates;
		private XBE originalTargetCandidates;
		private XBE sourceCandidates;
		private XBE targetCandidates;
		private IEE nodeDegrees;
		private IEE nodeCandidateSets;
		private IEE portCandidateSets;
	}
}
