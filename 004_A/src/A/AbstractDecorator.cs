using System;
using System.Collections;
#pragma warning disable 108, 109
namespace A
{
	
	/// <summary> Layout stage that enlarges all nodes that are smaller than a
	/// minimum size before the core layouter runs and restores their original
	/// sizes afterwards, keeping the node centers found by the core layouter.
	/// </summary>
	public class MinNodeSizeStage : JG
	{
		private double minWidth;
		private double minHeight;
		
		/// <param name="cm">The core layouter.
		/// </param>
		/// <param name="i">The minimum width of the nodes.
		/// </param>
		/// <param name="d">The minimum height of the nodes.
		/// </param>
		public MinNodeSizeStage(YCE cm, double i, double d)
		{
			this.minHeight = d;
			this.minWidth = i;
			AV = cm;
		}
		
		/// <summary>
		/// With this constructor the minimum is one unit in each direction.
		/// </summary>
		public MinNodeSizeStage(YCE cm):this(cm, 1.0, 1.0)
		{
		}
		public override bool RF(FZE graph)
		{
			return LK(graph);
		}
		public override void PF(FZE graph)
		{
			// Nodes below the minimum are enlarged before the core layouter runs; the original
			// sizes are stored under the node so they can be restored afterwards. Nodes already at
			// or above both minimums are never touched or recorded.
			IEE originalSizes = graph.XS();
			VSE list = new VSE();
			REE nodeIterator = graph.IS();
			while (nodeIterator.O)
			{
				KSE node = nodeIterator.RE;
				LY size = graph.NN(node);
				// A node is enlarged when either dimension is too small, and only that dimension
				// grows. Example: with a minimum of 10 by 10, a 4 by 20 node becomes 10 by 20 and
				// the height stays unchanged.
				if (size.HE < this.minWidth || size.UE < minHeight)
				{
					originalSizes.H(node, size);
					graph.TN(node, System.Math.Max(this.minWidth, size.HE), System.Math.Max(minHeight, size.UE));
					list.M((object) node);
				}
				nodeIterator.G();
			}
			// The core layouter sees only the enlarged sizes, so the space it reserves for these
			// nodes is at least the minimum.
			TK(graph);
			REE enlargedIterator = list.OS();
			while (enlargedIterator.O)
			{
				KSE node = enlargedIterator.RE;
				LY originalSize = (LY) originalSizes.Q(node);
				// The center is read before the size is restored and written back afterwards.
				// Setting the size alone would keep a corner fixed and move the center; shrinking
				// about the center keeps the position the core layouter chose.
				RY center = graph.WC(node);
				graph.TN(node, originalSize);
				graph.LN(node, center);
				enlargedIterator.G();
			}
			// The temporary map has to be released once every enlarged node has been restored.
			graph.EC(originalSizes);
		}
	}
	
	/// <summary> Describes the padding that is kept free around a node.
	/// </summary>
	public sealed class NodeHalo
	{
		
		/// <summary> The padding above the node.
		/// </summary>
		public readonly double topPadding;
		
		/// <summary> The padding on the left of the node.
		/// </summary>
		public readonly double leftPadding;
		
		/// <summary> The padding below the node.
		/// </summary>
		public readonly double bottomPadding;
		
		/// <summary> The padding on the right of the node.
		/// </summary>
		public readonly double rightPadding;
		
		private NodeHalo(double top, double left, double bottom, double right)
		{
			this.topPadding = top;
			this.leftPadding = left;
			this.bottomPadding = bottom;
			this.rightPadding = right;
		}
		
		/// <summary> The data key used to register node halos as node data.
		/// </summary>
		public static readonly System.Object NODE_HALO_DPKEY = "y.layout.NodeHalo.NODE_HALO_DPKEY";
		
		/// <summary>A node halo without any padding.
		/// </summary>
		public static readonly NodeHalo NONE = Create(0);
		
		/// <summary>Creates a node halo. </summary>
		/// <param name="top">padding added above the node
		/// </param>
		/// <param name="left">padding added left of the node
		/// </param>
		/// <param name="bottom">padding added below the node
		/// </param>
		/// <param name="right">padding added right of the node
		/// </param>
		/// <returns> a node halo with the specified padding
		/// </returns>
		public static NodeHalo Create(double top, double left, double bottom, double right)
		{
			// Each side is checked on its own, so negative, NaN and infinite paddings are rejected
			// before any halo is built.
			assertPosDouble(top);
			assertPosDouble(left);
			assertPosDouble(bottom);
			assertPosDouble(right);
			return new NodeHalo(top, left, bottom, right);
		}
		
