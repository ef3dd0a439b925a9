/*
 * Runs a multi-phase layered layout over an NCU graph, using stage objects that the properties
 * create on first use and that subclasses can replace. CA drives the fixed order of phases:
 * layering, then sequencing and refinement, then node placement, swimlane placement and edge
 * routing. Per-run options are read by string key from the store S through FB. The timeout F is
 * split into a budget for each phase. A try/finally restores the tuned router settings and removes
 * every map and key that CA registers on the graph, including when a stage throws.
 */
using A;
using System;
namespace A {
	public partial class LQU : KG {
		private ZQU hd;
		private GM he;
		private MTU hf;
		private MUU hg;
		private HTU hh;
		private DUU hi;
		private SWU J;
		private PQO S;
		/// <summary>
		/// Timeout in milliseconds. long.MaxValue is the "no limit" value: CA compares against it
		/// before each budget calculation so that no arithmetic is done on it.
		/// </summary>
		private long F = long.MaxValue;

		/// <summary>Instantiates a new layouter with its default configuration. </summary>
		public LQU() {
			// Backing store for the string-keyed options that FB reads and NB writes.
			S = new HWO();
			UK = false;
			LA = false;
			WA = false;
			TK = false;
			// WB is virtual, so a subclass may return null. In that case GA is set to null and ZA
			// is left unchanged.
			JCU a = this.WB();
			GA = a;
			if (a != null) {
				ZA = true;
			}
			HSU b = new HSU();
			b.BK = false;
			PA = b;
		}

		public static readonly object EO =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_HINTS_DPKEY";
		/// <summary> DataProvider key mapping an additional edge layout descriptor to edges.</summary>
		public static readonly object CU =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";
		public static readonly object VO =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_LAYOUT_DESCRIPTOR_DPKEY";
		/// <summary> DataProvider key mapping an additional swimlane descriptor to nodes.</summary>
		public static readonly object WO =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.SWIMLANE_DESCRIPTOR_DPKEY";
		public static readonly object OO =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.LAYER_VALUE_HOLDER_DPKEY";
		/// <summary> DataProvider key mapping the sequence value to nodes.</summary>
		public static readonly object QO =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.SEQUENCE_VALUE_HOLDER_DPKEY";
		/// <summary> DataProvider key mapping the set of nodes to be inserted incrementally.</summary>
		public static readonly object RO =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_NODES_DPKEY";
		internal static readonly object V =
		    "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_PORT_SIZE_DPKEY";
		/// <summary>
		/// CA registers R and G on the graph with wrapped support objects during a run and removes
		/// them in its finally block, together with RO.
		/// </summary>
		internal static readonly object R = "y.layout.hierarchic.incremental.HierarchicLayouter.constraintSupport_DPKEY";
		internal static readonly object G = "groupingSupport";
		internal static readonly string H = "HierarchicLayouter.REVERSED_EDGE_GROUP_PREFIX";

		/// <summary>
		/// Default factory for the object the constructor stores in GA. It returns a TSU with SL
		/// cleared and VL set.
		/// </summary>
		protected virtual JCU WB() {
			TSU a = new TSU();
			a.SL = false;
			a.VL = true;
			return a;
		}

		/// <summary>
		/// Default factory that VG calls the first time it is read. The XTU is wrapped in an RWU.
		/// </summary>
		protected virtual GM DB() {
			return new RWU((GM)new XTU());
		}

		/// <summary>
		/// Only forwards to the base property. The constructor sets it to false.
		/// </summary>
		public override bool WA {
			get {
				return base.WA;
			}
			set {
				base.WA = value;
			}
		}

		/// <summary> Returns a timeout in milliseconds.</summary>
		public virtual long IY {
			get {
				return F;
			}
			set {
				// Negative values are clamped, so setting -5 stores 0. The getter then returns 0,
				// which gives every phase budget in CA a base of zero.
				F = System.Math.Max(0L, value);
			}
		}

		/// <summary>
		/// Factory methods are called by the matching lazy property only while its field is still
		/// null.
		/// </summary>
		protected virtual MTU CB() {
			return new IUU();
		}
		protected virtual DUU JB() {
			return new YUU();
		}

