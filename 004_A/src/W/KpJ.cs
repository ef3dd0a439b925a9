/*
 * Configures and runs an orthogonal layout. YV builds a KKs layouter from four parts: a
 * planarizer, an orthogonalizer, a compacter and a post-processor. Each part is picked and tuned
 * from layoutStyle and the boolean option fields, and then the layouter runs on the graph. The
 * properties only store settings that YV reads when it runs, so they must be set before a layout
 * starts. Styles 0, 1 and 4 take the classic path, and style 4 also adds an anchored stage. The
 * sketch option switches to other planarizers and orthogonalizers, fed by node and edge maps that
 * YV creates on the graph and hands back to it afterwards.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace W {
	/// <summary> Orthogonal layout algorithm. Edges consist of alternating horizontal
	/// and vertical segments.
	/// </summary>
	public class KpJ : rY {
		/// <summary>
		/// Holds a KpQ value narrowed through sbyte; the setter keeps it within 0 to 6.
		/// </summary>
		private int layoutStyle;
		private int gridSpacing;
		private bool useLengthReduction;
		private bool useCrossingPostprocessing;
		private bool useFaceMaximization;
		private bool useExistingDrawingAsSketch;
		private bool useRandomization;
		private int nodeModel;
		private bool useAlternativeCompaction;
		private bool optimizePerceivedBends;
		private bool considerNodeLabels;
		private bool integratedEdgeLabeling;
		private Kpa edgeLayoutDescriptor;

		/// <summary> Sets the node model. The values 0 and 1 also select the matching layout style.</summary>
		public virtual int NodeModel {
			get {
				return nodeModel;
			}
			set {
				// Accepts 0 to 6 inclusive; for example, 7 or -1 throws before any field changes.
				if (value < 0 || value > 6) {
					throw new System.ArgumentException("Illegal value for node model: " + value);
				}
				// Values 0 and 1 also overwrite the layout style through its setter. Setting
				// NodeModel after LayoutStyle can therefore replace a style chosen earlier, while
				// values 2 to 6 leave the style alone.
				if (value == 0) {
					LayoutStyle = (KpQ) 0;
				}
				else if (value == 1) {
					LayoutStyle = (KpQ) 1;
				}
				nodeModel = value;
			}
		}

		/// <summary> Factory method for the edge layout descriptor. Subclasses may override to create own implementations
		/// of <see cref="Kpa"/>.
		/// </summary>
		protected virtual Kpa CreateEdgeLayoutDescriptor() {
			return new Kpa();
		}

		/// <summary> The edge layout descriptor. </summary>
		public virtual Kpa EdgeLayoutDescriptor {
			get {
				// Created lazily through the virtual factory, so a subclass override is used on
				// the first read; after a set, the getter returns the assigned instance.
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
				// The result comes only from a Tv translator's b; the stored flag only decides
				// whether a missing translator throws. For example, the flag is true and L is not
				// a Tv, so reading throws.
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
				// Re-assigns the node-label flag with its current value through the virtual
				// setter, so an override of ConsiderNodeLabels runs on each change of this flag.
				ConsiderNodeLabels = considerNodeLabels;
			}
		}

		/// <summary> Returns whether node labels are considered during layout.</summary>
		public virtual bool ConsiderNodeLabels {
			get {
				Hp labeling = ((rY) this).L;
				if ((object) labeling is Tv) {
					Tv translator = (Tv) (object) labeling;
					// Node labels count only when the translator's u is set; otherwise the result
					// is false whatever X holds.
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

		public virtual bool UseFaceMaximization {
			get {
				return useFaceMaximization;
			}
			set {
				useFaceMaximization = value;
			}
		}

		public virtual bool UseRandomization {
			get {
				return useRandomization;
			}
			set {
				useRandomization = value;
			}
		}

		public virtual bool UseCrossingPostprocessing {
			get {
				return useCrossingPostprocessing;
			}
			set {
				useCrossingPostprocessing = value;
			}
		}

		public virtual bool OptimizePerceivedBends {
			get {
				return optimizePerceivedBends;
			}
			set {
				optimizePerceivedBends = value;
			}
		}

		/// <summary> Sets the grid spacing. </summary>
		public virtual int GridSpacing {
			get {
				return gridSpacing;
			}
			set {
				// Zero and negative spacings are rejected; YV passes this value to the layouter
				// and the grid unchanged.
				if (value < 1) {
					throw new System.ArgumentException("Illegal value for grid size: " + value);
				}
				gridSpacing = value;
			}
		}

		/// <summary> Sets the layout style. </summary>
		public virtual KpQ LayoutStyle {
			get {
				return (KpQ) layoutStyle;
			}
			set {
				// The range check runs on the sbyte-narrowed value, and the accepted 0 to 6 is
				// stored as int.
				sbyte style = (sbyte) value;
				if (style < 0 || style > 6) {
					throw new System.ArgumentException("Illegal value for layout style: " + (int) style);
				}
				layoutStyle = style;
			}
		}

		public virtual bool UsePostprocessing {
			get {
				return false;
			}
			set {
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

		public virtual bool UseExistingDrawingAsSketch {
			get {
				return useExistingDrawingAsSketch;
			}
			set {
				useExistingDrawingAsSketch = value;
			}
		}

		/// <summary>
		/// Accepts every graph; YV runs without a precondition check.
		/// </summary>
		public override bool Yb(sv graph) {
			return true;
		}

		public override void YV(sv graph) {
			KKs layouter = new KKs();
			layouter.a(gridSpacing);
			layouter.a(EdgeLayoutDescriptor);
			sp sketchEdges = null;
			si sketchNodes = null;
			KKc planarizer;
			KKi orthogonalizer;
			KKH compacter = null;
			KKe postProcessor = null;
			// Styles 0, 1 and 4 share the classic path. It decides the KKo stage, the KKl
			// compacter, the KKl.O provider that is removed after layout, and the final layouter
			// flags.
			bool classicStyle = layoutStyle == 0 || layoutStyle == 4 || layoutStyle == 1;
			if (classicStyle) {
				layouter.a((KKJ) new KKo());
			}
			if (layoutStyle == 4) {
				// Only style 4 wraps an AnchoredLayouter in a KKw stage. The stage's R is the
				// negation of the sketch option.
				AnchoredLayouter coreLayouter = new AnchoredLayouter();
				coreLayouter.r = KKK.B;
				coreLayouter.j = Hz.Xf.f(gridSpacing, 10, 106, 73);
				coreLayouter.k = Hz.Xf.f(gridSpacing, 10, 978, 1009);
				coreLayouter.A = Hz.Xf.f(gridSpacing, 20, 401, 434);
				coreLayouter.DU();
				KKw stage = new KKw(coreLayouter);
				stage.R = !UseExistingDrawingAsSketch;
				layouter.K(stage);
				// d(true) is set only for style 4; non-classic styles reset d to false again
				// before the layout runs.
				layouter.d(true);
			}
			else {
				layouter.d(false);
			}
			if (useExistingDrawingAsSketch) {
				// Both sketch maps come from the graph and must be returned through Of and OJ
				// after layout, as the end of this method does.
				sketchEdges = graph.Jq();
				sketchNodes = graph.Jh();
				CopyIncrementalHints(graph, sketchNodes, sketchEdges);
				KKY sketchPlanarizer = new KKY();
				sketchPlanarizer.a(sketchEdges);
				sketchPlanarizer.a(sketchNodes);
				sketchPlanarizer.a(classicStyle);
				planarizer = sketchPlanarizer;
			}
			else {
				KKf randomPlanarizer = new KKf();
				// b(!useRandomization) and a(useRandomization) always receive opposite values.
				randomPlanarizer.b(-1);
				randomPlanarizer.b(!useRandomization);
				randomPlanarizer.d(useFaceMaximization);
				randomPlanarizer.c(useCrossingPostprocessing);
				randomPlanarizer.a(useRandomization);
				planarizer = randomPlanarizer;
			}
			// Non-classic styles use KKn even with a sketch. Only classic styles switch between
			// KKM and the sketch-driven KKX, which reads the sketch edge map.
			if (!classicStyle) {
				KKn bendOptimizer = new KKn();
				bendOptimizer.a(OptimizePerceivedBends);
				orthogonalizer = bendOptimizer;
			}
			else if (!useExistingDrawingAsSketch) {
				KKM classicOrthogonalizer = new KKM();
				classicOrthogonalizer.c(OptimizePerceivedBends);
				orthogonalizer = classicOrthogonalizer;
			}
			else {
				KKX sketchOrthogonalizer = new KKX();
				sketchOrthogonalizer.b(sketchEdges);
				orthogonalizer = sketchOrthogonalizer;
			}
			if (classicStyle) {
				KKl classicCompacter = new KKl();
				classicCompacter.b(false);
				// Registers KKl.O with value 5 on the graph. It is removed after layout under the
				// same classicStyle test, so both places must stay in step.
				graph.S(KKl.O, iH.r((object) 5));
				if (layoutStyle == 0 || layoutStyle == 4) {
					classicCompacter.a((short) 0);
				}
				else if (layoutStyle == 1) {
					classicCompacter.a((short) 1);
				}
				// Runs after the style-specific a call: a((short) 3) is applied, a KKQ is added
				// and b is switched to true.
				if (useAlternativeCompaction) {
					classicCompacter.a((short) 3);
					classicCompacter.a((KKd) new KKQ());
					classicCompacter.b(true);
				}
				classicCompacter.b((short) 0);
				// Length reduction passes 2, otherwise 3; the box and mixed compacters below use
				// the same mapping.
				classicCompacter.a(useLengthReduction ? 2 : 3);
				compacter = classicCompacter;
			}
			else if (LayoutStyle == KpQ.w || LayoutStyle == KpQ.X) {
				KKB boxCompacter = new KKB();
				boxCompacter.b((short) 0);
				boxCompacter.a(useLengthReduction ? 2 : 3);
				boxCompacter.a((short) 0);
				compacter = boxCompacter;
			}
			else if (LayoutStyle == KpQ.l || LayoutStyle == KpQ.C) {
				KKr mixedCompacter = new KKr();
				mixedCompacter.a((short) 0);
				mixedCompacter.a(useLengthReduction ? 2 : 3);
				compacter = mixedCompacter;
			}
			if (LayoutStyle == KpQ.w || LayoutStyle == KpQ.X) {
				KKu boxPostProcessor = new KKu();
				// The post-processor is chosen from w and X, or from the raw values 6 and 5. For
				// example, style X gives KKu with 1 and style C gives KKT with 2.
				boxPostProcessor.a(LayoutStyle == KpQ.X ? 1 : 0);
				postProcessor = boxPostProcessor;
			}
			else if (layoutStyle == 6 || layoutStyle == 5) {
				KKT mixedPostProcessor = new KKT();
				mixedPostProcessor.a(LayoutStyle == KpQ.C ? 2 : 3);
				postProcessor = mixedPostProcessor;
			}
			layouter.a(planarizer);
			layouter.a(orthogonalizer);
			layouter.a(compacter);
			layouter.a(postProcessor);
			// For non-classic styles d, c and a are all forced to false, overriding the earlier d
			// call. Classic styles set a only when a wJ.V provider exists.
			if (!classicStyle) {
				layouter.d(false);
				layouter.c(false);
				layouter.a(false);
			}
			else {
				layouter.a(graph.Hj(wJ.V) != null);
			}
			// Hints are used only when a wJ.t provider exists and the style is 0 or 4; style 1
			// never uses them.
			bool useHints = graph.Hj(wJ.t) != null && (layoutStyle == 0 || layoutStyle == 4);
			layouter.e(useHints);
			// The grid is adjusted only when the base's d is an ro; it gets the current spacing
			// and a zero a.
			if ((object) ((rY) this).d is ro) {
				ro grid = (ro) (object) ((rY) this).d;
				grid.y = GridSpacing;
				grid.a = 0d;
			}
			layouter.DU();
			layouter.Hf(graph);
			// Cleanup mirrors the setup above: the sketch maps are handed back and KKl.O is
			// removed before aq runs on the graph.
			if (useExistingDrawingAsSketch) {
				graph.Of(sketchEdges);
				graph.OJ(sketchNodes);
			}
			if (classicStyle) {
				graph.Op(KKl.O);
			}
			new aq().Hf(graph);
		}

		/// <summary>
		/// Providers that are absent leave the maps untouched. Otherwise each edge and node gets
		/// the value its provider returns through C.
		/// </summary>
		private void CopyIncrementalHints(sv graph, si nodeMap, sp edgeMap) {
			Kg incrementalEdges = graph.Hj(IncrementalEdgesDpKey);
			if (incrementalEdges != null) {
				sK edgeCursor = graph.A();
				while (edgeCursor.W) {
					Kz edge = edgeCursor.D;
					edgeMap.i(edge, incrementalEdges.C(edge));
					edgeCursor.V();
				}
			}
			Kg incrementalNodes = graph.Hj(IncrementalNodesDpKey);
			if (incrementalNodes != null) {
				sc nodeCursor = graph.S();
				while (nodeCursor.W) {
					sH node = nodeCursor.I;
					nodeMap.i(node, incrementalNodes.C(node));
					nodeCursor.V();
				}
			}
		}

		private static readonly object IncrementalNodesDpKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_NODES_DPKEY";

		private static readonly object IncrementalEdgesDpKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_EDGES_DPKEY";

		/// <summary>For setting a different edge layout descriptor for single edges </summary>
		public static readonly object EdgeLayoutDescriptorDpKey = "y.layout.orthogonal.OrthogonalLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";

		/// <summary> Moves the layout so that the anchor node keeps its place at the origin. </summary>
		internal sealed class AnchoredLayouter : KKK {
			/// <summary>
			/// The anchor is taken from Bw.q before the base layout runs. All nodes are then
			/// shifted by the negated t and B of the anchor. For example, with t at 40 and B at
			/// -15, every node moves by -40 and 15.
			/// </summary>
			public override void YV(sv graph) {
				sH anchor = Bw.q((Graph) graph);
				base.YV(graph);
				double xOffset = -graph.t(anchor);
				double yOffset = -graph.B(anchor);
				HM.m(graph, graph.S(), xOffset, yOffset);
			}
		}
	}
}
