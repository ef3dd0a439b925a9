/*
 * Runs a layered graph layout whose phases are replaceable strategy objects, steered by
 * string-keyed option values and a time budget. TK drives the whole run: it may first break cycles
 * by edge weight on a copy of the graph, then builds one layer list, one layout data object and
 * one shared context, and calls the stage objects in a fixed order, with repeated checks after
 * steps that change the layers. Strategy objects are created lazily by overridable factory methods
 * the first time their property is read. Options are read through MU and written through DU, and
 * the budget in D is split into fractions for the timed phases. The finally block of TK disposes
 * or removes every map and data key that TK registers.
 */
using System;

namespace A
{
	public partial class DVE : NO
	{
		private JVE hd;
		/// <summary>
		/// Backing store for the option values read by MU and written by DU; TK reads all of its
		/// string-keyed switches, numbers and limits through it.
		/// </summary>
		private IVC Interior;
		public DVE()
		{
			Interior = new VAC();
			SF = false;
			XK = false;
			PK = false;
			EF = false;
			// PU is virtual, so an override in a subclass runs here, before that subclass's own
			// constructor body; BF is set only when PU returns a stage.
			EZE defaultStage = PU();
			QK = defaultStage;
			if (defaultStage != null)
			{
				BF = true;
			}
			AJE options = new AJE();
			options.YF = false;
			YK = options;
		}
		/// <summary>
		/// Keys for data that is registered on, or looked up from, the graph; TK registers QC, Q
		/// and M before its try block and removes all three in its finally block.
		/// </summary>
		public static readonly Object SC = "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_HINTS_DPKEY";
		public static readonly Object TE = "y.layout.hierarchic.incremental.HierarchicLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";
		public static readonly Object ZC = "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_LAYOUT_DESCRIPTOR_DPKEY";
		public static readonly Object LC = "y.layout.hierarchic.incremental.HierarchicLayouter.SWIMLANE_DESCRIPTOR_DPKEY";
		public static readonly Object NC = "y.layout.hierarchic.incremental.HierarchicLayouter.LAYER_VALUE_HOLDER_DPKEY";
		public static readonly Object PC = "y.layout.hierarchic.incremental.HierarchicLayouter.SEQUENCE_VALUE_HOLDER_DPKEY";
		public static readonly Object QC = "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_NODES_DPKEY";
		internal static readonly Object Z = "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_PORT_SIZE_DPKEY";
		internal static readonly Object Q = "y.layout.hierarchic.incremental.HierarchicLayouter.constraintSupport_DPKEY";
		internal static readonly Object M = "groupingSupport";
		internal static readonly String J = "HierarchicLayouter.REVERSED_EDGE_GROUP_PREFIX";
		protected virtual EZE PU()
		{
			HDE result = new HDE();
			result.VW = false;
			result.IW = true;
			return result;
		}
		protected virtual RNE LU()
		{
			return new TAE((RNE)new VTE());
		}
		public override bool PK 
		{
			get
			{
				return base.PK;
			}
			set
			{
				base.PK = value;
			}
		}
		/// <summary>
		/// Time budget for TK, measured in the units of MAC.T(). long.MaxValue means unlimited: TK
		/// checks for it before each fraction computation, so an unlimited budget is never pushed
		/// through a double product.
		/// </summary>
		long D = 9223372036854775807L;
		public virtual long GA
		{
			get
			{
				return D;
			}
			set
			{
				// Negative budgets are clamped, so -5 becomes 0; with a budget of 0, every
				// fraction computed in TK also comes out as 0 before MAC.L converts it.
				D = System.Math.Max(0, value);
			}
		}
		protected virtual MTE TU()
		{
			return new QRE();
		}
		protected virtual XTE RU()
		{
			return new PRE();
		}
		protected virtual MRE KU()
		{
			return new DRE();
		}
		/// <summary>
		/// Returns no routing strategy by default, so ZU stays null until a value is assigned or a
		/// subclass overrides this method.
		/// </summary>
		protected virtual ATE FU()
		{
			return null;
		}
		protected virtual NAE VU()
		{
			return new TIE();
		}
		RNE he;
		/// <summary>
		/// Created on first read by LU, so an override of LU decides the default. Assigning null
		/// throws, so once read this never returns null. AU, RD, IU and QU follow the same pattern
		/// with their own factory methods.
		/// </summary>
		public virtual RNE IQ
		{
			get
			{
				if (he == null)
				{
					he = LU();
				}
				return he;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				he = value;
			}
		}
		MTE hf;
		public virtual MTE AU
		{
			get
			{
				if (hf == null)
				{
					hf = TU();
				}
				return hf;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				hf = value;
			}
		}
		NAE F;
		public virtual NAE RD
		{
			get
			{
				if (F == null)
				{
					F = VU();
				}
				return F;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				F = value;
			}
		}
		MRE hg;
		public virtual MRE IU
		{
			get
			{
				if (hg == null)
				{
					hg = KU();
				}
				return hg;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				hg = value;
			}
		}
		ATE hh;
		/// <summary>
		/// Unlike the other strategy properties, this one accepts null; the getter then calls FU
		/// again on every read until something non-null comes back.
		/// </summary>
		public virtual ATE ZU
		{
			get
			{
				if (hh == null)
				{
					hh = FU();
				}
				return hh;
			}
			set
			{
				hh = value;
			}
		}
		XTE hi;
		public virtual XTE QU
		{
			get
			{
				if (hi == null)
				{
					hi = RU();
				}
				return hi;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				hi = value;
			}
		}
		/// <summary>
		/// Accepts every graph; TK itself returns early for null or when S.CS is set.
		/// </summary>
		public override bool LK(FZE S)
		{
			return true;
		}
		public virtual Object MU(Object S)
		{
			// TK treats a missing value, or a value whose type doesn't match what it checks for,
			// as the option's default.
			return Interior.M(S);
		}
		public virtual void DU(Object S, Object P)
		{
			// A null value is passed to Interior.J rather than stored through Interior.D, so
			// DU(key, null) is a different call from storing a value.
			if (P == null)
			{
				Interior.J(S);
			}
			else
			{
				Interior.D(S, P);
			}
		}
		/// <summary>
		/// Removes edges from S itself, which is why TK passes a copy, by calling VBE.L over and
		/// over until it returns an empty list; the removed edges are then trimmed and returned for
		/// TK to map back to the original graph.
		/// </summary>
		private static UBE S(CQE S)
		{
			// When CEE.S already holds, no edge is removed and the list is empty.
			if (CEE.S(S))
			{
				return new UBE();
			}
			OBE weights = S.RE(OPE.EC);
			if (weights == null)
			{
				// Without weight data every edge weighs 1, so each list that VBE.L returns loses
				// all of its edges in one round.
				weights = TDC.L((object)1);
			}
			XBE remaining = TJC.R();
			for (YBE edgeCursor = S.ZS(); edgeCursor.O; edgeCursor.G())
			{
				ABE edge = edgeCursor.PE;
				remaining.G(edge, weights.J(edge));
			}
			UBE result = new UBE();
			while (true)
			{
				UBE component = VBE.L(S, true);
				if (component.G)
				{
					break;
				}
				// A one-edge list is removed directly, without the weight pass.
				if (component.Count == 1)
				{
					ABE single = component.JS();
					result.M((object)single);
					S.ME(single);
					continue;
				}
				// Each round charges the smallest remaining weight to every edge in the list.
				// Weights 3, 5 and 2 become 1, 3 and 0, so only the last edge is removed now, and
				// the other two keep their reduced weights for later rounds. At least one edge
				// reaches 0 each round, so the graph shrinks and the loop ends.
				int minimum = int.MaxValue;
				for (YBE scan = component.DS(); scan.O; scan.G())
				{
					int value = remaining.J(scan.PE);
					if (value < minimum)
					{
						minimum = value;
					}
				}
				for (YBE reduce = component.DS(); reduce.O; reduce.G())
				{
					ABE element = reduce.PE;
					int rest = remaining.J(element) - minimum;
					remaining.G(element, rest);
					if (rest == 0)
					{
						result.M((object)element);
						S.ME(element);
					}
				}
			}
			// The removed edges are sorted by AKE over the original weights and put back one at a
			// time. An edge whose return still leaves CEE.S true stays in the graph and leaves the
			// result; any other edge is removed again and kept in the result.
			result.XE(new AKE(weights));
			for (YBE resultCursor = result.DS(); resultCursor.O; resultCursor.G())
			{
				ABE candidate = resultCursor.PE;
				S.JE(candidate);
				if (CEE.S(S))
				{
					// Removed through the cursor so that the walk goes on over the remaining
					// entries.
					result.DE(resultCursor);
				}
				else
				{
					S.ME(candidate);
				}
			}
			return result;
		}
		public override void TK(FZE S)
		{
			if (S == null || S.CS)
			{
				return;
			}
			// Start of the budget; each timed phase below subtracts the time used since this point
			// from D.
			long startTime = MAC.T();
			DVE.S(startTime);
			// Weighted cycle breaking runs only when weights are registered under OPE.EC, and the
			// same null test later decides whether the edges are turned back.
			OBE weightData = S.RE(OPE.EC);
			UBE hiddenEdges = new UBE();
			// Cycle breaking runs on a copy so the input graph keeps all its edges. The matching
			// original edges are reversed only until layering is done and are reversed back
			// afterwards.
			if (weightData != null)
			{
				CQE graphCopy = new CQE(S);
				UBE copyEdges = DVE.S(graphCopy);
				for (YBE copyCursor = copyEdges.DS(); copyCursor.O; copyCursor.G())
				{
					// RP maps an edge of the copy to the matching edge of S. UE is applied to that
					// original edge, and the same call over the same list turns it back later.
					ABE edge = (ABE)graphCopy.RP(copyCursor.PE);
					S.UE(edge);
					hiddenEdges.M((object)edge);
				}
			}
			XBE nodeMap = S.BC();
			IEE edgeMap = S.XS();
			GVE layoutData = new SVE(edgeMap, nodeMap);
			WVE layers = XU(layoutData);
			OVE preparation = this.VY();
			MVE groupInfo = this.S(S);
			OBE constraintData = this.S(S, OU(S));
			OBE extraData = S.RE(JDE.S);
			DJC extraWrapper = null;
			XBE extraMap = null;
			if (extraData != null)
			{
				extraMap = S.BC();
				extraWrapper = new DJC((OBE)extraMap, (zaldaNia.jalsaTro.Algorithms.Graph)S, JDE.S);
			}
			// One context object is handed to most later stages; the stage objects and
			// groupingSupport are added to it further down, before the try block.
			WKE context = new WKE(S, layers, layoutData, preparation, edgeMap, nodeMap, YU(S), UU(S), constraintData, groupInfo, extraMap, extraWrapper);
			RNE secondaryLayering = this.RY();
			GU(S, context);
			IEE firstAuxMap = S.XS();
			// Two extra edge maps live under ZLS.S and ZLS.P only for this run and are removed in
			// the finally block.
			S.LC(ZLS.S, firstAuxMap);
			IEE secondAuxMap = S.XS();
			S.LC(ZLS.P, secondAuxMap);
			VKE groupingSupport = this.SY(S, layoutData, constraintData);
			LFS firstStage = this.BY();
			YKS secondStage = this.EY(layoutData, context);
			DTS thirdStage = KY();
			XTS fourthStage = FY();
			JKS nodeLabelStage = this.CY();
			MLS layoutStages = this.TY(secondStage, groupingSupport);
			MTE extraLayering = WU();
			RNE tempLayering = IQ;
			MTE layering = AU;
			NAE sequencing = RD;
			XTE portAssignment = this.QU;
			MRE nodePlacer = IU;
			// Only a DRE placer is wired to secondStage and firstStage; any other MRE placer gets
			// nothing extra.
			DRE genericPlacer = nodePlacer as DRE;
			if (genericPlacer != null)
			{
				genericPlacer.R(secondStage);
				genericPlacer.K(firstStage);
			}
			ATE routing = ZU;
			int oldCoolDownRounds = 0;
			int oldInnerRoundsMultiplier = 0;
			long oldOptimizationDuration = 0L;
			DAE annealingRouting = routing as DAE;
			// The current annealing settings are saved so that the finally block can restore them
			// even if the layout throws; the overrides read below apply to this run only.
			if (annealingRouting != null)
			{
				oldCoolDownRounds = annealingRouting.ME();
				oldInnerRoundsMultiplier = annealingRouting.JE();
				oldOptimizationDuration = annealingRouting.FE();
				// These is-checks need the exact boxed type, so a long stored under a rounds key,
				// or an int stored under the duration key, is ignored.
				if (MU("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds") is int)
				{
					annealingRouting.DE(MAC.P((IConvertible)MU("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds")));
				}
				if (MU("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier") is int)
				{
					annealingRouting.HE(MAC.P((IConvertible)MU("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier")));
				}
				if (MU("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing") is long)
				{
					annealingRouting.VE(MAC.S((IConvertible)MU("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing")));
				}
			}
			// graphState records S here with T, and R is applied to it after sequencing, but only
			// when the run does not stop early.
			GQE graphState = new GQE();
			graphState.T(S);
			WTS labelSupport = NY(graphState);
			WTS.S(labelSupport, (zaldaNia.jalsaTro.Algorithms.Graph)S);
			DFS checker = this.PY();
			thirdStage.S(checker);
			context.S(layoutStages);
			context.S(fourthStage);
			context.S(firstStage);
			context.S(secondStage);
			context.S(thirdStage);
			context.S(groupingSupport);
			// true.Equals accepts only a boxed true, so a missing option, or a string holding the
			// word true, counts as false.
			bool considerLabelsForSelfloops = true.Equals(MU("HierarchicLayouter.considerNodeLabelsForSelfloops"));
			bool considerLabelsForDrawing = true.Equals(MU("HierarchicLayouter.considerNodeLabelsForDrawing"));
			bool considerLabelsForRouting = true.Equals(MU("HierarchicLayouter.considerNodeLabelsForRouting"));
			bool automaticEdgeGrouping = true.Equals(MU("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled"));
			bool backloopRouting = true.Equals(MU("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled"));
			bool backloopRoutingForSelfloops = true.Equals(MU("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled"));
			// Unlike the other switches, this one defaults to true and turns false only when a
			// non-null value other than true is stored.
			bool allowEdgeLabelsOnPorts = true;
			if (MU("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts") != null)
			{
				allowEdgeLabelsOnPorts = true.Equals(MU("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts"));
			}
			bool keepLayering = true.Equals(MU("HierarchicLayouter.keepLayeringForGroupsWithSwimlanes"));
			bool stopAfterLayering = true.Equals(MU("HierarchicLayouter.stopAfterLayering"));
			bool stopAfterSequencing = true.Equals(MU("HierarchicLayouter.stopAfterSequencing"));
			Object orientationData = MU("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
			// Used when the option is missing or not IConvertible: orientation 0 and mirror mask
			// 4.
			sbyte layoutOrientation = 0;
			if (orientationData is IConvertible)
			{
				layoutOrientation = MAC.I((IConvertible)orientationData);
			}
			Object mirrorData = MU("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
			int mirrorMask = 4;
			if (mirrorData is IConvertible)
			{
				mirrorMask = MAC.P((IConvertible)mirrorData);
			}
			IEE incrementalNodes = S.XS();
			S.LC(QC, incrementalNodes);
			S.LC(M, TDC.L(groupingSupport));
			SRS constraintSupport = this.LY(S);
			S.LC(Q, TDC.L(constraintSupport));
			try
			{
				// Keeps the sizes of nodes that are shrunk to 1 by 1 for the first layering run;
				// they are put back right after that run.
				IEE originalSizes = TJC.L();
				// Sizes are shrunk only when both this.S() and R() hold, which is the same case in
				// which the R() branch restores them.
				if (this.S() && R())
				{
					OIC nodeFilter = new OIC(S);
					for (REE nodeCursor = S.IS(); nodeCursor.O; nodeCursor.G())
					{
						KSE node = nodeCursor.RE;
						if (nodeFilter.D(node))
						{
							originalSizes.H(node, S.NN(node));
							S.TN(node, 1d, 1d);
						}
					}
					nodeFilter.W();
				}
				groupingSupport.G();
				firstStage.S(S);
				VCE groupData = VCE.CE(S);
				// The first layering run gets a fifth of the budget: a D of 10000 gives 2000.
				long tempLayeringLimit = D == long.MaxValue ? long.MaxValue : MAC.L(D * 0.2);
				this.S(tempLayering, tempLayeringLimit);
				if (R())
				{
					// Groups are replaced only when group data exists and groupingSupport.BC is
					// set; the previous providers are saved so they can be put back after the run.
					bool replaceGroups = groupData != null && groupingSupport.BC;
					KDC backup = new KDC(S);
					OBE previousGroupData = S.RE(VCE.P);
					OBE previousGroupIds = S.RE(GIC.P);
					if (replaceGroups)
					{
						// groupingSupport.W and G bracket each structural change to S in this
						// method; the same pair surrounds the size restore and the group restore
						// below.
						groupingSupport.W();
						IEE groupIdMap = TJC.L();
						IEE groupMap = TJC.L();
						DVE.S(S, groupData, backup, groupIdMap, groupMap);
						// The new maps are registered wrapped together with the providers that
						// were there before.
						S.LC(VCE.P, new DJC((OBE)groupMap, previousGroupData));
						S.LC(GIC.P, new IKE(groupIdMap, previousGroupIds));
						groupingSupport.G();
					}
					TVE layeringRun = new TVE(this, tempLayering, secondaryLayering, groupInfo, incrementalNodes, false);
					layeringRun.AZ(S, layers, layoutData);
					if (this.S())
					{
						groupingSupport.W();
						for (REE restoreCursor = S.IS(); restoreCursor.O; restoreCursor.G())
						{
							KSE node = restoreCursor.RE;
							if (originalSizes.Q(node) != null)
							{
								S.TN(node, (LY)originalSizes.Q(node));
							}
						}
						groupingSupport.G();
					}
					else if (this.P())
					{
						this.P(S, layers);
						ZVE postLayering = new ZVE();
						postLayering.S(S, layers, layoutData);
					}
					if (replaceGroups)
					{
						groupingSupport.W();
						// Undoes the group replacement through the backup taken before it, then
						// registers the saved providers again.
						backup.Q();
						S.LC(VCE.P, previousGroupData);
						S.LC(GIC.P, previousGroupIds);
						groupingSupport.G();
					}
				}
				else
				{
					// Without R(), this nine-argument S receives all the pieces and runs the first
					// layering itself.
					this.S(S, (OBE)groupInfo, tempLayering, layers, layoutData, secondaryLayering, incrementalNodes, groupingSupport, (YVE)context);
				}
				// The edges reversed for cycle breaking are reversed back before the layers are
				// finalised, so every original edge has its own direction in the later steps.
				if (weightData != null)
				{
					for (YBE hiddenCursor = hiddenEdges.DS(); hiddenCursor.O; hiddenCursor.G())
					{
						S.UE(hiddenCursor.PE);
					}
				}
				this.P(S, layers);
				groupingSupport.BE(layers);
				checker.P(S, layers, layoutData);
				bool keepGroups = VCE.NE(S) || S.RE(CAE.S) != null;
				if (!keepGroups && !keepLayering)
				{
					groupingSupport.PE(layers);
					groupingSupport.BE(layers);
				}
				if (groupData != null)
				{
					// Assigns a group to each layer through the order graph built in the static
					// S(FZE, WVE) below.
					DVE.S(S, layers);
				}
				groupingSupport.KS(layers, context);
				groupingSupport.VS(S, layoutData);
				if (backloopRouting)
				{
					// Backloop routing uses the orientation and the mirror mask; the selfloop
					// variant runs only when backloop routing is also on.
					ILS.S(S, layers, layoutData, (YVE)context, layoutOrientation, mirrorMask);
					if (backloopRoutingForSelfloops)
					{
						firstStage.S(layoutData, context);
					}
				}
				if (automaticEdgeGrouping)
				{
					ALS.S(S, layers, layoutData, (YVE)context);
				}
				preparation.S(S, layoutData);
				thirdStage.S(S, layers, layoutData, (YVE)context, extraMap, extraWrapper, groupInfo);
				groupingSupport.LS(layers);
				P(routing, S, layers, layoutData, (YVE)context);
				groupingSupport.BE(layers);
				layoutStages.ZE(S, layers, layoutData, context);
				groupingSupport.CS(layers);
				groupingSupport.NS(layers);
				groupingSupport.BE(layers);
				secondStage.S(S);
				fourthStage.S(S, layers, layoutData, (YVE)context);
				groupingSupport.EE(layers);
				groupingSupport.SE(layers);
				groupingSupport.JE(layers, context);
				groupingSupport.DE(layers, context);
				groupingSupport.AS(layers, firstStage);
				int pendingCount;
				// With stopAfterLayering, the main layering and its checks are skipped and
				// pendingCount stays 0, so the second secondStage.S call further down never runs.
				if (stopAfterLayering)
				{
					pendingCount = 0;
				}
				else
				{
					long layeringStart = MAC.T();
					long remainingTime = D - (layeringStart - startTime);
					// Gets 40 percent of the time left, but never less than 30 percent of D: with
					// D at 10000 and 3000 already used, max(2800, 3000) gives 3000.
					long layeringLimit = D == long.MaxValue ? long.MaxValue : MAC.L(Math.Max(Math.Floor(remainingTime * 0.4), Math.Floor(D * 0.3)));
					this.S(layering, layeringLimit);
					PVE groupLayering = null;
					if (groupInfo != null)
					{
						// The group layering is prepared before layering.DS and applied after it
						// with the incremental nodes.
						groupLayering = this.S(S, layers, layoutData, (OBE)groupInfo, groupingSupport);
					}
					layering.DS(S, layers, layoutData, context);
					groupingSupport.RE(layers);
					checker.S(S, layers, layoutData);
					if (constraintSupport != null)
					{
						constraintSupport.U(S, layers, layoutData);
					}
					if (groupLayering != null)
					{
						groupingSupport.KE(incrementalNodes);
						groupingSupport.ZE();
						this.S(groupLayering, (GBE)incrementalNodes, S, layers, layoutData);
						groupingSupport.BE(layers);
						groupingSupport.SE(layers);
						groupingSupport.RE(layers);
					}
					// Gets whatever remains of layeringLimit after the main layering, never less
					// than 0: a limit of 3000 with 3500 spent gives 0.
					long extraLayeringLimit = layeringLimit == long.MaxValue ? long.MaxValue : Math.Max(0L, layeringLimit - MAC.T() + layeringStart);
					this.S(extraLayering, extraLayeringLimit);
					extraLayering.DS(S, layers, layoutData, context);
					groupingSupport.JS(layers);
					// A positive count makes secondStage.S run a second time, after secondStage.P.
					pendingCount = secondStage.S(S, layers, layoutData, (YVE)context);
					this.S(routing, S, layers, layoutData, (YVE)context);
				}
				groupingSupport.RE(layers);
				DBE labelState = labelSupport.S(S, layers, layoutData, (YVE)context);
				groupingSupport.US(layers, context);
				groupingSupport.QS(layers);
				// The checker and the constraint support run again after each step that changes
				// the layers, so later stages see a consistent state.
				checker.S(S, layers, layoutData);
				if (constraintSupport != null)
				{
					constraintSupport.U(S, layers, layoutData);
				}
				secondStage.P(S, layers, layoutData, (YVE)context);
				if (pendingCount > 0)
				{
					secondStage.S(S, layers, layoutData, (YVE)context);
				}
				groupingSupport.ZS(layers);
				checker.S(S, layers, layoutData);
				if (constraintSupport != null)
				{
					constraintSupport.U(S, layers, layoutData);
				}
				groupingSupport.DS(layers);
				firstStage.S(S, layoutData);
				nodePlacer.T(S, layers, layoutData, context);
				if (allowEdgeLabelsOnPorts)
				{
					labelSupport.S(S, layoutData);
				}
				nodeLabelStage.S(S, layoutData, (sbyte)1, considerLabelsForSelfloops);
				firstStage.S(S, layers, layoutData);
				sequencing.LE(S, layoutData, layers);
				layoutStages.ME(S, layers, layoutData, context);
				nodeLabelStage.S(S, layoutData, (sbyte)2, considerLabelsForDrawing);
				// Stopping early skips port assignment, sequencing through TE and the timed
				// layoutStages.VE; the other layoutStages calls still run.
				bool stopEarly = stopAfterLayering || stopAfterSequencing;
				if (!stopEarly)
				{
					portAssignment.D(S, layers, layoutData);
					long sequencingTime = D - (MAC.T() - startTime);
					// Sequencing gets 70 percent of the time left, at least 30 percent of D: with
					// D at 10000 and 6000 used, max(2800, 3000) is 3000.
					long sequencingLimit = D == long.MaxValue ? long.MaxValue : MAC.L(Math.Max(Math.Floor(sequencingTime * 0.7), Math.Floor(D * 0.3)));
					this.S(sequencing, sequencingLimit);
					// portAssignment.H runs in finally, so it follows the earlier D call even when
					// TE throws.
					try
					{
						sequencing.TE(S, layoutData, layers, portAssignment);
					}
					finally
					{
						portAssignment.H(S, layers, layoutData);
					}
					graphState.R(S);
				}
				layoutStages.JE(S, layers, layoutData, context);
				if (!stopEarly)
				{
					nodeLabelStage.S(S, layoutData, (sbyte)3, considerLabelsForRouting);
					long drawingTime = D - (MAC.T() - startTime);
					// Drawing gets all of the time left, at least 20 percent of D; once the budget
					// is spent, the time left is negative and D times 0.2 is used.
					long drawingLimit = D == long.MaxValue ? long.MaxValue : MAC.L(Math.Max((double)drawingTime, Math.Floor(D * 0.2)));
					this.S(layoutStages, drawingLimit);
					layoutStages.VE(S, layers, layoutData);
				}
				layoutStages.DE(S, layers, layoutData, context);
				secondStage.P(S);
				layoutStages.HE(S, layers, layoutData, context);
				labelSupport.S(S, layers, layoutData, (YVE)context, labelState);
				if (allowEdgeLabelsOnPorts)
				{
					labelSupport.L(S);
				}
				groupingSupport.FS();
				fourthStage.S(S, layoutData);
				groupingSupport.IS(S);
				layoutStages.QE(S, layers, layoutData, context);
				// Filled by the first thirdStage.S call here and handed to its second call, after
				// the label step and ZY.
				IAC results = new IAC();
				thirdStage.S(S, layers, layoutData, results);
				labelSupport.P(S, layers, layoutData);
				ZY(S);
				thirdStage.S(S, layoutData, results);
				preparation.L(S, layoutData);
				groupingSupport.W();
				groupingSupport.NE(layers);
				firstStage.P(S);
				firstStage.P(S, layers, layoutData);
				groupingSupport.MS();
				groupingSupport.UE(layers);
				labelSupport.S(S, layers, layoutData);
				this.AY(S, layers);
				this.IY(S, layers, layoutData);
			}
			finally
			{
				// Runs whether the layout finishes or throws: the annealing settings get their
				// saved values back, the helpers are released, and every map and key registered by
				// TK is disposed or removed.
				if (annealingRouting != null)
				{
					annealingRouting.DE(oldCoolDownRounds);
					annealingRouting.HE(oldInnerRoundsMultiplier);
					annealingRouting.VE(oldOptimizationDuration);
				}
				if (constraintSupport != null)
				{
					constraintSupport.O();
				}
				if (groupingSupport != null)
				{
					groupingSupport.QE();
				}
				if (thirdStage != null)
				{
					thirdStage.S(S);
				}
				WTS.P((zaldaNia.jalsaTro.Algorithms.Graph)S);
				// extraMap exists only when extra data was found, so it is released only together
				// with extraWrapper.
				if (extraWrapper != null)
				{
					extraWrapper.TE();
					S.SC(extraMap);
				}
				S.SC(nodeMap);
				S.EC(edgeMap);
				S.EC(incrementalNodes);
				S.TC(QC);
				S.TC(Q);
				S.TC(M);
				S.TC(ZLS.S);
				S.EC(firstAuxMap);
				S.TC(ZLS.P);
				S.EC(secondAuxMap);
			}
		}
		/// <summary>
		/// Gives each layer a group by building a small order graph and walking it. Layer nodes are
		/// chained in layer order, and group nodes are chained by index with one extra node at the
		/// end. Each node in layer i adds edges from the group node at its range start to layer i,
		/// and from layer i to the group node after its range end.
		/// </summary>
		private static void S(FZE S, WVE P)
		{
			VCE groupData = VCE.CE(S);
			if (groupData == null)
			{
				// Without group data, the layers keep whatever group they had.
				return;
			}
			zaldaNia.jalsaTro.Algorithms.Graph orderGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			IEE nodeData = TJC.L();
			KSE[] layerNodes = new KSE[P.V()];
			for (int i = 0; i < layerNodes.Length; i++)
			{
				layerNodes[i] = orderGraph.IE();
				nodeData.H(layerNodes[i], new MKE(P.R(i)));
				if (i > 0)
				{
					orderGraph.ZE(layerNodes[i - 1], layerNodes[i]);
				}
			}
			ACE[] groups = new ACE[groupData.U.Count];
			HG groupCursor = groupData.U.HE();
			while (groupCursor.I)
			{
				ACE group = (ACE)groupCursor.Z();
				// Each group is stored at its M index, so each M must be a distinct value below
				// U.Count.
				groups[group.M] = group;
			}
			// The extra last node carries no group, so it closes the range of the last group.
			KSE[] groupNodes = new KSE[groups.Length + 1];
			for (int i = 0; i < groupNodes.Length; i++)
			{
				groupNodes[i] = orderGraph.IE();
				ACE group = i < groups.Length ? groups[i] : null;
				nodeData.H(groupNodes[i], new QKE(group));
				if (i > 0)
				{
					orderGraph.ZE(groupNodes[i - 1], groupNodes[i]);
				}
			}
			for (int i = 0; i < P.V(); i++)
			{
				XVE layer = P.R(i);
				for (REE nodeCursor = layer.Q.OS(); nodeCursor.O; nodeCursor.G())
				{
					KSE node = nodeCursor.RE;
					// For a node whose range covers groups 1 to 2, layer i must come after group
					// node 1 and before group node 3.
					XRS range = XRS.S(node, S);
					orderGraph.ZE(groupNodes[range.S()], layerNodes[i]);
					orderGraph.ZE(layerNodes[i], groupNodes[range.P() + 1]);
				}
			}
			VSE order = ISE.S(orderGraph);
			ACE currentGroup = null;
			// In an order that follows these edges, each layer gets the last group node seen
			// before it, and layers before the first group node get null. In the example above,
			// the layer gets group 1 or group 2.
			for (REE orderCursor = order.OS(); orderCursor.O; orderCursor.G())
			{
				ZKE entry = (ZKE)nodeData.Q(orderCursor.RE);
				if (entry.L())
				{
					currentGroup = entry.S();
				}
				else
				{
					entry.P(currentGroup);
				}
			}
		}
	}
}
