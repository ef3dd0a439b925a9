using System.Collections;
namespace  A
{
	
	/// <summary> Hierarchic layout algorithm that configures a core layouter and runs it
	/// either from scratch or incrementally.</summary>
	public class OPE:NO
	{
		/// <summary>
		/// Holds the grouping provider removed in ED while automatic edge grouping runs, so SD can
		/// put it back on the graph afterwards.
		/// </summary>
		private OBE savedFirstProvider;
		private OBE savedSecondProvider;
		private bool compactionEnabled;
		private DVE coreLayouter;
		private RNE incrementalLayerer;
		private MTE incrementalSequencer;
		private RNE fromScratchLayerer;
		private MTE fromScratchSequencer;
		private sbyte layoutMode;
		private JRE edgeLayoutDescriptor;
		private RAE nodeLayoutDescriptor;
		private bool integratedEdgeLabeling;
		private bool considerNodeLabels;
		private EZE labelLayouter;
		private bool automaticEdgeGrouping;
		private bool backloopRouting;
		private bool backloopRoutingForSelfloops;
		private bool resetComponentLayouter;
		/// <summary>
		/// Stored as a raw sbyte and cast to and from LPE by KM; the value 66 is simply the default
		/// alignment member.
		/// </summary>
		private sbyte groupAlignment = 66;
		private bool recursiveGroupLayering = true;
		/// <summary>
		/// Policy 0 wraps the from-scratch layerer in WTE and also turns on the aspect ratio flag;
		/// policy 1 wraps it in TAE.
		/// </summary>
		private sbyte layererPolicy = 1;
		private long maximumDuration = long.MaxValue;
		private double minimumLayerDistance = 20d;
		
		public OPE()
		{
			// The base class flags are cleared and the mode is set to 1 before the core layouter
			// is created, so that WM builds the core on first use here.
			SF = false;
			XK = false;
			PK = false;
			EF = false;
			layoutMode = 1;
			// The label layouter, from-scratch sequencer and from-scratch layerer start out as the
			// instances the freshly built core already owns.
			DVE core = WM;
			labelLayouter = core.QK;
			fromScratchSequencer = core.AU;
			fromScratchLayerer = core.IQ;
			IK(new AAE());
			AK(new PVS());
			AJE orientation = new AJE();
			orientation.YF = false;
			YK = orientation;
		}
		
		/// <summary> Data provider key that marks edges to be drawn straight.</summary>
		public static readonly object EC = "y.layout.IncrementalHierarchicLayouter.STRAIGHT_EDGES_DPKEY";
		
		public static readonly object SC = DVE.SC;
		
		public static readonly object NC = DVE.NC;
		
		public static readonly object PC = DVE.PC;
		
		/// <summary> Data provider key for the swimlane descriptors of the nodes.</summary>
		public static readonly object LC = "y.layout.hierarchic.incremental.HierarchicLayouter.SWIMLANE_DESCRIPTOR_DPKEY";
		
		/// <summary> Data provider key for the memento of sequence constraints.</summary>
		public static readonly object TC = "y.layout.hierarchic.incremental.SequenceConstraintFactory.SEQUENCE_CONSTRAINTS_MEMENTO_DPKEY";
		
		/// <summary> Gets or sets the alignment of groups used by recursive group layering.</summary>
		public virtual LPE KM
		{
			get
			{
				return (LPE) groupAlignment;
			}
			
			set
			{
				groupAlignment = (sbyte) value;
			}
		}
		
		/// <summary> Gets or sets whether group compaction is enabled.</summary>
		public virtual bool FM
		{
			get
			{
				return compactionEnabled;
			}
			
			set
			{
				compactionEnabled = value;
			}
		}
		
		/// <summary> Gets or sets the policy that decides how the layering strategy is wrapped.
		/// Only the values 0 and 1 are accepted; changing it reapplies the current strategy.</summary>
		public virtual NPE VM
		{
			get
			{
				return (NPE) layererPolicy;
			}
			
			set
			{
				sbyte policy = (sbyte) value;
				if (policy != 0 && policy != 1)
					throw new System.ArgumentException("Invalid policy: " + policy);
				layererPolicy = policy;
				// Reassigning the strategy to itself rebuilds the wrapper, so a new policy takes
				// effect on the current layerer straight away.
				XM = XM;
			}
		}
		
