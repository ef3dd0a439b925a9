/*
 * Runs an orthogonal layout that honours edge groups and directed edges. It prepares data on the
 * graph, hands the work to a Kpv core wrapped in a wM orientation stage, then restores the graph.
 * YV copies each edge's descriptor into a temporary provider and decides from the group counts
 * whether to reverse every edge. It then builds Kpg infos for both ends of each edge, splits
 * groups that mix back edges or extra in-edges, and registers the infos under Kpg.V and Kpg.S for
 * the core. After the layout it undoes the reversal and removes or restores each provider it
 * replaced.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace W {
	/// <summary> Orthogonal layout algorithm that considers edge groups and directed edges.
	/// </summary>
	public partial class Kpd : rY {
		private int gridSpacing;
		private bool usePostprocessing;
		private bool useLengthReduction;
		private bool considerNodeLabels;
		private bool integratedEdgeLabeling;
		/// <summary>
		/// Maps label layouts to parameters; ApplyLabelModelParameters reads it and then clears it.
		/// </summary>
		private sg labelModelParameters;
		private Kpa edgeLayoutDescriptor;

		/// <summary> Factory method for the edge layout descriptor.</summary>
		protected virtual Kpa CreateEdgeLayoutDescriptor() {
			return new Kpa();
		}

		/// <summary> The edge layout descriptor. </summary>
		public virtual Kpa EdgeLayoutDescriptor {
			get {
				// Created lazily through the virtual factory; the setter rejects null.
				if (edgeLayoutDescriptor == null) {
					edgeLayoutDescriptor = CreateEdgeLayoutDescriptor();
				}
				return edgeLayoutDescriptor;
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				edgeLayoutDescriptor = value;
			}
		}

		/// <summary> Specifies whether edge labels are placed during layout.</summary>
		public virtual bool IntegratedEdgeLabeling {
			get {
				// Only a Tv translator supplies the result; the stored flag only decides whether a
				// missing translator throws.
				Hp labeling = ((rY) this).L;
				if ((object) labeling is Tv) {
					return ((Tv) (object) labeling).b;
				}
				if (integratedEdgeLabeling) {
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set {
				integratedEdgeLabeling = value;
				// Pushes the current node-label flag back through the virtual setter.
				ConsiderNodeLabels = considerNodeLabels;
			}
		}

		/// <summary> Returns whether node labels are considered during layout.</summary>
		public virtual bool ConsiderNodeLabels {
			get {
				Hp labeling = ((rY) this).L;
				if ((object) labeling is Tv) {
					Tv translator = (Tv) (object) labeling;
					// Node labels count only when the translator's u is set.
					if (!translator.u) {
						return false;
					}
					return translator.X;
				}
				if (considerNodeLabels) {
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set {
				considerNodeLabels = value;
			}
		}

		/// <summary> Sets the grid spacing.</summary>
		public virtual int GridSpacing {
			get {
				return gridSpacing;
			}
			set {
				gridSpacing = value;
			}
		}

		public virtual bool UsePostprocessing {
			get {
				return usePostprocessing;
			}
			set {
				usePostprocessing = value;
			}
		}

		public virtual bool UseLengthReduction {
			get {
				return useLengthReduction;
			}
			set {
				useLengthReduction = value;
			}
		}

		public override void Hf(sv graph) {
			// Casts the base's d to ro without a type test and sets its y from the grid spacing
			// before the base run.
			ro grid = (ro) (object) ((rY) this).d;
			grid.y = this.GridSpacing;
			base.Hf(graph);
		}

		private Kpa GetEdgeLayoutDescriptor(Kg descriptors, Kz edge) {
			// An edge's own descriptor from the provider wins; edges without one, or any edge when
			// there is no provider, use the shared default.
			if (descriptors != null && descriptors.D(edge) != null) {
				return (Kpa) descriptors.D(edge);
			}
			return EdgeLayoutDescriptor;
		}

		public override void YV(sv graph) {
			// Both maps come from the graph and are handed back through Of after layout.
			sp sourceGroupInfos = graph.Jq();
			sp targetGroupInfos = graph.Jq();
			Kg originalDescriptors = graph.Hj(EdgeLayoutDescriptorDpKey);
			sp descriptors = cJ.g();
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kz edge = edgeCursor.D;
				// Stores B() of each edge's descriptor. ReverseEdges later swaps segment lengths
				// on these stored objects, because it looks up this temporary provider rather than
				// the caller's.
				descriptors.V(edge, GetEdgeLayoutDescriptor(originalDescriptors, edge).B());
				edgeCursor.V();
			}
			graph.S(EdgeLayoutDescriptorDpKey, (Kg) descriptors);
			// Edges are reversed only when source groups outnumber target groups, or when only
			// source groups are given.
			bool keepDirection = KeepEdgeDirection(graph);
			if (!keepDirection) {
				// Node label handling runs before the edges are reversed, and the stored
				// parameters are applied again just before they are reversed back.
				if (considerNodeLabels) {
					L(graph);
				}
				ReverseEdges(graph);
			}
			// Order matters: both separation steps read the infos that AssignGroupInfos has set on
			// every edge.
			AssignGroupInfos(graph, sourceGroupInfos, targetGroupInfos);
			SeparateGroupsOfBackEdges(graph, sourceGroupInfos, targetGroupInfos);
			SeparateGroupsOfExtraInEdges(graph, sourceGroupInfos, targetGroupInfos);
			graph.S(Kpg.V, (Kg) sourceGroupInfos);
			graph.S(Kpg.S, (Kg) targetGroupInfos);
			// Direction 2 keeps edges and 0 reverses them, combined with the user's orientation.
			// For example, keepDirection false with user direction 1 gives CombineDirections(0, 1)
			// = 1.
			sbyte direction = keepDirection ? (sbyte) 2 : (sbyte) 0;
			wM orientation = new wM((wl) direction);
			orientation.P = false;
			// Assumes the base's G is a wM.
			wM userOrientation = (wM) (object) ((rY) this).G;
			wM combined = Combine(orientation, userOrientation);
			Kpv core = new Kpv(combined);
			core.a(EdgeLayoutDescriptor);
			core.b(graph.Hj(wJ.t) != null);
			core.a(graph.Hj(wJ.V) != null);
			core.e((short) 0);
			// Length reduction passes 2, otherwise 3, as in the other orthogonal layouter.
			core.c(useLengthReduction ? (short) 2 : (short) 3);
			core.f(true);
			core.c(UsePostprocessing);
			core.b(this.GridSpacing);
			// Making the core the orientation's M means that running the orientation also runs the
			// core.
			orientation.M = core;
			orientation.Hf(graph);
			// The providers are removed before their maps are handed back.
			graph.Op(Kpg.V);
			graph.Of(sourceGroupInfos);
			graph.Op(Kpg.S);
			graph.Of(targetGroupInfos);
			// A second reversal restores the original direction. The label parameters are applied
			// first, so they match the edges as laid out.
			if (!keepDirection) {
				if (considerNodeLabels) {
					ApplyLabelModelParameters(graph);
				}
				ReverseEdges(graph);
			}
			// When the caller had no descriptor provider, the temporary one is removed; otherwise
			// the caller's provider is put back.
			if (originalDescriptors == null) {
				graph.Op(EdgeLayoutDescriptorDpKey);
			}
			else {
				graph.S(EdgeLayoutDescriptorDpKey, originalDescriptors);
			}
			new aq().Hf(graph);
		}

		/// <summary>
		/// Directions are combined by CombineDirections, and the mirror flags by XOR. For example,
		/// first 2 unmirrored and second 3 mirrored give direction 1, mirrored true, mask 8.
		/// </summary>
		private wM Combine(wM first, wM second) {
			sbyte firstDirection = (sbyte) first.g;
			sbyte secondDirection = (sbyte) second.g;
			sbyte direction = CombineDirections(firstDirection, secondDirection);
			bool firstMirrored = first.I((wl) firstDirection);
			bool secondMirrored = second.I((wl) secondDirection);
			bool mirrored = Xor(firstMirrored, secondMirrored);
			int mirrorMask = GetMirrorMask(direction, mirrored);
			wM result = new wM((wl) direction);
			result.w = (wr) mirrorMask;
			result.P = false;
			return result;
		}

		/// <summary>
		/// Unmirrored always gives 0. A mirrored direction maps to one mask value each for 0 to 3,
		/// and any other direction throws.
		/// </summary>
		private int GetMirrorMask(sbyte direction, bool mirrored) {
			if (!mirrored) {
				return 0;
			}
			switch (direction) {
				case 0:
					return 1;
				case 1:
					return 8;
				case 2:
					return 4;
				case 3:
					return 2;
				default:
					throw new System.ArgumentException(BH.W(direction, 357, 348));
			}
		}

		private bool Xor(bool a, bool b) {
			return a ^ b;
		}

		/// <summary>
		/// The table equals (a + b) mod 4 for inputs 0 to 3; for example, a 3 and b 3 give 2.
		/// Anything outside that range throws.
		/// </summary>
		private sbyte CombineDirections(sbyte a, sbyte b) {
			switch (a) {
				case 0:
					switch (b) {
						case 0:
							return 0;
						case 1:
							return 1;
						case 2:
							return 2;
						case 3:
							return 3;
						default:
							throw new System.ArgumentException(BH.W(b, 594, 619));
					}
				case 1:
					switch (b) {
						case 0:
							return 1;
						case 1:
							return 2;
						case 2:
							return 3;
						case 3:
							return 0;
						default:
							throw new System.ArgumentException(BH.W(b, 317, 260));
					}
				case 2:
					switch (b) {
						case 0:
							return 2;
						case 1:
							return 3;
						case 2:
							return 0;
						case 3:
							return 1;
						default:
							throw new System.ArgumentException(BH.W(b, 447, 390));
					}
				case 3:
					switch (b) {
						case 0:
							return 3;
						case 1:
							return 0;
						case 2:
							return 1;
						case 3:
							return 2;
						default:
							throw new System.ArgumentException(BH.W(b, 252, 197));
					}
				default:
					throw new System.ArgumentException(System.Convert.ToString(a));
			}
		}

		/// <summary>
		/// Every label layout found under wJ.V gets the parameter stored for it. The map is cleared
		/// at the end, so a second call finds no stored parameters.
		/// </summary>
		internal virtual void ApplyLabelModelParameters(sv graph) {
			Kg labelLayouts = graph.Hj(wJ.V);
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kz edge = edgeCursor.D;
				if (labelLayouts != null) {
					wo[] layouts = (wo[]) labelLayouts.D(edge);
					if (layouts != null) {
						for (int i = 0; i < layouts.Length; i++) {
							wo layout = layouts[i];
							wQ parameter = (wQ) labelModelParameters.HG((object) layout);
							layout.m = parameter;
						}
					}
				}
				edgeCursor.V();
			}
			labelModelParameters.Ha();
		}

		internal virtual void ReverseEdges(sv graph) {
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kz edge = edgeCursor.D;
				// The edge's point list is read before K is applied to the edge; D is applied to
				// the list, which is then written back with O.
				KY path = graph.tV(edge);
				graph.K(edge);
				path.D();
				graph.O(edge, path);
				edgeCursor.V();
			}
			// Swaps the wK.T and wK.g providers, so source groups and target groups trade places;
			// running this twice restores both.
			Kg sourceGroups = graph.Hj(wK.T);
			graph.S(wK.T, graph.Hj(wK.g));
			graph.S(wK.g, sourceGroups);
			Kg descriptors = graph.Hj(EdgeLayoutDescriptorDpKey);
			sK descriptorCursor = graph.A();
			while (descriptorCursor.W) {
				// The descriptor provider is read without a null check. YV registers it before
				// either call, so this method depends on that order.
				Kpa descriptor = (Kpa) descriptors.D(descriptorCursor.D);
				if (descriptor != null) {
					SwapSegmentLengths(descriptor);
				}
				descriptorCursor.V();
			}
		}

		/// <summary>
		/// Trades O and C, so a second swap restores the original lengths.
		/// </summary>
		private static void SwapSegmentLengths(Kpa descriptor) {
			double sourceLength = descriptor.O;
			descriptor.O = descriptor.C;
			descriptor.C = sourceLength;
		}

		internal virtual void SeparateGroupsOfBackEdges(sv graph, sp sourceGroupInfos, sp targetGroupInfos) {
			iw hider = new iw(graph);
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kpg sourceInfo = (Kpg) sourceGroupInfos.D(edgeCursor.D);
				Kpg targetInfo = (Kpg) targetGroupInfos.D(edgeCursor.D);
				// Edges whose infos at both ends fail d() are hidden. The order and both loops
				// below then see only the remaining edges, and the hidden edges keep their infos.
				if (!sourceInfo.d() && !targetInfo.d()) {
					hider.pH(edgeCursor.D);
				}
				edgeCursor.V();
			}
			int[] order = new int[((Graph) graph).l];
			Yc.u((Graph) graph, order);
			sg replacements = new cK();
			sK cursor = graph.A();
			while (cursor.W) {
				Kz edge = cursor.D;
				// Affects only edges whose F end comes earlier in the Yc.u order than their j end.
				if (order[edge.F.X] < order[edge.j.X]) {
					Kpg sourceInfo = (Kpg) sourceGroupInfos.D(cursor.D);
					// Replacements are keyed by info object, so all edges sharing one info get one
					// shared replacement. The new info keeps h and b.
					if (replacements.HG((object) sourceInfo) == null && sourceInfo.d()) {
						replacements.D(sourceInfo, new Kpg(sourceInfo.h(), sourceInfo.b(), 1, false, 1));
					}
					Kpg targetInfo = (Kpg) targetGroupInfos.D(cursor.D);
					if (replacements.HG((object) targetInfo) == null && targetInfo.d()) {
						replacements.D(targetInfo, new Kpg(targetInfo.h(), targetInfo.b(), 1, false, 1));
					}
				}
				cursor.V();
			}
			sK replaceCursor = graph.A();
			while (replaceCursor.W) {
				Kz edge = replaceCursor.D;
				Kpg sourceInfo = (Kpg) sourceGroupInfos.D(edge);
				if (sourceInfo != null && replacements.HR(sourceInfo)) {
					sourceGroupInfos.V(edge, (Kpg) replacements.HG((object) sourceInfo));
				}
				Kpg targetInfo = (Kpg) targetGroupInfos.D(edge);
				if (targetInfo != null && replacements.HR(targetInfo)) {
					targetGroupInfos.V(edge, (Kpg) replacements.HG((object) targetInfo));
				}
				replaceCursor.V();
			}
			// Restores the hidden edges before returning.
			hider.x();
		}

		internal virtual void SeparateGroupsOfExtraInEdges(sv graph, sp sourceGroupInfos, sp targetGroupInfos) {
			iw hider = new iw(graph);
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kpg sourceInfo = (Kpg) sourceGroupInfos.D(edgeCursor.D);
				Kpg targetInfo = (Kpg) targetGroupInfos.D(edgeCursor.D);
				// Edges whose infos at both ends fail g() are hidden for this step.
				if (!sourceInfo.g() && !targetInfo.g()) {
					hider.pH(edgeCursor.D);
				}
				edgeCursor.V();
			}
			// The boolean arrays are sized by graph.M and J.
			sp firstInEdges = cJ.e(new bool[graph.M]);
			si reachedTargets = cJ.q(new bool[((Graph) graph).J]);
			sK markCursor = graph.A();
			while (markCursor.W) {
				Kz edge = markCursor.D;
				// The first visible edge reaching each j node, in cursor order, is marked.
				if (!reachedTargets.C(edge.j)) {
					firstInEdges.i(edge, true);
					reachedTargets.i(edge.j, true);
				}
				markCursor.V();
			}
			sg replacements = new cK();
			sK cursor = graph.A();
			while (cursor.W) {
				Kz edge = cursor.D;
				// Because replacement works per info object, a marked edge still gets the
				// replacement when it shares its info with a later, unmarked edge. The new info
				// keeps h, b and c.
				if (!firstInEdges.C(edge)) {
					Kpg sourceInfo = (Kpg) sourceGroupInfos.D(cursor.D);
					if (replacements.HG((object) sourceInfo) == null && sourceInfo.g()) {
						replacements.D(sourceInfo, new Kpg(sourceInfo.h(), sourceInfo.b(), sourceInfo.c(), false, 1));
					}
					Kpg targetInfo = (Kpg) targetGroupInfos.D(cursor.D);
					if (replacements.HG((object) targetInfo) == null && targetInfo.g()) {
						replacements.D(targetInfo, new Kpg(targetInfo.h(), targetInfo.b(), targetInfo.c(), false, 1));
					}
				}
				cursor.V();
			}
			sK replaceCursor = graph.A();
			while (replaceCursor.W) {
				Kz edge = replaceCursor.D;
				Kpg sourceInfo = (Kpg) sourceGroupInfos.D(edge);
				if (sourceInfo != null && replacements.HR(sourceInfo)) {
					sourceGroupInfos.V(edge, (Kpg) replacements.HG((object) sourceInfo));
				}
				Kpg targetInfo = (Kpg) targetGroupInfos.D(edge);
				if (targetInfo != null && replacements.HR(targetInfo)) {
					targetGroupInfos.V(edge, (Kpg) replacements.HG((object) targetInfo));
				}
				replaceCursor.V();
			}
			hider.x();
		}

		private void AssignGroupInfos(sv graph, sp sourceGroupInfos, sp targetGroupInfos) {
			Kg directedEdges = graph.Hj(DirectedEdgeDpKey);
			Kg sourceGroups = graph.Hj(wK.T);
			Kg targetGroups = graph.Hj(wK.g);
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kz edge = edgeCursor.D;
				if (directedEdges != null && directedEdges.C(edge)) {
					// Directed edges get a shared info with 1, 2, 2 and the others one with 0, 2,
					// 1. One object serves both ends of an edge until grouping replaces it.
					Kpg directedInfo = new Kpg(1, 2, 2, false, 1);
					sourceGroupInfos.V(edge, directedInfo);
					targetGroupInfos.V(edge, directedInfo);
				}
				else {
					Kpg defaultInfo = new Kpg(0, 2, 1, false, 1);
					sourceGroupInfos.V(edge, defaultInfo);
					targetGroupInfos.V(edge, defaultInfo);
				}
				edgeCursor.V();
			}
			// Grouped edges overwrite the defaults, source side first, then target side.
			AssignEdgeGroups((Graph) graph, sourceGroups, true, directedEdges, sourceGroupInfos);
			AssignEdgeGroups((Graph) graph, targetGroups, false, directedEdges, targetGroupInfos);
		}

		private bool KeepEdgeDirection(sv graph) {
			Kg sourceGroups = graph.Hj(wK.T);
			Kg targetGroups = graph.Hj(wK.g);
			// No source groups means keep the direction; source groups without target groups means
			// reverse. Otherwise counts decide, and ties keep. For example, 3 source-grouped and 2
			// target-grouped edges give false.
			if (sourceGroups == null) {
				return true;
			}
			if (targetGroups == null) {
				return false;
			}
			int targetGroupCount = 0;
			int sourceGroupCount = 0;
			sK edgeCursor = graph.A();
			while (edgeCursor.W) {
				Kz edge = edgeCursor.D;
				if (sourceGroups.D(edge) != null) {
					sourceGroupCount++;
				}
				if (targetGroups.D(edge) != null) {
					targetGroupCount++;
				}
				edgeCursor.V();
			}
			return targetGroupCount >= sourceGroupCount;
		}

		private void AssignEdgeGroups(Graph graph, Kg groupIds, bool atSource, Kg directedEdges, sp groupInfos) {
			if (groupIds == null) {
				return;
			}
			KY groups = new KY();
			sg groupByKey = new cK();
			sK edgeCursor = graph.A();
			Kz edge;
			object key;
			se group;
			while (edgeCursor.W) {
				edge = edgeCursor.D;
				if (groupIds.D(edge) != null) {
					// The key is the group id with the F end at the source or the j end at the
					// target. The same id at different nodes forms separate groups.
					key = new zaldaNia.jalsaTro.Algorithms.Util.Tuple(groupIds.D(edge), atSource ? edge.F : edge.j);
					group = (se) groupByKey.HG(key);
					if (group == null) {
						group = new se(edge);
						groupByKey.D(key, group);
						groups.Add(group);
					}
					else {
						group.Add(edge);
					}
				}
				edgeCursor.V();
			}
			KB groupCursor = groups.h();
			while (groupCursor.W) {
				se edgeGroup = (se) groupCursor.l;
				// Single-edge groups keep their default info. A group gets directed values if any
				// member is directed, and the fourth argument is true only on the target side.
				if (edgeGroup.W > 1) {
					bool containsDirected = false;
					sK memberCursor = edgeGroup.d();
					while (memberCursor.W) {
						if (directedEdges != null && directedEdges.C(memberCursor.D)) {
							containsDirected = true;
							break;
						}
						memberCursor.V();
					}
					Kpg groupInfo = new Kpg(containsDirected ? (short) 1 : (short) 0, (short) 1, containsDirected ? (short) 2 : (short) 1, !atSource, 1);
					sK assignCursor = edgeGroup.d();
					while (assignCursor.W) {
						groupInfos.V(assignCursor.D, groupInfo);
						assignCursor.V();
					}
				}
				groupCursor.V();
			}
		}

		/// <summary>
		/// Accepts every graph.
		/// </summary>
		public override bool Yb(sv graph) {
			return true;
		}

		/// <summary>
		/// Shares the key object with KpJ, so both layouters read the same per-edge descriptor
		/// provider.
		/// </summary>
		public static readonly object EdgeLayoutDescriptorDpKey = KpJ.EdgeLayoutDescriptorDpKey;

		public static readonly object DirectedEdgeDpKey = "#DIRECTED_EDGE_DPKEY";
	}
}