		/// <summary>Creates a node halo with the same padding on all sides. </summary>
		/// <param name="padding">the padding around the node
		/// </param>
		/// <returns> a node halo of the specified size
		/// </returns>
		public static NodeHalo Create(double padding)
		{
			assertPosDouble(padding);
			return new NodeHalo(padding, padding, padding, padding);
		}
		
		private static void assertPosDouble(double x)
		{
			// Zero is accepted, so NONE and halos that pad only some sides remain valid.
			if (x < 0)
				throw new System.ArgumentException(System.Convert.ToString(x));
			if (double.IsNaN(x) || double.IsInfinity(x))
				throw new System.ArgumentException(System.Convert.ToString(x));
		}
		
		/// <summary> Returns whether the given graph has a halo registered.
		/// </summary>
		/// <returns> true if there is a halo registered.
		/// </returns>
		public static bool isRegistered(FZE graph)
		{
			return graph.RE(NodeHalo.NODE_HALO_DPKEY) != null;
		}
		
		/// <summary> Returns the halo registered for the specified node of the
		/// specified graph.
		/// </summary>
		/// <param name="graph">the graph, on which the halo gets queried
		/// </param>
		/// <param name="node">the node for which to get the halo
		/// </param>
		/// <returns> the registered halo or <see cref="NONE"/> if there is none.
		/// </returns>
		public static NodeHalo lookup(FZE graph, KSE node)
		{
			OBE dp = graph.RE(NODE_HALO_DPKEY);
			if (dp != null)
			{
				// A registered provider may still return null for a node; that node then falls
				// back to NONE, the same as when no halo is registered at all.
				NodeHalo halo = (NodeHalo) dp.Q(node);
				if (halo != null)
				{
					return halo;
				}
			}
			return NodeHalo.NONE;
		}
		
		/// <summary> Returns the bounds of the node enlarged by its halo.
		/// </summary>
		public static AY GetBoundingBox(FZE G, KSE v)
		{
			FQE r = G.IC(v);
			NodeHalo m = lookup(G, v);
			// The box grows to the left and upward by the left and top paddings, and its size
			// grows by both paddings on each axis. Example: a node at (10, 20) of size 30 by 40
			// with padding 5 on all sides gives a box at (5, 15) of size 40 by 50.
			return new AY(r.R - m.leftPadding, r.K - m.topPadding, r.F + m.leftPadding + m.rightPadding, r.V + m.topPadding + m.bottomPadding);
		}
		public override bool Equals(System.Object o)
		{
			if (this == o)
			{
				return true;
			}
			if (o == null || GetType() != o.GetType())
			{
				return false;
			}
			
			NodeHalo that = (NodeHalo) o;
			
			// The comparisons use exact double equality. Inputs that are NaN are already rejected
			// in Create, so equality stays reflexive.
			if (that.bottomPadding != bottomPadding)
			{
				return false;
			}
			if (that.leftPadding != leftPadding)
			{
				return false;
			}
			if (that.rightPadding != rightPadding)
			{
				return false;
			}
			return that.topPadding == topPadding;
		}
		
		public override int GetHashCode()
		{
			int result;
			// Each double is folded to an int by XOR-ing its high 32 bits into its low 32 bits,
			// then combined with the usual multiplier of 31. Equal halos therefore always give
			// equal hash codes.
			long temp = MAC.V(topPadding);
			result = (int) (temp ^ (temp >> 32));
			temp = MAC.V(leftPadding);
			result = 31 * result + (int) (temp ^ (temp >> 32));
			temp = MAC.V(bottomPadding);
			result = 31 * result + (int) (temp ^ (temp >> 32));
			temp = MAC.V(rightPadding);
			result = 31 * result + (int) (temp ^ (temp >> 32));
			return result;
		}
	}
	
	/// <summary> Label candidate bound to a label layout.
	/// </summary>
	public class LabelCandidateImpl : DQE
	{
		public LabelCandidateImpl(RY position, LY size, object parameter, RQE owner) : base(position, size, parameter, (TQE) owner)
		{
		}
		public LabelCandidateImpl(TY box, object parameter, RQE owner, bool isInternal) : base(box, parameter, (TQE) owner, isInternal)
		{
		}
		public LabelCandidateImpl(RY position, LY size, object parameter, RQE owner, bool isInternal) : base(position, size, parameter, (TQE) owner, isInternal)
		{
		}
	}
	
	/// <summary> Label layout that holds an additional model reference.
	/// </summary>
	public class LabelLayoutImpl : HQE, RQE
	{
		private QQE model;
		public LabelLayoutImpl()
		{
		}
		public virtual QQE V
		{
			get
			{
				return model;
			}
			set
			{
				model = value;
			}
		}
	}
	