		protected virtual MUU AB() {
			return new LUU();
		}

		/// <summary>
		/// Returns null, so RB stays null unless it is set. The RB getter then calls KB again on
		/// every read. CA copes with a null router because it checks the router with "as LWU".
		/// </summary>
		protected virtual HTU KB() {
			return null;
		}

		protected virtual SWU SB() {
			return new RDU();
		}

		/// <summary>
		/// Each stage property creates its object through its virtual factory on first read and
		/// caches it. The setters reject null, so once a stage is set it can only be replaced, not
		/// cleared.
		/// </summary>
		public virtual GM VG {
			get {
				if (he == null) {
					he = this.DB();
				}
				return he;
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				he = value;
			}
		}

		/// <summary> Returns the object that implements the layering stage of this class.</summary>
		public virtual MTU YB {
			get {
				if (hf == null) {
					hf = this.CB();
				}
				return hf;
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				hf = value;
			}
		}

		/// <summary> Returns the object that implements the swimlane layouter stage of this class.</summary>
		public virtual SWU AN {
			get {
				if (J == null) {
					J = SB();
				}
				return J;
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				J = value;
			}
		}

		/// <summary> Returns the object that implements the node placement stage of this class.</summary>
		public virtual MUU VB {
			get {
				if (hg == null) {
					hg = this.AB();
				}
				return hg;
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				hg = value;
			}
		}

		/// <summary> Returns the object that implements the multi-edge router stage of this class.</summary>
		/// <returns> the router of this algorithm or <code>null</code> if no multi-edge router stage is present
		/// </returns>
		public virtual HTU RB {
			get {
				if (hh == null) {
					hh = this.KB();
				}
				return hh;
			}
			// Unlike the other stage setters, this one accepts null, which makes RB optional.
			set {
				hh = value;
			}
		}

		public virtual DUU GB {
			get {
				if (hi == null) {
					hi = this.JB();
				}
				return hi;
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException();
				}
				hi = value;
			}
		}

		/// <summary>
		/// Accepts any graph, including null. CA does the null check itself.
		/// </summary>
		public override bool DA(NCU graph) {
			return true;
		}

		/// <summary>
		/// Reads an option back from the store S. CA looks up every tuning key through this method.
		/// </summary>
		public virtual object FB(object key) {
			return S.G(key);
		}

		/// <summary>
		/// A null value removes the key instead of storing null, so FB calls after that behave as
		/// if the key had never been set.
		/// </summary>
		public virtual void NB(object key, object value) {
			if (value == null) {
				S.H(key);
				return;
			}
			S.F(key, value);
		}

		/// <summary>
		/// Builds an ordered node list from the group levels in OZ.UO. If the graph has no OZ.UO
		/// data, RKO.O(1) is used instead. It returns an empty list at once when A.KB.T already
		/// holds for the graph.
		/// </summary>
		private static UB T(KJU graph) {
			if (A.KB.T(graph)) {
				return new UB();
			}
			OB groupData = graph.JU(OZ.UO);
			if (groupData == null) {
				groupData = RKO.O((object)1);
			}
			DB levelMap = YSO.W();
			EB nodeCursor = graph.RE();
			while (nodeCursor.M) {
				HH node = nodeCursor.WU;
				// Caches each node's level so that the levels can be lowered round by round
				// without touching groupData.
				levelMap.L(node, groupData.H(node));
				nodeCursor.L();
			}
			UB result = new UB();
			UB batch;
			// Keeps asking XH.O for a batch until the batch reports L. A batch with one node is
			// taken as it is.
			while (!(batch = XH.O(graph, true)).L) {
				if (batch.Count == 1) {
					HH single = batch.XE();
					result.G(single);
					graph.FU(single);
					continue;
				}
				// For a multi-node batch, the smallest cached level is subtracted from every
				// member. Example: levels 3, 5, 3 become 0, 2, 0, so the first and third nodes are
				// taken and the second keeps 2 for the next round. At least one member always
				// reaches zero, so each batch yields at least one node.
				int minLevel = int.MaxValue;
				EB minCursor = batch.NE();
				while (minCursor.M) {
					int level = levelMap.H(minCursor.WU);
					if (level < minLevel) {
						minLevel = level;
					}
					minCursor.L();
				}
				EB batchCursor = batch.NE();
				while (batchCursor.M) {
					HH member = batchCursor.WU;
					int shifted = levelMap.H(member) - minLevel;
					levelMap.L(member, shifted);
					if (shifted == 0) {
						result.G(member);
						graph.FU(member);
					}
					batchCursor.L();
				}
			}
			// Sorts the collected nodes with the HEU comparer over groupData. Then, for each node,
			// calls XU and either drops the node from the result (if A.KB.T now holds) or calls FU
			// on it again.
			result.ZU((System.Collections.IComparer)new LQU.HEU(groupData));
			EB resultCursor = result.NE();
			while (resultCursor.M) {
				HH node = resultCursor.WU;
				graph.XU(node);
				if (A.KB.T(graph)) {
					result.NU(resultCursor);
				}
				else {
					graph.FU(node);
				}
				resultCursor.L();
			}
			return result;
		}

