/*
 * Lays out a graph on a grid by building a multi-stage pipeline and running it, with a tree
 * layouter that can be plugged in as an extra stage. LUE.TK creates a new MGS for each run and
 * picks its embedder, compactor, shaper and optional post-processor from the layout style and the
 * incremental and compaction flags. It then runs the pipeline and hands the temporary maps back to
 * the graph. RUE checks that the graph is a tree and sizes each subtree bottom-up, packing
 * children into rows toward an aspect ratio. It then places the nodes top-down and bends each
 * edge, sharing per-node SubtreeInfo records through the subtreeInfos map while JE holds the graph
 * for the run.
 */
namespace A
{
	using System;
	using System.Collections;

	public class LUE : NO
	{
		public static readonly object TE = "y.layout.orthogonal.OrthogonalLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";
		/// <summary>
		/// CopyIncrementalHints looks these keys up on the graph and copies any values it finds
		/// into the temporary incremental maps before embedding.
		/// </summary>
		private static readonly object IncrementalNodesKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_NODES_DPKEY";
		private static readonly object IncrementalEdgesKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_EDGES_DPKEY";
		/// <summary>
		/// Stored as an int and exposed as CUE through AQ. TK branches on the raw value: 0, 1 and 4
		/// take the orthogonal path, and 5 and 6 get the OBC post-processor.
		/// </summary>
		private int layoutStyle;
		/// <summary>
		/// OF rejects values below 1. TK passes this value to MGS and, when JK is a JZE, to its AG.
		/// </summary>
		private int gridSpacing = 25;
		private bool useCompaction = true;
		private bool incremental;
		private bool useCrossingPostprocessing = true;
		private bool useLengthReduction = true;
		private bool useRandomization;
		private int nodeModel;
		private bool alignDegreeOneNodes;
		private bool considerNodeLabels;
		private bool integratedEdgeLabeling;
		private EZE labelTranslator;
		private SUE layoutDescriptor;
		private bool useSpacePostprocessing;


		/// <summary>
		/// Turns off SF and XK, clears PTE on the UK stage when it is a WIC, and installs an AJE
		/// with YF off as YK. The HDE made here is only put into QK later, by the DM setter.
		/// </summary>
		public LUE()
		{
			labelTranslator = new HDE();
			SF = false;
			XK = false;
			EZE stage = UK;
			if (stage is WIC)
				((WIC) stage).PTE = false;
			AJE selfLoopStage = new AJE();
			selfLoopStage.YF = false;
			YK = selfLoopStage;
		}

		public virtual int IBE
		{
			set
			{
				// Accepts 0 to 6. Values 1 and 0 also overwrite the layout style through AQ, with
				// CUE.P and CUE.S; values 2 to 6 only store the number.
				if (value < 0 || value > 6)
					throw new ArgumentException("Illegal value for node model: " + value);
				if (value == 1)
					AQ = CUE.P;
				else if (value == 0)
					AQ = CUE.S;
				nodeModel = value;
			}
			get
			{
				return nodeModel;
			}
		}

		protected virtual SUE AD()
		{
			return new SUE();
		}

		/// <summary>
		/// The first read creates the value through the overridable AD. The setter rejects null, so
		/// once the value is read or set it stays non-null.
		/// </summary>
		virtual public SUE ZD
		{
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				layoutDescriptor = value;
			}
			get
			{
				if (layoutDescriptor == null)
					layoutDescriptor = AD();
				return layoutDescriptor;
			}
		}

		virtual public bool NK
		{
			set
			{
				integratedEdgeLabeling = value;
				// Re-runs the DM setter with the current node-label flag, so the translator
				// settings and BF are recomputed with the new edge-label flag.
				DM = considerNodeLabels;
			}
			get
			{
				// Reports IW of the installed HDE rather than the field. If no HDE is installed, a
				// true field counts as inconsistent and throws.
				EZE translator = QK;
				if (translator is HDE)
					return ((HDE) translator).IW;
				if (integratedEdgeLabeling)
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				return false;
			}
		}