	/// <summary> Layout stage that brings the nodes and edges of the graph into
	/// the order defined by the comparable objects that are registered with the
	/// keys <see cref="COMPARABLE_NODE_DPKEY"/> and <see cref="COMPARABLE_EDGE_DPKEY"/>
	/// before the core layouter is invoked.
	/// </summary>
	public class NormalizingGraphElementOrderStage : JG
	{
		public NormalizingGraphElementOrderStage()
		{
		}
		public NormalizingGraphElementOrderStage(YCE core) : base(core)
		{
		}
		
		/// <summary> A data key for the comparable objects of the nodes.</summary>
		public static readonly System.Object COMPARABLE_NODE_DPKEY = "y.layout.NormalizingGraphElementOrderStage.COMPARABLE_NODE_DPKEY";
		
		/// <summary> A data key for the comparable objects of the edges.</summary>
		public static readonly System.Object COMPARABLE_EDGE_DPKEY = "y.layout.NormalizingGraphElementOrderStage.COMPARABLE_EDGE_DPKEY";
		
		/// <summary> Returns true, this stage can handle every graph.
		/// </summary>
		/// <param name="graph">the graph instance which gets queried.
		/// </param>
		public override bool RF(FZE graph)
		{
			return true;
		}
		
		/// <summary> Sorts the nodes and edges of the given graph and invokes the
		/// core layouter.
		/// </summary>
		/// <param name="graph">The graph to layout.
		/// </param>
		public override void PF(FZE graph)
		{
			KSE[] nodes = graph.VS();
			ABE[] edges = graph.AS();
			// Both comparable providers are required. If either one is missing, the stage throws
			// before it changes the graph, and the core layouter is not run.
			OBE nodeDp = graph.RE(COMPARABLE_NODE_DPKEY);
			OBE edgeDp = graph.RE(COMPARABLE_EDGE_DPKEY);
			
			if (nodeDp != null)
			{
				if (edgeDp != null)
				{
					System.Collections.IComparer nodeComp = TLE.V(nodeDp);
					TLE.Z((System.Array) nodes, nodeComp);
					System.Collections.IComparer edgeComp = TLE.V(edgeDp);
					TLE.Z((System.Array) edges, edgeComp);
				}
				else
				{
					throw new System.InvalidOperationException("Required DataProvider not registered with graph using key COMPARABLE_EDGE_DPKEY.");
				}
			}
			else
			{
				throw new System.InvalidOperationException("Required DataProvider not registered with graph using key COMPARABLE_NODE_DPKEY.");
			}
			
			// remove edges and nodes
			for (int i = 0; i < edges.Length; i++)
			{
				graph.YE(edges[i]);
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				graph.YE(nodes[i]);
			}
			
			// reinsert them in sorted order
			for (int i = 0; i < nodes.Length; i++)
			{
				graph.OE(nodes[i]);
			}
			for (int i = 0; i < edges.Length; i++)
			{
				graph.OE(edges[i]);
			}
			// Edges get a second pass after reinsertion so their order in the nodes' adjacency
			// follows the sorted order too.
			for (int i = 0; i < edges.Length; i++)
			{
				graph.GE(edges[i]);
			}
			
			TK(graph);
		}
		
		/// <summary> Stores the index of each node and edge of the graph in the given maps.
		/// </summary>
		public static void storeIndices(zaldaNia.jalsaTro.Algorithms.Graph graph, WBE dp, WBE dp2)
		{
			REE nit = graph.IS();
			while (nit.O)
			{
				KSE node = nit.RE;
				// This records the current index of every node and edge. It can serve as the
				// comparable data for this stage so that the existing order is kept.
				dp.H(node, (object) node.U);
				nit.G();
			}
			YBE eit = graph.ZS();
			while (eit.O)
			{
				ABE edge = eit.PE;
				dp2.H(edge, (object) edge.U);
				eit.G();
			}
		}
	}
	
	/// <summary> Rotates or mirrors the graph so that the core layouter can work
	/// in its default direction. Nodes, edge paths, labels, port constraints,
	/// halos, insets and sizes are transformed before the core layouter runs
	/// and transformed back afterwards.
	/// </summary>
	public class OrientationLayout : JG
	{
		internal OBE sourcePortConstraints;
		internal OBE targetPortConstraints;
		internal OBE sourcePortConstraintWrapper;
		internal OBE targetPortConstraintWrapper;
		
		private WBE origEG;
		private WBE origNL;
		private sbyte orientation;
		
		public OrientationLayout(YCE cm):this()
		{
			AV = cm;
			Orientation = VME.S;
		}
		
		/// <summary>
		/// A default of 4 sets only the bit that isMirrored checks for orientation 2.
		/// </summary>
		private int mirrorMask = 0x4;
		private bool considerEdgeLabels = true;
		