		/// <summary> Gets or sets the maximum duration of the layout in milliseconds.</summary>
		public virtual long GA
		{
			get
			{
				return maximumDuration;
			}
			
			set
			{
				maximumDuration = value;
			}
		}
		
		/// <summary> Gets or sets whether groups are layered recursively.</summary>
		public virtual bool AM
		{
			get
			{
				return recursiveGroupLayering;
			}
			
			set
			{
				recursiveGroupLayering = value;
			}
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
		
		/// <summary> Gets or sets whether backloop routing is enabled.</summary>
		public virtual bool IM
		{
			get
			{
				return backloopRouting;
			}
			
			set
			{
				backloopRouting = value;
			}
		}
		
		/// <summary> Gets or sets whether backloop routing is also used for self-loops.</summary>
		public virtual bool ZM
		{
			get
			{
				return backloopRoutingForSelfloops;
			}
			
			set
			{
				backloopRoutingForSelfloops = value;
			}
		}
		
		/// <summary> Gets or sets whether edges are grouped automatically.</summary>
		public virtual bool QM
		{
			get
			{
				return automaticEdgeGrouping;
			}
			
			set
			{
				automaticEdgeGrouping = value;
			}
		}
		
		public virtual bool MM
		{
			get
			{
				return ZD.O;
			}
			
			set
			{
				ZD.O = value;
			}
		}
		
		/// <summary> Gets or sets whether edge labels are placed as part of the layout.</summary>
		public virtual bool DM
		{
			get
			{
				// If integrated labeling was requested but the label stage is not an HDE, reading
				// this fails rather than silently reporting false.
				EZE translator = QK;
				if (translator is HDE)
				{
					if (((HDE) translator).ZW)
						return ((HDE) translator).KW;
					return false;
				}
				if (integratedEdgeLabeling)
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				return false;
			}
			
			set
			{
				integratedEdgeLabeling = value;
				// The translator is installed whenever either edge or node labels are wanted,
				// because one HDE carries both settings; BF is true only in that case.
				if (integratedEdgeLabeling || considerNodeLabels)
				{
					QK = labelLayouter;
					EZE translator = QK;
					if (!(translator is HDE))
						throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
					((HDE) translator).ZW = integratedEdgeLabeling;
					((HDE) translator).KW = integratedEdgeLabeling;
					((HDE) translator).IW = considerNodeLabels;
					BF = true;
				}
				else
					BF = false;
			}
		}
		
		/// <summary> Gets or sets whether node labels are considered by the layout.</summary>
		public virtual bool NK
		{
			get
			{
				EZE translator = QK;
				if (translator is HDE)
					return ((HDE) translator).IW;
				if (considerNodeLabels)
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				return false;
			}
			
			set
			{
				considerNodeLabels = value;
				// Re-running the DM setter pushes the new node-label flag to the translator
				// without changing the edge-label setting.
				DM = integratedEdgeLabeling;
			}
		}
		
		/// <summary> Gets or sets the default minimum distance between layers used for edge routing.</summary>
		public virtual double JM
		{
			get
			{
				return minimumLayerDistance;
			}
			
			set
			{
				minimumLayerDistance = value;
			}
		}
		
		public virtual double HM
		{
			get
			{
				return OM.G;
			}
			
			set
			{
				OM.G = value;
			}
		}
		
		public virtual double UM
		{
			get
			{
				return OM.W;
			}
			
			set
			{
				OM.W = value;
			}
		}
		
		public virtual double YM
		{
			get
			{
				return OM.BE;
			}
			
			set
			{
				OM.BE = value;
			}
		}
		
		/// <summary> Returns the drawing stage of the core layouter.</summary>
		protected virtual PRE OM
		{
			get
			{
				XTE stage = WM.QU;
				if (stage is PRE)
					return (PRE) stage;
				// The distance properties HM, UM and YM all depend on this, so they throw when the
				// core's drawing stage is not a PRE.
				throw new System.InvalidOperationException();
			}
		}
		
		/// <summary> Creates the core layouter.</summary>
		protected virtual DVE GM()
		{
			return new DVE();
		}
		
		/// <summary> Returns the core layouter, creating it on first use.</summary>
		public virtual DVE WM
		{
			get
			{
				if (coreLayouter == null)
					coreLayouter = GM();
				return coreLayouter;
			}
		}
		
		/// <summary> Gets or sets the layering strategy used when laying out from scratch.</summary>
		public virtual CPE XM
		{
			get
			{
				// Peels off the TAE or WTE policy wrapper and then any KAE wrapper, so that the
				// underlying strategy can be recognised; an unknown layerer maps to CPE.V.
				object layerer = LD;
				if (layerer is TAE)
					layerer = ((TAE) layerer).BU;
				if (layerer is WTE)
					layerer = ((WTE) layerer).BU;
				if (layerer is KAE)
					layerer = ((KAE) layerer).JY;
				if (layerer is CTE)
				{
					switch (((CTE) layerer).HH)
					{
						case RPE.S:
							return CPE.S;
						case RPE.P:
							return CPE.T;
						case RPE.L:
							return CPE.L;
						default:
							return CPE.V;
					}
				}
				if (layerer is VTE)
					return CPE.P;
				if (layerer is TNE)
					return CPE.K;
				if (layerer is KPE)
					return CPE.F;
				if (layerer is KNE)
					return CPE.R;
				return CPE.V;
			}
			
			set
			{
				RNE layerer = null;
				CTE layering = null;
				switch (value)
				{
					case CPE.F:
						// These two strategies are assigned without a policy wrapper and switch
						// recursive group layering off, so they return early.
						LD = new KPE();
						AM = false;
						return;
					case CPE.R:
						layerer = new KNE();
						// This writes to the core layouter field directly, which is still null if
						// WM has never been read; the constructor does read WM.
						coreLayouter.DU("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges", false);
						break;
					case CPE.S:
						layering = new CTE();
						layering.HH = RPE.S;
						layerer = layering;
						break;
					case CPE.T:
						layering = new CTE();
						layering.HH = RPE.P;
						layerer = layering;
						break;
					case CPE.P:
						layerer = new VTE();
						break;
					case CPE.K:
						LD = new TNE();
						AM = false;
						return;
					case CPE.L:
						layering = new CTE();
						layering.HH = RPE.L;
						layerer = layering;
						break;
					default:
						throw new System.ArgumentException("Unknown strategy: " + (sbyte) value);
				}
				// Every other strategy ends up wrapped according to layererPolicy, so the getter
				// has to unwrap it again.
				if (layererPolicy == 0)
					LD = new WTE(layerer);
				else
					LD = new TAE(layerer);
			}
		}
		
		public override bool LK(FZE graph)
		{
			return WM.LK(graph);
		}
		
		// assigns each swimlane its index, sorting the lanes first if any lane is not fixed
		private void ConfigureSwimlanes(FZE graph)
		{
			// Without a swimlane provider, lane indices are left exactly as they are.
			OBE swimlanes = graph.RE(LC);
			if (swimlanes == null)
				return;
			IEE laneInfoMap = graph.XS();
			IVC laneInfos = new VAC();
			MBE lanes = new MBE();
			bool needsSorting = false;
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				KIE lane = (KIE) swimlanes.Q(node);
				if (lane == null)
					continue;
				if (laneInfos.Q(lane))
				{
					XHE.GHE info = (XHE.GHE) laneInfos.M(lane);
					laneInfoMap.H(node, info);
				}
				else
				{
					lanes.M(lane);
					// The second argument marks whether the lane may be reordered; fixed lanes are
					// flagged by H.
					XHE.GHE info = new XHE.GHE(0, !lane.H);
					laneInfoMap.H(node, info);
					laneInfos.D(lane, info);
				}
				// Sorting and renumbering happen only when at least one lane is not fixed; if
				// every lane is fixed, the indices stay as given.
				needsSorting = needsSorting || !lane.H;
			}
			if (needsSorting)
			{
				lanes.XE(new SwimlaneComparer());
				int index = 0;
				for (JU cursor = lanes.JE(); cursor.O; cursor.G())
				{
					XHE.GHE info = (XHE.GHE) laneInfos.M(cursor.SE);
					// Indices follow the comparer order, so the unfixed lanes come first, numbered
					// 0 to n-1, and the fixed lanes follow them.
					info.L = index++;
				}
				XHE.L((zaldaNia.jalsaTro.Algorithms.Graph) graph, (OBE) laneInfoMap, 5, EDE.L);
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					KIE lane = (KIE) swimlanes.Q(node);
					if (lane != null)
					{
						XHE.GHE info = (XHE.GHE) laneInfoMap.Q(node);
						// The computed index is written back onto the lane descriptor, which
						// changes the caller's objects.
						lane.U = info.L;
					}
				}
			}
			// The temporary node map is released on every path that gets past the early return.
			graph.EC(laneInfoMap);
		}
		
