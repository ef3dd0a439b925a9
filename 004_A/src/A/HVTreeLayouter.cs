using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary>
	/// Lays out a tree where each node's subtree is placed horizontally or vertically, computing
	/// subtree sizes first and placing nodes second.
	/// </summary>
	public class HVTreeLayouter:NO
	{
		internal class NodeSize
		{
			internal double width = 0;
			internal double height = 0;
			internal double x = 0;
			internal double y = 0;
			
			public NodeSize() {}
		}
		
		private IEE nodeSizes;
		private PVC structure;
		protected FZE graph;
		private IComparer subComparer;
		private double innerDist = 10.0;
		private double outerDist = 10.0;
		
		public HVTreeLayouter()
		{
			EZE stage = this.UK;
			if (stage is WIC)
				((WIC) stage).PTE = false;
		}
		
		/// <summary>
		/// Data provider key that maps nodes to the orientation of their subtree.
		/// </summary>
		public static readonly System.Object SubtreeOrientationKey =
			"y.layout.tree.HVTreeLayouter.SUBTREE_ORIENTATION";
		/// <summary>
		/// Value for <see cref="SubtreeOrientationKey"/> that places the subtree horizontally.
		/// </summary>
		public static readonly System.Object HorizontalSubtree = "y.layout.tree.HVTreeLayouter.HORIZONTAL_SUBTREE";
		/// <summary>
		/// Value for <see cref="SubtreeOrientationKey"/> that places the subtree vertically.
		/// </summary>
		public static readonly System.Object VerticalSubtree = "y.layout.tree.HVTreeLayouter.VERTICAL_SUBTREE";
		
		/// <summary>Specifies the horizontal distance between a node and its children
		/// and between siblings placed side by side.</summary>
		public virtual double InnerDist {
			get {
				return innerDist;
			}
			set {
				innerDist = value;
			}
		}
		
		/// <summary>Specifies the vertical distance between a node and its children
		/// and between siblings placed one below the other.</summary>
		public virtual double OuterDist {
			get {
				return outerDist;
			}
			set {
				outerDist = value;
			}
		}
		
		/// <summary>
		/// Lays out the specified graph, which must be a tree.
		/// </summary>
		public override void TK(FZE S)
		{
			// Throws InvalidGraphStructureException when the graph is not a tree.
			if (PCE.F(S))
			{
				EJE.O(S);
				graph = S;
				// Edges reversed to make the graph a rooted tree; the loop below turns them back
				// after layout.
				UBE reversedEdges = PCE.M((Graph) S);
				structure = new PVC(S);
				KSE root = structure.P();
				nodeSizes = S.XS();
				CalculateSubtreeSize(root);
				LayoutSubtree(root);
				// Sizes are kept only for the duration of one layout.
				S.EC(nodeSizes);
				while (!reversedEdges.G)
				{
					ABE edge = reversedEdges.US();
					EJE.U(S.JC(edge));
					S.UE(edge);
				}
			}
			else
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}
		}
		
		public override bool LK(FZE S)
		{
			return PCE.F(S);
		}
		
		protected virtual bool VerticalRequest(KSE S)
		{
			// With no data provider a node is never vertical, so every subtree is horizontal.
			OBE dataProvider = graph.RE(SubtreeOrientationKey);
			if (dataProvider == null)
				return false;
			// Reference comparison: only the VerticalSubtree object itself matches, not an equal
			// string.
			return dataProvider.Q(S) == VerticalSubtree;
		}
		
		protected virtual bool HorizontalRequest(KSE S)
		{
			OBE dataProvider = graph.RE(SubtreeOrientationKey);
			// With no provider the default is horizontal, and with a provider every node whose
			// value is not VerticalSubtree is horizontal as well.
			if (dataProvider == null)
				return true;
			return dataProvider.Q(S) != VerticalSubtree;
		}
		
		internal virtual void LayoutSubtree(KSE S)
		{
			if (VerticalRequest(S))
			{
				LayoutVerticalSubtree(S);
			}
			else if (HorizontalRequest(S))
			{
				LayoutHorizontalSubtree(S);
			}
		}
		
		internal virtual void CalculateSubtreeSize(KSE S)
		{
			if (VerticalRequest(S))
			{
				CalculateVerticalSubtreeSize(S);
			}
			else if (HorizontalRequest(S))
			{
				CalculateHorizontalSubtreeSize(S);
			}
		}
		
		//children side by side, below the root node
		internal virtual void CalculateHorizontalSubtreeSize(KSE S)
		{
			var root = new NodeSize();
			root.width = graph.SN(S);
			root.height = graph.CN(S);
			nodeSizes.H(S, root);
			// Leaves keep their own size.
			if (!structure.R(S))
			{
				double maxHeight = 0.0;
				double sumWidth = 0.0;
				REE children = GetSuccessors(S);
				while (children.O)
				{
					KSE next = children.RE;
					CalculateSubtreeSize(next);
					NodeSize childSize = (NodeSize) nodeSizes.Q(next);
					maxHeight = Math.Max(maxHeight, childSize.height);
					// Each child adds one spacing after it, so width = root + Σ(child + inner).
					// Children 30 and 50 under a 20-wide root: 20 + 40 + 60 = 120.
					sumWidth += childSize.width + innerDist;
					children.G();
				}
				// Height = root + outer + tallest child. A 20-high root over children 30 and 50:
				// 20 + 10 + 50 = 80.
				root.height = root.height + outerDist + maxHeight;
				root.width += sumWidth;
			}
		}
		
		//children one below the other, right of the root node
		internal virtual void CalculateVerticalSubtreeSize(KSE S)
		{
			var root = new NodeSize();
			root.width = graph.SN(S);
			root.height = graph.CN(S);
			nodeSizes.H(S, root);
			if (!structure.R(S))
			{
				double maxWidth = 0.0;
				double sumHeight = 0.0;
				REE children = GetSuccessors(S);
				while (children.O)
				{
					KSE next = children.RE;
					CalculateSubtreeSize(next);
					NodeSize childSize = (NodeSize) nodeSizes.Q(next);
					maxWidth = Math.Max(maxWidth, childSize.width);
					// Each child adds one spacing after it, so height = root + Σ(child + outer).
					sumHeight += childSize.height + outerDist;
					children.G();
				}
				root.width = root.width + innerDist + maxWidth;
				root.height += sumHeight;
			}
		}
		
		protected virtual REE GetSuccessors(KSE S)
		{
			// Sorts the node's outgoing edges in place, so layout later iterates children in the
			// same order.
			if (subComparer != null)
				S.BS(subComparer);
			return S.YE();
		}
		
		/// <summary>
		/// Specifies the comparer that is responsible for sorting the subtrees.
		/// </summary>
		public virtual System.Collections.IComparer SubtreeComparer {
			get {
				return subComparer;
			}
			set {
				subComparer = value;
			}
		}
		
		/// <summary>
		/// Places the children of the given node one below the other and lays out their subtrees.
		/// </summary>
		/// <param name="S">The root of the subtree that should be layed out.
		/// </param>
		internal virtual void LayoutVerticalSubtree(KSE S)
		{
			// Children start below the root and right of it, each one stacked below the last.
			double num  = graph.BN(S) + graph.CN(S) + outerDist; //y-offset
			double num2 = graph.XC(S) + graph.SN(S) + innerDist; //x-offset
			YBE successorList = S.JE(); //outgoing edges
			while (successorList.O)
			{
				ABE outEdge = successorList.PE;
				KSE successor = outEdge.G;
				NodeSize successorSize = (NodeSize) nodeSizes.Q(successor);
				graph.RN(successor, num2, num);
				// Advances by the whole subtree height so the next sibling clears this subtree.
				num += successorSize.height + outerDist;
				// Placed before recursing, so the child's subtree is laid out relative to its
				// final position.
				LayoutSubtree(successor);
				NQE rectd = graph.JC(outEdge);
				rectd.V();
				// Bends at the parent's x and the child's y.
				rectd.F(graph.YC(S), graph.OC(successor));
				successorList.G();
			}
		}
		
		/// <summary>
		/// Places the children of the given node side by side and lays out their subtrees.
		/// </summary>
		/// <param name="S">The root of the subtree that should be layed out.
		/// </param>
		internal virtual void LayoutHorizontalSubtree(KSE S)
		{
			// Children start below the root and right of it, each one placed right of the last.
			double num = graph.BN(S) + graph.CN(S) + outerDist;
			double num2 = graph.XC(S) + graph.SN(S) + innerDist;
			YBE successorList = S.JE();
			while (successorList.O)
			{
				ABE outEdge = successorList.PE;
				KSE successor = outEdge.G;
				NodeSize successorSize = (NodeSize) nodeSizes.Q(successor);
				graph.RN(successor, num2, num);
				// Advances by the whole subtree width so the next sibling clears this subtree.
				num2 += successorSize.width + innerDist;
				LayoutSubtree(successor);
				NQE sltrm = graph.JC(outEdge);
				sltrm.V();
				// Bends at the child's x and the parent's y.
				sltrm.F(graph.YC(successor), graph.OC(S));
				successorList.G();
			}
		}
	}
}