		/// <summary>
		/// Entry point for a run. It does nothing for a null graph or when graph.OE is set.
		/// </summary>
		public override void CA(NCU graph) {
			if (graph == null || graph.OE) {
				return;
			}
			// The start reading is kept so that the later budgets can subtract the elapsed time
			// from F.
			long startTime = LWO.Q();
			LQU.T(startTime);
			OB componentData = graph.JU(OZ.UO);
			UB hiddenNodes = new UB();
			// Only with OZ.UO data: computes the component order on a KJU copy, maps each result
			// node back to the graph through DW, calls BU on it and remembers it. After layering,
			// BU is called again on the same nodes.
			if (componentData != null) {
				KJU componentGraph = new KJU(graph);
				UB components = LQU.T(componentGraph);
				EB componentCursor = components.NE();
				while (componentCursor.M) {
					HH hidden = (HH)componentGraph.DW(componentCursor.WU);
					graph.BU(hidden);
					hiddenNodes.G(hidden);
					componentCursor.L();
				}
			}
			// dataMap and layerMap are created here and given back to the graph in the finally
			// block.
			DB dataMap = graph.TO();
			BB layerMap = graph.ZE();
			QWU layoutData = new LQU.AQU(layerMap, dataMap);
			WWU layers = ZB(layoutData);
			OWU helper = SP();
			LQU.MQU hints = this.T(graph);
			OB groupData = this.T(graph, this.IB(graph));
			OB constraintData = graph.JU(ZKU.T);
			ISO constraintProvider = null;
			DB constraintMap = null;
			// The constraint map and provider exist only when ZKU.T data is registered. The
			// finally block disposes of both.
			if (constraintData != null) {
				constraintMap = graph.TO();
				constraintProvider = new ISO((OB)constraintMap, (zaldaNia.jalsaTro.Algorithms.Graph)graph, ZKU.T);
			}
			// Bundles the shared state that every later stage receives. The stages are added to it
			// after construction.
			LQU.WOU context = new LQU.WOU(graph, layers, layoutData, helper, layerMap, dataMap, this.PB(graph), this.BB(graph), groupData, hints, constraintMap, constraintProvider);
			GM comparer = JP();
			this.MB(graph, context);
			BB extraMapA = graph.ZE();
			graph.WO(PZU.T, extraMapA);
			BB extraMapB = graph.ZE();
			graph.WO(PZU.U, extraMapB);
			XEU groupingSupport = EP(graph, layoutData, groupData);
			ROE prepareStage = TP();
			OOE edgeGroupStage = UP(layoutData, context);
			ZTE finishStage = AP();
			CUE routingStage = KP();
			TOE labelStage = OP();
			MZU placementStage = CP(edgeGroupStage, groupingSupport);
			MTU refiner = LB();
			GM orderingStage = this.VG;
			MTU sequencer = this.YB;
			SWU swimlaneLayouter = this.AN;
			DUU nodeHelper = this.GB;
			MUU bufferPlacer = this.VB;
			LUU bufferNodePlacer = bufferPlacer as LUU;
			// Only an LUU placer, which is the default from AB, gets the edge-group and prepare
			// stages injected. A custom MUU from VB gets neither.
			if (bufferNodePlacer != null) {
				bufferNodePlacer.W(edgeGroupStage);
				bufferNodePlacer.D(prepareStage);
			}
			HTU multiEdgeRouter = this.RB;
			int savedCoolDownRounds = 0;
			int savedInnerRounds = 0;
			long savedMaxDuration = 0L;
			// The router's three settings are saved before they are overridden, and the finally
			// block restores them even when no option was set.
			LWU tunedRouter = multiEdgeRouter as LWU;
			if (tunedRouter != null) {
				savedCoolDownRounds = tunedRouter.FU();
				savedInnerRounds = tunedRouter.XU();
				savedMaxDuration = tunedRouter.KU();
				// The override applies only when the stored value is exactly an int (or a long for
				// the duration). For example, a long stored under the cool-down key is ignored.
				if (FB("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds") is int) {
					int coolDownRounds =
					    LWO.U((System.IConvertible)FB("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds"));
					tunedRouter.NU(coolDownRounds);
				}
				if (FB("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier") is int) {
					int innerRounds =
					    LWO.U((System.IConvertible)FB("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier"));
					tunedRouter.HU(innerRounds);
				}
				if (FB("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing") is long) {
					long maxDuration =
					    LWO.T((System.IConvertible)FB("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing"));
					tunedRouter.SU(maxDuration);
				}
			}
			QAU graphState = new QAU();
			graphState.Q(graph);
			DUE labelSupport = QP(graphState);
			DUE.T(labelSupport, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
			ZOE checker = WP();
			finishStage.T(checker);
			context.T(placementStage);
			context.T(routingStage);
			context.T(prepareStage);
			context.T(edgeGroupStage);
			context.T(finishStage);
			context.T(groupingSupport);
			// true.Equals is true only for a stored boolean true. A missing key, null or a value
			// of another type all turn the flag off.
			bool considerLabelsForSelfloops = true.Equals(FB("HierarchicLayouter.considerNodeLabelsForSelfloops"));
			bool considerLabelsForDrawing = true.Equals(FB("HierarchicLayouter.considerNodeLabelsForDrawing"));
			bool considerLabelsForRouting = true.Equals(FB("HierarchicLayouter.considerNodeLabelsForRouting"));
			bool automaticEdgeGrouping = true.Equals(FB("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled"));
			bool backloopRouting = true.Equals(FB("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled"));
			bool backloopRoutingForSelfloops = true.Equals(FB("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled"
			));
			bool allowLabelsOnPorts;
			// Unlike the other flags, this one defaults to on when the key is absent.
			if (FB("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts") != null) {
				allowLabelsOnPorts = true.Equals(FB("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts"));
			}
			else {
				allowLabelsOnPorts = true;
			}
			bool keepGroupLayering = true.Equals(FB("HierarchicLayouter.keepLayeringForGroupsWithSwimlanes"));
			bool stopAfterLayering = true.Equals(FB("HierarchicLayouter.stopAfterLayering"));
			bool stopAfterSequencing = true.Equals(FB("HierarchicLayouter.stopAfterSequencing"));
			sbyte orientation;
			object orientationValue = FB("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
			// A non-convertible or missing orientation value falls back to 0, and a missing mirror
			// mask falls back to 4. Both values are used only for backloop routing.
			if (orientationValue is System.IConvertible) {
				orientation = LWO.S((System.IConvertible)orientationValue);
			}
			else {
				orientation = 0;
			}
			int mirrorMask;
			object mirrorValue = FB("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
			if (mirrorValue is System.IConvertible) {
				mirrorMask = LWO.U((System.IConvertible)mirrorValue);
			}
			else {
				mirrorMask = 4;
			}
			// The incremental-node map and both support objects are registered on the graph before
			// the try block, and the finally block unregisters all three.
			BB incrementalNodes = graph.ZE();
			graph.WO(RO, incrementalNodes);
			graph.WO(G, RKO.O(groupingSupport));
			KUE constraintSupport = DP(graph);
			graph.WO(R, RKO.O(constraintSupport));
			try {
				BB savedSizes = YSO.O();
				// Only when both T() and W() hold, the nodes accepted by QCO are shrunk to 1 by 1
				// and their old sizes are saved. The W() branch restores them after layering when
				// T() holds.
				if (this.T() && W()) {
					QCO sizeFilter = new QCO(graph);
					GB sizeCursor = graph.VE();
					while (sizeCursor.M) {
						FP sized = sizeCursor.JU;
						if (sizeFilter.F(sized)) {
							savedSizes.P(sized, graph.EQ(sized));
							graph.WQ(sized, 1.0, 1.0);
						}
						sizeCursor.L();
					}
					sizeFilter.Z();
				}
				groupingSupport.L();
				prepareStage.T(graph);
				XI swimlanes = XI.OU(graph);
				long orderingTime;
				// The ordering stage gets 20% of the timeout. For example, F = 10000 passes 2000.0
				// to LWO.O.
				if (F == long.MaxValue) {
					orderingTime = long.MaxValue;
				}
				else {
					orderingTime = LWO.O(F * 0.2);
				}
				this.T(orderingStage, orderingTime);
				// Without W(), layering runs through the instance T overload. Otherwise an RQU
				// does it, possibly on substituted swimlane data.
				if (!W()) {
					this.T(graph, (OB)hints, orderingStage, layers, layoutData, comparer, incrementalNodes, groupingSupport, (EWU)context);
				}
				else {
					// Swimlane data is swapped only when lanes exist and groupingSupport.TO holds.
					// Each swap is wrapped in groupingSupport.Z()/L(), and the old XI.U and WCO.U
					// data is put back after layering.
					bool useSwimlaneGraph = swimlanes != null && groupingSupport.TO;
					FKO swimlaneHelper = new FKO(graph);
					OB oldSwimlaneData = graph.JU(XI.U);
					OB oldLaneData = graph.JU(WCO.U);
					if (useSwimlaneGraph) {
						groupingSupport.Z();
						BB laneMap = YSO.O();
						BB swimlaneMap = YSO.O();
						LQU.T(graph, swimlanes, swimlaneHelper, laneMap, swimlaneMap);
						graph.WO(XI.U, new ISO((OB)swimlaneMap, oldSwimlaneData));
						graph.WO(WCO.U, new LQU.BEU(laneMap, oldLaneData));
						groupingSupport.L();
					}
					LQU.RQU layering = new LQU.RQU(this, orderingStage, comparer, hints, incrementalNodes, false);
					layering.YR(graph, layers, layoutData);
					if (this.T()) {
						groupingSupport.Z();
						GB restoreCursor = graph.VE();
						while (restoreCursor.M) {
							FP restored = restoreCursor.JU;
							if (savedSizes.R(restored) != null) {
								graph.WQ(restored, (YR)savedSizes.R(restored));
							}
							restoreCursor.L();
						}
						groupingSupport.L();
					}
					else if (this.U()) {
						this.U(graph, layers);
						LQU.PQU layerPostProcessor = new LQU.PQU();
						layerPostProcessor.T(graph, layers, layoutData);
					}
					if (useSwimlaneGraph) {
						groupingSupport.Z();
						swimlaneHelper.R();
						graph.WO(XI.U, oldSwimlaneData);
						graph.WO(WCO.U, oldLaneData);
						groupingSupport.L();
					}
				}
				if (componentData != null) {
					EB hiddenCursor = hiddenNodes.NE();
					while (hiddenCursor.M) {
						graph.BU(hiddenCursor.WU);
						hiddenCursor.L();
					}
				}
				// After layering, groupingSupport.TU is called again after each step that changes
				// the layers.
				this.U(graph, layers);
				groupingSupport.TU(layers);
				checker.U(graph, layers, layoutData);
				// Groups are re-layered only when neither swimlanes nor KWU.T data fix the
				// layering and the keep-layering option is off.
				bool fixedLayering = XI.QU(graph) || graph.JU(KWU.T) != null;
				if (!fixedLayering && !keepGroupLayering) {
					groupingSupport.WU(layers);
					groupingSupport.TU(layers);
				}
				if (swimlanes != null) {
					LQU.T(graph, layers);
				}
				groupingSupport.AE(layers, context);
				groupingSupport.SE(graph, layoutData);
				if (backloopRouting) {
					BZU.T(graph, layers, layoutData, (EWU)context, orientation, mirrorMask);
					if (backloopRoutingForSelfloops) {
						prepareStage.T(layoutData, context);
					}
				}
				if (automaticEdgeGrouping) {
					HZU.T(graph, layers, layoutData, (EWU)context);
				}
				helper.T(graph, layoutData);
				finishStage.T(graph, layers, layoutData, (EWU)context, constraintMap, constraintProvider, hints);
				groupingSupport.DE(layers);
				U(multiEdgeRouter, graph, layers, layoutData, (EWU)context);
				groupingSupport.TU(layers);
				placementStage.RU(graph, layers, layoutData, context);
				groupingSupport.OE(layers);
				groupingSupport.QE(layers);
				groupingSupport.TU(layers);
				edgeGroupStage.T(graph);
				routingStage.T(graph, layers, layoutData, (EWU)context);
				groupingSupport.UU(layers);
				groupingSupport.EU(layers);
				groupingSupport.XU(layers, context);
				groupingSupport.NU(layers, context);
				groupingSupport.YE(layers, prepareStage);
				int groupCount;
				// Stopping after layering skips sequencing and leaves groupCount at 0, so the
				// second edge-group pass below does not run.
				if (stopAfterLayering) {
					groupCount = 0;
				}
				else {
					long phaseStart = LWO.Q();
					long remaining = F - (phaseStart - startTime);
					long sequencingTime;
					if (F == long.MaxValue) {
						sequencingTime = long.MaxValue;
					}
					else {
						// The sequencing budget is the larger of 40% of the remaining time and 30%
						// of F. For example, F = 10000 with 4000 ms elapsed gives max(2400, 3000)
						// = 3000.
						sequencingTime = LWO.O(System.Math.Max(System.Math.Floor(remaining * 0.4), System.Math.Floor(F * 0.3)));
					}
					this.T(sequencer, sequencingTime);
					LQU.YQU layeringHints = null;
					if (hints != null) {
						layeringHints = this.T(graph, layers, layoutData, (OB)hints, groupingSupport);
					}
					sequencer.NE(graph, layers, layoutData, context);
					groupingSupport.JU(layers);
					checker.T(graph, layers, layoutData);
					if (constraintSupport != null) {
						constraintSupport.I(graph, layers, layoutData);
					}
					if (layeringHints != null) {
						groupingSupport.AU(incrementalNodes);
						groupingSupport.RU();
						this.T(layeringHints, (QB)incrementalNodes, graph, layers, layoutData);
						groupingSupport.TU(layers);
						groupingSupport.EU(layers);
						groupingSupport.JU(layers);
					}
					long refineTime;
					if (sequencingTime == long.MaxValue) {
						refineTime = long.MaxValue;
					}
					else {
						// Refinement gets whatever the sequencing budget has left. For example,
						// 3000 budgeted and 1200 spent gives 1800. The value is clamped at 0 once
						// the budget is exceeded.
						refineTime = System.Math.Max(0L, sequencingTime - LWO.Q() + phaseStart);
					}
					this.T(refiner, refineTime);
					refiner.NE(graph, layers, layoutData, context);
					groupingSupport.XE(layers);
					// A positive count triggers a second edgeGroupStage.T pass after the label and
					// constraint steps.
					groupCount = edgeGroupStage.T(graph, layers, layoutData, (EWU)context);
					this.T(multiEdgeRouter, graph, layers, layoutData, (EWU)context);
				}
				groupingSupport.JU(layers);
				LH labelInfo = labelSupport.T(graph, layers, layoutData, (EWU)context);
				groupingSupport.BE(layers, context);
				groupingSupport.GE(layers);
				checker.T(graph, layers, layoutData);
				if (constraintSupport != null) {
					constraintSupport.I(graph, layers, layoutData);
				}
				edgeGroupStage.U(graph, layers, layoutData, (EWU)context);
				if (groupCount > 0) {
					edgeGroupStage.T(graph, layers, layoutData, (EWU)context);
				}
				groupingSupport.RE(layers);
				checker.T(graph, layers, layoutData);
				if (constraintSupport != null) {
					constraintSupport.I(graph, layers, layoutData);
				}
				groupingSupport.NE(layers);
				prepareStage.T(graph, layoutData);
				bufferPlacer.Q(graph, layers, layoutData, context);
				if (allowLabelsOnPorts) {
					labelSupport.T(graph, layoutData);
				}
				labelStage.T(graph, layoutData, (sbyte)1, considerLabelsForSelfloops);
				prepareStage.T(graph, layers, layoutData);
				swimlaneLayouter.DU(graph, layoutData, layers);
				placementStage.FU(graph, layers, layoutData, context);
				labelStage.T(graph, layoutData, (sbyte)2, considerLabelsForDrawing);
				if (!stopAfterLayering && !stopAfterSequencing) {
					nodeHelper.F(graph, layers, layoutData);
					long remainingForLanes = F - (LWO.Q() - startTime);
					long swimlaneTime;
					if (F == long.MaxValue) {
						swimlaneTime = long.MaxValue;
					}
					else {
						// The swimlane budget is the larger of 70% of the remaining time and 30%
						// of F. For example, F = 10000 with 7000 ms elapsed gives max(2100, 3000)
						// = 3000, which can be more than the time actually left.
						swimlaneTime = LWO.O(System.Math.Max(System.Math.Floor(remainingForLanes * 0.7), System.Math.Floor(F * 0.3)));
					}
					this.T(swimlaneLayouter, swimlaneTime);
					// The finally block makes sure nodeHelper.P runs even when the swimlane
					// layouter throws.
					try {
						swimlaneLayouter.CU(graph, layoutData, layers, nodeHelper);
					}
					finally {
						nodeHelper.P(graph, layers, layoutData);
					}
					graphState.W(graph);
				}
				placementStage.XU(graph, layers, layoutData, context);
				if (!stopAfterLayering && !stopAfterSequencing) {
					labelStage.T(graph, layoutData, (sbyte)3, considerLabelsForRouting);
					long remainingForPlacement = F - (LWO.Q() - startTime);
					long placementTime;
					if (F == long.MaxValue) {
						placementTime = long.MaxValue;
					}
					else {
						// Placement gets all the remaining time, but never less than 20% of F. For
						// example, with F = 10000 and the run already over budget, it still gets
						// 2000.
						placementTime = LWO.O(System.Math.Max((double)remainingForPlacement, System.Math.Floor(F * 0.2)));
					}
					this.T(placementStage, placementTime);
					placementStage.SU(graph, layers, layoutData);
				}
				placementStage.NU(graph, layers, layoutData, context);
				edgeGroupStage.U(graph);
				placementStage.HU(graph, layers, layoutData, context);
				labelSupport.T(graph, layers, layoutData, (EWU)context, labelInfo);
				if (allowLabelsOnPorts) {
					labelSupport.O(graph);
				}
				groupingSupport.KE();
				routingStage.T(graph, layoutData);
				groupingSupport.VE(graph);
				placementStage.GU(graph, layers, layoutData, context);
				PWO info = new PWO();
				finishStage.T(graph, layers, layoutData, info);
				labelSupport.U(graph, layers, layoutData);
				RP(graph);
				finishStage.T(graph, layoutData, info);
				helper.O(graph, layoutData);
				groupingSupport.Z();
				groupingSupport.QU(layers);
				prepareStage.U(graph);
				prepareStage.U(graph, layers, layoutData);
				groupingSupport.FE();
				groupingSupport.BU(layers);
				labelSupport.T(graph, layers, layoutData);
				YP(graph, layers);
				VP(graph, layers, layoutData);
			}
			finally {
				// Runs even when a stage throws. It restores the router settings, lets the
				// constraint, grouping and finish stages release their state, and removes every
				// map and key registered on the graph above.
				LWU restoredRouter = multiEdgeRouter as LWU;
				if (restoredRouter != null) {
					restoredRouter.NU(savedCoolDownRounds);
					restoredRouter.HU(savedInnerRounds);
					restoredRouter.SU(savedMaxDuration);
				}
				if (constraintSupport != null) {
					constraintSupport.M();
				}
				if (groupingSupport != null) {
					groupingSupport.GU();
				}
				if (finishStage != null) {
					finishStage.T(graph);
				}
				DUE.U((zaldaNia.jalsaTro.Algorithms.Graph)graph);
				if (constraintProvider != null) {
					constraintProvider.CU();
					graph.EO(constraintMap);
				}
				graph.EO(dataMap);
				graph.UO(layerMap);
				graph.UO(incrementalNodes);
				graph.DO(RO);
				graph.DO(R);
				graph.DO(G);
				graph.DO(PZU.T);
				graph.UO(extraMapA);
				graph.DO(PZU.U);
				graph.UO(extraMapB);
			}
		}

		/// <summary>
		/// Assigns lanes using an auxiliary graph. It does nothing when the graph has no XI
		/// swimlane data.
		/// </summary>
		private static void T(NCU graph, WWU layers) {
			XI swimlanes = XI.OU(graph);
			if (swimlanes == null) {
				return;
			}
			zaldaNia.jalsaTro.Algorithms.Graph orderGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			BB nodeData = YSO.O();
			// One node per layer, chained in layer order, so that the auxiliary graph keeps the
			// layer sequence.
			FP[] layerNodes = new FP[layers.K()];
			for (int i = 0; i < layerNodes.Length; i++) {
				layerNodes[i] = orderGraph.VU();
				nodeData.P(layerNodes[i], new LQU.MEU(layers.W(i)));
				if (i > 0) {
					orderGraph.RU(layerNodes[i - 1], layerNodes[i]);
				}
			}
			HI[] lanes = new HI[swimlanes.I.Count];
			TN laneIterator = swimlanes.I.HU();
			while (laneIterator.S) {
				HI lane = (HI)laneIterator.V();
				// Each lane is stored at its index G, so the G values must be distinct and lie
				// within 0..Count-1. Otherwise the array write throws or leaves a null slot.
				lanes[lane.G] = lane;
			}
			// One extra boundary node (with a null lane) follows the last lane, so that range.U()
			// + 1 is a valid index even for the last lane.
			FP[] laneNodes = new FP[lanes.Length + 1];
			for (int i = 0; i < laneNodes.Length; i++) {
				laneNodes[i] = orderGraph.VU();
				HI lane = null;
				if (i < lanes.Length) {
					lane = lanes[i];
				}
				nodeData.P(laneNodes[i], new LQU.IEU(lane));
				if (i > 0) {
					orderGraph.RU(laneNodes[i - 1], laneNodes[i]);
				}
			}
			for (int layerIndex = 0; layerIndex < layers.K(); layerIndex++) {
				DWU layer = layers.W(layerIndex);
				GB nodeCursor = layer.R.IE();
				while (nodeCursor.M) {
					FP node = nodeCursor.JU;
					CEE range = CEE.T(node, graph);
					// For a node spanning lanes a through b in layer i, the edges place lane node
					// a before layer node i, and layer node i before lane node b + 1.
					orderGraph.RU(laneNodes[range.T()], layerNodes[layerIndex]);
					orderGraph.RU(layerNodes[layerIndex], laneNodes[range.U() + 1]);
					nodeCursor.L();
				}
			}
			XP order = BP.T(orderGraph);
			HI currentLane = null;
			GB orderCursor = order.IE();
			// Walks the order from BP.T. Entries whose O() holds set the current lane, and every
			// other entry receives the current lane through U. An entry that comes before any lane
			// receives null.
			while (orderCursor.M) {
				FP orderNode = orderCursor.JU;
				LQU.PEU entry = (LQU.PEU)nodeData.R(orderNode);
				if (entry.O()) {
					currentLane = entry.T();
				}
				else {
					entry.U(currentLane);
				}
				orderCursor.L();
			}
		}
	}
}