		virtual public bool DM
		{
			set
			{
				considerNodeLabels = value;
				// Whenever either label flag is set, the shared labelTranslator is installed in QK
				// and both flags are pushed into it. With both flags off only BF is cleared; QK is
				// left as it is.
				if (considerNodeLabels || integratedEdgeLabeling)
				{
					QK = labelTranslator;
					EZE translator = QK;
					if (translator is HDE)
					{
						((HDE) translator).ZW = considerNodeLabels;
						((HDE) translator).KW = considerNodeLabels;
						((HDE) translator).IW = integratedEdgeLabeling;
					}
					BF = true;
				}
				else
					BF = false;
			}
			get
			{
				EZE translator = QK;
				if (translator is HDE)
				{
					// KW only counts when ZW is also set on the installed HDE.
					if (((HDE) translator).ZW)
						return ((HDE) translator).KW;
					return false;
				}
				if (considerNodeLabels)
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				return false;
			}
		}
		
		virtual public bool ZBE
		{
			set
			{
				useLengthReduction = value;
			}
			get
			{
				return useLengthReduction;
			}
		}
		
		virtual public bool SBE
		{
			set
			{
				useSpacePostprocessing = value;
			}
			get
			{
				return useSpacePostprocessing;
			}
		}

		virtual public bool QBE
		{
			set
			{
				useRandomization = value;
			}
			get
			{
				return useRandomization;
			}
		}
		
		virtual public bool MBE
		{
			set
			{
				useCrossingPostprocessing = value;
			}
			get
			{
				return useCrossingPostprocessing;
			}
		}

		virtual public bool CBE
		{
			set
			{
				alignDegreeOneNodes = value;
			}
			get
			{
				return alignDegreeOneNodes;
			}
		}

		virtual public int OF
		{
			set
			{
				if (value < 1)
					throw new ArgumentException("Illegal value for grid size: " + value);
				gridSpacing = value;
			}
			get
			{
				return gridSpacing;
			}
		}
		
		virtual public CUE AQ
		{
			set
			{
				// The CUE is checked by its integer value, so anything outside 0 to 6 throws
				// before it is stored.
				if ((int) value < 0 || (int) value > 6)
					throw new ArgumentException("Illegal value for layout style: " + (int) value);
				layoutStyle = (int) value;
			}
			get
			{
				return (CUE) layoutStyle;
			}
		}

		virtual public bool DBE
		{
			set
			{
			}
			get
			{
				return false;
			}
		}
		
		virtual public bool JBE
		{
			set
			{
				useCompaction = value;
			}
			get
			{
				return useCompaction;
			}
		}

		virtual public bool NBE
		{
			set
			{
				incremental = value;
			}
			get
			{
				return incremental;
			}
		}
		
		/// <summary>
		/// Accepts every graph; no structure check is made here, unlike RUE.LK.
		/// </summary>
		public override bool LK(FZE graph)
		{
			return true;
		}

