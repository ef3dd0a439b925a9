/*
 * Computes an orthogonal layout that respects edge directions. Directed-edge flags and port group
 * ids become per-end EdgeSideDescriptor values, which reach a DirectedOrthogonalCore through data
 * providers while it runs inside an OrientationLayouter. DoLayoutCore drives each pass: it
 * installs cloned per-edge EdgeDistances and may reverse every edge, together with its bends,
 * group-id providers, distances and, with integrated labeling, label placements. It then assigns
 * and relaxes the descriptors, runs the core, and undoes each change before EdgeRouteFinalizer
 * runs. PrepareEdgeLabelDescriptors and RestoreEdgeLabelDescriptors share originalPlacements and
 * must run as a pair around the core.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace zaldaNia.jalsaTro.Layout.Orthogonal
{
	/// <summary>
	/// An orthogonal layout algorithm for directed graphs placing all edge
	/// segments strictly in horizontal or vertical direction and paying attention
	/// to the edge directions.
	/// </summary>
	public class DirectedOrthogonalLayouter : CanonicMultiStageLayouter
	{
		private bool optimizePerceivedBends;
		private bool integratedEdgeLabeling;
		private bool considerNodeLabels;
		/// <summary>
		/// The translator created in the constructor; the IntegratedEdgeLabeling setter reinstalls
		/// this instance as LabelLayouter whenever edge or node labels are to be handled.
		/// </summary>
		private ILayoutStage labelLayouter;
		/// <summary>
		/// Holds label-to-original-descriptor entries only between PrepareEdgeLabelDescriptors and
		/// RestoreEdgeLabelDescriptors; it stays null until the first prepare.
		/// </summary>
		private IMap originalPlacements;
		/// <summary>
		/// Created lazily by the DefaultEdgeDistances getter and used for every edge without its
		/// own entry in the EdgeDistancesDpKey provider.
		/// </summary>
		private EdgeDistances edgeDistances;
		private bool alignDegreeOneNodes;
		private bool useSketchDrawing;
		/// <summary>
		/// Grid spacing, 20 by default; DoLayout also uses it as the line distance of the
		/// parallel-edge stage.
		/// </summary>
		private int grid = 20;
		/// <summary>
		/// Selects which of two compaction modes DoLayoutCore hands to the core; on by default.
		/// </summary>
		private bool useCompaction = true;

		/// <summary>
		/// The self-loop and parallel-edge stages start disabled, and the component stage, when it
		/// is a ComponentLayouter, stops arranging components.
		/// </summary>
		public DirectedOrthogonalLayouter()
		{
			labelLayouter = new LabelLayoutTranslator();
			SelfLoopLayouterEnabled = false;
			ParallelEdgeLayouterEnabled = false;

			ILayoutStage componentLayouter = ComponentLayouter;
			if (componentLayouter is ComponentLayouter) {
				((ComponentLayouter) componentLayouter).ComponentArrangement = false;
			}
			// The configured orientation stage ignores labels; DoLayoutCore reads its orientation
			// and mirroring and folds them into the orientation the core receives.
			OrientationLayouter orientationLayouter = new OrientationLayouter();
			orientationLayouter.ConsiderLabels = false;
			OrientationLayouter = orientationLayouter;
		}

		/// <summary>
		/// This DataProvider can be used to override minimum edge distances on
		/// a per edge basis.
		/// </summary>
		public static readonly object EdgeDistancesDpKey = OrthogonalLayouter.EdgeDistancesDpKey;

		/// <summary>
		/// Key for a per-edge boolean provider: edges whose value is true get category 1 and weight
		/// 2 in AssignEdgeDescriptors and make their whole port group directed in
		/// AssignGroupDescriptors.
		/// </summary>
		public static readonly object DirectedEdgeDpKey = "y.layout.orthogonal.DirectedOrthogonalLayouter.DIRECTED_EDGE_DPKEY";

		/// <summary>
		/// Passed unchanged to the core before each run.
		/// </summary>
		public virtual bool UseSketchDrawing
		{
			get {
				return useSketchDrawing;
			}
			set {
				useSketchDrawing = value;
			}
		}

		/// <summary>
		/// Gets/sets the default <see cref="EdgeDistances"/> instance that is used in case no
		/// other edge distance specification has been specified.
		/// </summary>
		public virtual EdgeDistances DefaultEdgeDistances
		{
			// On the first read with nothing set, AccessDefaultEdgeDistances creates the instance,
			// so subclasses can choose the default.
			get {
				if (edgeDistances == null) {
					edgeDistances = AccessDefaultEdgeDistances();
				}
				return edgeDistances;
			}
			set {
				// Null is rejected because getDP falls back to this value for every edge without
				// its own distances.
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				edgeDistances = value;
			}
		}

		public virtual bool ConsiderNodeLabels
		{
			// Reports the translator's node-label setting when LabelLayouter is a
			// LabelLayoutTranslator; with another stage it returns false if the flag is off and
			// throws if the flag is on.
			get {
				ILayoutStage layouter = LabelLayouter;
				if (layouter is LabelLayoutTranslator) {
					return ((LabelLayoutTranslator) layouter).TranslateNodeLabels;
				}
				if (!considerNodeLabels) {
					return false;
				}
				throw new InvalidOperationException("No LabelLayoutTranslator registered");
			}
			set {
				// Re-runs the edge-labeling setter so the translator and LabelLayouterEnabled pick
				// up the new node-label flag.
				considerNodeLabels = value;
				IntegratedEdgeLabeling = integratedEdgeLabeling;
			}
		}

		public virtual bool AlignDegreeOneNodes
		{
			get {
				return alignDegreeOneNodes;
			}
			set {
				alignDegreeOneNodes = value;
			}
		}

		public virtual bool IntegratedEdgeLabeling
		{
			get {
				// True only when the registered translator both translates and writes back edge
				// labels; without a translator it follows the same false-or-throw rule as
				// ConsiderNodeLabels.
				ILayoutStage layouter = LabelLayouter;
				if (layouter is LabelLayoutTranslator) {
					LabelLayoutTranslator translator = (LabelLayoutTranslator) layouter;
					if (!translator.TranslateEdgeLabels) {
						return false;
					}
					return translator.WriteBackEdgeLabels;
				}
				if (!integratedEdgeLabeling) {
					return false;
				}
				throw new InvalidOperationException("No LabelLayoutTranslator registered");
			}
			set {
				integratedEdgeLabeling = value;
				// When edge or node labels are to be handled, the stored translator is
				// reinstalled, replacing any other label stage set before, and configured from
				// both flags; when neither is, the label stage is disabled.
				if (integratedEdgeLabeling || considerNodeLabels) {
					LabelLayouter = labelLayouter;
					ILayoutStage layouter = LabelLayouter;
					if (layouter is LabelLayoutTranslator) {
						LabelLayoutTranslator translator = (LabelLayoutTranslator) layouter;
						translator.TranslateEdgeLabels = integratedEdgeLabeling;
						translator.WriteBackEdgeLabels = integratedEdgeLabeling;
						translator.TranslateNodeLabels = considerNodeLabels;
					}
					LabelLayouterEnabled = true;
				} else {
					LabelLayouterEnabled = false;
				}
			}
		}

		public virtual int Grid
		{
			get {
				return grid;
			}
			set {
				grid = value;
			}
		}

		public virtual bool OptimizePerceivedBends
		{
			get {
				return optimizePerceivedBends;
			}
			set {
				optimizePerceivedBends = value;
			}
		}

		public virtual bool UseCompaction
		{
			get {
				return useCompaction;
			}
			set {
				useCompaction = value;
			}
		}

		public override void DoLayout(LayoutGraph graph)
		{
			// The configured parallel-edge stage is cast to ParallelEdgeLayouter and gets the grid
			// as its line distance before the inherited layout runs.
			ParallelEdgeLayouter parallelEdgeLayouter = (ParallelEdgeLayouter) ParallelEdgeLayouter;
			parallelEdgeLayouter.LineDistance = Grid;
			base.DoLayout(graph);
		}

		/// <summary>
		/// Falls back to DefaultEdgeDistances both when there is no provider and when the provider
		/// has no entry for the edge.
		/// </summary>
		private EdgeDistances getDP(IDataProvider dp, Edge edge)
		{
			if (dp == null) {
				return DefaultEdgeDistances;
			} else { // search in dp
				return (EdgeDistances) dp.Get(edge) ?? DefaultEdgeDistances;
			}
		}

		public override void DoLayoutCore(LayoutGraph graph)
		{
			// Both descriptor maps live only for this run and are disposed after the core
			// finishes.
			IEdgeMap sourceDescriptors = graph.CreateEdgeMap();
			IEdgeMap targetDescriptors = graph.CreateEdgeMap();
			IDataProvider edgeDistancesProvider = graph.GetDataProvider(EdgeDistancesDpKey);
			// Every edge gets its own clone, so the in-place swaps done by ReverseEdges never
			// touch the caller's objects or the shared default; one default shared by n edges
			// would otherwise be swapped n times.
			IEdgeMap edgeDistancesMap = Maps.CreateHashedEdgeMap();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				edgeDistancesMap.Set(edge, getDP(edgeDistancesProvider, edge).Clone());
			}
			// The clones replace the caller's provider under the same key for this run; at the end
			// it is put back or the key is removed.
			graph.AddDataProvider(EdgeDistancesDpKey, edgeDistancesMap);

			// When source groups dominate, every edge is reversed for the run so the grouped ends
			// become targets.
			bool keepDirections = KeepEdgeDirections(graph);
			if (!keepDirections) {
				// Label placements are rewritten before the reversal so they keep the same side
				// and end relative to the edge; this is done only with integrated edge labeling.
				if (integratedEdgeLabeling) {
					PrepareEdgeLabelDescriptors(graph);
				}
				ReverseEdges(graph);
			}

			// Descriptors are assigned after the reversal, so they read the swapped group-id
			// providers, and both relax steps rewrite them before the maps are published.
			AssignEdgeDescriptors(graph, sourceDescriptors, targetDescriptors);
			RelaxForwardEdgeDescriptors(graph, sourceDescriptors, targetDescriptors);
			RelaxIncomingEdgeDescriptors(graph, sourceDescriptors, targetDescriptors);
			graph.AddDataProvider(EdgeSideDescriptor.SourceDpKey, sourceDescriptors);
			graph.AddDataProvider(EdgeSideDescriptor.TargetDpKey, targetDescriptors);

			// The stage that runs the core uses BottomToTop when directions are kept and
			// TopToBottom when edges were reversed; the core gets that orientation composed with
			// the configured stage's orientation and mirroring.
			OrientationLayouter orientationLayouter = new OrientationLayouter(
				keepDirections ? LayoutOrientation.BottomToTop : LayoutOrientation.TopToBottom);
			orientationLayouter.ConsiderLabels = false;
			OrientationLayouter configuredOrientation = (OrientationLayouter) OrientationLayouter;
			OrientationLayouter combinedOrientation = CombineOrientationLayouters(orientationLayouter, configuredOrientation);

			DirectedOrthogonalCore core = new DirectedOrthogonalCore(combinedOrientation);
			// Only the default distances are passed directly; per-edge values stay available
			// through the provider installed above.
			core.SetEdgeDistances(DefaultEdgeDistances);
			core.SetUseSketchDrawing(UseSketchDrawing);
			// Label handling in the core depends on whether the graph carries node or edge label
			// providers, not on this class's properties.
			core.SetConsiderNodeLabels(graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey) != null);
			core.SetConsiderEdgeLabels(graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey) != null);
			core.SetRoutingStyle(0);
			if (useCompaction) {
				core.SetCompactionMode(2);
			} else {
				core.SetCompactionMode(3);
			}
			core.SetAlignDegreeOneNodes(alignDegreeOneNodes);
			core.SetRespectDirections(true);
			core.SetOptimizePerceivedBends(OptimizePerceivedBends);
			core.SetGrid(Grid);
			orientationLayouter.CoreLayouter = core;
			orientationLayouter.DoLayout(graph);

			// Each descriptor provider is removed before its map is disposed, so no provider
			// refers to a disposed map.
			graph.RemoveDataProvider(EdgeSideDescriptor.SourceDpKey);
			graph.DisposeEdgeMap(sourceDescriptors);
			graph.RemoveDataProvider(EdgeSideDescriptor.TargetDpKey);
			graph.DisposeEdgeMap(targetDescriptors);

			// Undoes the reversal: labels get their saved descriptors back, and a second
			// ReverseEdges restores edges, bends, group-id providers and the swapped distances.
			if (!keepDirections) {
				if (integratedEdgeLabeling) {
					RestoreEdgeLabelDescriptors(graph);
				}
				ReverseEdges(graph);
			}

			// Drops the clones by restoring the caller's distances provider, or by removing the
			// key when there was none.
			if (edgeDistancesProvider == null) {
				graph.RemoveDataProvider(EdgeDistancesDpKey);
			} else {
				graph.AddDataProvider(EdgeDistancesDpKey, edgeDistancesProvider);
			}
			// Routes are finalized only after every temporary provider is gone and edges face
			// their original way.
			new EdgeRouteFinalizer().DoLayout(graph);
		}

		/// <summary>
		/// Builds one label-ignoring OrientationLayouter whose orientation is the composition of
		/// both inputs and which is mirrored when exactly one input is mirrored.
		/// </summary>
		private OrientationLayouter CombineOrientationLayouters(OrientationLayouter first, OrientationLayouter second)
		{
			LayoutOrientation firstOrientation = first.Orientation;
			LayoutOrientation secondOrientation = second.Orientation;
			LayoutOrientation orientation = CombineOrientations(firstOrientation, secondOrientation);
			bool firstMirrored = first.IsMirrored(firstOrientation);
			bool secondMirrored = second.IsMirrored(secondOrientation);
			bool mirrored = CombineMirroring(firstMirrored, secondMirrored);
			MirrorMask mirrorMask = GetMirrorMask(orientation, mirrored);
			OrientationLayouter combined = new OrientationLayouter(orientation);
			combined.MirrorMask = mirrorMask;
			combined.ConsiderLabels = false;
			return combined;
		}

		/// <summary>
		/// Maps an orientation to the mirror flag of the same name; an unknown orientation throws
		/// with its numeric value.
		/// </summary>
		private MirrorMask GetMirrorMask(LayoutOrientation orientation, bool mirrored)
		{
			if (!mirrored) {
				return MirrorMask.None;
			}
			switch (orientation) {
				case LayoutOrientation.BottomToTop:
					return MirrorMask.BottomToTop;
				case LayoutOrientation.TopToBottom:
					return MirrorMask.TopToBottom;
				case LayoutOrientation.RightToLeft:
					return MirrorMask.RightToLeft;
				case LayoutOrientation.LeftToRight:
					return MirrorMask.LeftToRight;
				default:
					throw new ArgumentException(Convert.ToString((int) orientation));
			}
		}

		/// <summary>
		/// Two mirrorings cancel: true with true gives false, while a single true gives true.
		/// </summary>
		private bool CombineMirroring(bool first, bool second)
		{
			return first ^ second;
		}

		/// <summary>
		/// Treats TopToBottom as the identity and LeftToRight, BottomToTop and RightToLeft as one,
		/// two and three quarter turns, then adds them; BottomToTop with LeftToRight gives
		/// RightToLeft, and BottomToTop with BottomToTop gives TopToBottom.
		/// </summary>
		private LayoutOrientation CombineOrientations(LayoutOrientation first, LayoutOrientation second)
		{
			switch (first) {
				case LayoutOrientation.TopToBottom:
					switch (second) {
						case LayoutOrientation.TopToBottom:
							return LayoutOrientation.TopToBottom;
						case LayoutOrientation.LeftToRight:
							return LayoutOrientation.LeftToRight;
						case LayoutOrientation.BottomToTop:
							return LayoutOrientation.BottomToTop;
						case LayoutOrientation.RightToLeft:
							return LayoutOrientation.RightToLeft;
					}
					break;
				case LayoutOrientation.LeftToRight:
					switch (second) {
						case LayoutOrientation.TopToBottom:
							return LayoutOrientation.LeftToRight;
						case LayoutOrientation.LeftToRight:
							return LayoutOrientation.BottomToTop;
						case LayoutOrientation.BottomToTop:
							return LayoutOrientation.RightToLeft;
						case LayoutOrientation.RightToLeft:
							return LayoutOrientation.TopToBottom;
					}
					break;
				case LayoutOrientation.BottomToTop:
					switch (second) {
						case LayoutOrientation.TopToBottom:
							return LayoutOrientation.BottomToTop;
						case LayoutOrientation.LeftToRight:
							return LayoutOrientation.RightToLeft;
						case LayoutOrientation.BottomToTop:
							return LayoutOrientation.TopToBottom;
						case LayoutOrientation.RightToLeft:
							return LayoutOrientation.LeftToRight;
					}
					break;
				case LayoutOrientation.RightToLeft:
					switch (second) {
						case LayoutOrientation.TopToBottom:
							return LayoutOrientation.RightToLeft;
						case LayoutOrientation.LeftToRight:
							return LayoutOrientation.TopToBottom;
						case LayoutOrientation.BottomToTop:
							return LayoutOrientation.LeftToRight;
						case LayoutOrientation.RightToLeft:
							return LayoutOrientation.BottomToTop;
					}
					break;
				default:
					throw new ArgumentException(Convert.ToString((int) first));
			}
			// Reached only when the second orientation is unknown; an unknown first orientation
			// throws in the default branch.
			throw new ArgumentException(Convert.ToString((int) second));
		}

		/// <summary>
		/// Rewrites each edge label's preferred placement for the reversed edge and saves the
		/// original per label; edges without labels, or a graph without a label provider, are
		/// skipped.
		/// </summary>
		internal virtual void PrepareEdgeLabelDescriptors(LayoutGraph graph)
		{
			IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			originalPlacements = new HashMap();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				if (labelProvider == null) {
					continue;
				}
				IEdgeLabelLayout[] labels = (IEdgeLabelLayout[]) labelProvider.Get(edge);
				if (labels == null) {
					continue;
				}
				for (int i = 0; i < labels.Length; i++) {
					IEdgeLabelLayout label = labels[i];
					PreferredPlacementDescriptor original = label.PreferredPlacementDescriptor;
					originalPlacements.Put(label, original);
					// The descriptor is first reduced to single choices, then copied, and the copy
					// is adjusted and given to the label.
					PreferredPlacementDescriptor normalized = CreateNormalizedDescriptor(original);
					PreferredPlacementDescriptor reversed = new PreferredPlacementDescriptor(normalized);
					label.PreferredPlacementDescriptor = reversed;
					// Flow-relative sides swap: left becomes right with co-rotation and no offset,
					// so the angle stays as is, while right becomes left with the right-side
					// rotation and offset folded into the angle.
					if (normalized.IsSideRelativeToEdgeFlow) {
						if (normalized.IsLeftOfEdge) {
							reversed.SideOfEdge = LabelPlacements.RightOfEdge;
							reversed.AngleRotationOnRightSide = LabelAngleOnRightSideRotations.CoRotating;
							reversed.AngleOffsetOnRightSide = LabelAngleOnRightSideOffsets.None;
						} else if (normalized.IsRightOfEdge) {
							reversed.SideOfEdge = LabelPlacements.LeftOfEdge;
							double angle = normalized.Angle;
							// For example, a right-side label with angle 0.5 that counter-rotates
							// and has a semi-rotation offset becomes a left-side label with angle
							// -0.5 + π.
							if (normalized.IsAngleOnRightSideCounterRotating) {
								angle = -angle;
							}
							if (normalized.IsAngleOffsetOnRightSide180) {
								angle += Math.PI;
							}
							reversed.Angle = angle;
						}
					}
					// An angle measured against the flow turns by π because the flow itself is
					// reversed.
					if (normalized.IsAngleRelativeToEdgeFlow) {
						reversed.Angle = reversed.Angle + Math.PI;
					}
					// The ends swap, so a label at the source sits at the target of the reversed
					// edge and vice versa; center placement is unchanged.
					if (normalized.IsAtSource) {
						reversed.PlaceAlongEdge = LabelPlacements.AtTarget;
					} else if (normalized.IsAtTarget) {
						reversed.PlaceAlongEdge = LabelPlacements.AtSource;
					}
				}
			}
		}

		/// <summary>
		/// Relies on PrepareEdgeLabelDescriptors having filled originalPlacements in the same pass;
		/// DoLayoutCore guards both calls with the same conditions.
		/// </summary>
		internal virtual void RestoreEdgeLabelDescriptors(LayoutGraph graph)
		{
			IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				if (labelProvider == null) {
					continue;
				}
				IEdgeLabelLayout[] labels = (IEdgeLabelLayout[]) labelProvider.Get(edge);
				if (labels == null) {
					continue;
				}
				for (int i = 0; i < labels.Length; i++) {
					IEdgeLabelLayout label = labels[i];
					PreferredPlacementDescriptor original = (PreferredPlacementDescriptor) originalPlacements.Get(label);
					label.PreferredPlacementDescriptor = original;
				}
			}
			originalPlacements.Clear();
		}

		/// <summary>
		/// Reverses each edge and its bends, swaps the providers under the source and target
		/// group-id keys, and swaps grid and restricted distance in each edge's distances; a second
		/// call restores the earlier state.
		/// </summary>
		internal virtual void ReverseEdges(LayoutGraph graph)
		{
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				// The bends are read before the reversal and written back in reverse order, so the
				// route keeps its shape but is now listed from the new source.
				YList points = graph.GetPoints(edge);
				graph.ReverseEdge(edge);
				points.Reverse();
				graph.SetPoints(edge, points);
			}

			// Group ids follow the swapped ends, and a missing provider on one side removes the
			// key on the other.
			IDataProvider sourceGroups = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			IDataProvider targetGroups = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			if (targetGroups == null) {
				graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			} else {
				graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, targetGroups);
			}
			if (sourceGroups == null) {
				graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			} else {
				graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, sourceGroups);
			}

			IDataProvider distancesProvider = graph.GetDataProvider(EdgeDistancesDpKey);
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				EdgeDistances distances = (EdgeDistances) distancesProvider.Get(ec.Edge);
				if (distances != null) {
					SwapEndDistances(distances);
				}
			}
		}

		/// <summary>
		/// Swaps grid and restricted distance and leaves outside distance alone; 10 and 25 become
		/// 25 and 10.
		/// </summary>
		private static void SwapEndDistances(EdgeDistances distances)
		{
			double gridDistance = distances.GridDistance;
			distances.GridDistance = distances.RestrictedDistance;
			distances.RestrictedDistance = gridDistance;
		}

		/// <summary>
		/// Hides edges with no strict end and ranks the nodes of what remains. For each remaining
		/// edge from a lower to a higher rank, strict descriptors become copies with the same
		/// category and multiplicity, weight 1, false and 1.
		/// </summary>
		internal virtual void RelaxForwardEdgeDescriptors(LayoutGraph graph, IEdgeMap sourceDescriptors, IEdgeMap targetDescriptors)
		{
			GraphHider hider = new GraphHider(graph);
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				EdgeSideDescriptor sourceDescriptor = (EdgeSideDescriptor) sourceDescriptors.Get(ec.Edge);
				EdgeSideDescriptor targetDescriptor = (EdgeSideDescriptor) targetDescriptors.Get(ec.Edge);
				if (!sourceDescriptor.IsStrict() && !targetDescriptor.IsStrict()) {
					hider.Hide(ec.Edge);
				}
			}

			// Ranks are computed with the non-strict edges hidden, so only edges with a strict end
			// shape them.
			int[] ranks = new int[graph.NodeCount];
			GraphOrder.ComputeRanks(graph, ranks);
			IMap replacements = new HashMap();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				// Edges between equal ranks, or from a higher to a lower rank, keep their
				// descriptors.
				if (ranks[edge.Source.Index] >= ranks[edge.Target.Index]) {
					continue;
				}
				EdgeSideDescriptor sourceDescriptor = (EdgeSideDescriptor) sourceDescriptors.Get(edge);
				// Replacements are keyed by descriptor object, so a descriptor shared by both ends
				// or by a port group is replaced once for every edge holding it.
				if (replacements.Get(sourceDescriptor) == null && sourceDescriptor.IsStrict()) {
					EdgeSideDescriptor replacement = new EdgeSideDescriptor(sourceDescriptor.Category(), sourceDescriptor.Multiplicity(), 1, false, 1);
					replacements.Put(sourceDescriptor, replacement);
				}
				EdgeSideDescriptor targetDescriptor = (EdgeSideDescriptor) targetDescriptors.Get(edge);
				if (replacements.Get(targetDescriptor) == null && targetDescriptor.IsStrict()) {
					EdgeSideDescriptor replacement = new EdgeSideDescriptor(targetDescriptor.Category(), targetDescriptor.Multiplicity(), 1, false, 1);
					replacements.Put(targetDescriptor, replacement);
				}
			}

			ApplyReplacements(graph, sourceDescriptors, targetDescriptors, replacements);
			hider.UnhideAll();
		}

		/// <summary>
		/// Hides edges with no exclusive end; the first remaining edge into each node in cursor
		/// order keeps its descriptors, and exclusive descriptors of later incoming edges become
		/// copies with false and 1, keeping category, multiplicity and weight.
		/// </summary>
		internal virtual void RelaxIncomingEdgeDescriptors(LayoutGraph graph, IEdgeMap sourceDescriptors, IEdgeMap targetDescriptors)
		{
			GraphHider hider = new GraphHider(graph);
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				EdgeSideDescriptor sourceDescriptor = (EdgeSideDescriptor) sourceDescriptors.Get(ec.Edge);
				EdgeSideDescriptor targetDescriptor = (EdgeSideDescriptor) targetDescriptors.Get(ec.Edge);
				if (!sourceDescriptor.IsExclusive() && !targetDescriptor.IsExclusive()) {
					hider.Hide(ec.Edge);
				}
			}

			// For example, with remaining edges a→v, b→v and c→v in that order, only a→v is marked
			// first, and b→v and c→v are relaxed.
			IEdgeMap firstIncoming = Maps.CreateIndexEdgeMap(new bool[graph.NumberOfEdges]);
			INodeMap reached = Maps.CreateIndexNodeMap(new bool[graph.NumberOfNodes]);
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				if (!reached.GetBool(edge.Target)) {
					firstIncoming.SetBool(edge, true);
					reached.SetBool(edge.Target, true);
				}
			}

			IMap replacements = new HashMap();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				// Because replacement works per descriptor object, a first edge that shares a
				// descriptor with a relaxed edge, such as one in the same port group, is switched
				// as well.
				if (firstIncoming.GetBool(edge)) {
					continue;
				}
				EdgeSideDescriptor sourceDescriptor = (EdgeSideDescriptor) sourceDescriptors.Get(edge);
				if (replacements.Get(sourceDescriptor) == null && sourceDescriptor.IsExclusive()) {
					EdgeSideDescriptor replacement = new EdgeSideDescriptor(sourceDescriptor.Category(), sourceDescriptor.Multiplicity(), sourceDescriptor.Weight(), false, 1);
					replacements.Put(sourceDescriptor, replacement);
				}
				EdgeSideDescriptor targetDescriptor = (EdgeSideDescriptor) targetDescriptors.Get(edge);
				if (replacements.Get(targetDescriptor) == null && targetDescriptor.IsExclusive()) {
					EdgeSideDescriptor replacement = new EdgeSideDescriptor(targetDescriptor.Category(), targetDescriptor.Multiplicity(), targetDescriptor.Weight(), false, 1);
					replacements.Put(targetDescriptor, replacement);
				}
			}

			ApplyReplacements(graph, sourceDescriptors, targetDescriptors, replacements);
			hider.UnhideAll();
		}

		/// <summary>
		/// Exchanges each source and target descriptor that has an entry in replacements; other
		/// descriptors and null entries stay.
		/// </summary>
		private static void ApplyReplacements(LayoutGraph graph, IEdgeMap sourceDescriptors, IEdgeMap targetDescriptors, IMap replacements)
		{
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				EdgeSideDescriptor sourceDescriptor = (EdgeSideDescriptor) sourceDescriptors.Get(edge);
				if (sourceDescriptor != null && replacements.ContainsKey(sourceDescriptor)) {
					sourceDescriptors.Set(edge, (EdgeSideDescriptor) replacements.Get(sourceDescriptor));
				}
				EdgeSideDescriptor targetDescriptor = (EdgeSideDescriptor) targetDescriptors.Get(edge);
				if (targetDescriptor != null && replacements.ContainsKey(targetDescriptor)) {
					targetDescriptors.Set(edge, (EdgeSideDescriptor) replacements.Get(targetDescriptor));
				}
			}
		}

		/// <summary>
		/// Gives each edge one descriptor object shared by both ends: category 1 and weight 2 for
		/// edges flagged as directed, category 0 and weight 1 otherwise. Port groups then override
		/// the grouped ends.
		/// </summary>
		private void AssignEdgeDescriptors(LayoutGraph graph, IEdgeMap sourceDescriptors, IEdgeMap targetDescriptors)
		{
			IDataProvider directedEdges = graph.GetDataProvider(DirectedEdgeDpKey);
			IDataProvider sourceGroups = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			IDataProvider targetGroups = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				if (directedEdges != null && directedEdges.GetBool(edge)) {
					EdgeSideDescriptor directedDescriptor = new EdgeSideDescriptor(1, 2, 2, false, 1);
					sourceDescriptors.Set(edge, directedDescriptor);
					targetDescriptors.Set(edge, directedDescriptor);
				} else {
					EdgeSideDescriptor descriptor = new EdgeSideDescriptor(0, 2, 1, false, 1);
					sourceDescriptors.Set(edge, descriptor);
					targetDescriptors.Set(edge, descriptor);
				}
			}
			// Group descriptors overwrite only the grouped end, so such an edge's source and
			// target then hold different objects.
			AssignGroupDescriptors(graph, sourceGroups, true, directedEdges, sourceDescriptors);
			AssignGroupDescriptors(graph, targetGroups, false, directedEdges, targetDescriptors);
		}

		/// <summary>
		/// Keeps directions when there are no source groups and reverses when there are source
		/// groups but no target groups. Otherwise it keeps them when at least as many edges carry a
		/// target group id as a source group id.
		/// </summary>
		private bool KeepEdgeDirections(LayoutGraph graph)
		{
			IDataProvider sourceGroups = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			IDataProvider targetGroups = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			if (sourceGroups == null) {
				return true;
			}
			if (targetGroups == null) {
				return false;
			}
			int targetGroupCount = 0;
			int sourceGroupCount = 0;
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				if (sourceGroups.Get(edge) != null) {
					sourceGroupCount++;
				}
				if (targetGroups.Get(edge) != null) {
					targetGroupCount++;
				}
			}
			// With 3 edges carrying source ids and 5 carrying target ids, directions are kept;
			// with 4 and 2 they are reversed; a tie keeps them.
			return targetGroupCount >= sourceGroupCount;
		}

		/// <summary>
		/// Collects edges by group id and grouped end node in first-seen order and gives each group
		/// of two or more edges one shared descriptor; single-edge groups keep their previous
		/// descriptor, and a missing provider changes nothing.
		/// </summary>
		private void AssignGroupDescriptors(Graph graph, IDataProvider groupIds, bool atSource, IDataProvider directedEdges, IEdgeMap descriptors)
		{
			if (groupIds == null) {
				return;
			}
			YList groups = new YList();
			IMap groupMap = new HashMap();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
				Edge edge = ec.Edge;
				if (groupIds.Get(edge) != null) {
					// The key pairs the id with the source or target node, so the same id at
					// different nodes forms separate groups.
					object key = new zaldaNia.jalsaTro.Algorithms.Util.Tuple(groupIds.Get(edge), atSource ? edge.Source : edge.Target);
					EdgeList group = (EdgeList) groupMap.Get(key);
					if (group == null) {
						group = new EdgeList(edge);
						groupMap.Put(key, group);
						groups.Add(group);
					} else {
						group.Add(edge);
					}
				}
			}
			for (ICursor gc = groups.Cursor(); gc.Ok; gc.Next()) {
				EdgeList group = (EdgeList) gc.Current;
				if (group.Count > 1) {
					bool directed = false;
					for (EdgeCursor ec = group.Edges(); ec.Ok; ec.Next()) {
						if (directedEdges != null && directedEdges.GetBool(ec.Edge)) {
							directed = true;
							break;
						}
					}
					// One flagged member makes the whole group directed, which gives category 1
					// and weight 2 instead of 0 and 1.
					short category = directed ? (short) 1 : (short) 0;
					short weight = directed ? (short) 2 : (short) 1;
					// Group descriptors use multiplicity 1, and their boolean argument is true
					// only for groups at the target end.
					EdgeSideDescriptor descriptor = new EdgeSideDescriptor(category, 1, weight, !atSource, 1);
					for (EdgeCursor ec = group.Edges(); ec.Ok; ec.Next()) {
						descriptors.Set(ec.Edge, descriptor);
					}
				}
			}
		}

		/// <summary>
		/// Accepts any graph.
		/// </summary>
		public override bool CanLayoutCore(LayoutGraph graph)
		{
			return true;
		}

		/// <summary>
		/// Returns a copy in which each placement property holds one value, tested in a fixed order
		/// with the last option as fallback. Along the edge: center, source, target; side: on edge,
		/// left, right; side reference: flow-relative, left-in-north, right-in-north.
		/// </summary>
		private PreferredPlacementDescriptor CreateNormalizedDescriptor(PreferredPlacementDescriptor descriptor)
		{
			PreferredPlacementDescriptor normalized = new PreferredPlacementDescriptor(descriptor);
			if (descriptor.IsAtCenter) {
				normalized.PlaceAlongEdge = LabelPlacements.AtCenter;
			} else if (descriptor.IsAtSource) {
				normalized.PlaceAlongEdge = LabelPlacements.AtSource;
			} else {
				normalized.PlaceAlongEdge = LabelPlacements.AtTarget;
			}

			if (descriptor.IsOnEdge) {
				normalized.SideOfEdge = LabelPlacements.OnEdge;
			} else if (descriptor.IsLeftOfEdge) {
				normalized.SideOfEdge = LabelPlacements.LeftOfEdge;
			} else {
				normalized.SideOfEdge = LabelPlacements.RightOfEdge;
			}

			if (descriptor.IsSideRelativeToEdgeFlow) {
				normalized.SideReference = LabelSideReferences.RelativeToEdgeFlow;
			} else if (descriptor.IsSideAbsoluteWithLeftInNorth) {
				normalized.SideReference = LabelSideReferences.AbsoluteWithLeftInNorth;
			} else {
				normalized.SideReference = LabelSideReferences.AbsoluteWithRightInNorth;
			}

			if (descriptor.IsAngleRelativeToEdgeFlow) {
				normalized.AngleReference = LabelAngleReferences.RelativeToEdgeFlow;
			} else {
				normalized.AngleReference = LabelAngleReferences.Absolute;
			}

			if (descriptor.IsAngleOnRightSideCoRotating) {
				normalized.AngleRotationOnRightSide = LabelAngleOnRightSideRotations.CoRotating;
			} else {
				normalized.AngleRotationOnRightSide = LabelAngleOnRightSideRotations.CounterRotating;
			}

			if (descriptor.IsAngleOffsetOnRightSideZero) {
				normalized.AngleOffsetOnRightSide = LabelAngleOnRightSideOffsets.None;
			} else {
				normalized.AngleOffsetOnRightSide = LabelAngleOnRightSideOffsets.SemiRotation;
			}
			return normalized;
		}

		/// <summary>
		/// Factory for the lazily created default; overriding it changes the distances used for
		/// every edge without its own entry.
		/// </summary>
		protected virtual EdgeDistances AccessDefaultEdgeDistances()
		{
			return new EdgeDistances();
		}
	}
}
