/*
 * Runs a multi-phase layout on the graph passed to YV. DetermineGroupNodeMode first turns the mode
 * and subset data into groupNodeModeState, AddLabelsToNodeSizes may enlarge nodes, and then an
 * initial layouter, an organic or constrained force stage and a component arrangement run in turn
 * before the temporary data and sizes are undone. The phases share the property-backed fields and
 * the per-run fields startTime, groupNodeModeState and originalSizes, so overlapping runs on one
 * instance would share that state. FixedNodeFilter and the two IsFixed methods read
 * groupNodeModeState at call time, so their answers depend on the run being between
 * DetermineGroupNodeMode and ClearGroupNodeModeData. PrepareComponentLayouter with
 * RestoreComponentLayouter, and ComponentGroupBuilder.Apply with Restore, are separate
 * save-and-undo pairs.
 */
using System;
namespace W {
		public class Kil : rY {
				/// <summary>
				/// This is the same object as Ker.k, so data stored under either name is found
				/// under one key.
				/// </summary>
				public static readonly object NodeSubsetDpKey = Ker.k;
				public static readonly object GroupNodeModeDpKey = "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";
				/// <summary>
				/// The three mode values are compared with == on object throughout, which is
				/// reference equality, so mode data must hold these exact instances; an equal
				/// string built at run time would not match any of them.
				/// </summary>
				public static readonly object GroupNodeModeNormal = "GROUP_NODE_MODE_NORMAL";
				public static readonly object GroupNodeModeFixBounds = "GROUP_NODE_MODE_FIX_BOUNDS";
				public static readonly object GroupNodeModeFixContents = "GROUP_NODE_MODE_FIX_CONTENTS";
				/// <summary>
				/// This is the same object as Ker.a.
				/// </summary>
				public static readonly object SecondaryDpKey = Ker.a;
				/// <summary>
				/// StartTimer sets this and IsTimeExceeded compares against it.
				/// </summary>
				private long startTime;
				private double qualityTimeRatio;
				private long maximumDuration;
				/// <summary>
				/// Holds Scope cast to sbyte. A value of 0 drops the subset data and enables the
				/// initial layouter and the Kiu packer; any other value keeps the subset, adds
				/// SubsetWeightStage and passes the inverse subset to the arranger.
				/// </summary>
				private sbyte scope;
				private double compactness;
				private double factor;
				private double preferredEdgeLength;
				private double minimalNodeDistance;
				private bool nodeSizeAware;
				private bool deterministic;
				private double componentDistance;
				private bool skipComponentArrangement;
				private Tu groupBoundsCalculator;
				private KeQ restriction;
				private bool removeOverlaps;
				/// <summary>
				/// 1 means no special handling, 2 means in-scope fix-contents nodes exist (data
				/// under Ker.H), 3 means fix-bounds nodes exist (data under KeM.h).
				/// DetermineGroupNodeMode sets it, and ClearGroupNodeModeData resets it to 1.
				/// </summary>
				private short groupNodeModeState;
				private bool adjustComponentLayouter;
				/// <summary>
				/// PrepareComponentLayouter fills this and RestoreComponentLayouter writes it back;
				/// a second Prepare before Restore overwrites the first saved value.
				/// </summary>
				private double savedComponentDistance;
				private bool extraOption;
				private double quality;
				private bool automaticFactor;
				private bool considerNodeLabels;
				/// <summary>
				/// Filled by AddLabelsToNodeSizes only for the nodes it resizes; RestoreNodeSizes
				/// reads it and then hands it to graph.OJ.
				/// </summary>
				private si originalSizes;
				public virtual double Factor { get { return factor; } set {
										// Both bounds are inclusive. The test is written
										// positively, so NaN fails it and throws.
										if (value >= 0 && value <= 1)
												factor = value; else
												throw new System.ArgumentException(value + " not in [0,1]");
								} }
				public virtual bool AutomaticFactor { get { return automaticFactor; } set {
										automaticFactor = value;
								} }
				public virtual bool ExtraOption { get { return extraOption; } set {
										extraOption = value;
								} }
				public virtual double Quality { get { return quality; } set {
										// NaN makes both comparisons false, so it is stored
										// without an exception. The value is later passed to Bf.y
										// by ComponentGroupBuilder.Apply.
										if ((value < 0) || (value > 1))
												throw new ArgumentException("Quality must be within [0,1]"); quality = value;
								} }
				public virtual bool ConsiderNodeLabels { get { return considerNodeLabels; } set {
										considerNodeLabels = value;
								} }
				public virtual Tu GroupBoundsCalculator { get { return groupBoundsCalculator; } set {
										// Null is refused because the value is wrapped in
										// FixedBoundsCalculator and CenteredBoundsCalculator,
										// which call it without a null check.
										if (value == null)
												throw new ArgumentNullException(); groupBoundsCalculator = value;
								} }
				public virtual bool AdjustComponentLayouter { get { return adjustComponentLayouter; } set {
										adjustComponentLayouter = value;
								} }
				public virtual bool RemoveOverlaps { get { return removeOverlaps; } set {
										removeOverlaps = value;
								} }
				protected virtual void PrepareComponentLayouter(sv graph, ro layouter) {
						savedComponentDistance = layouter.a;
						if (adjustComponentLayouter) {
								if (scope != 0) {
										short baseStyle = 32;
										// With skipComponentArrangement false, F becomes 32 + 64 =
										// 96; with it true, F becomes 32.
										int arrangeFlag = skipComponentArrangement ? 0 : 64; layouter.F = (gJ)(baseStyle + arrangeFlag);
										if (!skipComponentArrangement)
												layouter.a = ComponentDistance;
										// Nodes outside the subset get "nonfixed" under ro.R.
										// RestoreComponentLayouter passes ro.R to graph.Op under
										// the same flag.
										Kg subset = graph.Hj(NodeSubsetDpKey);
										if (subset != null)
												graph.S(ro.R, new Kil.NonFixedNodeProvider(subset));
								} else {
										// Only bit 32 of F is cleared and the other bits are kept;
										// for example, 96 becomes 64.
										layouter.F = (gJ)((sbyte)layouter.F & ~32);
								}
						}
						// This runs even when AdjustComponentLayouter is false, so the value in
						// use can differ from savedComponentDistance until Restore runs.
						layouter.a = Qf.aI.m(layouter.a, componentDistance, '\u009C', 242);
				}
				protected virtual void RestoreComponentLayouter(sv graph, ro layouter) {
						// This guard matches Prepare's flag, while the saved distance is put back
						// unconditionally.
						if (adjustComponentLayouter)
								graph.Op(ro.R);
						layouter.a = savedComponentDistance;
				}
				public override bool Yb(sv f) {
						// Any non-null graph is accepted.
						return f != null;
				}
				private void AddLabelsToNodeSizes(sv graph) {
						// Runs only with ConsiderNodeLabels set, and RestoreNodeSizes uses the
						// same flag, so the enlargement and the undo stay paired.
						if (considerNodeLabels) {
								wT hierarchy = new wT(graph);
								originalSizes = graph.Jh();
								sc nodes = graph.S();
								while (nodes.W) {
										sH node = nodes.I;
										// Only nodes for which hierarchy.t is false are enlarged;
										// the others keep their size and get no entry in
										// originalSizes.
										if (!hierarchy.t(node)) {
												KT bounds = graph.F(node);
												Hd[] labels = graph.Hk((object)node);
												for (int p = 0; p < labels.Length; p++) {
														Hd label = labels[p];
														// The box starts from the node's own bounds and
														// folds in each label's G box; Union tolerates null
														// on either side.
														bounds = Union(bounds, label.G);
												}
												// The size is recorded before resizing, so
												// RestoreNodeSizes can tell resized nodes by a
												// non-null entry.
												originalSizes.V(node, graph.w(node));
												Ki center = graph.L(node);
												// Each half extent is measured from the center to
												// the far side of the combined box, so the node
												// stays centered on its old point; 0.00001 is added
												// before the Kwe.Oge.F call.
												double halfWidth = Kwe.Oge.F(Qf.aI.m(center.w - bounds.J, bounds.J + ((KQ)bounds).J - center.w, '\u0334', 858) + 0.00001, 299, 333);
												double halfHeight = Kwe.Oge.F(Qf.aI.m(center.u - bounds.R, bounds.R + ((KQ)bounds).R - center.u, '\u037D', 787) + 0.00001, 334, 296);
												graph.A(node, 2 * halfWidth, 2 * halfHeight);
												// The value read from graph.L is passed back to
												// graph.x after resizing, the same pairing that
												// RestoreNodeSizes uses.
												graph.x(node, center);
										}
										nodes.V();
								}
								hierarchy.B();
						}
				}
				private void RestoreNodeSizes(sv graph) {
						if (considerNodeLabels) {
								sc nodes = graph.S();
								while (nodes.W) {
										sH node = nodes.I;
										if (originalSizes.D(node) != null) {
												Ki center = graph.L(node);
												graph.c(node, (KQ)originalSizes.D(node));
												graph.x(node, center);
										}
										nodes.V();
								}
								// AddLabelsToNodeSizes assigns a fresh map each run, and this call
								// receives it once the loop has finished.
								graph.OJ(originalSizes);
						}
				}
				private KT Union(KT first, KT second) {
						// If either argument is null the other is returned, so two nulls give
						// null.
						if (first == null)
								return second;
						if (second == null)
								return first;
						double minX = ni.YK.C(first.J, second.J, 358, 369);
						double maxX = Qf.aI.m(first.J + ((KQ)first).J, second.J + ((KQ)second).J, '\u00B5', 219);
						double minY = ni.YK.C(first.R, second.R, 381, 362);
						double maxY = Qf.aI.m(first.R + ((KQ)first).R, second.R + ((KQ)second).R, '\u00E5', 139);
						// Width and height are the differences of the combined far and near
						// coordinates.
						return new KT(minX, minY, maxX - minX, maxY - minY);
				}
				/// <summary>
				/// Builds a fresh map that copies each node's membership from subsetData and then
				/// clears membership for the descendants of fix-contents nodes. subsetData itself
				/// is not written, and YV puts the original back at the end.
				/// </summary>
				private Kg ExcludeFixedGroupContents(sv graph, Kg subsetData) {
						wT hierarchy = new wT(graph);
						si excluded = cJ.h();
						si subset = cJ.h();
						sc nodes = graph.S();
						while (nodes.W) {
								sH node = nodes.I;
								subset.i(node, subsetData.C(node));
								nodes.V();
						}
						Kg modes = graph.Hj(GroupNodeModeDpKey);
						sc groups = graph.S();
						while (groups.W) {
								sH group = groups.I;
								// The excluded check skips a node already cleared as a descendant
								// of an outer one, so nested descendants are not walked twice. In
								// state 2, IsFixedContentsGroup is true for any node, so every
								// node passing hierarchy.t has its descendants cleared.
								if (hierarchy.t(group) && IsFixedContentsGroup(group, modes) && !excluded.C(group)) {
										ss descendants = hierarchy.A(group);
										sc children = descendants.F();
										while (children.W) {
												sH child = children.I;
												subset.i(child, false);
												excluded.i(child, true);
												children.V();
										}
								}
								groups.V();
						}
						hierarchy.B();
						return subset;
				}
				internal bool IsFixedContentsGroup(sH node, Kg modes) {
						// In state 2 the answer is true for every node and modes is not consulted.
						if (groupNodeModeState == 2)
								return true;
						// Without mode data the answer is false; otherwise it is a reference
						// comparison with GroupNodeModeFixContents.
						return modes == null ? false : modes.D(node) == GroupNodeModeFixContents;
				}
				internal bool IsFixedBoundsNode(sH node, Kg modes, sv graph) {
						if (groupNodeModeState == 3) {
								// In state 3 a node counts as fixed when KeM.h data is absent;
								// otherwise it follows that data, which DetermineGroupNodeMode
								// fills with fix-bounds nodes only.
								Kg fixedBounds = graph.Hj(KeM.h);
								return fixedBounds == null ? true : fixedBounds.C(node);
						}
						return modes == null ? false : modes.D(node) == GroupNodeModeFixBounds;
				}
				public override void YV(sv f) {
						// This must come first, because every FixedNodeFilter built later reads
						// groupNodeModeState through the IsFixed methods.
						DetermineGroupNodeMode(f);
						// Sizes are enlarged before any phase and restored only at the end, so
						// every phase, including component arrangement, sees the enlarged sizes.
						AddLabelsToNodeSizes(f);
						StartTimer();
						bool flat = wT.z(f);
						Kg subset = f.Hj(NodeSubsetDpKey);
						// With scope 0 the key is passed to f.Op. A non-flat graph with another
						// scope gets the result of ExcludeFixedGroupContents instead. The local
						// subset keeps the original for the reinstatement near the end.
						if (subset != null) {
								if (scope == 0)
										f.Op(NodeSubsetDpKey);
								else if (!flat)
										f.S(NodeSubsetDpKey, ExcludeFixedGroupContents(f, subset));
						}
						Klo initialLayouter = CreateInitialLayouter();
						// Runs only when scope is 0, since CreateInitialLayouter returns null
						// otherwise, and only for a flat graph or state 1.
						if (initialLayouter != null && (flat || groupNodeModeState == 1)) {
								ConfigureInitialLayouter(initialLayouter);
								initialLayouter.Hf(f);
								if (!flat) {
										// For a non-flat graph, bounds are recomputed by an ru
										// with no core layouter, using the fixed-aware centered
										// calculator.
										Kg fixedNodes = new Kil.FixedNodeFilter(this, f);
										new ru(null, new Kil.CenteredBoundsCalculator(new Kil.FixedBoundsCalculator(GroupBoundsCalculator, fixedNodes))).Hf(f);
								}
						}
						// The force stage is skipped once the time is exceeded or when the ratio
						// is at most 0.1; a ratio of 0.1 skips it and 0.11 runs it.
						if (!IsTimeExceeded() && qualityTimeRatio > 0.1) {
								if (!UseConstrainedLayouter()) {
										Ker organic = CreateOrganicLayouter();
										if (organic != null) {
												Kg fixedNodes = new Kil.FixedNodeFilter(this, f);
												ConfigureOrganicLayouter(organic, fixedNodes);
												organic.Hf(f);
										}
								} else {
										KiY constrained = CreateConstrainedLayouter(f);
										if (constrained != null) {
												// restriction.YO and restriction.YQ bracket the
												// constrained stage, and YQ runs after the bounds
												// recomputation.
												restriction.YO(constrained, f);
												constrained.c(false);
												// Each edge flagged true in rT.auc is passed to HM.o
												// before the layout runs.
												Kg markedEdges = f.Hj(rT.auc);
												if (markedEdges != null) {
														for (sK edges = f.A(); edges.W; edges.V()) {
																if (markedEdges.C(edges.D))
																		HM.o(f, edges.D);
														}
												}
												// In state 2 on a non-flat graph,
												// SubsetLayouterProvider serves the constrained
												// layouter only for the nodes of topLevel under
												// rr.Q. NodeBoundsCalculator makes the ru copy the
												// current bounds rather than recompute them.
												if (groupNodeModeState == 2 && !wT.z(f)) {
														wT hierarchy = new wT(f);
														cX topLevel = new cX((sr)hierarchy.N(hierarchy.G));
														hierarchy.B();
														rr recursive = new rr();
														f.S(rr.Q, new Kil.SubsetLayouterProvider(topLevel, constrained));
														ru groupLayouter = new ru(recursive);
														groupLayouter.w = new Kil.NodeBoundsCalculator();
														groupLayouter.Hf(f);
												} else {
														constrained.Hf(f);
												}
												if (!flat) {
														Kg fixedNodes = new Kil.FixedNodeFilter(this, f);
														new ru(null, new Kil.CenteredBoundsCalculator(new Kil.FixedBoundsCalculator(GroupBoundsCalculator, fixedNodes))).Hf(f);
												}
												restriction.YQ(constrained, f);
										}
								}
						}
						if (!skipComponentArrangement) {
								if (scope != 0) {
										Kg subsetData = f.Hj(NodeSubsetDpKey);
										// The arranger sees InverseDataProvider under wB.W, which
										// is true for nodes outside the subset; the same scope
										// test later passes wB.W to f.Op.
										if (subsetData != null)
												f.S(wB.W, new Kil.InverseDataProvider(subsetData));
								}
								if (flat) {
										// A flat graph with nonzero scope uses a packed wB with
										// componentDistance; with scope 0 it uses Kiu instead.
										if (scope != 0) {
												wB arranger = new wB();
												arranger.O = false;
												arranger.c = zs.Packed;
												arranger.V = componentDistance;
												arranger.I = false;
												arranger.Hf(f);
										} else {
												if (deterministic) {
														// Kiu gets a wv built with 42 when Deterministic is
														// set and a wv built with no argument otherwise.
														Kiu packer = new Kiu(new wv(42), componentDistance);
														packer.Hf(f);
												} else {
														Kiu packer = new Kiu(new wv(), componentDistance);
														packer.Hf(f);
												}
										}
								} else {
										// A non-flat graph gets the arranger wrapped in an ru with
										// the fixed-aware bounds calculator; O is set false only
										// for nonzero scope.
										wB arranger = new wB();
										if (scope != 0)
												arranger.O = false;
										arranger.c = zs.Packed;
										arranger.V = componentDistance;
										arranger.I = false;
										Kg fixedNodes = new Kil.FixedNodeFilter(this, f);
										new ru(arranger, new Kil.CenteredBoundsCalculator(new Kil.FixedBoundsCalculator(GroupBoundsCalculator, fixedNodes))).Hf(f);
								}
								if (scope != 0)
										f.Op(wB.W);
						}
						// The original subset goes back through f.S. This undoes the replacement
						// made for non-flat graphs and re-adds the data passed to f.Op when scope
						// was 0.
						if (subset != null)
								f.S(NodeSubsetDpKey, subset);
						// After this call the state is 1, so any filter still in use would report
						// no special mode.
						ClearGroupNodeModeData(f);
						this.RestoreNodeSizes(f);
				}
				private void ClearGroupNodeModeData(sv graph) {
						// Passes graph.Op the key that DetermineGroupNodeMode wrote for the
						// current state; state 1 wrote nothing.
						switch (groupNodeModeState) {
								case 2:
										graph.Op(Ker.H);
										break;
								case 3:
										graph.Op(KeM.h);
										break;
								case 1:
										break;
						}
						groupNodeModeState = 1;
				}
				private static void MarkMovableElements(sv graph, cH edgeMarks, cH nodeMarks, int mode) {
						Kg subset = graph.Hj(NodeSubsetDpKey);
						Kg modes = graph.Hj(GroupNodeModeDpKey);
						// With neither mode data nor subset data, every edge and every node is
						// marked true and the hierarchy is not examined.
						if (modes == null && subset == null) {
								sK edges = graph.A();
								while (edges.W) {
										edgeMarks.i(edges.D, true);
										edges.V();
								}
								sc nodes = graph.S();
								while (nodes.W) {
										nodeMarks.i(nodes.I, true);
										nodes.V();
								}
								return;
						}
						// One mark per node index X: 0 is marked true, 1 is marked false, and 2 or
						// more means the node lies under a fix-contents ancestor.
						int[] marks = new int[((zaldaNia.jalsaTro.Algorithms.Graph)graph).l];
						if (subset != null && mode != 0) {
								// Mode 1 keeps subset nodes plus nodes whose nv.d distance is
								// between 0 and 4. A distance of 3 gives mark 0, while 5 or a
								// negative distance gives 1. Mode 0 leaves every mark at 0.
								if (mode == 1) {
										int[] distances = new int[((zaldaNia.jalsaTro.Algorithms.Graph)graph).l];
										si distanceMap = cJ.h(distances);
										nv.d(graph, subset, distanceMap);
										sc nodes = graph.S();
										while (nodes.W) {
												sH node = nodes.I;
												int distance = distances[node.X];
												marks[node.X] = (subset.C(node) || (distance >= 0 && distance < 5)) ? 0 : 1;
												nodes.V();
										}
								} else {
										sc nodes = graph.S();
										while (nodes.W) {
												sH node = nodes.I;
												// Any other nonzero mode uses subset membership
												// alone.
												marks[node.X] = subset.C(node) ? 0 : 1;
												nodes.V();
										}
								}
						}
						if (wT.I(graph)) {
								wT hierarchy = new wT(graph);
								try {
										int fixedContentsCount = 0;
										sc nodes = graph.S();
										while (nodes.W) {
												sH node = nodes.I;
												if (hierarchy.t(node)) {
														// inScope is true whenever mode is 0 or there is no
														// subset.
														bool inScope = mode == 0 || subset == null || subset.C(node);
														object groupMode = modes != null ? modes.D(node) : null;
														if (groupMode == null)
																groupMode = GroupNodeModeNormal;
														if (groupMode == GroupNodeModeFixContents && inScope)
																fixedContentsCount++;
														// A fix-bounds node gets mark 0 when in scope and 1
														// otherwise, replacing its subset-based mark.
														if (groupMode == GroupNodeModeFixBounds)
																marks[node.X] = inScope ? 0 : 1;
												}
												nodes.V();
										}
										// modes is non-null here, because a positive count needs a
										// value read from modes.
										if (fixedContentsCount > 0) {
												sc all = graph.S();
												while (all.W) {
														sH node = all.I;
														sH fixedAncestor = null;
														// The climb follows hierarchy.L until hierarchy.G.
														// Because fixedAncestor is overwritten at each
														// match, the outermost fix-contents ancestor wins,
														// and scope is not checked here.
														for (sH parent = hierarchy.L(node); parent != hierarchy.G; parent = hierarchy.L(parent)) {
																if (modes.D(parent) == GroupNodeModeFixContents)
																		fixedAncestor = parent;
														}
														if (fixedAncestor != null)
																marks[node.X] = fixedAncestor.X + 2;
														all.V();
												}
										}
								} finally {
										hierarchy.B();
								}
						}
						for (sK edges = graph.A(); edges.W; edges.V()) {
								Kz edge = edges.D;
								int sourceMark = marks[edge.F.X];
								int targetMark = marks[edge.j.X];
								// Marks 9 and 9 give false, 9 and 1 give true, and 1 and 1 give
								// false, so only edges leaving a fixed block or touching a mark-0
								// node are marked true.
								edgeMarks.i(edge, sourceMark == 0 || targetMark == 0 || sourceMark != targetMark);
						}
						sc remaining = graph.S();
						while (remaining.W) {
								// A node is marked true only when its mark is 0.
								nodeMarks.i(remaining.I, marks[remaining.I.X] == 0);
								remaining.V();
						}
				}
				private void DetermineGroupNodeMode(sv graph) {
						groupNodeModeState = 1;
						Kg subset = graph.Hj(NodeSubsetDpKey);
						Kg modes = graph.Hj(GroupNodeModeDpKey);
						// With neither kind of data, or when wT.I is false, the state stays 1.
						if (modes != null || subset != null) {
								if (wT.I(graph)) {
										wT hierarchy = new wT(graph);
										try {
												int fixedContentsCount = 0;
												int fixedBoundsCount = 0;
												sc nodes = graph.S();
												while (nodes.W) {
														sH node = nodes.I;
														if (hierarchy.t(node)) {
																bool inScope = scope == 0 || subset == null || subset.C(node);
																object groupMode = modes == null ? null : modes.D(node);
																if (groupMode == null)
																		groupMode = GroupNodeModeNormal;
																if (groupMode == GroupNodeModeFixContents && inScope)
																		fixedContentsCount++;
																if (groupMode == GroupNodeModeFixBounds)
																		fixedBoundsCount++;
														}
														nodes.V();
												}
												// Fix-bounds takes precedence and is counted
												// regardless of scope, while fix-contents is counted
												// only in scope. One out-of-scope fix-bounds node
												// plus two in-scope fix-contents nodes therefore
												// gives state 3.
												if (fixedBoundsCount > 0) {
														si fixedBounds = cJ.h();
														groupNodeModeState = 3;
														sc groups = graph.S();
														while (groups.W) {
																sH group = groups.I;
																// modes is non-null here, since a positive count
																// requires values read from it.
																if (hierarchy.t(group) && modes.D(group) == GroupNodeModeFixBounds)
																		fixedBounds.i(group, true);
																groups.V();
														}
														graph.S(KeM.h, fixedBounds);
												} else if (fixedContentsCount > 0) {
														groupNodeModeState = 2;
														si fixedContents = cJ.h();
														sc groups = graph.S();
														while (groups.W) {
																sH group = groups.I;
																// Only in-scope fix-contents nodes are recorded,
																// matching the count above.
																if (hierarchy.t(group) && (scope == 0 || subset == null || subset.C(group)) && modes.D(group) == GroupNodeModeFixContents)
																		fixedContents.i(group, true);
																groups.V();
														}
														graph.S(Ker.H, fixedContents);
												}
										} finally {
												hierarchy.B();
										}
								}
						}
				}
				private bool UseConstrainedLayouter() {
						// A restriction other than KeQ.B, or state 3, forces the constrained
						// stage; state 2 forces the organic stage; otherwise RemoveOverlaps
						// decides.
						if (restriction != KeQ.B)
								return true;
						if (groupNodeModeState == 3)
								return true;
						if (groupNodeModeState == 2)
								return false;
						return removeOverlaps;
				}
				private KiB CreateOverlapRemover() {
						// The distance settings carry minimalNodeDistance into the overlap
						// remover.
						KiT distances = new KiT(); distances.a(true); distances.a(minimalNodeDistance);
						KiB remover = new KiB(distances, KiB.W, 0, 50); remover.a(KiB.W); remover.b(0);
						return remover;
				}
				private KiY CreateConstrainedLayouter(sv graph) {
						KiY layouter = new KiY(false); layouter.DU();
						if (scope != 0) {
								KiK stage = new Kil.SubsetWeightStage();
								layouter.b(stage);
						}
						KiM forces;
						// A flat graph gets KiM. Otherwise it gets Keo, plus KeM in state 3.
						if (wT.z(graph)) {
								forces = new KiM();
						} else {
								forces = new Keo();
								if (groupNodeModeState == 3)
										layouter.a((Kin)new KeM());
						}
						forces.f(compactness);
						layouter.a((Kin)forces);
						layouter.c(PreferredEdgeLength);
						layouter.b(PreferredEdgeLength); layouter.d(deterministic);
						KiX schedule = (KiX)(object)layouter.aj();
						// The budget is maximumDuration × ratio × 0.8 before sf.CS; 10000 and 0.5
						// give 4000. ConfigureOrganicLayouter uses the same formula.
						schedule.a(sf.CS(maximumDuration * qualityTimeRatio * 0.8));
						double ratio = qualityTimeRatio;
						if (removeOverlaps) {
								// With ratio 0.5 this gives 0.315 and 0.155; without overlap
								// removal the values are 0.3075 and 0.1525. A ratio of 0 gives 0.6
								// and 0.3 in both branches.
								schedule.a(0.6 - 0.57 * ratio);
								schedule.b(0.3 - 0.29 * ratio);
								forces.d(forces.v() * 10);
						} else {
								schedule.a(0.6 - 0.585 * ratio);
								schedule.b(0.3 - 0.295 * ratio);
						}
						// This is applied before the overlap remover is added, and the remover
						// receives forces.k().
						restriction.@in(layouter);
						if (removeOverlaps) {
								KiB overlapRemover = CreateOverlapRemover();
								overlapRemover.b(forces.k());
								layouter.a((Kir)overlapRemover);
						}
						return layouter;
				}
				private void StartTimer() {
						startTime = sf.F();
				}
				private bool IsTimeExceeded() {
						// The comparison is strict, so a difference equal to maximumDuration does
						// not count as exceeded.
						return sf.F() - startTime > maximumDuration;
				}
				private Klo CreateInitialLayouter() {
						if (scope != 0)
								return null; Klo layouter = new Klo(); layouter.r = deterministic;
						return layouter;
				}
				private Ker CreateOrganicLayouter() {
						return new Ker();
				}
				private void ConfigureInitialLayouter(Klo layouter) {
						layouter.DU();
						if (!I)
								layouter.I = true;
						// Q is true only for a ratio above 0.
						layouter.P((Hp)new Kll()); layouter.Q = qualityTimeRatio > 0; layouter.g = sf.Ce(preferredEdgeLength); layouter.r = deterministic; layouter.v = nodeSizeAware;
						if (qualityTimeRatio > 0.1) {
								// With ratio 0.5, sf.Ce receives 4 and 11. In the other branch,
								// ratio 0.05 gives 14 and 46, since 28 × 0.5 and 92 × 0.5 are
								// used.
								layouter.h = 2 + sf.Ce(8 * qualityTimeRatio); layouter.y = 8 + sf.Ce(22 * qualityTimeRatio); layouter.B = 15;
						} else {
								layouter.h = 2 + sf.Ce(28 * qualityTimeRatio / 0.1); layouter.y = 25 + sf.Ce(92 * qualityTimeRatio / 0.1); layouter.B = 15;
						}
				}
				private void ConfigureOrganicLayouter(Ker layouter, Kg fixedNodes) {
						layouter.DU();
						// The last assignment to layouter.V, taken from scope, is the value that
						// holds.
						layouter.b = sf.Ce(preferredEdgeLength); layouter.C = KlB.C; layouter.V = Klu.R; layouter.s = false; layouter.r = deterministic; layouter.V = (Klu)scope;
						// Exactly 0 takes the first branch, and each later bound is exclusive.
						// 0.65 gives M 0, j 2, g 2 and d 0.8, while 1 gives M 4.
						if (compactness == 0) {
								layouter.M = 0; layouter.j = 0; layouter.g = 0; layouter.d = 0;
						} else if (compactness < 0.2) {
								layouter.M = 0; layouter.j = 1; layouter.g = 0; layouter.d = 0.1;
						} else if (compactness < 0.4) {
								layouter.M = 0; layouter.j = 1; layouter.g = 1; layouter.d = 0.2;
						} else if (compactness < 0.5) {
								layouter.M = 0; layouter.j = 1; layouter.g = 1; layouter.d = 0.3;
						} else if (compactness < 0.6) {
								layouter.M = 0; layouter.j = 2; layouter.g = 1; layouter.d = 0.4;
						} else if (compactness < 0.7) {
								layouter.M = 0; layouter.j = 2; layouter.g = 2; layouter.d = 0.8;
						} else if (compactness < 0.8) {
								layouter.M = 0.1; layouter.j = 2; layouter.g = 2; layouter.d = 1;
						} else if (compactness < 0.9) {
								layouter.M = 0.3; layouter.j = 2; layouter.g = 2; layouter.d = 1;
						} else if (compactness < 1) {
								layouter.M = 0.6; layouter.j = 2; layouter.g = 2; layouter.d = 1;
						} else {
								layouter.M = 4; layouter.j = 2; layouter.g = 2; layouter.d = 1;
						}
						if (!this.AutomaticFactor)
								layouter.d = Factor;
						layouter.i = nodeSizeAware || considerNodeLabels;
						layouter.m = sf.CS(maximumDuration * qualityTimeRatio * 0.8);
						// Ratio 0.5 gives T 1.5 and B 26; ratio 1 gives T 1 and B 101.
						layouter.T = 2 - qualityTimeRatio;
						layouter.B = 1 + qualityTimeRatio * qualityTimeRatio * 100;
						layouter.c = new Kil.CenteredBoundsCalculator(new Kil.FixedBoundsCalculator(GroupBoundsCalculator, fixedNodes));
				}
				public virtual double QualityTimeRatio { get { return qualityTimeRatio; } set {
										if ((value < 0) || (value > 1))
												throw new System.ArgumentException(
														"Ratio must lie within [0,1]"); qualityTimeRatio = value;
								} }
				public virtual long MaximumDuration { get { return maximumDuration; } set {
										if (value < 0)
												throw new System.ArgumentException(
														"Maximum duration must be non-negative."); maximumDuration = value;
								} }
				public virtual KlT Scope { get { return (KlT)scope; } set { scope = (sbyte)value; } }
				public virtual double Compactness { get { return compactness; } set {
										if ((value < 0) || (value > 1))
												throw new System.ArgumentException(
														"Compactness must lie within [0,1]"); compactness = value;
								} }
				public virtual double PreferredEdgeLength { get { return preferredEdgeLength; } set { preferredEdgeLength = value; } }
				public virtual double MinimalNodeDistance { get { return minimalNodeDistance; } set { minimalNodeDistance = value; } }
				public virtual bool NodeSizeAware { get { return nodeSizeAware; } set { nodeSizeAware = value; } }
				public virtual bool Deterministic { get { return deterministic; } set { deterministic = value; } }
				public virtual double ComponentDistance { get { return componentDistance; } set { componentDistance = value; } }
				public virtual bool SkipComponentArrangement { get { return skipComponentArrangement; } set { skipComponentArrangement = value; } }
				public virtual KeQ Restriction { get { return restriction; } set { restriction = value; } }
				internal sealed class CenteredBoundsCalculator : Tu {
						private readonly Tu calculator;
						public CenteredBoundsCalculator(Tu inner) { calculator = inner; }
						public KM D(sv graph, sH group, ss children) {
								// When children.h holds, the inner result keeps its Q and p but is
								// recentered on graph.t and graph.B; Q 40 and p 20 around (100,
								// 50) pass 80, 40, 40, 20 to W.
								if (children.h) {
										KM bounds = calculator.D(graph, group, children);
										double centerX = graph.t(group);
										double centerY = graph.B(group);
										bounds.W(centerX - bounds.Q * 0.5, centerY - bounds.p * 0.5, bounds.Q, bounds.p);
										return bounds;
								} else {
										return calculator.D(graph, group, children);
								}
						}
				}
				private sealed class NonFixedNodeProvider : cY {
						private readonly Kg subset;
						public NonFixedNodeProvider(Kg data) { subset = data; }
						public override object D(object node) {
								// Returns "nonfixed" for nodes outside the subset and null for
								// nodes inside it.
								return !subset.C(node) ? "nonfixed" : null;
						}
				}
				internal sealed class ComponentGroupBuilder {
						private sv graph;
						private iH.pM backup;
						private sH[] dummyNodes;
						private readonly Kil owner;
						public ComponentGroupBuilder(Kil layouter, sv layoutGraph) {
								owner = layouter;
								backup = null;
								dummyNodes = null;
								graph = layoutGraph;
						}
						/// <summary>
						/// Adds one dummy parent per component found by Bf.y, with its changes
						/// recorded in backup for Restore.
						/// </summary>
						public void Apply(si subset) {
								ss subsetNodes = new ss();
								ss topLevelGroups = new ss();
								si groupFlags = cJ.h();
								si components = cJ.h();
								si parents = cJ.h();
								wT hierarchy = new wT(graph);
								sc nodes = graph.S();
								while (nodes.W) {
										// Components start at -1, so nodes left at -1 keep their
										// recorded parent.
										sH node = nodes.I; components.T(node, -1);
										if (subset == null || subset.C(node))
												subsetNodes.Add(node);
										groupFlags.i(node, hierarchy.t(node)); parents.V(node, hierarchy.L(node));
										if (hierarchy.t(node) && hierarchy.L(node) == hierarchy.G)
												topLevelGroups.Add(node);
										nodes.V();
								}
								se tempEdges = new se();
								sc groups = topLevelGroups.F();
								while (groups.W) {
										sH group = groups.I;
										// For each node passing hierarchy.t whose parent is
										// hierarchy.G, the graph.c result for each edge not ending
										// at that node is kept in tempEdges; the second loop
										// mirrors this for edge sources.
										sK incoming = hierarchy.v(group).d();
										while (incoming.W) {
												Kz edge = incoming.D;
												if (edge.j != group)
														tempEdges.Add(graph.c(edge.F, group));
												incoming.V();
										}
										groups.V();
								}
								hierarchy.B();
								wT groupHierarchy = new wT(graph);
								sc outerGroups = topLevelGroups.F();
								while (outerGroups.W) {
										sH group = outerGroups.I;
										sK outgoing = groupHierarchy.h(group).d();
										while (outgoing.W) {
												Kz edge = outgoing.D;
												if (edge.F != group)
														tempEdges.Add(graph.c(group, edge.j));
												outgoing.V();
										}
										outerGroups.V();
								}
								// The descendants of those nodes are given to hider, and hider.t
								// and hider.x bracket the component computation.
								iw hider = new iw(graph);
								sc hiddenGroups = topLevelGroups.F();
								while (hiddenGroups.W) {
										hider.pH(groupHierarchy.A(hiddenGroups.I));
										hiddenGroups.V();
								}
								groupHierarchy.B();
								hider.t();
								int componentCount = Bf.y(graph, components, owner.quality, 0, int.MaxValue, false);
								hider.x();
								sK edges = tempEdges.d();
								while (edges.W) {
										// Each graph.c result collected earlier is passed to
										// graph.g once the count is known.
										graph.g(edges.D);
										edges.V();
								}
								dummyNodes = new sH[componentCount];
								backup = new iH.pM(graph);
								for (int n = 0; n < dummyNodes.Length; n++) {
										dummyNodes[n] = graph.q();
										graph.A(dummyNodes[n], 1, 1);
										groupFlags.i(dummyNodes[n], true);
										// Each dummy is sized 1 by 1, flagged true in groupFlags
										// and set true in subset.
										subset.i(dummyNodes[n], true);
								}
								backup.K(HQ.Y, groupFlags);
								sc members = subsetNodes.F();
								while (members.W) {
										sH member = members.I;
										int component = components.U(member);
										if (component >= 0)
												parents.V(member, dummyNodes[component]);
										members.V();
								}
								backup.K(HQ.j, parents);
								backup.K(HQ.F, new Kil.ComponentGroupBuilder.IdentityProvider());
								backup.K(Kil.NodeSubsetDpKey, subset);
						}
						public void Restore() {
								// Both fields stay null until Apply runs, so Restore before Apply
								// does nothing.
								if (dummyNodes != null) {
										for (int n = 0; n < dummyNodes.Length; n++) {
												((zaldaNia.jalsaTro.Algorithms.Graph)graph).q(dummyNodes[n]);
										}
								}
								if (backup != null) {
										backup.S();
								}
						}
						private sealed class IdentityProvider : cY {
								public IdentityProvider() {
								}
								public override object D(object key) {
										// Returns its argument unchanged.
										return key;
								}
						}
				}
				private sealed class EdgeSourceFilter : cY {
						private readonly si marked;
						public EdgeSourceFilter(si markedNodes) { marked = markedNodes; }
						public override bool C(object item) {
								// True only for Kz items whose F is not marked; any other item
								// gives false.
								if (item is Kz) {
										Kz edge = (Kz)item;
										return !marked.C(edge.F);
								} else {
										return false;
								}
						}
				}
				private sealed class SubsetLayouterProvider : cY {
						private readonly cX nodes;
						private readonly KiY layouter;
						public SubsetLayouterProvider(cX nodeSet, KiY subsetLayouter) {
								nodes = nodeSet;
								layouter = subsetLayouter;
						}
						public override object D(object node) {
								// Gives the constrained layouter only to nodes in the set and null
								// to all others.
								return nodes.Contains(node) ? layouter : null;
						}
				}
				private sealed class NodeBoundsCalculator : Tu {
						public NodeBoundsCalculator() {
						}
						public KM D(sv graph, sH group, ss children) {
								// The children are ignored; the result copies the bounds from
								// graph.Hl.
								iJ bounds = graph.Hl(group);
								return new KM.OX(bounds.d, bounds.V, bounds.I, bounds.c);
						}
				}
				private sealed class InverseDataProvider : cY {
						private readonly Kg data;
						public InverseDataProvider(Kg source) {
								data = source;
						}
						public override bool C(object item) {
								// Returns the negation of the wrapped data for every item.
								return !data.C(item);
						}
				}
				private sealed class SubsetWeightStage : KiK {
						public SubsetWeightStage() {
						}
						public void Xn(Kis f, Kic g) {
								// Without subset data nothing changes; each node outside the
								// subset gets g.bO(node).d(1).
								sv graph = g.@do();
								Kg subset = graph.Hj(Kil.NodeSubsetDpKey);
								if (subset != null) {
										sc nodes = graph.S();
										while (nodes.W) {
												sH node = nodes.I;
												if (!subset.C(node)) {
														g.bO(node).d(1);
												}
												nodes.V();
										}
								}
						}
				}
				internal sealed class FixedNodeFilter : cY {
						private Kg modes;
						private Kg subset;
						private sv graph;
						private readonly Kil owner;
						internal FixedNodeFilter(Kil layouter, sv layoutGraph) {
								owner = layouter;
								graph = layoutGraph;
								// Mode and subset data are read once here, so in YV the filter
								// sees the subset substituted by ExcludeFixedGroupContents.
								modes = layoutGraph.Hj(Kil.GroupNodeModeDpKey);
								subset = layoutGraph.Hj(Kil.NodeSubsetDpKey);
						}
						public override bool C(object item) {
								// An item that is not an sH throws InvalidCastException.
								sH node = (sH)item;
								return owner.IsFixedBoundsNode(node, modes, graph) || (owner.IsFixedContentsGroup(node, modes) || (subset != null ? !subset.C(node) : false));
						}
				}
				internal sealed class FixedBoundsCalculator : Tu {
						private readonly Tu calculator;
						private Kg fixedNodes;
						private object fixedNodesKey;
						public FixedBoundsCalculator(Tu inner, Kg fixedNodeData) { fixedNodes = null; fixedNodesKey = null; fixedNodes = fixedNodeData; calculator = inner; }
						public KM D(sv graph, sH group, ss children) {
								if (fixedNodesKey != null)
										fixedNodes = graph.Hj(fixedNodesKey);
								// A missing filter, or a node it does not report as fixed, falls
								// through to the inner calculator.
								if (fixedNodes == null || !fixedNodes.C(group))
										return calculator.D(graph, group, children);
								if (children.h) {
										iJ current = graph.HV(group);
										if (current.I == 0 || current.c == 0) {
												KM computed = calculator.D(graph, group, children);
												current.C(computed.Q, computed.p);
										}
										return new KM.OX(current.d, current.V, current.I, current.c);
								}
								// Otherwise the inner result is combined with the existing bounds
								// through helper calls, and the differences are written back as
								// width and height.
								KM bounds = calculator.D(graph, group, children);
								iJ existing = graph.HV(group);
								double minX = ni.YK.C(bounds.m, existing.d, 208, 199);
								double minY = ni.YK.C(bounds.c, existing.V, 752, 743);
								double maxX = Qf.aI.m(bounds.I, existing.d + existing.I, '\u03CD', 931);
								double maxY = Qf.aI.m(bounds.q, existing.V + existing.c, '\u01D7', 441);
								bounds.W(minX, minY, maxX - minX, maxY - minY);
								return bounds;
						}
				}

		}
}
