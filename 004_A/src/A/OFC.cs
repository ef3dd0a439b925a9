using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// This layouter arranges a tree. The children of a node are placed side by side
	/// using the contours of their subtrees, and the nodes of each depth level share a layer.
	///
	/// This layouter processes only trees (undirected acyclic graphs where each node except the root
	/// node has exactly one parent).
	internal class OFC:NO
	{
		// Child arrangement styles
		public const int ccx = 0;
		public const int ccy = 1;
		public const int ccz = 2;

		// Tree layout styles
		public const int cda = 0;
		public const int cdb = 1;
		
		private const bool Verbose = false;
		private PVC tree;
		private FZE graph;
		private System.Collections.IComparer comparator;
		private IEE subtreeMap;
		private int layoutStyle;
		private int childStyle;
		private double minimumBreadth = 20.0;
		private double minimumLevelDistance = 40.0;
		
		public OFC()
		{
			this.comparator = new HYC();
		}
		
		
		///
		/// Returns the comparator to be used for sorting the incident edges
		/// of a node.
		///
		/// <returns>the comparator to be used for sorting the incident edges
		/// of a node.</returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual System.Collections.IComparer K()
		{
			return this.comparator;
		}
		
		///
		/// Sets the comparator to be used for sorting the incident edges of a
		/// node. The default is to use an instance of {@link HYC}.
		///
		/// <param name="comparator">the comparator to set.</param>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual void S(System.Collections.IComparer comparator)
		{
			this.comparator = comparator;
		}
		
		///
		/// Returns the style of the children arrangement.
		///
		/// <returns>the style of the children arrangement.</returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual int R()
		{
			return this.childStyle;
		}
		
		///
		/// Sets the style of the children arrangement.
		///
		[System.Runtime.CompilerServices.SpecialName]
        public virtual void S(int childStyle)
		{
			this.childStyle = childStyle;
		}
		
		///
		/// Returns the layout style for the tree.
		///
		/// <returns>the layout style for the tree.</returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual int L()
		{
			return this.layoutStyle;
		}
		
		///
		/// Sets the layout style for the tree.
		///
		[System.Runtime.CompilerServices.SpecialName]
        public virtual void P(int layoutStyle)
		{
			this.layoutStyle = layoutStyle;
		}
		
		///
		/// Returns the distance (in x-direction) between the children of a node.
		///
		/// The default is 20.0.
		///
		/// <returns>the distance (in x-direction) between children of a node.</returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual double T()
		{
			return this.minimumBreadth;
		}
		
		///
		/// Sets the distance (in x-direction) between the children of a node.
		///
		[System.Runtime.CompilerServices.SpecialName]
        public virtual void S(double breadth)
		{
			this.minimumBreadth = breadth;
		}
		
		///
		/// Returns the distance (in y-direction) between a node and its children.
		///
		/// The default is 40.0.
		///
		/// <returns>the distance (in y-direction) between a node and its children.</returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual double P()
		{
			return this.minimumLevelDistance;
		}
		
		///
		/// Sets the distance (in y-direction) between a node and its children.
		///
		[System.Runtime.CompilerServices.SpecialName]
        public virtual void P(double distance)
		{
			this.minimumLevelDistance = distance;
		}
		
		public override bool LK(FZE graph)
		{
			return PCE.F(graph);
		}
		
		///
		/// Performs the layout calculation.
		///
		/// <param name="graph">The graph to be layouted.</param>
		public override void TK(FZE graph)
		{
			if (!LK(graph))
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			
			// The loop at the end handles every edge in this list, whether or not the layout step
			// ran.
			UBE reversedEdges = PCE.M(graph);
			this.graph = graph;
			this.tree = new PVC(graph);
			EJE.O(graph);
			this.subtreeMap = graph.XS();
			if (!graph.CS)
			{
				this.SortAdjacencyLists();
				KSE root = this.tree.P();
				this.CalculateSubtree(root);
				this.AssignXCoordinates(this.tree);
				this.AssignLayerCoordinates(this.tree);
			}
			while (!reversedEdges.G)
			{
				ABE edge = reversedEdges.US();
				EJE.U(graph.JC(edge));
				graph.UE(edge);
			}
			// Returns the node map taken from XS above; nothing reads subtreeMap after this.
			graph.EC(this.subtreeMap);
		}
		
		///
		/// Sorts the adjacency list of each node according to this instance's
		/// comparator.
		///
		private void  SortAdjacencyLists()
		{
			if (this.comparator != null)
			{
				for (REE rEE = this.graph.IS(); rEE.O; rEE.G())
				{
					rEE.RE.BS(this.comparator);
				}
			}
		}
		
		private void  CollectMaximumHeights(double[] heights, int depth, KSE node)
		{
			heights[depth] = System.Math.Max(heights[depth], this.graph.CN(node));
			for (REE rEE = node.YE(); rEE.O; rEE.G())
			{
				this.CollectMaximumHeights(heights, depth + 1, rEE.RE);
			}
		}
		
		///
		/// Assigns layer coordinates to all nodes and sets the ports and bends of the edges.
		///
		private void  AssignLayerCoordinates(PVC tree)
		{
			MBE[] levels = this.CreateDepthLevels(tree);
			
			double[] levelHeights = new double[levels.Length];
			
			for (int i = 0; i < levels.Length; i++)
			{
				MBE level = levels[i];
				double maxHeight = 0.0;
				for (JU jU = level.JE(); jU.O; jU.G())
				{
					KSE node = (KSE) jU.SE;
					maxHeight = System.Math.Max(maxHeight, this.graph.CN(node));
				}
				
				levelHeights[i] = maxHeight;
			}
			
			// Starting one distance above 0 puts the bottom of level 0 at its own height. Example:
			// heights 30 and 50 with distance 40 give bottoms at 30 and 120, centers at 15 and 95.
			double y = -this.minimumLevelDistance;
			for (int i = 0; i < levels.Length; i++)
			{
				y = y + this.minimumLevelDistance + levelHeights[i];
				MBE level = levels[i];
				for (JU jU = level.JE(); jU.O; jU.G())
				{
					KSE node = (KSE) jU.SE;
					// x is kept; every node of a level is centered on the same y whatever its
					// height.
					this.graph.LN(node, this.graph.YC(node), y - levelHeights[i] / 2.0);
				}
			}
			
			if (this.childStyle == 1)
			{
				for (YBE yBE = this.graph.ZS(); yBE.O; yBE.G())
				{
					ABE edge = yBE.PE;
					FQE sourceSize = this.graph.IC(edge.O);
					// Ports are offsets from node centers: the source port sits half the source
					// height toward +y, the target port half the target height toward -y.
					this.graph.HN(edge, new RY(0.0, sourceSize.V / 2.0));
					FQE targetSize = this.graph.IC(edge.G);
					this.graph.UN(edge, new RY(0.0, (- targetSize.V) / 2.0));
				}
			}
			else if (this.childStyle == 2)
			{
				for (REE rEE = this.graph.IS(); rEE.O; rEE.G())
				{
					KSE node = rEE.RE;
					if (node.VE <= 0)
					{
						continue;
					}
					// Spreads the out ports evenly over the node width. Example: width 60 with 3
					// children gives step 20 and ports at -20, 0 and 20. The check above keeps
					// leaves out of the division.
					double step = this.graph.SN(node) / node.VE;
					double portX = -this.graph.SN(node) / 2.0 + step / 2.0;
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						this.graph.HN(edge, new RY(portX, this.graph.CN(node) / 2.0));
						this.graph.UN(edge, new RY(0.0, -this.graph.CN(edge.G) / 2.0));
						portX += step;
					}
				}
			}
			
			if (this.layoutStyle == 1)
			{
				double levelBottom = levelHeights[0];
				// Adds two bends to each edge of a node with at least two children, 1/2.5 of the
				// distance above the next level's top. Example: level 0 height 30 and distance 40
				// put the bends at y 54. The last level has no children and is skipped.
				for (int i = 0; i < levels.Length - 1; i++)
				{
					MBE level = levels[i];
					double nextLevelTop = levelBottom + this.minimumLevelDistance;
					for (JU jU = level.JE(); jU.O; jU.G())
					{
						KSE node = (KSE) jU.SE;
						if (node.VE <= 1)
						{
							continue;
						}
						for (YBE yBE = node.JE(); yBE.O; yBE.G())
						{
							ABE edge = yBE.PE;
							MBE points = this.graph.VN(edge);
							points.M(new RY(this.graph.YN(edge).T, nextLevelTop - this.minimumLevelDistance / 2.5));
							points.M(new RY(this.graph.ON(edge).T, nextLevelTop - this.minimumLevelDistance / 2.5));
							this.graph.QN(edge, points);
						}
					}
					levelBottom = nextLevelTop + levelHeights[i + 1];
				}
			}
		}
		
		///
		/// <returns> an array of depth level holders
		/// </returns>
		private MBE[] CreateDepthLevels(PVC tree)
		{
			// One holder per depth: CollectDepthLevels indexes by depth and runs past the end if
			// tree.T() is smaller than the number of depths.
			MBE[] levels = new MBE[tree.T()];
			for (int i = 0; i < levels.Length; i++)
			{
				levels[i] = new MBE();
			}
			tree.P();
			this.CollectDepthLevels(tree.P(), 0, levels);
			
			return levels;
		}
		
		///
		/// Traverses the given tree and puts each node to the respective depth holder.
		///
		/// <param name="node">The tree root.</param>
		/// <param name="depth">The current depth.</param>
		/// <param name="levels">The depth holder.</param>
		private void  CollectDepthLevels(KSE node, int depth, MBE[] levels)
		{
			levels[depth].I(node);
			
			for (REE rEE = node.YE(); rEE.O; rEE.G())
			{
				this.CollectDepthLevels(rEE.RE, depth + 1, levels);
			}
		}
		
		///
		/// This method determines the x-coordinates for the tree's nodes.
		///
		private void  AssignXCoordinates(PVC tree)
		{
			// start from the root
			KSE root = tree.P();
			// The root sits at x 0 and keeps its y; every other x is its parent's x plus the
			// stored subtree offset.
			this.graph.LN(root, 0.0, this.graph.OC(root));
			this.PlaceChildren(root);
		}
		
		///
		/// Places the children of the given node by the offsets of their subtrees,
		/// and walks recursively down to the leaves.
		///
		/// <param name="parent">The node to start at.</param>
		private void  PlaceChildren(KSE parent)
		{
			for (REE rEE = parent.YE(); rEE.O; rEE.G())
			{
				KSE child = rEE.RE;
				OFC.YFC subtree = (OFC.YFC) this.subtreeMap.Q(child);
				// Needs CalculateSubtree to have stored an entry for every child.
				this.graph.LN(child, this.graph.YC(parent) + subtree.S, this.graph.OC(child));
				
				this.PlaceChildren(child);
			}
		}
		
		///
		/// Calculates the x-coordinates relative to the parent node for each node in the subtree.
		/// This algorithm uses the so called contours to compare the subtrees at different depths
		/// and the node offsets for moving the subtrees. A contour is a list of offsets and
		/// half widths, one for each depth level.
		///
		/// <param name="root">The node to start at.</param>
		private void  CalculateSubtree(KSE root)
		{
			if (this.tree.R(root))
			{
				this.subtreeMap.H(root, new OFC.YFC(this, root));
				return ;
			}
			
			REE children = root.YE();
			KSE child = children.RE;
			children.G();
			this.CalculateSubtree(child);
			YFC childTree = (YFC) this.subtreeMap.Q(child);
			
			// The combined contours are the first child's own lists, not copies, so the appends
			// below also change that child's contours.
			OFC.YFC combined = new OFC.YFC(this, childTree.L, childTree.P, 0.0);
			
			if (children.O)
			{
				while (children.O)
				{
					child = children.RE;
					children.G();
					this.CalculateSubtree(child);
					childTree = (YFC) this.subtreeMap.Q(child);
					
					// Contour offsets are relative to the level above, so running sums give each
					// level's x. The combined right contour starts with the previous child's
					// offset, the new child's left contour at 0.
					JU left = combined.P.JE();
					JU right = childTree.L.JE();
					double minDelta = System.Int32.MaxValue;
					double leftSum = 0.0, rightSum = 0.0;
					
					// Calculate the minimal horizontal distance between left and right subtree at corresponding depth
					while (left.O && right.O)
					{
						OFC.UFC leftHolder = (OFC.UFC) left.SE;
						left.G();
						OFC.UFC rightHolder = (OFC.UFC) right.SE;
						right.G();
						
						leftSum += leftHolder.P;
						rightSum += rightHolder.P;
						
						// Gap between the two subtrees at this depth if the new child had offset
						// 0; it may be negative.
						minDelta = System.Math.Min(minDelta, rightSum - leftSum - leftHolder.S - rightHolder.S);
					}
					
					// Moves the new child so its narrowest gap equals minimumBreadth. Example: two
					// leaves 30 wide give minDelta -30 and an offset of 50.
					childTree.S = this.minimumBreadth - minDelta;
					
					//Add distance between left and right subtree to offset
					rightSum = rightSum + childTree.S;
					OFC.UFC head = (OFC.UFC) childTree.P.W;
					// Storing the offset in the head makes later sums over this contour include
					// it.
					head.P = childTree.S;
					
					if (left.O)
					{
						// Append the deeper levels of the left subtree to the right contour
						double offset = leftSum - this.SumOffsets(childTree.P);
						while (left.O)
						{
							OFC.UFC leftHolder = (OFC.UFC) left.SE;
							left.G();
							childTree.P.I(new OFC.UFC(leftHolder.S, leftHolder.P + offset));
							offset = 0.0;
						}
					}
					else if (right.O)
					{
						// Append the deeper levels of the right subtree to the left contour
						double offset = rightSum - this.SumOffsets(combined.L);
						while (right.O)
						{
							OFC.UFC rightHolder = (OFC.UFC) right.SE;
							right.G();
							combined.L.I(new OFC.UFC(rightHolder.S, rightHolder.P + offset));
							offset = 0.0;
						}
					}
					
					combined.P = childTree.P;
				}
				
				// Center the children below the parent
				double shift = -childTree.S / 2.0;
				for (REE rEE = root.YE(); rEE.O; rEE.G())
				{
					YFC subtree = (YFC) this.subtreeMap.Q(rEE.RE);
					subtree.S += shift;
					OFC.UFC holder = (OFC.UFC) subtree.P.W;
					holder.P += shift;
					holder = (OFC.UFC) subtree.L.W;
					holder.P += shift;
				}
			}
			
			// Set local node and level offset
			combined.L.V(new OFC.UFC(this.graph.SN(root) / 2.0, 0.0));
			combined.P.V(new OFC.UFC(this.graph.SN(root) / 2.0, 0.0));
			this.subtreeMap.H(root, combined);
		}
		
		///
		/// Calculates the sum of the offsets in the <code>contour</code>.
		///
		/// <returns> the sum of the offsets in the contour
		/// </returns>
		private double SumOffsets(MBE contour)
		{
			double sum = 0.0;
			for (JU jU = contour.JE(); jU.O; jU.G())
			{
				OFC.UFC holder = (OFC.UFC) jU.SE;
				sum += holder.P;
			}
			return sum;
		}
		
		///
		/// this is an internal Class.
		/// It holds the half width and the offset of one contour level.
		///
		internal class UFC
		{
			internal double S;
			internal double P;
			
			internal UFC(double halfWidth, double offset)
			{
				this.S = halfWidth;
				this.P = offset;
			}
			
			public override System.String ToString()
			{
				return "{offset:" + this.P + " hw:" + this.S + "}";
			}
		}
		
		///
		/// this is an internal Class.
		/// It holds the two contours of a subtree and its offset to the parent.
		///
		internal class YFC
		{
			internal double S;
			internal MBE P;
			internal MBE L;
			private readonly OFC owner;

			internal YFC(OFC owner):this(owner, new MBE(), new MBE(), 0.0)
			{
			}
			
			internal YFC(OFC owner, KSE node):this(owner)
			{
				OFC.UFC holder = new OFC.UFC(this.owner.graph.SN(node) / 2.0, 0.0);
				this.L.V(holder);
				holder = new OFC.UFC(this.owner.graph.SN(node) / 2.0, 0.0);
				this.P.V(holder);
			}
			
			
			internal YFC(OFC owner, MBE leftContour, MBE rightContour, double offset):base()
			{
				this.owner = owner;
				this.L = leftContour;
				this.P = rightContour;
				this.S = offset;
			}
			
			public override System.String ToString()
			{
				return "offset=" + this.S;
			}
		}
	}
}