		public OrientationLayout()
		{
			origEG = null;
			origNL = null;
		}
		
		public OrientationLayout(VME orientation)
		{
			origEG = null;
			origNL = null;
			Orientation = orientation;
		}
		
		private static readonly string PARTITION_ORIENTATION_DPKEY = "PARTITION_ORIENTATION_DPKEY";
		
		/// <summary> Defines the orientation of the graph.</summary>
		public virtual VME Orientation
		{
			get
			{
				return (VME) orientation;
			}
			set
			{
				orientation = (sbyte) value;
			}
		}
		
		/// <summary> Defines for which orientations the graph is mirrored.
		/// </summary>
		public virtual QME MirrorMask
		{
			get
			{
				return (QME) mirrorMask;
			}
			set
			{
				mirrorMask = (int) value;
			}
		}
		
		/// <summary> Returns whether the current orientation exchanges the roles
		/// of width and height.
		/// </summary>
		/// <returns> true if width and height exchange.
		/// </returns>
		public virtual bool SwapsWidthAndHeight
		{
			get
			{
				// Orientations 1 and 3 turn the layout by a quarter, so node width and height
				// change places. Orientations 0 and 2 keep them as they are.
				return orientation == 1 || orientation == 3;
			}
		}
		
		/// <summary> Defines whether edge labels are transformed, too.</summary>
		public virtual bool ConsiderEdgeLabels
		{
			get
			{
				return considerEdgeLabels;
			}
			set
			{
				considerEdgeLabels = value;
			}
		}
		
		public override bool RF(FZE graph)
		{
			return LK(graph);
		}
		
		/// <summary> Transforms the graph, invokes the core layouter and transforms
		/// the result back.</summary>
		/// <param name="graph">the graph to lay out.
		/// </param>
		public override void PF(FZE graph)
		{
			// The stage registers itself under this key for as long as the core layouter runs, and
			// the key is removed again before returning.
			graph.LC(PARTITION_ORIENTATION_DPKEY, TDC.L(this));
			InverseProxy proxy = new InverseProxy(this);
			
			VCE context = VCE.CE(graph);
			if (context != null)
			{
				// The proxy is registered in the context only during the core run. This lets other
				// stages map points between the two orientations for this run.
				context.SE(this, proxy);
			}
			// These maps are needed only between port and unport, so they are created here and
			// cleared afterwards. Edge label descriptors are restored from them.
			origEG = TJC.F();
			origNL = TJC.F();
			portLayoutData(graph);
			// The graph is transformed and transformed back even if no core layouter is set.
			if (AV != null)
			{
				TK(graph);
			}
			unportLayoutData(graph);
			origEG = null;
			origNL = null;
			if (context != null)
			{
				context.EE(this, proxy);
			}
			graph.TC(PARTITION_ORIENTATION_DPKEY);
		}
		
		
		/// <summary> Determines whether the graph is mirrored for the given orientation.
		/// </summary>
		public virtual bool isMirrored(VME orientationStyle)
		{
			bool result = false;
			// Every orientation has its own bit in the mask: 0 uses bit 1, 1 uses bit 8, 2 uses
			// bit 4 and 3 uses bit 2. Any other value is never mirrored.
			switch ((sbyte) orientationStyle)
			{
				
				case 1: 
					result = (mirrorMask & 8) != 0;
					break;
				
				case 3: 
					result = (mirrorMask & 2) != 0;
					break;
				
				default: 
					result = false;
					break;
				
				case 0: 
					result = (mirrorMask & 1) != 0;
					break;

                case 2:

					result = (mirrorMask & 4) != 0;
					break;
				}
			return result;
		}
		
		/// <summary> Transforms the layout data of the given graph.</summary>
		protected internal virtual void portLayoutData(FZE G)
		{
			// Sizes are wrapped last and unwrapped last as well. The node pass swaps dimensions
			// directly and does not read the size data.
			portNodes(G);
			portEdges(G);
			portPortConstraints(G);
			portLabels(G);
			portNodeHalos(G);
			portInsets(G);
			portSizes(G);
		}
		
		/// <summary> Transforms the layout data of the given graph back.</summary>
		protected internal virtual void unportLayoutData(FZE G)
		{
			unportNodes(G);
			unportEdges(G);
			unportPortConstraints(G);
			unportLabels(G);
			unportNodeHalos(G);
			unportInsets(G);
			unportSizes(G);
		}
		
		private void portSizes(FZE G)
		{
			OBE sizes = G.RE(GIC.R);
			if (sizes != null)
			{
				sizes = new SizeProvider(this, sizes);
				G.LC(GIC.R, sizes);
			}
		}
		
