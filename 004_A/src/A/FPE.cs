/*
 * Lays out a directed graph in layers. TK runs a fixed pipeline: it ranks nodes into layers with a
 * replaceable layerer, orders each layer with a sequencer (through UQ), passes the layers to a
 * core object chosen by the layout style, then removes near-collinear bends and restores edges
 * that layering reversed. The outer class holds settings and copies spacing values into the core
 * when they change. The nested FPE, created on first read of YQ, replaces both layerer and
 * sequencer when its options or hints ask for it, keyed by node and edge IDs from two data
 * providers. Maps TK creates on the graph are handed back through EC and SC before it returns.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace A {
	/// <summary>
	/// Arranges the nodes of a directed graph in layers.
	/// </summary>
	public class VPE : NO
	{
		/// <summary>
		/// Stored as sbyte and exposed as SPE through KQ; TK only checks whether it equals SPE.P.
		/// </summary>
		private sbyte layouterstyle;
		/// <summary>
		/// Set at the start of TK so the time already spent can be taken out of maximumDuration
		/// before sequencing.
		/// </summary>
		private long startTime;
		private bool ortho;
		private PNE layerer;
		private FNE sequencer;
		private WCE core;
		private OPS stageHandler;
		private FPE incrementalSupport;
		/// <summary>
		/// Defaults to the largest int value. TK gives the default sequencer only what is left,
		/// e.g. a limit of 2000 with 500 elapsed leaves 1500.
		/// </summary>
		private long maximumDuration = 2147483647L;
		private bool sequencerOption = true;
		/// <summary>
		/// Largest horizontal deviation that still counts as collinear in RemoveCollinearBends. The
		/// test there is a strict &gt;, so a deviation equal to the tolerance removes the bend.
		/// </summary>
		private int bendTolerance = 1;
		private bool minBends = true;
		private double nodeDistance = 40d;
		private double layerDistance = 20d;
		private double edgeDistance = 10d;
		private double segmentLength = 10d;
		private double maximumLayerHeight = 20d;

		/// <summary>
		/// AQ must be assigned here because the RI, KI and GR setters write straight into core and
		/// would fail while it is null.
		/// </summary>
		public VPE() {
			SF = false;
			XK = false;
			PK = true;
			sequencer = new UNE();
			stageHandler = new GPS();
			SK = CPE.L;
			AQ = EPE.P;
		}

		/// <summary>
		/// These marker objects are compared by reference (==) in S(VSE, OBE) and FPE, so type maps
		/// must hold these exact static instances, not equal strings.
		/// </summary>
		internal static readonly object G = "y.layout.hierarchic.HierarchicLayouter.NODE_TYPE_MAP_KEY";
		internal static readonly object W = "y.layout.hierarchic.HierarchicLayouter.NORMAL_NODE_TYPE";
		internal static readonly object BE = "y.layout.hierarchic.HierarchicLayouter.BEND_NODE_TYPE";
		internal static readonly object EE = "y.layout.hierarchic.HierarchicLayouter.DUMMY_NODE_TYPE";
		internal static readonly object SE = "y.layout.hierarchic.HierarchicLayouter.LABEL_NODE_TYPE";
		internal static readonly object CE = "y.layout.hierarchic.HierarchicLayouter.SAME_LAYER_DUMMY_TYPE";
		/// <summary>
		/// First element of the ID tuples that FPE generates for bend nodes (NE) and for edges
		/// without an ID (PE).
		/// </summary>
		internal static readonly string NE = "BendNode";
		internal static readonly string PE = "DummyEdge";

		public virtual SPE KQ {
			get { return (SPE) layouterstyle; }
			set { layouterstyle = (sbyte) value; }
		}

		public virtual bool FQ {
			get { return ortho; }
			set { ortho = value; }
		}

		public virtual bool VQ {
			get { return minBends; }
			set { minBends = value; }
		}

		/// <summary>
		/// Sets or returns the layout style of the layout.
		/// </summary>
		public virtual EPE AQ {
			// Maps the runtime class of core back to a style. A DLE maps to EPE.K only when it
			// wraps an STE; any other core yields (EPE)(-1), which the setter treats as ULE.
			get {
				WCE current = QQ;
				if (current is XLE) {
					return EPE.L;
				} else if (current is ULE) {
					return EPE.P;
				} else if (current is LTE) {
					return EPE.T;
				} else if (current is GLE) {
					return EPE.S;
				} else if (current is STE) {
					return EPE.R;
				} else if (current is DLE) {
					if (((DLE) current).RC is STE) {
						return EPE.K;
					}
					return (EPE) (-1);
				} else {
					return (EPE) (-1);
				}
			}
			// Unknown values fall back to ULE, the same as EPE.P, so unlike SK this never throws.
			// The field is set directly rather than through QQ, so the current distances are not
			// copied in here; TK writes them before layout.
			set {
				HDC.T(this, "Set Layout style: " + (sbyte) value);
				switch (value) {
					case EPE.T:
						core = new LTE();
						break;
					case EPE.S:
						core = new GLE();
						break;
					case EPE.L:
						core = new XLE();
						break;
					case EPE.K:
						core = new DLE(new STE());
						break;
					case EPE.R:
						core = new STE();
						break;
					case EPE.P:
						core = new ULE();
						break;
					default:
						core = new ULE();
						break;
				}
			}
		}

		/// <summary>
		/// Sets or returns the layering strategy used by this layouter.
		/// </summary>
		/// <exception cref="T:System.ArgumentException">if an invalid value for this style is given.</exception>
		public virtual CPE SK {
			// A CTE is identified by its HH value. An unmatched HH or an unknown layerer class
			// reports CPE.V, which the setter has no case for and would reject.
			get {
				PNE current = IQ;
				if (current is CTE) {
					switch (((CTE) current).HH) {
						case RPE.S:
							return CPE.S;
						case RPE.P:
							return CPE.T;
						case RPE.L:
							return CPE.L;
						default:
							return CPE.V;
					}
				} else if (current is VTE) {
					return CPE.P;
				} else if (current is TNE) {
					return CPE.K;
				} else if (current is KPE) {
					return CPE.F;
				} else if (current is KNE) {
					return CPE.R;
				} else {
					return CPE.V;
				}
			}
			// Each valid case returns from inside the switch. Reaching the throw means the value
			// matched none, and layerer is left unchanged.
			set {
				CTE strategyLayerer;
				switch (value) {
					case CPE.R:
						layerer = new KNE();
						return;
					case CPE.T:
						strategyLayerer = new CTE();
						strategyLayerer.HH = RPE.P;
						layerer = strategyLayerer;
						return;
					case CPE.S:
						strategyLayerer = new CTE();
						strategyLayerer.HH = RPE.S;
						layerer = strategyLayerer;
						return;
					case CPE.F:
						layerer = new KPE();
						return;
					case CPE.K:
						layerer = new TNE();
						return;
					case CPE.L:
						strategyLayerer = new CTE();
						strategyLayerer.HH = RPE.L;
						layerer = strategyLayerer;
						return;
					case CPE.P:
						layerer = new VTE();
						return;
				}

				throw new System.ArgumentException("layeringStrategy " + (sbyte) value + " unknown.");
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PNE" />
		/// that is used internally for the layering step.
		/// </summary>
		public virtual PNE IQ {
			get { return layerer; }
			set { this.layerer = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="FNE" />
		/// that is used internally for the sequencing step.
		/// </summary>
		public virtual FNE ZQ {
			get { return sequencer; }
			set { this.sequencer = value; }
		}

		/// <summary>
		/// Any new core gets the current layer and node distances at once. The value must not be
		/// null because it is dereferenced immediately.
		/// </summary>
		public virtual WCE QQ {
			get { return core; }
			set {
				core = value;
				core.RI = layerDistance;
				core.GR = nodeDistance;
			}
		}

		/// <summary>
		/// The stage handler is called twice in TK: S after the first two phase steps on layer
		/// counts, and L after core placement.
		/// </summary>
		internal virtual OPS MQ() {
			return stageHandler;
		}

		internal virtual void DQ(OPS handler) {
			stageHandler = handler;
		}

		/// <summary>
		/// Each of these three spacing setters also writes through to core, so a core swapped in
		/// later through QQ only receives RI and GR.
		/// </summary>
		public virtual double RI {
			get { return layerDistance; }
			set {
				layerDistance = value;
				core.RI = value;
			}
		}

		public virtual double KI {
			get { return edgeDistance; }
			set {
				edgeDistance = value;
				core.KI = value;
			}
		}

		public virtual double GR {
			get { return nodeDistance; }
			set {
				nodeDistance = value;
				core.GR = value;
			}
		}

		public virtual double JQ {
			get { return maximumLayerHeight; }
			set { maximumLayerHeight = value; }
		}

		public virtual bool MZ {
			get { return sequencerOption; }
			set { sequencerOption = value; }
		}

		public virtual long GA {
			get { return maximumDuration; }
			set { maximumDuration = value; }
		}

		public virtual int HQ {
			get { return bendTolerance; }
			set { bendTolerance = value; }
		}

		/// <summary>
		/// Accepts every graph; TK raises its own errors when incremental data providers are
		/// missing.
		/// </summary>
		public override bool LK(FZE graph) {
			return true;
		}

		public override void TK(FZE graph) {
			startTime = MAC.T();
			EJE.O(graph, false);
			IEE layerMap = graph.XS();
			IEE bendNodeEdges = graph.XS();
			IEE createdNodeTypes = null;
			// If the graph has no type map under G, a temporary one is bound and every node is
			// marked W. The same reference, createdNodeTypes, lets the cleanup remove only a map
			// created here.
			OBE nodeTypes = graph.RE(G);
			if (nodeTypes == null) {
				nodeTypes = createdNodeTypes = graph.XS();
				graph.LC(G, createdNodeTypes);
				for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
					createdNodeTypes.H(nodes.RE, W);
				}
			}

			MBE layerIds = new MBE();
			IEE nodeIdMap = null;
			XBE edgeIdMap = null;
			DJC nodeIds = null;
			DJC edgeIds = null;
			// Incremental mode is entered whenever FPE exists, even if it was only created by
			// reading YQ. Both ID providers are checked before any layout work, and
			// InvalidOperationException is thrown otherwise.
			if (incrementalSupport != null) {
				if (graph.RE(ADE.S) == null) {
					throw new System.InvalidOperationException("No DataProvider " + ADE.S + " bound to graph!");
				}
				if (graph.RE(ADE.P) == null) {
					throw new System.InvalidOperationException("No DataProvider " + ADE.P + " bound to graph!");
				}
				nodeIdMap = graph.XS();
				edgeIdMap = graph.BC();
				nodeIds = new DJC(nodeIdMap, graph, ADE.S);
				edgeIds = new DJC(edgeIdMap, graph, ADE.P);
				// FPE receives the same map and ID objects this method uses, so its PZ and IZ read
				// and write the shared layer and type data.
				incrementalSupport.S(nodeTypes, layerMap, bendNodeEdges, layerer, layerIds, sequencer, nodeIds, nodeIdMap, edgeIds, edgeIdMap);
			}

			// reversedMarks is filled below from the edges the layering step reports in
			// reversedEdges.
			XBE reversedMarks = graph.BC();
			UBE reversedEdges = new UBE();
			HFS auxiliaryStage = new HFS(graph, layerMap, bendNodeEdges, reversedMarks);
			auxiliaryStage.P(true);
			LLS phaseHandler = new LLS(graph, layerMap, bendNodeEdges, reversedMarks, layerIds);
			phaseHandler.T(ortho);
			phaseHandler.P(minBends);
			if (nodeIdMap != null) {
				phaseHandler.S(nodeIdMap, nodeIds, edgeIdMap, edgeIds);
			}

			bool primaryStyle = KQ == SPE.P;
			phaseHandler.S(primaryStyle);
			phaseHandler.P(KI);
			phaseHandler.S(JQ);
			phaseHandler.T(nodeDistance);
			// Node spacing goes to phaseHandler here, while core.GR is forced to 0. This overrides
			// whatever the GR setter or QQ wrote earlier.
			core.GR = 0d;
			core.RI = layerDistance;
			core.KI = edgeDistance;
			core.FI = segmentLength;
			core.TI = bendNodeEdges;
			phaseHandler.F();

			int layerCount;
			// FPE does the layering when its TPE.S option is set or hints exist. Otherwise the
			// configured layerer runs and layer IDs are generated by index, e.g. three layers give
			// LayerID0, LayerID1 and LayerID2.
			if (incrementalSupport != null && (incrementalSupport.BM(TPE.S) || incrementalSupport.XQ != null)) {
				layerCount = incrementalSupport.PZ(graph, layerMap, reversedEdges);
			} else {
				layerCount = layerer.PZ(graph, layerMap, reversedEdges);
				for (int i = 0; i < layerCount; i++) {
					layerIds.M("LayerID" + i);
				}
			}

			for (QEE cell = reversedEdges.LE; cell != null; cell = cell.T()) {
				reversedMarks.U(cell.K, true);
			}

			// Each phase step may change the number of layers, so every call receives the count
			// returned by the previous one. The stage handler call sits between the second and
			// third steps.
			layerCount = phaseHandler.S(layerCount, reversedEdges);
			layerCount = phaseHandler.L(layerCount);
			stageHandler.S(graph, layerMap, bendNodeEdges);
			layerCount = phaseHandler.P(layerCount);
			layerCount = phaseHandler.T(layerCount);
			// The option and time budget are set only on the default UNE sequencer; a custom
			// sequencer gets neither.
			if (ZQ is UNE) {
				UNE defaultSequencer = (UNE) ZQ;
				defaultSequencer.MZ = sequencerOption;
				long elapsed = MAC.T() - startTime;
				defaultSequencer.GA = maximumDuration - elapsed;
			}

			// Layers pass through a fixed chain of phase and auxiliary steps on each side of
			// core.LI. Each step returns the array the next one uses.
			VSE[] layers = UQ(graph, layerMap, layerCount);
			layers = phaseHandler.T(layers);
			layers = auxiliaryStage.S(layers);
			layers = phaseHandler.S(layers);
			core.LI(graph, layers, layerMap);
			layers = phaseHandler.P(layers);
			phaseHandler.L(layers);
			auxiliaryStage.P(phaseHandler.Z());
			phaseHandler.H();
			stageHandler.L(graph, layerMap, bendNodeEdges);
			phaseHandler.I();
			// Bends are thinned while reversed edges still have their layout direction; only then
			// are reversed edges turned back.
			RemoveCollinearBends(graph);
			RestoreReversedEdges(graph, reversedEdges);
			phaseHandler.U();
			auxiliaryStage.L();

			// Cleanup hands every temporary map back to the graph and unbinds the node type map
			// only if this call bound it.
			if (createdNodeTypes != null) {
				graph.TC(G);
				graph.EC(createdNodeTypes);
			}
			if (nodeIds != null) {
				nodeIds.TE();
			}
			if (edgeIds != null) {
				edgeIds.TE();
			}
			if (nodeIdMap != null) {
				graph.EC(nodeIdMap);
			}
			if (edgeIdMap != null) {
				graph.SC(edgeIdMap);
			}
			graph.SC(reversedMarks);
			graph.EC(bendNodeEdges);
			graph.EC(layerMap);
		}

		/// <summary>
		/// Uses the same selection rule as layering, but with the TPE.P option. This lets
		/// incremental layering and incremental sequencing be enabled on their own.
		/// </summary>
		protected virtual VSE[] UQ(FZE graph, IEE layerMap, int layerCount) {
			if (incrementalSupport != null && (incrementalSupport.BM(TPE.P) || incrementalSupport.XQ != null)) {
				return incrementalSupport.IZ(graph, layerMap, layerCount);
			}
			return sequencer.IZ(graph, layerMap, layerCount);
		}

		internal static IEE S(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			return (IEE) graph.RE(G);
		}

		/// <summary>
		/// Classifies a layer by counting node types. Untyped nodes are ignored unless all nodes
		/// are untyped, which also covers an empty layer (0 == 0 gives W). Example: 2 bend and 1
		/// dummy gives total 3 = dummy + bend, so EE. Example: 1 normal and 2 bend reaches total =
		/// normal + bend + label, so W. Nodes typed CE count toward total only, which pushes the
		/// layer to the final checks.
		/// </summary>
		internal static object S(VSE layer, OBE nodeTypes) {
			int untyped = 0;
			int normal = 0;
			int label = 0;
			int dummy = 0;
			int bend = 0;
			int total = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T()) {
				object type = nodeTypes.Q(cell.K);
				if (type == null) {
					untyped++;
				} else if (type == W) {
					normal++;
				} else if (type == EE) {
					dummy++;
				} else if (type == BE) {
					bend++;
				} else if (type == SE) {
					label++;
				}
				total++;
			}

			if (total == untyped) {
				return W;
			}
			total -= untyped;
			if (total == label) {
				return SE;
			}
			if (total == bend) {
				return BE;
			}
			if (total == label + bend) {
				return BE;
			}
			if (total == dummy + bend) {
				return EE;
			}
			if (total == normal + bend + label) {
				return W;
			}
			if (dummy > 0) {
				return EE;
			}
			return W;
		}

		/// <summary>
		/// For each reversed edge, both end points are read before UE and written back after the
		/// path is replaced by path.Z().
		/// </summary>
		private void RestoreReversedEdges(FZE graph, UBE reversedEdges) {
			for (YBE edges = reversedEdges.DS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				RY sourcePoint = graph.YN(edge);
				RY targetPoint = graph.ON(edge);
				graph.UE(edge);
				VY path = graph.FN(edge);
				graph.QN(edge, path.Z());
				graph.WN(edge, sourcePoint);
				graph.GN(edge, targetPoint);
			}
		}

		/// <summary>
		/// Walks each edge's points with an anchor (the last kept point), a candidate (previous)
		/// and the following point (next). The candidate is dropped when its x lies within
		/// bendTolerance of the anchor–next line at its y. Example: anchor (0,0), previous (5,10),
		/// next (10,20) gives expectedX = (−10)(−10)/(−20)+10 = 5, a deviation of 0, so (5,10) is
		/// dropped. The first and last points are never candidates.
		/// </summary>
		private void RemoveCollinearBends(FZE graph) {
			for (YBE edges = graph.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				NQE bends = graph.JC(edge);
				if (bends.T() <= 0) {
					continue;
				}

				DBE kept = new IES(bends.T());
				VY path = graph.AN(edge);
				JU points = path.L();
				RY previous = (RY) points.SE;
				points.G();
				double anchorX = previous.T;
				double anchorY = previous.R;
				if (points.O) {
					previous = (RY) points.SE;
					double previousX = previous.T;
					double previousY = previous.R;
					points.G();
					while (points.O) {
						RY next = (RY) points.SE;
						double nextX = next.T;
						double nextY = next.R;
						double expectedX = (anchorX - nextX) * (previousY - nextY) / (anchorY - nextY) + nextX;
						if (System.Math.Abs(expectedX - previousX) > bendTolerance) {
							kept.M(previous);
							anchorX = previousX;
							anchorY = previousY;
						}
						previous = next;
						previousX = nextX;
						previousY = nextY;
						points.G();
					}
				}

				// The bend list is rebuilt only when at least one bend was dropped, so edges with
				// no change keep their original bend objects.
				if (kept.Count < bends.T()) {
					bends.V();
					for (int i = 0; i < kept.Count; i++) {
						RY point = (RY) kept.NS(i);
						bends.F(point.S, point.P);
					}
				}
			}
		}

		/// <summary>
		/// Reading this property creates FPE as a side effect, which switches TK into incremental
		/// mode with all options false and no hints.
		/// </summary>
		public virtual APE YQ {
			get {
				if (incrementalSupport == null) {
					incrementalSupport = new FPE();
				}
				return incrementalSupport;
			}
		}

		/// <summary>
		/// Checks the field first so that the check alone does not create FPE through YQ.
		/// </summary>
		internal virtual bool OQ() {
			return incrementalSupport != null && YQ.XQ != null;
		}

		/// <summary>
		/// Frees internally cached data that is not necessarily needed anymore.
		/// </summary>
		public virtual void GQ() {
			if (incrementalSupport != null) {
				incrementalSupport.S();
				incrementalSupport = null;
			}
		}

		internal sealed class FPE : APE, PNE, FNE
		{
			internal UFS incrementalLayerer;
			internal OFS incrementalSequencer;
			internal VAC hints;
			internal OBE nodeIds;
			internal IEE nodeIdMap;
			internal OBE edgeIds;
			internal XBE edgeIdMap;
			internal PNE layerer;
			internal FNE sequencer;
			internal OBE nodeTypes;
			internal OBE layerIndices;
			internal OBE bendNodeEdges;
			internal MBE layerIds;
			internal object layererData;
			/// <summary>
			/// Indexed by (int)TPE, so TPE values must lie in 0..4.
			/// </summary>
			internal bool[] options;

			public FPE() {
				incrementalLayerer = new UFS();
				incrementalSequencer = new OFS();
				options = new bool[5];
			}

			/// <summary>
			/// Called by TK before each layout. It only stores references to the maps and ID
			/// objects, which stay owned by the graph and TK.
			/// </summary>
			internal void S(OBE nodeTypes, OBE layerIndices, OBE bendNodeEdges, PNE layerer, MBE layerIds, FNE sequencer, OBE nodeIds, IEE nodeIdMap, OBE edgeIds, XBE edgeIdMap) {
				this.bendNodeEdges = bendNodeEdges;
				this.layerIds = layerIds;
				this.layerIndices = layerIndices;
				this.nodeTypes = nodeTypes;
				this.nodeIds = nodeIds;
				this.nodeIdMap = nodeIdMap;
				this.edgeIds = edgeIds;
				this.edgeIdMap = edgeIdMap;
				this.sequencer = sequencer;
				this.layerer = layerer;
			}

			internal void S(object data) {
				layererData = data;
			}

			/// <summary>
			/// Returns the incremental layerer's ID for the first node in the layer marked W, or
			/// null if the layer has none.
			/// </summary>
			internal object S(VSE layer) {
				for (QEE cell = layer.LE; cell != null; cell = cell.T()) {
					object node = cell.K;
					if (nodeTypes.Q(node) == VPE.W) {
						return incrementalLayerer.S(node);
					}
				}
				return null;
			}

			/// <summary>
			/// Gives IDs to nodes and edges created during layout. A node without an ID must be a
			/// bend node with a known edge and edge ID; it gets (NE, edge ID, ID of its layer). Any
			/// other node without an ID throws InvalidOperationException. Edges without an ID then
			/// get (PE, source node ID, target node ID).
			/// </summary>
			internal void S(FZE graph, IEE layerMap, int layerCount) {
				object[] ids = layerIds.GE();
				for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
					KSE node = nodes.RE;
					if (nodeIds.Q(node) != null) {
						continue;
					}

					object type = nodeTypes.Q(node);
					if (type != VPE.BE) {
						throw new System.InvalidOperationException("Could not determine id of node " + node + " [" + type + "]");
					}
					ABE edge = (ABE) bendNodeEdges.Q(node);
					if (edge == null) {
						throw new System.InvalidOperationException("Could not create id for " + node);
					}
					object edgeId = edgeIds.Q(edge);
					if (edgeId == null) {
						throw new System.InvalidOperationException("No ID stored for " + edge);
					}
					int layer = layerIndices.J(node);
					nodeIdMap.H(node, zaldaNia.jalsaTro.Algorithms.Util.Tuple.S(VPE.NE, edgeId, ids[layer]));
				}

				for (YBE edges = graph.ZS(); edges.O; edges.G()) {
					ABE edge = edges.PE;
					if (edgeIds.Q(edge) == null) {
						edgeIdMap.H(edge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.S(VPE.PE, nodeIds.Q(edge.O), nodeIds.Q(edge.G)));
					}
				}
			}

			public object WQ() {
				return new VAC();
			}

			/// <summary>
			/// Values of any other type are ignored without error; null clears the hints.
			/// </summary>
			public object XQ {
				get { return hints; }
				set {
					if (value == null || value is VAC) {
						hints = (VAC) value;
					}
				}
			}

			public bool BM(TPE option) {
				return options[(int) option];
			}

			public void EM(TPE option, bool enabled) {
				options[(int) option] = enabled;
			}

			/// <summary>
			/// Runs the incremental layerer with hints loaded before and written back after. It
			/// then rebuilds layerIds so entry i is the ID of the first node met in layer i; a
			/// layer with no node keeps a null entry.
			/// </summary>
			public int PZ(FZE graph, IEE layerMap, UBE reversedEdges) {
				incrementalLayerer.S(layerer, nodeIds, edgeIds, layererData);
				incrementalLayerer.S(!BM(TPE.S));
				incrementalLayerer.L(hints);
				int layerCount = incrementalLayerer.PZ(graph, layerMap, reversedEdges);
				incrementalLayerer.T(hints);

				object[] ids = new object[layerCount];
				for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
					KSE node = nodes.RE;
					int layer = layerMap.J(node);
					if (ids[layer] == null) {
						ids[layer] = incrementalLayerer.S((object) node);
					}
				}

				layerIds.Clear();
				for (int i = 0; i < layerCount; i++) {
					layerIds.I(ids[i]);
				}
				return layerCount;
			}

			/// <summary>
			/// Missing IDs are filled in first because bend and dummy nodes added by earlier phases
			/// have none and the incremental sequencer looks nodes up by ID.
			/// </summary>
			public VSE[] IZ(FZE graph, IEE layerMap, int layerCount) {
				S(graph, layerMap, layerCount);
				incrementalSequencer.S(sequencer, nodeIds);
				incrementalSequencer.S(!BM(TPE.P));
				incrementalSequencer.S((object) hints);
				VSE[] layers = incrementalSequencer.IZ(graph, layerMap, layerCount);
				incrementalSequencer.P(hints);
				return layers;
			}

			/// <summary>
			/// Drops the references to graph data, the helpers and the hints. The instance cannot
			/// layer or sequence again, and GQ discards it right after.
			/// </summary>
			public void S() {
				edgeIds = null;
				bendNodeEdges = null;
				nodeTypes = null;
				edgeIdMap = null;
				nodeIds = null;
				nodeIdMap = null;
				layerer = null;
				sequencer = null;
				incrementalLayerer = null;
				incrementalSequencer = null;
				hints = null;
			}
		}
	}
}