		/// <summary>
		/// Builds a fresh pipeline on every call, so changed settings apply on the next run. For
		/// example, style 0 without incremental mode gives PUS, an ESC embedder, a PHS compactor,
		/// an EHS shaper set with S((short)0) and no post-processor.
		/// </summary>
		public override void TK(FZE graph)
		{
			MGS layouter = new MGS();
			layouter.S(gridSpacing);
			layouter.L(SBE);
			layouter.S(ZD);
			XBE incrementalEdges = null;
			IEE incrementalNodes = null;
			UHS embedder = null;
			NHS compactor = null;
			BHS shaper = null;
			MYS postProcessor = null;
			// Most stage choices below branch on this flag.
			bool orthogonal = layoutStyle == 0 || layoutStyle == 4 || layoutStyle == 1;

			if (orthogonal)
				layouter.S((NUS) new PUS());

			// Style 4 adds a tree pre-stage whose spacings are clamped to at least 10, and the gap
			// to at least 20. With gridSpacing 25 all three are 25; with gridSpacing 5 they become
			// 10, 10 and 20.
			if (layoutStyle == 4)
			{
				OriginTreeLayouter treeLayouter = new OriginTreeLayouter();
				treeLayouter.EEE = RUE.AN;
				treeLayouter.UBE = Math.Max(gridSpacing, 10);
				treeLayouter.HBE = Math.Max(gridSpacing, 10);
				treeLayouter.CEE = Math.Max(gridSpacing, 20);
				treeLayouter.NF();
				IYC treeStage = new IYC(treeLayouter);
				treeStage.FFE = !NBE;
				layouter.IK(treeStage);
				layouter.T(true);
			}
			else
				layouter.T(false);

			// The edge and node maps created here are filled from any registered hints. The same
			// maps are passed to graph.SC and graph.EC after the run.
			if (incremental)
			{
				incrementalEdges = graph.BC();
				incrementalNodes = graph.XS();
				CopyIncrementalHints(graph, incrementalNodes, incrementalEdges);
				TSC incrementalEmbedder = new TSC();
				incrementalEmbedder.S(incrementalEdges);
				incrementalEmbedder.S(incrementalNodes);
				embedder = incrementalEmbedder;
				incrementalEmbedder.S(orthogonal);
			}
			else
			{
				ESC defaultEmbedder = new ESC();
				// Randomization turns the P(bool) flag off and turns S on; length reduction and
				// crossing postprocessing are passed as set.
				defaultEmbedder.P(-1);
				defaultEmbedder.P(!useRandomization);
				defaultEmbedder.T(useLengthReduction);
				defaultEmbedder.L(useCrossingPostprocessing);
				defaultEmbedder.S(useRandomization);
				embedder = defaultEmbedder;
			}

			// Non-orthogonal styles get WBC with degree-one alignment. Incremental orthogonal runs
			// get WGS, fed the incremental edge map. Other runs get PHS with degree-one alignment.
			if (!orthogonal)
			{
				WBC degreeOneCompactor = new WBC();
				degreeOneCompactor.S(CBE);
				compactor = degreeOneCompactor;
			}
			else if (incremental)
			{
				WGS incrementalCompactor = new WGS();
				incrementalCompactor.P(incrementalEdges);
				compactor = incrementalCompactor;
			}
			else
			{
				PHS defaultCompactor = new PHS();
				defaultCompactor.L(CBE);
				compactor = defaultCompactor;
			}

			if (orthogonal)
			{
				EHS orthogonalShaper = new EHS();
				orthogonalShaper.P(false);
				// A TDC.L(5) provider is registered under EHS.awb for the shaper, and the same key
				// is passed to graph.TC after the run.
				graph.LC(EHS.awb, TDC.L(5));
				// Only styles 0, 4 and 1 reach this switch, because the orthogonal flag is true
				// for no other style.
				switch (layoutStyle)
				{
					case 0:
					case 4:
						orthogonalShaper.S((short) 0);
						break;

					case 1:
						orthogonalShaper.S((short) 1);
						break;
				}

				orthogonalShaper.P((short) 0);
				// Compaction selects mode 2, otherwise mode 3; the other two shapers repeat this
				// choice.
				if (useCompaction)
					orthogonalShaper.S(2);
				else
					orthogonalShaper.S(3);
				shaper = orthogonalShaper;
			}
			else if (AQ == CUE.L || AQ == CUE.T)
			{
				XBC boxShaper = new XBC();
				boxShaper.P((short) 0);
				if (useCompaction)
					boxShaper.S(2);
				else
					boxShaper.S(3);
				boxShaper.S((short) 0);
				shaper = boxShaper;
			}
			else if (AQ == CUE.F || AQ == CUE.K)
			{
				JBC mixedShaper = new JBC();
				mixedShaper.S((short) 0);
				if (useCompaction)
					mixedShaper.S(2);
				else
					mixedShaper.S(3);
				shaper = mixedShaper;
			}

			// PEC serves CUE.L and CUE.T, and OBC serves raw styles 5 and 6. Orthogonal styles
			// leave postProcessor null, which is still passed to layouter.S.
			if (AQ == CUE.L || AQ == CUE.T)
			{
				PEC boxPostProcessor = new PEC();
				if (AQ == CUE.T)
					boxPostProcessor.S((short) 1);
				else
					boxPostProcessor.S((short) 0);
				postProcessor = boxPostProcessor;
			}
			else if (layoutStyle == 6 || layoutStyle == 5)
			{
				OBC mixedPostProcessor = new OBC();
				if (AQ == CUE.K)
					mixedPostProcessor.S((short) 2);
				else
					mixedPostProcessor.S((short) 3);
				postProcessor = mixedPostProcessor;
			}

			layouter.S(embedder);
			layouter.S(compactor);
			layouter.S(shaper);
			layouter.S(postProcessor);
			// T is set false again here, overriding the earlier call for style 4 paths, and R is
			// turned off.
			if (!orthogonal)
			{
				layouter.T(false);
				layouter.R(false);
			}

			if (orthogonal)
				layouter.S(graph.RE(JDE.S) != null);
			else
				layouter.S(false);
			// K is enabled only when a JDE.P provider exists and the style is 0 or 4.
			layouter.K(graph.RE(JDE.P) != null && (layoutStyle == 0 || layoutStyle == 4));

			if (JK is JZE)
			{
				JZE edgeRouter = (JZE) JK;
				edgeRouter.AG = OF;
				edgeRouter.IG = 0.0;
			}
			layouter.NF();
			layouter.PF(graph);

			if (incremental)
			{
				graph.SC(incrementalEdges);
				graph.EC(incrementalNodes);
			}

			if (orthogonal)
				graph.TC(EHS.awb);

			// An IHE pass runs on the graph after the pipeline and the map handling.
			new IHE().PF(graph);
		}