		public override void TK(FZE graph)
		{
			if (graph == null)
				return;
			ConfigureSwimlanes(graph);
			DVE core = WM;
			ED(graph, core);
			OBE edgeDescriptors = graph.RE(DVE.TE);
			OBE provider;
			if (edgeDescriptors != null)
			{
				// The user's descriptor provider is taken off and replaced by a wrapper that
				// returns the default descriptor for any element the provider has no entry for;
				// the finally block puts the original back.
				graph.TC(DVE.TE);
				provider = new FallbackDataProvider(edgeDescriptors, ZD);
			}
			else
				provider = TDC.L(ZD);
			graph.LC(DVE.TE, provider);
			OBE nodeDescriptors = graph.RE(DVE.ZC);
			if (nodeDescriptors != null)
			{
				graph.TC(DVE.ZC);
				provider = new FallbackDataProvider(nodeDescriptors, MD);
			}
			else
				provider = TDC.L(MD);
			graph.LC(DVE.ZC, provider);
			OBE incrementalHints = null;
			// Incremental hints are hidden from the core unless the mode is 0, and they are
			// restored afterwards.
			if (VD != 0)
			{
				incrementalHints = graph.RE(SC);
				graph.TC(SC);
			}
			try
			{
				core.TK(graph);
			}
			finally
			{
				graph.TC(DVE.TE);
				if (edgeDescriptors != null)
					graph.LC(DVE.TE, edgeDescriptors);
				graph.TC(DVE.ZC);
				if (nodeDescriptors != null)
					graph.LC(DVE.ZC, nodeDescriptors);
				if (VD != 0 && incrementalHints != null)
					graph.LC(SC, incrementalHints);
				// Runs even when the core layout throws, so the grouping providers and the
				// component layouter are always restored.
				SD(graph, core);
			}
		}
		
