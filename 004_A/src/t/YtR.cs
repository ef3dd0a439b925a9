/*
 * Lays out a tree graph from nested subtree contours. Each subtree keeps a left and a right
 * contour with one entry per depth, holding a half-width and an offset relative to the entry
 * above. JU checks that the graph is a tree and sorts outgoing edges with the comparer. It then
 * builds contours bottom-up in Q(fU) and assigns coordinates top-down in n and i, using the
 * per-child offsets kept in D. JU sets the shared state coy, q and D before these steps read it.
 * YtD is the default comparer and orders edges by a coordinate of their m node.
 */
using System;
using System.Collections;
namespace T
{
	internal sealed partial class YtR:BY
	{
		private ZB q;
		private vt coy;
		private IComparer F;
		private fA D;
		private int cpa;
		private int B;
		/// <summary>
		/// Minimum distance kept between neighbouring subtree contours in Q(fU).
		/// </summary>
		private double coz = 20.0;
		private double r = 40.0;
		
		public YtR()
		{
			this.F = new YtD();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public IComparer f()
		{
			return this.F;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(IComparer value)
		{
			this.F = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return this.B;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			this.B = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int c()
		{
			return this.cpa;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			this.cpa = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return this.coz;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			this.coz = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return this.r;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			this.r = value;
		}
		
		public override bool Jv(vt graph)
		{
			return Uk.G((zaldaNia.jalsaTro.Algorithms.Graph) graph);
		}
		
		public override void JU(vt graph)
		{
			if (!this.Jv(graph))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			// The edges returned here are kept until after layout and are then removed from graph
			// one by one in the loop below.
			fB edges = Uk.j((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			this.coy = graph;
			this.q = new ZB(graph);
			pD.V(graph);
			// D holds one bVI per node during layout and is handed back through WX at the end.
			this.D = graph.xV();
			if (!((zaldaNia.jalsaTro.Algorithms.Graph) graph).X)
			{
				// Order matters: children are sorted before contours are built, and contours with
				// their offsets must exist before n reads them.
				this.Q();
				fU root = this.q.b();
				this.Q(root);
				this.n(this.q);
				this.X(this.q);
			}
			while (!edges.T)
			{
				YZ edge = edges.h();
				pD.u(graph.mK(edge));
				graph.r(edge);
			}
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).WX(this.D);
		}
		
		private void Q()
		{
			// With a null comparer the existing edge order is kept.
			if (this.F != null)
			{
				fN nodes = this.coy.xG();
				while (nodes.X)
				{
					nodes.T.j(this.F);
					nodes.v();
				}
			}
		}
		
		private Yi[] M(ZB tree)
		{
			// One level list per depth, which h fills in pre-order.
			Yi[] levels = new Yi[tree.c()];
			for (int index = 0; index < levels.Length; index++)
			{
				levels[index] = new Yi();
			}
			tree.b();
			this.h(tree.b(), 0, levels);
			return levels;
		}
		
		private void h(fU node, int depth, Yi[] levels)
		{
			levels[depth].N(node);
			fN children = node.i();
			while (children.X)
			{
				this.h(children.T, depth + 1, levels);
				children.v();
			}
		}
		
		private void n(ZB tree)
		{
			fU root = tree.b();
			// The root gets 0 as its first coordinate and keeps its second; every other node is
			// placed relative to its parent by i.
			this.coy.T(root, 0.0, this.coy.X(root));
			this.i(root);
		}
		
		private void i(fU node)
		{
			fN children = node.i();
			while (children.X)
			{
				fU child = children.T;
				YtR.bVI childShape = (YtR.bVI) this.D.S(child);
				// A child's position is its parent's h value plus its offset v, so Q(fU) must
				// already have centred the offsets.
				this.coy.T(child, this.coy.h(node) + childShape.v, this.coy.X(child));
				this.i(child);
				children.v();
			}
		}
		
		private void Q(fU node)
		{
			// Leaf: one entry per side, half of the node's j value wide.
			if (this.q.Q(node))
			{
				this.D.U(node, new YtR.bVI(this, node));
				return;
			}
			fN children = node.i();
			fU child = children.T;
			children.v();
			this.Q(child);
			YtR.bVI childShape = (YtR.bVI) this.D.S(child);
			// The combined shape shares the first child's contour lists instead of copying them,
			// so entries appended later also land in that child's lists.
			YtR.bVI shape = new YtR.bVI(this, childShape.Q, childShape.U, 0.0);
			// With a single child, only the node's own level is added; the child keeps offset 0
			// and sits directly under the parent.
			if (!children.X)
			{
				shape.Q.q(new YtR.bVM(this.coy.j(node) / 2.0, 0.0));
				shape.U.q(new YtR.bVM(this.coy.j(node) / 2.0, 0.0));
				this.D.U(node, shape);
				return;
			}
			while (children.X)
			{
				child = children.T;
				children.v();
				this.Q(child);
				childShape = (YtR.bVI) this.D.S(child);
				YB rightContour = shape.U.f();
				YB leftContour = childShape.Q.f();
				double minGap = 2147483647.0;
				double leftOffset = 0.0;
				double rightOffset = 0.0;
				YtR.bVM rightItem;
				YtR.bVM leftItem;
				// Walks both contours level by level while both have entries, summing offsets
				// because each P is relative to the level above; the smallest gap between the
				// block's right edge and the child's left edge is kept.
				while (rightContour.X && leftContour.X)
				{
					rightItem = (YtR.bVM) rightContour.h;
					rightContour.v();
					leftItem = (YtR.bVM) leftContour.h;
					leftContour.v();
					rightOffset += rightItem.P;
					leftOffset += leftItem.P;
					minGap = Yts.J(minGap, leftOffset - rightOffset - rightItem.D - leftItem.D, 790, '\u0339');
				}
				// Shifts the child so the closest gap equals coz; e.g. right half-width 10 and
				// child half-width 5 at equal offsets give gap -15, so v = 20 + 15 = 35.
				childShape.v = this.coz - minGap;
				leftOffset += childShape.v;
				// The head of the child's right contour stores the child's position relative to
				// the first child, so the next child's walk starts from that offset.
				YtR.bVM first = (YtR.bVM) childShape.U.a;
				first.P = childShape.v;
				if (!rightContour.X)
				{
					if (leftContour.X)
					{
						// The child is deeper: its remaining left entries are appended to the
						// block's left contour, and the first one is rebased by leftOffset minus
						// that contour's own offset sum.
						double leftShift = leftOffset - this.l(shape.Q);
						while (leftContour.X)
						{
							leftItem = (YtR.bVM) leftContour.h;
							leftContour.v();
							shape.Q.N(new YtR.bVM(leftItem.D, leftItem.P + leftShift));
							leftShift = 0.0;
						}
					}
				}
				else if (!leftContour.X)
				{
					// The block is deeper: its remaining right entries are appended to the child's
					// right contour, rebased in the same way.
					double rightShift = rightOffset - this.l(childShape.U);
					while (rightContour.X)
					{
						rightItem = (YtR.bVM) rightContour.h;
						rightContour.v();
						childShape.U.N(new YtR.bVM(rightItem.D, rightItem.P + rightShift));
						rightShift = 0.0;
					}
				}
				// The new child's right contour becomes the block's right contour.
				shape.U = childShape.U;
			}
			this.D.U(node, shape);
			// Centres the parent over its children: childShape is now the last child, whose v is
			// its distance from the first child; e.g. 70 gives shift -35, which places the first
			// child at -35 and the last at 35.
			double shift = -childShape.v / 2.0;
			children = node.i();
			while (children.X)
			{
				child = children.T;
				children.v();
				childShape = (YtR.bVI) this.D.S(child);
				childShape.v += shift;
				// Contour heads are shifted as well, so the offsets stored at the child level stay
				// relative to the parent.
				YtR.bVM head = (YtR.bVM) childShape.U.a;
				head.P += shift;
				head = (YtR.bVM) childShape.Q.a;
				head.P += shift;
			}
			// The node's own level is added after the shifts, at offset 0.
			shape.Q.q(new YtR.bVM(this.coy.j(node) / 2.0, 0.0));
			shape.U.q(new YtR.bVM(this.coy.j(node) / 2.0, 0.0));
		}
		
		/// <summary>
		/// Sums every offset in a contour, which gives the last entry's position relative to the
		/// first.
		/// </summary>
		private double l(Yi contour)
		{
			double sum = 0.0;
			YB cursor = contour.f();
			while (cursor.X)
			{
				YtR.bVM item = (YtR.bVM) cursor.h;
				sum += item.P;
				cursor.v();
			}
			return sum;
		}
		
		internal sealed partial class bVI
		{
			/// <summary>
			/// Offset of this subtree's root from its parent; it stays 0 unless the parent's Q(fU)
			/// changes it.
			/// </summary>
			internal double v;
			private readonly YtR I;
			
			internal bVI(YtR owner):this(owner, new Yi(), new Yi(), 0.0)
			{
			}
			
			/// <summary>
			/// Leaf shape: one entry on each side, each half of the node's j value wide, at offset
			/// 0.
			/// </summary>
			internal bVI(YtR owner, fU node):this(owner)
			{
				YtR.bVM item = new YtR.bVM(I.coy.j(node) / 2.0, 0.0);
				this.Q.q(item);
				item = new YtR.bVM(I.coy.j(node) / 2.0, 0.0);
				this.U.q(item);
			}
			
			internal bVI(YtR owner, Yi left, Yi right, double offset)
			{
				this.I = owner;
				this.Q = left;
				this.U = right;
				this.v = offset;
			}
			
			public override string ToString()
			{
				return "offset=" + this.v.ToString();
			}
		}
		
		internal sealed class bVM
		{
			/// <summary>
			/// Half-width of the node at this level.
			/// </summary>
			internal double D;
			/// <summary>
			/// Offset relative to the entry of the level above.
			/// </summary>
			internal double P;
			
			internal bVM(double halfWidth, double offset)
			{
				this.D = halfWidth;
				this.P = offset;
			}
			
			public override string ToString()
			{
				return "{offset:" + this.P + " hw:" + this.D + "}";
			}
		}
	}
	
	public class YtD:IComparer, YJ.CL
	{
		/// <summary>
		/// Compares the h values of each edge's m node, taking the graph from the node's X, and
		/// scales the difference by 100 before fR.G turns it into the comparison result.
		/// </summary>
		public virtual int Compare(System.Object x, System.Object y)
		{
			fU first = ((YZ) x).m;
			fU second = ((YZ) y).m;
			vt graph = (vt) first.X;
			return fR.G(100.0 * (graph.h(first) - graph.h(second)));
		}
	}
}