		/// <summary>
		/// For every edge and node, copies the provider's value into the fresh map. When a provider
		/// is absent, the matching map is left unfilled.
		/// </summary>
		private void CopyIncrementalHints(FZE graph, IEE incrementalNodes, XBE incrementalEdges)
		{
			OBE edgeHints = graph.RE(IncrementalEdgesKey);
			if (edgeHints != null)
				for (YBE edges = graph.ZS(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					incrementalEdges.U(edge, edgeHints.M(edge));
				}

			OBE nodeHints = graph.RE(IncrementalNodesKey);
			if (nodeHints != null)
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					incrementalNodes.U(node, nodeHints.M(node));
				}
		}

		internal class OriginTreeLayouter : RUE
		{
			public OriginTreeLayouter()
			{
			}

			/// <summary>
			/// Finds the root with PCE.Q before the tree layout runs. Afterwards it translates
			/// every node by the root's negated YC and OC, so those root coordinates become zero.
			/// </summary>
			public override void TK(FZE graph)
			{
				KSE root = PCE.Q(graph);
				base.TK(graph);
				double dx = -graph.YC(root);
				double dy = -graph.OC(root);
				EJE.NE(graph, graph.IS(), dx, dy);
			}
		}
	}

	public class RUE : NO
	{
		public static readonly object TN = "y.layout.tree.ARTreeLayouter.RATIO";
		public static readonly object RN = "y.layout.tree.ARTreeLayouter.ROOT_PLACEMENT";
		public static readonly object KN = "y.layout.tree.ARTreeLayouter.PLACEMENT_TOP";
		public static readonly object FN = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER";
		public static readonly object VN = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_SIDE";
		public static readonly object AN = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_TOP";
		public static readonly object IN = "y.layout.tree.ARTreeLayouter.ROUTING_POLICY";
		public static readonly object ZN = "y.layout.tree.ARTreeLayouter.ROUTING_HORIZONTAL";
		public static readonly object QN = "y.layout.tree.ARTreeLayouter.ROUTING_VERTICAL";
		/// <summary>
		/// Created per run in TK and passed to graph.EC afterwards; it holds the SubtreeInfo of
		/// each node.
		/// </summary>
		private IEE subtreeInfos;
		private PVC treeAnalysis;
		private double horizontalSpacing = 10;
		private double verticalSpacing = 10;
		private double portOffset = 5;
		/// <summary>
		/// When set, OBE passes it to node.BS before the children are enumerated for arranging.
		/// </summary>
		internal IComparer Q;
		/// <summary>
		/// Default target ratio for row packing; a node can override it through the TN provider.
		/// </summary>
		private double aspectRatio = 1.41;
		
		protected FZE JE;
		/// <summary>
		/// Used for the distance of edge bends from nodes and as padding in subtree sizes.
		/// </summary>
		private double gap = 20;
		private object rootPlacement;
		private object routingPolicy;
		
		
		public RUE()
		{
			rootPlacement = FN;
			routingPolicy = ZN;
			EZE stage = UK;
			if (stage is WIC)
				((WIC) stage).PTE = false;
		}

		virtual public double HBE
		{
			set
			{
				horizontalSpacing = value;
			}
			get
			{
				return horizontalSpacing;
			}
		}

		virtual public double UBE
		{
			set
			{
				verticalSpacing = value;
			}
			get
			{
				return verticalSpacing;
			}
		}

		/// <summary>
		/// Order matters. JE must be set before any size or provider lookup, and every SubtreeInfo
		/// must exist before PlaceSubtree reads it. After placing, each edge collected by PCE.M has
		/// its path passed to EJE.U and is then passed to graph.UE.
		/// </summary>
		public override void TK(FZE graph)
		{
			if (!PCE.F(graph))
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			EJE.O(graph);
			JE = graph;
			UBE reversedEdges = PCE.M(graph);
			treeAnalysis = new PVC(graph);
			KSE root = treeAnalysis.P();
			subtreeInfos = graph.XS();
			CalculateSubtree(root);
			PlaceSubtree(root);
			graph.EC(subtreeInfos);
			while (!reversedEdges.G)
			{
				ABE edge = reversedEdges.US();
				EJE.U(graph.JC(edge));
				graph.UE(edge);
			}
			EJE.W(graph);
		}

		public override bool LK(FZE graph)
		{
			return PCE.F(graph);
		}

		/// <summary>
		/// Uses the TN provider's value when it is IConvertible. A null or any other value falls
		/// back to EBE.
		/// </summary>
		protected virtual double YBE(KSE node)
		{
			OBE ratios = JE.RE(TN);
			if (ratios != null)
			{
				object ratio = ratios.Q(node);
				if (ratio is IConvertible)
					return MAC.V((IConvertible) ratio);
				return EBE;
			}
			return EBE;
		}

		/// <summary>
		/// Children are sized first, so ArrangeChildren can read their SubtreeInfo. A leaf's box is
		/// just its own size.
		/// </summary>
		private SubtreeInfo CalculateSubtree(KSE node)
		{
			SubtreeInfo info = new SubtreeInfo();
			subtreeInfos.H(node, info);
			if (treeAnalysis.R(node))
			{
				info.Width = JE.SN(node);
				info.Height = JE.CN(node);
				return info;
			}

			object placement = BEE(node);
			object routing = XBE(node);
			for (REE children = node.YE(); children.O; children.G())
				CalculateSubtree(children.RE);

			LY childrenSize = ArrangeChildren(node, YBE(node));
			if (KN.Equals(placement))
			{
				info.Height = JE.CN(node) + 2 * gap + childrenSize.UE;
				info.Width = Math.Max(JE.SN(node), childrenSize.HE);
				info.ChildrenSize = childrenSize;
				return info;
			}

			double width = JE.SN(node);
			double height = JE.CN(node);
			// Example: a node of 30x20, a children block of 100x40 and a gap of 20 give below =
			// 140*100 = 14000 and beside = 170*80 = 13600.
			double areaBelow = Math.Max(width, childrenSize.HE + 2 * gap) * (height + childrenSize.UE + 2 * gap);
			double areaBeside = (width + 2 * gap + childrenSize.HE) * Math.Max(height, childrenSize.UE + 2 * gap);
			double totalHeight;
			// ArrangeChildren has just set RowCount. Several rows or horizontal routing reserve
			// 2*gap above the children; otherwise only verticalSpacing is reserved.
			if (info.RowCount > 1 || ZN.Equals(routing))
				totalHeight = 2 * gap + childrenSize.UE;
			else
				totalHeight = verticalSpacing + childrenSize.UE;

			double totalWidth;
			// FN picks beside unless below is smaller, so the example above goes beside. VN forces
			// beside, and any other value places the children below.
			bool beside = FN.Equals(placement) ? !(areaBelow < areaBeside) : VN.Equals(placement);
			if (beside)
			{
				info.Beside = true;
				totalHeight = Math.Max(totalHeight, height);
				totalWidth = width + childrenSize.HE + 2 * gap;
			}
			else
			{
				totalHeight += height;
				// Matches PlaceSubtree. Children start 2*gap from the node's left edge when the
				// node is wider than gap; otherwise they start after gap plus the node width.
				if (gap < width)
					totalWidth = Math.Max(width, childrenSize.HE + 2 * gap);
				else
					totalWidth = Math.Max(width, childrenSize.HE + gap + width);
			}

			info.Width = totalWidth;
			info.Height = totalHeight;
			info.ChildrenSize = childrenSize;
			return info;
		}

		/// <summary>
		/// Packs one box per child with EJE.YE and writes each child's offset back into its
		/// SubtreeInfo and the row count into the parent's. For vertical routing the boxes are
		/// built with height and width exchanged and packed with 1/ratio, and the offsets are read
		/// from the exchanged fields.
		/// </summary>
		private LY ArrangeChildren(KSE node, double ratio)
		{
			double horizontal = horizontalSpacing;
			double vertical = verticalSpacing;
			object routing = XBE(node);
			JY.DY[] boxes = new JY.DY[node.VE];
			JY bounds = new JY.DY();
			int rowCount;
			int index = 0;
			REE children = (new VSE(OBE(node))).OS();
			if (ZN.Equals(routing))
			{
				// Horizontal routing needs room for a bend row above each child, so gap joins the
				// vertical spacing; the other branch adds it to the horizontal spacing.
				vertical += gap;
				for (; children.O; children.G())
				{
					SubtreeInfo child = (SubtreeInfo) subtreeInfos.Q(children.RE);
					boxes[index++] = new JY.DY(0, 0, child.Width + horizontal, child.Height + vertical);
				}
				rowCount = EJE.YE(boxes, bounds, ratio, AME.S);
				index = 0;
				for (children.BE(); children.O; children.G())
				{
					SubtreeInfo child = (SubtreeInfo) subtreeInfos.Q(children.RE);
					JY.DY box = boxes[index++];
					child.X = box.S;
					child.Y = box.P;
				}
			}
			else
			{
				horizontal += gap;
				for (; children.O; children.G())
				{
					SubtreeInfo child = (SubtreeInfo) subtreeInfos.Q(children.RE);
					boxes[index++] = new JY.DY(0, 0, child.Height + vertical, child.Width + horizontal);
				}
				rowCount = EJE.YE(boxes, bounds, 1 / ratio, AME.S);
				bounds.V(bounds.G, bounds.O, bounds.BE, bounds.W);
				index = 0;
				for (children.BE(); children.O; children.G())
				{
					SubtreeInfo child = (SubtreeInfo) subtreeInfos.Q(children.RE);
					JY.DY box = boxes[index++];
					child.X = box.P;
					child.Y = box.S;
				}
			}

			SubtreeInfo info = (SubtreeInfo) subtreeInfos.Q(node);
			info.RowCount = rowCount;
			// The spacing added to every box is taken off the packed extent once.
			return new LY(bounds.W - bounds.O - horizontal, bounds.BE - bounds.G - vertical);
		}
		
		protected virtual REE OBE(KSE node)
		{
			if (Q != null)
				node.BS(Q);
			return node.YE();
		}

		virtual public IComparer GBE
		{
			set
			{
				Q = value;
			}
			get
			{
				return Q;
			}
		}
		
		/// <summary>
		/// Each child is moved to the origin of the children block plus its packed offset. Non-leaf
		/// children are recursed into before the edge to them is routed.
		/// </summary>
		private void PlaceSubtree(KSE node)
		{
			SubtreeInfo info = (SubtreeInfo) subtreeInfos.Q(node);
			object placement = BEE(node);
			object routing = XBE(node);
			double x;
			double y;
			if (KN.Equals(placement))
			{
				// With KN the children block sits 2*gap below the node, shifted left by half its
				// width from the node's YC.
				y = JE.BN(node) + JE.CN(node) + 2 * gap;
				x = JE.YC(node) - info.ChildrenSize.HE / 2;
			}
			else
			{
				double width = JE.SN(node);
				if (info.Beside)
				{
					if (info.RowCount > 1 || ZN.Equals(routing))
						y = JE.BN(node) + 2 * gap;
					else
						y = JE.BN(node) + verticalSpacing;
					x = JE.XC(node) + width + 2 * gap;
				}
				else
				{
					if (info.RowCount > 1 || ZN.Equals(routing))
						y = JE.BN(node) + JE.CN(node) + 2 * gap;
					else
						y = JE.BN(node) + JE.CN(node) + verticalSpacing;
					if (gap < width)
						x = JE.XC(node) + 2 * gap;
					else
						x = JE.XC(node) + gap + width;
				}
			}

			for (YBE edges = node.JE(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				KSE child = edge.G;
				SubtreeInfo childInfo = (SubtreeInfo) subtreeInfos.Q(child);
				JE.RN(child, x + childInfo.X, y + childInfo.Y);

				if (!treeAnalysis.R(child))
					PlaceSubtree(child);

				NQE path = JE.JC(edge);
				path.V();
				WBE(path, node, child, placement, routing);
			}
		}
		
		/// <summary>
		/// With KN the bends go down gap below the parent, then either across a row gap above the
		/// child or along a column beside the child. Other placements first set path.I from half
		/// the parent's size and portOffset.
		/// </summary>
		protected virtual void WBE(NQE path, KSE parent, KSE child, object placement, object routing)
		{
			SubtreeInfo info = (SubtreeInfo) subtreeInfos.Q(parent);
			double width = JE.SN(parent);
			double height = JE.CN(parent);
			double x;
			double y;
			if (KN.Equals(placement))
			{
				x = JE.YC(parent);
				y = JE.BN(parent) + height + gap;
				path.F(x, y);
				if (ZN.Equals(routing))
				{
					double rowY = JE.BN(child) - gap;
					path.F(x, rowY);
					path.F(JE.YC(child), rowY);
				}
				else
				{
					double columnX;
					// A child lying left of x is reached by a column on its right side; any other
					// child is reached by a column on its left side.
					if (JE.YC(child) < x)
						columnX = JE.XC(child) + JE.SN(child) + gap;
					else
						columnX = JE.XC(child) - gap;
					path.F(columnX, y);
					path.F(columnX, JE.OC(child));
				}
				return;
			}

			if (info.Beside)
			{
				path.I = new RY(0, -height / 2 + portOffset);
				x = JE.XC(parent) + width + gap;
				y = JE.BN(parent) + portOffset;
			}
			else
			{
				path.I = new RY(-width / 2 + portOffset, 0);
				x = JE.XC(parent) + portOffset;
				y = JE.BN(parent) + height + gap;
			}

			path.F(x, y);
			if (ZN.Equals(routing))
			{
				double rowY = JE.BN(child) - gap;
				path.F(x, rowY);
				path.F(JE.YC(child), rowY);
			}
			else
			{
				double columnX = JE.XC(child) - gap;
				path.F(columnX, y);
				path.F(columnX, JE.OC(child));
			}
		}
		
		/// <summary>
		/// A missing IN provider or a null value falls back to SEE; BEE does the same with RN and
		/// EEE.
		/// </summary>
		protected virtual object XBE(object item)
		{
			OBE routingPolicies = JE.RE(IN);
			if (routingPolicies != null)
			{
				object policy = routingPolicies.Q(item);
				if (policy != null)
					return policy;
				return SEE;
			}
			return SEE;
		}

		protected virtual object BEE(object item)
		{
			OBE rootPlacements = JE.RE(RN);
			if (rootPlacements != null)
			{
				object placement = rootPlacements.Q(item);
				if (placement != null)
					return placement;
				return EEE;
			}
			return EEE;
		}

		virtual public double EBE
		{
			set
			{
				aspectRatio = value;
			}
			get
			{
				return aspectRatio;
			}
		}

		virtual public object EEE
		{
			set
			{
				rootPlacement = value;
			}
			get
			{
				return rootPlacement;
			}
		}
		
		virtual public object SEE
		{
			set
			{
				routingPolicy = value;
			}
			get
			{
				return routingPolicy;
			}
		}
		
		virtual public double CEE
		{
			set
			{
				gap = value;
			}
			get
			{
				return gap;
			}
		}

		/// <summary>
		/// Width and Height cover the whole subtree, and X and Y are offsets inside the parent's
		/// children block. PlaceSubtree reuses Beside, RowCount and ChildrenSize to repeat the
		/// choices made while sizing.
		/// </summary>
		internal sealed class SubtreeInfo
		{
			internal double Width;
			internal double Height;
			internal double X;
			internal double Y;
			internal LY ChildrenSize;
			internal int RowCount;
			internal bool Beside;
		}
	}
}
