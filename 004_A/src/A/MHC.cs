/*
 * Splits a node's children into a left and a right group and lets two other placers lay them out.
 * QHC, returned by LE, moves the children's edges onto two new dummy nodes that are given
 * leftPlacer and rightPlacer, and its Q moves them back. PE then aligns each child shape to one
 * side of the parent shape, depending on orientation, and combines them. The split comes from a
 * map stored in the graph under the key SE, or, without one, from the children's edge order.
 */
using System;
namespace A
{
	public class MHC:NHC
	{
		private readonly WFC leftPlacer;
		private readonly WFC rightPlacer;
		private sbyte orientation;
		/// <summary>
		/// Construct a node placer that delegates the placement of the children to two other node placers.
		/// </summary>
		/// <param name="S">the alignment</param>
		/// <param name="P">the placer used for the left children</param>
		/// <param name="L">the placer used for the right children</param>
		public MHC(NHC.SHC S, WFC P, WFC L):base(S)
		{
			leftPlacer = P;
			rightPlacer = L;
		}
		
		/// <summary>
		/// Key read with P.RE in IS and ZS. When the result is not null, its M(child) value puts
		/// that child in the left group.
		/// </summary>
		public static readonly System.Object SE = "y.layout.tree.DelegatingNodePlacer.LEFT_RIGHT_DPKEY";
		
		/// <summary>
		/// Implementation of interface method
		/// </summary>
		public override FHC LE(DUC S, FZE P, KSE L)
		{
			return new QHC(this, P, L);
		}
		
		/// <summary>
		/// Implementation of interface method
		/// </summary>
		public override void KE(KSE S, WBE P)
		{
		}
		
		public override DUC.MUC PE(OBE S, OBE P, FZE L, KSE T, KUC R)
		{
			// A childless node's shape S.Q(T) is returned as is.
			if (T.VE == 0)
			{
				return (DUC.MUC) S.Q(T);
			}
			this.D = S;
			this.M = P;
			this.L = L;
			
			this.J = new IES();
			FYC shape = ZE(T);
			double shapeH = shape.H();
			double shapeU = shape.U();
			double shapeJ = shape.J();
			double shapeQ = shape.Q();
			double shapeM = shape.M();
			double shapeD = shape.D();
			VSE leftNodes = ZS(T, L);
			VSE rightNodes = IS(T, L);
			for (int i = 0; i < leftNodes.Count; ++i)
			{
				KSE child = (KSE) leftNodes.NS(i);
				FYC childShape = QE(child);
				FYC childBounds = ZE(child);
				// With orientation 0, a left child is shifted by the difference of parent and
				// child H() and D(); otherwise M() and U() are used. Example: parent H 10 and
				// child H 40 give LE(-30).
				if (orientation == 0)
				{
					childShape.LE(- childBounds.H() + shapeH);
					childShape.CE(- childBounds.D() + shapeD);
				}
				else
				{
					childShape.LE(- childBounds.M() + shapeM);
					childShape.CE(- childBounds.U() + shapeU);
				}
				shape.BE(childShape);
			}
			for (int i = 0; i < rightNodes.Count; ++i)
			{
				KSE child = (KSE) rightNodes.NS(i);
				FYC childShape = QE(child);
				FYC childBounds = ZE(child);
				// Right children use J instead of H when orientation is 0, and Q instead of U
				// otherwise.
				if (orientation == 0)
				{
					childShape.LE(- childBounds.J() + shapeJ);
					childShape.CE(- childBounds.D() + shapeD);
				}
				else
				{
					childShape.LE(- childBounds.M() + shapeM);
					childShape.CE(- childBounds.Q() + shapeQ);
				}
				shape.BE(childShape);
			}
			shape.KE();
			return shape.RE();
		}
		
		/// <summary>
		/// Right group. Without a map, rightCount = VE - VE / 2 children are taken from S.ZE along
		/// NE, so with five children left gets 2 and right gets 3. With a map, each child whose M
		/// is false is added with V.
		/// </summary>
		protected internal virtual VSE IS(KSE S, FZE P)
		{
			VSE nodes = new VSE();
			OBE leftRight = P.RE(SE);
			if (leftRight == null)
			{
				int leftCount = (S.VE / 2);
				int rightCount = S.VE - leftCount;
				int j = 0;
				for (ABE edge = S.ZE; edge != null && j < rightCount; edge = edge.NE, j++)
				{
					nodes.M((object) edge.G);
				}
			}
			else
			{
				YBE edges = S.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (!leftRight.M(edge.G))
						nodes.V(edge.G);
					edges.G();
				}
			}
			return nodes;
		}
		