		/// <summary> Returns the mirror mask of the orientation stage, or 4 if there is none.</summary>
		protected virtual int BD
		{
			get
			{
				EZE stage = YK;
				if (stage is AJE)
				{
					AJE orientation = (AJE) stage;
					return (int) orientation.BD;
				}
				// 4 is the mask returned when no AJE orientation stage is installed.
				return 4;
			}
		}
		
		/// <summary> Transfers the settings of this layouter to the core layouter before a layout run.</summary>
		protected virtual void ED(FZE graph, DVE core)
		{
			if (core.ZU == null)
			{
				// Marks the component layouter as one installed for this run only, so SD can clear
				// it again.
				resetComponentLayouter = true;
				if (graph.RE(THE.S) != null || graph.RE(EHE.V) != null || graph.RE(EHE.I) != null)
				{
					DAE componentLayouter = new DAE();
					componentLayouter.TE = WK;
					componentLayouter.LE = (QME) BD;
					// A component layouter is installed only when the graph carries one of these
					// providers and the core has none of its own.
					core.ZU = componentLayouter;
				}
			}
			core.YK = YK;
			if (automaticEdgeGrouping)
			{
				// With automatic grouping on, the user's grouping providers are removed for the
				// duration of the run.
				savedFirstProvider = graph.RE(VHE.L);
				graph.TC(VHE.L);
				savedSecondProvider = graph.RE(VHE.T);
				graph.TC(VHE.T);
			}
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation", (sbyte) WK);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask", BD);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled", QM);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled", IM);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled", ZM);
			core.GA = GA;
			core.DU("DefaultEdgeRouter.defaultMinLayerDistance", minimumLayerDistance);
			core.DU("DefaultEdgeRouter.minimumEdgeDistance", ZD.D);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.enabled", AM);
			// These two keys are filled in only when not already set, so an explicit value, such
			// as the one the KNE strategy sets, wins over the default.
			if (!(core.MU("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled") is bool))
				core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled", AM);
			if (!(core.MU("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges") is bool))
				core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges", true);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.alignment", (sbyte) KM);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.compactionEnabled", FM);
			core.DU("y.layout.hierarchic.incremental.HierarchicLayouter.useAspectRatioLayerer", layererPolicy == 0);
			bool constrained = VCE.NE(graph) || graph.RE(CAE.S) != null;
			if (VD == 0)
			{
				core.IQ = KD;
				core.AU = FD;
			}
			else
			{
				// Under constraints the layerer is wrapped in NRE, but only once, so repeated runs
				// do not nest wrappers.
				if (constrained && !(LD is NRE))
					core.IQ = new NRE(LD);
				else
					core.IQ = LD;
				core.AU = TD;
			}
		}
		
		/// <summary> Restores the state changed by <see cref="ED"/> after a layout run.</summary>
		protected virtual void SD(FZE graph, DVE core)
		{
			// The flag is never reset, so once it is set, every later run clears ZU, including a
			// component layouter the caller assigned afterwards.
			if (resetComponentLayouter)
				core.ZU = null;
			if (savedFirstProvider != null)
			{
				graph.LC(VHE.L, savedFirstProvider);
				savedFirstProvider = null;
			}
			if (savedSecondProvider != null)
			{
				graph.LC(VHE.T, savedSecondProvider);
				savedSecondProvider = null;
			}
		}
		
		public virtual JVE CD()
		{
			return WM.CD();
		}
		
		public virtual SKE ND(FZE graph)
		{
			return WM.ND(graph);
		}
		
		public virtual SAE PD(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return WM.PD(graph);
		}
		
		/// <summary> Gets or sets the layerer used when laying out from scratch.</summary>
		public virtual RNE LD
		{
			get
			{
				return fromScratchLayerer;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				fromScratchLayerer = value;
			}
		}
		
		/// <summary> Gets or sets the sequencer used when laying out from scratch.</summary>
		public virtual MTE TD
		{
			get
			{
				return fromScratchSequencer;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				fromScratchSequencer = value;
			}
		}
		
		public virtual NAE RD
		{
			get
			{
				return WM.RD;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				WM.RD = value;
			}
		}
		
		/// <summary> Gets or sets the layerer used in incremental mode.</summary>
		public virtual RNE KD
		{
			get
			{
				if (incrementalLayerer == null)
					incrementalLayerer = new TNE();
				return incrementalLayerer;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				incrementalLayerer = value;
			}
		}
		
		/// <summary> Gets or sets the sequencer used in incremental mode.</summary>
		public virtual MTE FD
		{
			get
			{
				if (incrementalSequencer == null)
					incrementalSequencer = new JTE();
				return incrementalSequencer;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				incrementalSequencer = value;
			}
		}
		
		/// <summary> Gets or sets the layout mode; the mode with value 0 runs incrementally.</summary>
		public virtual PPE VD
		{
			get
			{
				return (PPE) layoutMode;
			}
			
			set
			{
				// Only 0 and PPE.P are accepted as modes.
				if (value != PPE.P && value != 0)
					throw new System.ArgumentException();
				layoutMode = (sbyte) value;
			}
		}
		
		protected virtual JRE AD()
		{
			return new JRE();
		}
		
		/// <summary> Gets or sets the default descriptor used for edges.</summary>
		public virtual JRE ZD
		{
			get
			{
				if (edgeLayoutDescriptor == null)
					edgeLayoutDescriptor = AD();
				return edgeLayoutDescriptor;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				edgeLayoutDescriptor = value;
			}
		}
		
		protected virtual RAE QD()
		{
			return new RAE();
		}
		
		/// <summary> Gets or sets the default descriptor used for nodes.</summary>
		public virtual RAE MD
		{
			get
			{
				if (nodeLayoutDescriptor == null)
					nodeLayoutDescriptor = QD();
				return nodeLayoutDescriptor;
			}
			
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				nodeLayoutDescriptor = value;
			}
		}
		
		// data provider that falls back to a default value where the wrapped provider has none
		private sealed class FallbackDataProvider:PO
		{
			private readonly OBE provider;
			private readonly object fallback;
			
			public FallbackDataProvider(OBE provider, object fallback)
			{
				this.provider = provider;
				this.fallback = fallback;
			}
			
			public override object Q(object key)
			{
				object value = provider.Q(key);
				if (value != null)
					return value;
				return fallback;
			}
		}
		
		// orders swimlanes, placing fixed lanes after the others
		private class SwimlaneComparer:IComparer, TLE.GPE
		{
			public SwimlaneComparer()
			{
			}
			
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				KIE a = (KIE) o1;
				KIE b = (KIE) o2;
				// Two fixed lanes compare as equal, which keeps their relative order only if the
				// sort is stable.
				if (a.H)
				{
					if (!b.H)
						return 1;
					return 0;
				}
				if (b.H)
					return - 1;
				// Two unfixed lanes fall back to the lane's own ordering.
				return a.CompareTo(o2);
			}
		}
	}
}