		private void unportSizes(FZE G)
		{
			OBE sizes = G.RE(GIC.R);
			if (sizes != null)
			{
				// This cast assumes portSizes wrapped the sizes data. If the key is replaced
				// during the core run, the cast throws.
				sizes = ((SizeProvider) sizes).dp;
				G.TC(GIC.R);
				G.LC(GIC.R, sizes);
			}
		}
		
		private void portNodeHalos(FZE G)
		{
			OBE csd = G.RE(NodeHalo.NODE_HALO_DPKEY);
			if (csd != null)
			{
				G.LC(NodeHalo.NODE_HALO_DPKEY, new NodeHaloProvider(this, csd));
			}
		}
		
		private void unportNodeHalos(FZE G)
		{
			OBE csd = G.RE(NodeHalo.NODE_HALO_DPKEY);
			// The type check keeps halo data that was replaced during the core run in place
			// instead of unwrapping it.
			if (csd is NodeHaloProvider)
			{
				G.TC(NodeHalo.NODE_HALO_DPKEY);
				G.LC(NodeHalo.NODE_HALO_DPKEY, ((NodeHaloProvider) csd).dp);
			}
		}
		
		private void portInsets(FZE G)
		{
			OBE insets = G.RE(GIC.T);
			// Insets are only transformed when this check on the graph passes. Otherwise they are
			// left in their original orientation.
			if (OIC.EE(G))
			{
				if (insets != null)
				{
					insets = new InsetsProvider(this, insets);
					G.LC(GIC.T, insets);
				}
			}
		}
		
		private void unportInsets(FZE G)
		{
			OBE insets = G.RE(GIC.T);
			if (OIC.EE(G))
			{
				if (insets is InsetsProvider)
				{
					insets = ((InsetsProvider) insets).dp;
					G.TC(GIC.T);
					G.LC(GIC.T, insets);
				}
			}
		}
		
		private void portNodes(FZE G)
		{
			REE niter = G.IS();
			while (niter.O)
			{
				RY center = G.WC(niter.RE);
				if (SwapsWidthAndHeight)
				{
					FQE dim = G.JC(niter.RE);
					// The dimensions are swapped in place. Applying the same swap again in
					// unportNodes restores them.
					dim.Z(dim.V, dim.F);
				}
				// Only the center is transformed, so a node keeps its center through the round
				// trip even when its width and height are swapped.
				G.LN(niter.RE, transform(center));
				niter.G();
			}
		}
		
		private void unportNodes(FZE G)
		{
			REE niter = G.IS();
			while (niter.O)
			{
				RY center = G.WC(niter.RE);
				if (SwapsWidthAndHeight)
				{
					FQE dim = G.JC(niter.RE);
					dim.Z(dim.V, dim.F);
				}
				G.LN(niter.RE, inverseTransform(center));
				niter.G();
			}
		}
		
		private void portEdges(FZE G)
		{
			YBE eiter = G.ZS();
			
			while (eiter.O)
			{
				NQE rb = G.ZC(eiter.PE);
				
				RY temp = rb.I;
				rb.I = transform(temp);
				
				temp = rb.Z;
				rb.Z = transform(temp);
				int i = 0;
				// Bends are transformed one by one. Both end points are set through separate
				// properties and are transformed before the bends.
				while (i < rb.T())
				{
					temp = transform(rb.R(i));
					rb.K(i, temp.T, temp.R);
					i++;
				}
				eiter.G();
			}
		}
		
		private void unportEdges(FZE G)
		{
			YBE eiter = G.ZS();
			
			while (eiter.O)
			{
				NQE rb = G.ZC(eiter.PE);
				
				RY temp = rb.I;
				rb.I = inverseTransform(temp);
				
				temp = rb.Z;
				rb.Z = inverseTransform(temp);
				int i = 0;
				while (i < rb.T())
				{
					temp = inverseTransform(rb.R(i));
					rb.K(i, temp.T, temp.R);
					i++;
				}
				eiter.G();
			}
		}
		
		/// <summary> Transforms the given point forward or back.
		/// </summary>
		protected virtual RY transform(RY r, bool flag)
		{
			if (!flag)
			{
				return inverseTransform(r);
			}
			else
			{
				return transform(r);
			}
		}
		
