/*
 * Lays out a rooted tree from the top down. Pu rejects graphs that fail Pl. CalculateSubtree then
 * builds contour records from the leaves up, AssignCoordinates turns their relative offsets into x
 * values, and ArrangeLayers stacks the depth layers vertically and sets ports and optional bends,
 * in that order. The per-node KNS records live in subtreeInfo, which is created at the start of Pu
 * and passed to graph.vy at its end, so the private helpers only work inside a Pu call. The
 * spacing, style and comparator settings are plain fields read during layout.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
	public partial class CKa : IComparer
	{
	}

	internal sealed partial class CKG : Yo
	{
		private so tree;

		private Ys graph;

		/// <summary>
		/// Defaults to a CKa instance; setting null through a(IComparer) makes SortOutEdges skip
		/// sorting entirely.
		/// </summary>
		private IComparer comparator = new CKa();

		private YG subtreeInfo;

		/// <summary>
		/// Only the value 1 adds bend points in ArrangeLayers; any other value returns before edge
		/// paths are touched.
		/// </summary>
		private int routingStyle;

		/// <summary>
		/// Value 1 puts every source end at x offset 0 and y offset plus half the source's S, and
		/// every target end at minus half the target's S. Value 2 spreads a node's outgoing edge
		/// ends across its width. Other values set no ports.
		/// </summary>
		private int portStyle;

		/// <summary>
		/// The horizontal gap CalculateSubtree enforces at the tightest depth between neighboring
		/// subtrees.
		/// </summary>
		private double nodeDistance = 20.0;

		/// <summary>
		/// The vertical gap between consecutive layer bands; routing also places bends at a
		/// fraction of it.
		/// </summary>
		private double layerDistance = 40.0;

		public IComparer f()
		{
			return this.comparator;
		}

		public void a(IComparer value)
		{
			this.comparator = value;
		}

		public int e()
		{
			return this.portStyle;
		}

		public void a(int value)
		{
			this.portStyle = value;
		}

		public int c()
		{
			return this.routingStyle;
		}

		public void b(int value)
		{
			this.routingStyle = value;
		}

		public double d()
		{
			return this.nodeDistance;
		}

		public void a(double value)
		{
			this.nodeDistance = value;
		}

		public double b()
		{
			return this.layerDistance;
		}

		public void b(double value)
		{
			this.layerDistance = value;
		}

		public override bool Pl(Ys graph)
		{
			return Po.p(graph);
		}

		public override void Pu(Ys graph)
		{
			if (!this.Pl(graph))
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}
			YP reversed = Po.f(graph);
			this.graph = graph;
			this.tree = new so(graph);
			KR.o(graph);
			this.subtreeInfo = graph.AH();
			// The order matters: CalculateSubtree fills subtreeInfo, AssignCoordinates reads the M
			// offsets from it, and ArrangeLayers needs the final x values for its bend points.
			if (!graph.n)
			{
				this.SortOutEdges();
				Ya root = this.tree.b();
				this.CalculateSubtree(root);
				this.AssignCoordinates(this.tree);
				this.ArrangeLayers(this.tree);
			}
			while (!reversed.e)
			{
				YC edge = reversed.U();
				KR.j(graph.Pc(edge));
				graph.ve(edge);
			}
			graph.vy(this.subtreeInfo);
		}

		/// <summary>
		/// Runs before CalculateSubtree, whose left-to-right placement follows the order in which
		/// hQ yields children.
		/// </summary>
		private void SortOutEdges()
		{
			if (this.comparator != null)
			{
				YK nodes = this.graph.z();
				while (nodes.g)
				{
					nodes.u.R(this.comparator);
					nodes.e();
				}
			}
		}

		/// <summary>
		/// Sets each node's y so layer bands stack downward from 0, each band as tall as the value
		/// folded from its nodes' graph.i. It then sets ports and bends.
		/// </summary>
		private void ArrangeLayers(so tree)
		{
			Cf[] layers = this.GetLayers(tree);
			double[] layerHeights = new double[layers.Length];
			for (int index = 0; index < layers.Length; index++)
			{
				double height = 0.0;
				Co cursor = layers[index].n();
				while (cursor.g)
				{
					Ya node = (Ya)cursor.T;
					height = CCU.KbW.J(height, this.graph.i(node), 80, 46);
					cursor.e();
				}
				layerHeights[index] = height;
			}
			// Starting at -layerDistance makes the first band start at 0. Example: with
			// layerDistance 40 and band heights 30 and 20, the bottoms are 30 and 90 and the node
			// centers 15 and 80.
			double bottom = -this.layerDistance;
			for (int index = 0; index < layers.Length; index++)
			{
				bottom += this.layerDistance + layerHeights[index];
				Co cursor = layers[index].n();
				while (cursor.g)
				{
					Ya node = (Ya)cursor.T;
					this.graph.T(node, this.graph.R(node), bottom - layerHeights[index] / 2.0);
					cursor.e();
				}
			}
			if (this.portStyle == 1)
			{
				YU edges = this.graph.AP();
				while (edges.g)
				{
					YC edge = edges.v;
					Yl sourceLayout = this.graph.Pm(edge.J);
					this.graph.N(edge, new CG(0.0, sourceLayout.S / 2.0));
					Yl targetLayout = this.graph.Pm(edge.R);
					this.graph.L(edge, new CG(0.0, -targetLayout.S / 2.0));
					edges.e();
				}
			}
			else if (this.portStyle == 2)
			{
				YK nodes = this.graph.z();
				while (nodes.g)
				{
					Ya node = nodes.u;
					if (node.Y > 0)
					{
						// Example: a width of 60 with 3 outgoing edges gives a step of 20 and
						// source x offsets -20, 0 and 20, assigned in the node's u/k edge order.
						double step = this.graph.T(node) / node.Y;
						double offset = -this.graph.T(node) / 2.0 + step / 2.0;
						for (YC edge = node.u; edge != null; edge = edge.k)
						{
							this.graph.N(edge, new CG(offset, this.graph.i(node) / 2.0));
							this.graph.L(edge, new CG(0.0, -this.graph.i(edge.R) / 2.0));
							offset += step;
						}
					}
					nodes.e();
				}
			}
			if (this.routingStyle != 1)
			{
				return;
			}
			// layerBottom tracks the lower edge of band index, and top the upper edge of the next
			// band. With heights 30 and 20 and layerDistance 40, top is 70 and the bends go at 54,
			// inside the gap.
			double layerBottom = layerHeights[0];
			for (int index = 0; index < layers.Length - 1; index++)
			{
				double top = layerBottom + this.layerDistance;
				Co cursor = layers[index].n();
				while (cursor.g)
				{
					Ya node = (Ya)cursor.T;
					// Bends are added only for nodes whose Y exceeds 1. Both points share one y,
					// giving each edge a horizontal segment between the x values from graph.o and
					// graph.z.
					if (node.Y > 1)
					{
						YU edges = node.G();
						while (edges.g)
						{
							Cf points = this.graph.B(edges.v);
							points.Add(new CG(this.graph.o(edges.v).V, top - this.layerDistance / 2.5));
							points.Add(new CG(this.graph.z(edges.v).V, top - this.layerDistance / 2.5));
							this.graph.h(edges.v, points);
							edges.e();
						}
					}
					cursor.e();
				}
				layerBottom = top + layerHeights[index + 1];
			}
		}

		/// <summary>
		/// The array length comes from tree.c(), and CollectLayers indexes it by depth in preorder.
		/// </summary>
		private Cf[] GetLayers(so tree)
		{
			Cf[] layers = new Cf[tree.c()];
			for (int index = 0; index < layers.Length; index++)
			{
				layers[index] = new Cf();
			}
			tree.b();
			this.CollectLayers(tree.b(), 0, layers);
			return layers;
		}

		private void CollectLayers(Ya node, int depth, Cf[] layers)
		{
			layers[depth].b(node);
			YK children = node.hQ();
			while (children.g)
			{
				this.CollectLayers(children.u, depth + 1, layers);
				children.e();
			}
		}

		/// <summary>
		/// The root goes to x 0 and keeps its graph.E value. Every other node gets its parent's
		/// graph.R plus its own KNS.M, so the offsets chain down the tree.
		/// </summary>
		private void AssignCoordinates(so tree)
		{
			Ya root = tree.b();
			this.graph.T(root, 0.0, this.graph.E(root));
			this.PlaceChildren(root);
		}

		private void PlaceChildren(Ya node)
		{
			YK children = node.hQ();
			while (children.g)
			{
				Ya child = children.u;
				KNS info = (KNS)this.subtreeInfo.D(child);
				this.graph.T(child, this.graph.R(node) + info.M, this.graph.E(child));
				this.PlaceChildren(child);
				children.e();
			}
		}

		/// <summary>
		/// Builds one KNS per node from the leaves up. R and J are the left and right contours,
		/// with one KNi per depth, and M ends as the node's x offset from its parent. The parent
		/// reuses the first child's contour lists instead of creating new ones, so a child's lists
		/// grow as its ancestors merge.
		/// </summary>
		private void CalculateSubtree(Ya node)
		{
			if (this.tree.w(node))
			{
				this.subtreeInfo.I(node, new KNS(this, node));
				return;
			}
			YK children = node.hQ();
			Ya child = children.u;
			children.e();
			this.CalculateSubtree(child);
			KNS childInfo = (KNS)this.subtreeInfo.D(child);
			// info starts as the first child's contours at offset 0; each later child is merged on
			// its right.
			KNS info = new KNS(this, childInfo.R, childInfo.J, 0.0);
			if (!children.g)
			{
				info.R.S(new KNi(this, this.graph.T(node) / 2.0, 0.0));
				info.J.S(new KNi(this, this.graph.T(node) / 2.0, 0.0));
				this.subtreeInfo.I(node, info);
				return;
			}
			while (children.g)
			{
				child = children.u;
				children.e();
				this.CalculateSubtree(child);
				childInfo = (KNS)this.subtreeInfo.D(child);
				Co leftContour = info.J.n();
				Co rightContour = childInfo.R.n();
				double minimalGap = 2.147483647E+09;
				double rightSum = 0.0;
				double leftSum = 0.0;
				// leftSum and rightSum become the absolute offsets of the compared entries, so the
				// expression is the free space between their facing sides at that depth. Example:
				// two leaves of width 30 give 0 - 0 - 15 - 15 = -30.
				while (leftContour.g && rightContour.g)
				{
					KNi left = (KNi)leftContour.T;
					leftContour.e();
					KNi right = (KNi)rightContour.T;
					rightContour.e();
					leftSum += left.r;
					rightSum += right.r;
					minimalGap = zG.B(minimalGap, rightSum - leftSum - left.U - right.U, 93, 14);
				}
				// Shifts the new child so the tightest depth gets exactly nodeDistance: with the
				// -30 above and nodeDistance 20, M is 50. M is measured from the first child,
				// because leftSum started from the first entries of info.J.
				childInfo.M = this.nodeDistance - minimalGap;
				rightSum += childInfo.M;
				KNi first = (KNi)childInfo.J.V;
				first.r = childInfo.M;
				// When the left side is deeper, its remaining entries extend the new child's right
				// contour. The first copied entry absorbs the difference between leftSum and the
				// child's own summed offsets so positions stay correct; later entries keep their
				// r.
				if (leftContour.g && !rightContour.g)
				{
					double shift = leftSum - this.SumOffsets(childInfo.J);
					while (leftContour.g)
					{
						KNi left = (KNi)leftContour.T;
						leftContour.e();
						childInfo.J.b(new KNi(this, left.U, left.r + shift));
						shift = 0.0;
					}
				}
				else if (!leftContour.g && rightContour.g)
				{
					// This is the mirror case: a deeper new child extends the combined left
					// contour, measured against rightSum, which already includes M.
					double shift = rightSum - this.SumOffsets(info.R);
					while (rightContour.g)
					{
						KNi right = (KNi)rightContour.T;
						rightContour.e();
						info.R.b(new KNi(this, right.U, right.r + shift));
						shift = 0.0;
					}
				}
				// The combined right contour is now the newest child's, ready for comparison with
				// the next child.
				info.J = childInfo.J;
			}
			this.subtreeInfo.I(node, info);
			// Centers the node between the first child at 0 and the last at M: with M 50, both
			// children move by -25, to -25 and 25. Their first contour entries move too, since
			// they hold offsets from this node.
			double centerShift = -childInfo.M / 2.0;
			children = node.hQ();
			while (children.g)
			{
				child = children.u;
				children.e();
				KNS shifted = (KNS)this.subtreeInfo.D(child);
				shifted.M += centerShift;
				((KNi)shifted.J.V).r += centerShift;
				((KNi)shifted.R.V).r += centerShift;
			}
			// Puts this node's own entry on top of both contours, so the parent reads them as
			// offsets from this node.
			info.R.S(new KNi(this, this.graph.T(node) / 2.0, 0.0));
			info.J.S(new KNi(this, this.graph.T(node) / 2.0, 0.0));
		}

		/// <summary>
		/// Adds up every r in a contour, giving the offset of its deepest entry from its first; an
		/// empty contour gives 0.
		/// </summary>
		private double SumOffsets(Cf contour)
		{
			double sum = 0.0;
			Co cursor = contour.n();
			while (cursor.g)
			{
				KNi part = (KNi)cursor.T;
				sum += part.r;
				cursor.e();
			}
			return sum;
		}

		/// <summary>
		/// One contour entry: U is half a node width, and r is the x offset from the previous entry
		/// in the same contour.
		/// </summary>
		internal sealed class KNi
		{
			internal double U;

			internal double r;

			private readonly CKG owner;

			internal KNi(CKG owner, double halfWidth, double offset)
			{
				this.owner = owner;
				this.U = halfWidth;
				this.r = offset;
			}

			public override string ToString()
			{
				return "{offset:" + this.r + " hw:" + this.U + "}";
			}
		}

		internal sealed partial class KNS
		{
			internal double M;

			private readonly CKG owner;

			internal KNS(CKG owner) : this(owner, new Cf(), new Cf(), 0.0)
			{
			}

			/// <summary>
			/// Leaf record. Two separate KNi objects are needed because CalculateSubtree changes
			/// the r of the first right-contour entry without touching the left one.
			/// </summary>
			internal KNS(CKG owner, Ya node) : this(owner)
			{
				KNi part = new KNi(this.owner, this.owner.graph.T(node) / 2.0, 0.0);
				this.R.S(part);
				part = new KNi(this.owner, this.owner.graph.T(node) / 2.0, 0.0);
				this.J.S(part);
			}

			internal KNS(CKG owner, Cf leftContour, Cf rightContour, double offset)
			{
				this.owner = owner;
				this.R = leftContour;
				this.J = rightContour;
				this.M = offset;
			}

			public override string ToString()
			{
				return "offset=" + this.M;
			}
		}
	}
}