		/// <summary>
		/// Left group: the first VE / 2 children along S.AE and SE, or, with a map, each child
		/// whose M is true.
		/// </summary>
		protected internal virtual VSE ZS(KSE S, FZE P)
		{
			VSE nodes = new VSE();
			OBE leftRight = P.RE(SE);
			if (leftRight == null)
			{
				int leftCount = (S.VE / 2);
				int j = 0;
				for (ABE edge = S.AE; edge != null && j < leftCount; edge = edge.SE, j++)
				{
					nodes.M((object) edge.G);
				}
			}
			else
			{
				YBE edges = S.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (leftRight.M(edge.G))
						nodes.M((object) edge.G);
					edges.G();
				}
			}
			return nodes;
		}
		
		public virtual PUC QS
		{
			get
			{
				return (PUC) orientation;
			}
			
			set
			{
				orientation = (sbyte) value;
			}
			
		}
		
		public virtual WFC MS
		{
			get
			{
				return rightPlacer;
			}
		}
		
		public virtual WFC DS
		{
			get
			{
				return leftPlacer;
			}
		}
		
		/// <summary>
		/// Both overloads throw ArgumentException on any call, since this class places children
		/// through the five-argument PE.
		/// </summary>
		protected override KUC NE(KSE S)
		{
			throw new System.ArgumentException("Should not reach");
		}
		
		protected override FYC PE(KSE S, KUC P)
		{
			throw new System.ArgumentException("Should not reach");
		}
		
		/// <summary>
		/// Q works on the dummies created in Z, so Z must run first.
		/// </summary>
		private class QHC:FHC
		{
			private FZE graph;
			private KSE node;
			private KSE leftDummy;
			private KSE rightDummy;
			private readonly MHC owner;
			internal QHC(MHC S, FZE P, KSE L)
			{
				owner = S;
				graph = P;
				node = L;
			}
			
			public virtual void Z(WBE S, WBE P, WBE L)
			{
				FQE nodeLayout = graph.IC(node);
				leftDummy = graph.IE();
				FQE leftLayout = graph.JC(leftDummy);
				leftLayout.Z(nodeLayout.F, nodeLayout.V);
				leftLayout.I(nodeLayout.R, nodeLayout.K);
				S.H(leftDummy, owner.leftPlacer);
				rightDummy = graph.IE();
				FQE rightLayout = graph.JC(rightDummy);
				rightLayout.Z(nodeLayout.F, nodeLayout.V);
				rightLayout.I(nodeLayout.R, nodeLayout.K);
				S.H(rightDummy, owner.rightPlacer);
				// The groups are computed before any edge moves off the node, because IS and ZS
				// read the node's current children.
				VSE leftNodes = owner.ZS(node, graph);
				VSE rightNodes = owner.IS(node, graph);
				
				REE children;
				for (children = leftNodes.OS(); children.O; )
				{
					KSE child = children.RE;
					ABE edge = node.WE(child);
					graph.HE(edge, leftDummy, edge.G);
					children.G();
				}
				for (children = rightNodes.OS(); children.O; )
				{
					KSE child = children.RE;
					ABE edge = node.WE(child);
					graph.HE(edge, rightDummy, edge.G);
					children.G();
				}
				// The edges to the two dummies are added last, so neither group counts them.
				graph.ZE(node, leftDummy);
				graph.ZE(node, rightDummy);
			}
			
			public virtual void Q()
			{
				// Reattach the edges of the left dummy to the original node
				ABE edge;
				for (edge = leftDummy.AE; edge != null; )
				{
					// next is read before HE moves the edge, so the walk stays on the dummy's
					// chain.
					ABE next = edge.SE;
					graph.HE(edge, node, edge.G);
					edge = next;
				}
				graph.QE(leftDummy);
				// Same for the right dummy
				for (edge = rightDummy.AE; edge != null; )
				{
					ABE next = edge.SE;
					graph.HE(edge, node, edge.G);
					edge = next;
				}
				graph.QE(rightDummy);
			}
		}
	}
}