		/// <summary> Transforms the given point according to the orientation.
		/// </summary>
		protected internal virtual RY transform(RY p)
		{
			// Unmirrored orientations are quarter or half turns about the origin. For example,
			// orientation 2 maps (3, 5) to (-3, -5).
			if (!isMirrored((VME) orientation))
			{
				switch (orientation)
				{
					
					case 3: 
						return new RY(p.R, - p.T);
					
					case 2: 
						return new RY(- p.T, - p.R);
					
					case 1: 
						return new RY(- p.R, p.T);

					default: 
						return p;
					}
			}
			
			switch (orientation)
			{
				
				case 0: 
					// The mirrored cases read members of the point that the unmirrored cases do
					// not read. Mirroring is its own inverse, so inverseTransform repeats these
					// cases exactly.
					return new RY(- p.S, p.P);
				
				case 3: 
					return new RY(- p.R, - p.T);
				
				case 2: 
					return new RY(p.T, - p.R);
				
				case 1: 
					return new RY(p.R, p.T);

				default: 
					return p;
				}
		}
		
		/// <summary> Transforms the given point back according to the orientation.
		/// </summary>
		protected internal virtual RY inverseTransform(RY p)
		{
			if (!isMirrored((VME) orientation))
			{
				switch (orientation)
				{
					
					// Orientations 1 and 3 swap their formulas here compared with transform, so a
					// forward step followed by this step returns the original point.
					case 3: 
						return new RY(- p.R, p.T);
					
					case 2: 
						return new RY(- p.T, - p.R);
					
					case 1: 
						return new RY(p.R, - p.T);

					default: 
						return p;
					}
			}
			
			switch (orientation)
			{
				
				case 0: 
					return new RY(- p.S, p.P);
				
				case 3: 
					return new RY(- p.R, - p.T);
				
				case 2: 
					return new RY(p.T, - p.R);
				
				case 1: 
					return new RY(p.R, p.T);

				default: 
					return p;
				}
		}
		
		private void unportPortConstraints(FZE G)
		{
			if (sourcePortConstraints != null)
			{
				// The original providers are put back under the same keys, replacing the wrappers,
				// and the fields are cleared so a later run starts fresh.
				G.LC(VHE.S, sourcePortConstraints);
				sourcePortConstraints = null;
				sourcePortConstraintWrapper = null;
			}
			if (targetPortConstraints != null)
			{
				G.LC(VHE.P, targetPortConstraints);
				targetPortConstraints = null;
				targetPortConstraintWrapper = null;
			}
		}
		
		private void portPortConstraints(FZE G)
		{
			// The original providers are kept in fields so that unport can restore them without
			// unwrapping.
			sourcePortConstraints = G.RE(VHE.S);
			if (sourcePortConstraints != null)
			{
				sourcePortConstraintWrapper = new PortConstraintProvider(this, sourcePortConstraints);
				G.LC(VHE.S, sourcePortConstraintWrapper);
			}
			targetPortConstraints = G.RE(VHE.P);
			if (targetPortConstraints != null)
			{
				targetPortConstraintWrapper = new PortConstraintProvider(this, targetPortConstraints);
				G.LC(VHE.P, targetPortConstraintWrapper);
			}
		}
		
		private void unportLabels(FZE G)
		{
			transformLabels(G, false);
		}
		
		private void portLabels(FZE G)
		{
			transformLabels(G, true);
		}
		
		private void transformLabels(FZE G, bool N)
		{
			transformNodeLabels(G, N);
			if (ConsiderEdgeLabels)
				transformEdgeLabels(G, N);
		}
		
		private void transformEdgeLabels(FZE G, bool N)
		{
			OBE labelDp = G.RE(JDE.S);
			if (labelDp != null)
			{
				YBE ge = G.ZS();
				while (ge.O)
				{
					ZDE[] labels = (ZDE[]) labelDp.Q(ge.PE);
					if (labels != null && labels.Length > 0)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							transformEdgeLabel(labels[i], N);
						}
					}
					ge.G();
				}
			}
		}
		
		private void transformNodeLabels(FZE G, bool N)
		{
			OBE labelDp = G.RE(JDE.P);
			if (labelDp != null)
			{
				REE ge = G.IS();
				while (ge.O)
				{
					ZDE[] labels = (ZDE[]) labelDp.Q(ge.RE);
					if (labels != null && labels.Length > 0)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							transformNodeLabel(labels[i], N);
						}
					}
					ge.G();
				}
			}
		}
		
		private void transformNodeLabel(ZDE label, bool N)
		{
			RY center = transform(new RY(label.V + label.R / 2d, label.I + label.K / 2d), N);
			// The label's up vector is transformed along with its center, so the label turns with
			// the layout.
			RY up = transform(new RY(label.L.OE, label.L.GE), N);
			label.L.YE(up.S, up.P);
			// The new position is taken from the transformed center minus half of the label's
			// size. The label keeps its original width and height.
			double x = center.T - label.R / 2d;
			double y = center.R - label.K / 2d;
			label.F(x, y);
		}
		
		private void transformEdgeLabel(ZDE label, bool N)
		{
			RY center = transform(new RY(label.V + label.R / 2d, label.I + label.K / 2d), N);
			RY up = transform(new RY(label.L.OE, label.L.GE), N);
			label.L.YE(up.S, up.P);
			double x = center.T - label.R / 2d;
			double y = center.R - label.K / 2d;
			label.F(x, y);
			// Rotation alone leaves the label model descriptor unchanged. Only a mirrored layout
			// needs its side preference flipped.
			if (!isMirrored((VME) orientation))
			{
				return;
			}
			if (!N)
			{
				// On the way back, the descriptor that was saved before the core run is restored.
				// Labels whose descriptor was never changed are left as they are.
				AHE original = (AHE) origEG.Q(label);
				if (original != null)
				{
					label.Q = original;
				}
				return;
			}
			AHE descriptor = label.Q;
			// The side is rebuilt from the descriptor's flags. If it already matches the stored
			// value, nothing is swapped or recorded.
			int side = 0;
			if (descriptor.RE)
			{
				side |= 8;
			}
			if (descriptor.TE)
			{
				side |= 32;
			}
			if (descriptor.KE)
			{
				side |= 16;
			}
			if ((sbyte) descriptor.O == side)
			{
				return;
			}
			origEG.H(label, descriptor);
			// Mirrored copies are cached per original descriptor, so labels that share a
			// descriptor also share a single copy during this run.
			AHE mirrored = (AHE) origNL.Q(descriptor);
			if (mirrored == null)
			{
				mirrored = new AHE(descriptor);
				mirrored.O = (FME) side;
				origNL.H(descriptor, mirrored);
			}
			label.Q = mirrored;
		}
		
		/// <summary> Transforms the given insets according to the orientation.
		/// </summary>
		public virtual MY transformInsets(MY rect)
		{
			if (!isMirrored((VME) orientation))
			{
				switch (orientation)
				{
					case 1:
						return new MY(rect.P, rect.L, rect.T, rect.S);
					case 2:
						return new MY(rect.L, rect.T, rect.S, rect.P);
					case 3:
						return new MY(rect.T, rect.S, rect.P, rect.L);
				}
				return rect;
			}
			switch (orientation)
			{
				case 3: 
					return new MY(rect.T, rect.L, rect.P, rect.S);
				case 2: 
					return new MY(rect.L, rect.P, rect.S, rect.T);
				case 1: 
					return new MY(rect.P, rect.S, rect.T, rect.L);
				default: 
					// A mirrored orientation 0 still permutes the insets, even though it applies
					// no rotation.
					return new MY(rect.S, rect.T, rect.L, rect.P);
			}
		}
		
		/// <summary> Transforms the given node halo according to the orientation.
		/// </summary>
		public virtual NodeHalo transformHalo(NodeHalo csd)
		{
			if (!isMirrored((VME) orientation))
			{
				switch (orientation)
				{
					case 1:
						return NodeHalo.Create(csd.leftPadding, csd.bottomPadding, csd.rightPadding, csd.topPadding);
					case 2:
						return NodeHalo.Create(csd.bottomPadding, csd.rightPadding, csd.topPadding, csd.leftPadding);
					case 3:
						return NodeHalo.Create(csd.rightPadding, csd.topPadding, csd.leftPadding, csd.bottomPadding);
				}
				return csd;
			}
			switch (orientation)
			{
				case 3: 
					return NodeHalo.Create(csd.rightPadding, csd.bottomPadding, csd.leftPadding, csd.topPadding);
				case 2: 
					return NodeHalo.Create(csd.bottomPadding, csd.leftPadding, csd.topPadding, csd.rightPadding);
				case 1: 
					return NodeHalo.Create(csd.leftPadding, csd.topPadding, csd.rightPadding, csd.bottomPadding);
				default: 
					return NodeHalo.Create(csd.topPadding, csd.rightPadding, csd.bottomPadding, csd.leftPadding);
			}
		}
		
		/// <summary> Transforms the given size according to the orientation.
		/// </summary>
		public virtual LY transformSize(LY S)
		{
			switch (orientation)
			{
				case 1: 
				case 3: 
					// Width and height change places for orientations 1 and 3 in both directions,
					// which makes this transformation its own inverse.
					return new LY(S.UE, S.HE);
				default: 
					return new LY(S.HE, S.UE);
			}
		}
		
		internal class InsetsProvider : PO
		{
			internal OBE dp;
			private readonly OrientationLayout layout;
			internal InsetsProvider(OrientationLayout layout, OBE dp)
			{
				this.layout = layout;
				this.dp = dp;
			}
			public override System.Object Q(System.Object key)
			{
				MY rect = MAC.S(dp.Q(key));
				if (rect != null)
				{
					return layout.transformInsets(rect);
				}
				return rect;
			}
		}
		
		internal class NodeHaloProvider : PO
		{
			internal OBE dp;
			private readonly OrientationLayout layout;
			internal NodeHaloProvider(OrientationLayout layout, OBE dp)
			{
				this.layout = layout;
				this.dp = dp;
			}
			public override System.Object Q(System.Object key)
			{
				// Values that are not halos, null included, are returned as null, so lookup falls
				// back to NONE.
				if (dp.Q(key) is NodeHalo)
				{
					NodeHalo csd = (NodeHalo) dp.Q(key);
					return layout.transformHalo(csd);
				}
				return null;
			}
		}
		
		internal class SizeProvider : PO
		{
			internal OBE dp;
			private readonly OrientationLayout layout;
			internal SizeProvider(OrientationLayout layout, OBE dp)
			{
				this.layout = layout;
				this.dp = dp;
			}
			public override System.Object Q(System.Object key)
			{
				System.Object value = this.dp.Q(key);
				if (value is LY)
				{
					value = layout.transformSize((LY) value);
				}
				return value;
			}
		}
		
		private class PortConstraintProvider : PO
		{
			internal OBE dp;
			private readonly OrientationLayout layout;
			internal PortConstraintProvider(OrientationLayout layout, OBE dp)
			{
				this.layout = layout;
				this.dp = dp;
			}
			public override System.Object Q(System.Object key)
			{
				RHE constraint = (RHE) dp.Q(key);
				// A null constraint, or one flagged this way, is passed through without change.
				if (constraint == null || constraint.W)
				{
					return constraint;
				}
				bool strong = constraint.D;
				sbyte orientation = (sbyte) layout.Orientation;
				int side = (sbyte) constraint.J;
				int newSide = layout.isMirrored((VME) orientation) ? mirrorSide(orientation, side) : rotateSide(orientation, side);
				// A result of 0 means the side has no mapping for this orientation, so the
				// original constraint is used.
				if (newSide == 0)
				{
					return constraint;
				}
				// A new constraint is built each time and keeps the original strong flag. The
				// provider it wraps is never modified.
				return RHE.PE((DME) newSide, strong);
			}
			
			/// <summary>
			/// Each turn maps the four single-bit sides 1, 2, 4 and 8 onto one another. Orientation
			/// 0 is not a turn, so it maps nothing and returns 0.
			/// </summary>
			private static int rotateSide(sbyte orientation, int side)
			{
				switch (orientation)
				{
					case 1:
						switch (side)
						{
							case 1: return 4;
							case 2: return 8;
							case 4: return 2;
							case 8: return 1;
						}
						break;
					case 2:
						switch (side)
						{
							case 1: return 2;
							case 2: return 1;
							case 4: return 8;
							case 8: return 4;
						}
						break;
					case 3:
						switch (side)
						{
							case 1: return 8;
							case 2: return 4;
							case 4: return 1;
							case 8: return 2;
						}
						break;
				}
				return 0;
			}
			
			/// <summary>
			/// Mirroring orientation 0 swaps only sides 4 and 8, and mirroring orientation 2 swaps
			/// only 1 and 2. The sides they leave out keep their constraint.
			/// </summary>
			private static int mirrorSide(sbyte orientation, int side)
			{
				switch (orientation)
				{
					case 0:
						switch (side)
						{
							case 4: return 8;
							case 8: return 4;
						}
						break;
					case 1:
						switch (side)
						{
							case 1: return 8;
							case 2: return 4;
							case 4: return 2;
							case 8: return 1;
						}
						break;
					case 2:
						switch (side)
						{
							case 1: return 2;
							case 2: return 1;
						}
						break;
					case 3:
						switch (side)
						{
							case 1: return 4;
							case 2: return 8;
							case 4: return 1;
							case 8: return 2;
						}
						break;
				}
				return 0;
			}
		}
		
		/// <summary> Gives access to the coordinate transformation of this layouter.</summary>
		public sealed class InverseProxy
		{
			private readonly OrientationLayout layout;
			
			internal InverseProxy(OrientationLayout layout)
			{
				this.layout = layout;
			}
			
			/// <summary> Transforms the given point back to the original orientation.</summary>
			public RY inverseTransform(RY point)
			{
				// This calls the layout's current transformation, so the proxy follows any later
				// change to its orientation or mirror mask.
				return layout.inverseTransform(point);
			}
			/// <summary> Transforms the given point to the layout orientation.</summary>
			public RY transform(RY point)
			{
				return layout.transform(point);
			}
		}
	}
}
