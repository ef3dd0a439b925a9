/*
 * Lays out a rooted tree top-down: ComputeContour builds each subtree's left and right outline
 * bottom-up, PlaceChildren turns each child's stored offset into an x coordinate relative to its
 * parent, and AssignCoordinates stacks the depth layers vertically, then sets ports and bends. The
 * shared contours map links these steps and must be filled before it is read. Layout runs only for
 * graphs that pass ie.
 */
using System;
namespace l
{
	sealed partial class neH : Tj
	{
		/// <summary>
		/// Getter for the comparer; the constructor sets a new nee, and null makes SortChildren do
		/// nothing.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.IComparer f()
		{
			return comparer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(System.Collections.IComparer h)
		{
			comparer = h;
		}
		private zs tree;
		private pn graph;
		private System.Collections.IComparer comparer;
		/// <summary>
		/// Per-node AmU contours, obtained from graph.EX() and handed back through nk at the end of
		/// iU.
		/// </summary>
		private DC contours;
		/// <summary>
		/// Only 1 adds bend points; any other value leaves edges without bends.
		/// </summary>
		private int routingStyle;
		/// <summary>
		/// 1 puts each port at the middle of the node's bottom or top edge, 2 spreads a node's
		/// outgoing ports across its width, and other values set no ports.
		/// </summary>
		private int portStyle;
		/// <summary>
		/// Smallest horizontal gap ComputeContour keeps between neighbouring subtrees at every
		/// depth they share.
		/// </summary>
		private double nodeDistance = 20d;
		private double layerDistance = 40d;
		public neH()
		{
			comparer = new nee();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return portStyle;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int h)
		{
			portStyle = h;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int c()
		{
			return routingStyle;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int h)
		{
			routingStyle = h;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return nodeDistance;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double h)
		{
			nodeDistance = h;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return layerDistance;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double h)
		{
			layerDistance = h;
		}
		public override bool ie(pn h)
		{
			return QR.h(h);
		}
		public override void iU(pn h)
		{
			if (!ie(h))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			// Each edge returned here goes through sU.k(h.nC(edge)) and h.t after layout, so the
			// layout sees the graph as QR.Z leaves it.
			De changedEdges = QR.Z(h);
			graph = h;
			tree = new zs(h);
			sU.t(h);
			contours = h.EX();
			if (!((zaldaNia.jalsaTro.Algorithms.Graph)h).m)
			{
				// Order matters: children are sorted before contours are built, because contours
				// follow child order, and contours must be complete before PlaceChildren reads
				// their offsets.
				SortChildren();
				DH root = tree.b();
				ComputeContour(root);
				AssignHorizontalPositions(tree);
				AssignCoordinates(tree);
			}
			while (!changedEdges.S)
			{
				Dp edge = changedEdges.v();
				sU.k(h.nC(edge));
				h.t(edge);
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)h).nk(contours);
		}
		/// <summary>
		/// Sorts every node's outgoing adjacency with the comparer, which fixes left-to-right child
		/// order.
		/// </summary>
		private void SortChildren()
		{
			if (comparer != null)
			{
				DM nodes = graph.Eu();
				while (nodes.r)
				{
					nodes.c.G(comparer);
					nodes.e();
				}
			}
		}
		private void AssignCoordinates(zs h)
		{
			nH[] layers = GetLayers(h);
			double[] layerHeights = new double[layers.Length];
			// A layer's band is as tall as its tallest node.
			for (int layer = 0; layer < layers.Length; layer++)
			{
				double maxHeight = 0d;
				ng cursor = layers[layer].K();
				while (cursor.r)
				{
					DH node = (DH)cursor.t;
					maxHeight = Math.Max(maxHeight, graph.t(node));
					cursor.e();
				}
				layerHeights[layer] = maxHeight;
			}
			// Starting at -layerDistance makes the first band begin at 0. With heights 30 and 50
			// and gap 40, the bottoms are 30 and 120 and the node centres sit at 15 and 95.
			double layerBottom = -layerDistance;
			for (int layer = 0; layer < layers.Length; layer++)
			{
				layerBottom += layerDistance + layerHeights[layer];
				ng cursor = layers[layer].K();
				while (cursor.r)
				{
					DH node = (DH)cursor.t;
					graph.I(node, graph.k(node), layerBottom - layerHeights[layer] / 2d);
					cursor.e();
				}
			}
			if (portStyle == 1)
			{
				Di edges = graph.EC();
				while (edges.r)
				{
					Dp edge = edges.T;
					pj sourceBox = graph.nU(edge.d);
					graph.k(edge, new ni(0d, sourceBox.A / 2d));
					pj targetBox = graph.nU(edge.A);
					graph.m(edge, new ni(0d, -targetBox.A / 2d));
					edges.e();
				}
			}
			else if (portStyle == 2)
			{
				DM nodes = graph.Eu();
				while (nodes.r)
				{
					DH node = nodes.c;
					if (node.H > 0)
					{
						// With a width of 60 and H of 3, step is 20 and the source ports sit at
						// -20, 0 and 20 from the centre.
						double step = graph.I(node) / node.H;
						double offset = -graph.I(node) / 2d + step / 2d;
						for (Dp edge = node.b; edge != null; edge = edge.Q)
						{
							graph.k(edge, new ni(offset, graph.t(node) / 2d));
							graph.m(edge, new ni(0d, -graph.t(edge.A) / 2d));
							offset += step;
						}
					}
					nodes.e();
				}
			}
			// Each edge leaving a node with H above 1 gets two bends at one height, under its
			// source port and then over its target port, giving a fork.
			if (routingStyle == 1)
			{
				double nextLayerTop = 0d;
				double bottom = layerHeights[0];
				for (int layer = 0; layer < layers.Length - 1; layer++)
				{
					nextLayerTop = bottom + layerDistance;
					ng cursor = layers[layer].K();
					while (cursor.r)
					{
						DH node = (DH)cursor.t;
						if (node.H > 1)
						{
							Di outEdges = node.WM();
							while (outEdges.r)
							{
								nH points = graph.S(outEdges.T);
								// With a layerDistance of 40, the bends sit 16 above the next
								// layer's top.
								points.Add(new ni(graph.nr(outEdges.T).a_, nextLayerTop - layerDistance / 2.5));
								points.Add(new ni(graph.nb(outEdges.T).a_, nextLayerTop - layerDistance / 2.5));
								graph.y(outEdges.T, points);
								outEdges.e();
							}
						}
						cursor.e();
					}
					bottom = nextLayerTop + layerHeights[layer + 1];
				}
			}
		}
		/// <summary>
		/// One list per level, indexed by depth, filled depth-first from the root.
		/// </summary>
		private nH[] GetLayers(zs h)
		{
			nH[] array = new nH[h.c()];
			for (int num = 0; num < array.Length; num++)
			{
				array[num] = new nH();
			}
			h.b();
			FillLayers(h.b(), 0, array);
			return array;
		}
		private void FillLayers(DH h, int j, nH[] k)
		{
			k[j].U(h);
			DM children = h.WQ();
			while (children.r)
			{
				FillLayers(children.c, j + 1, k);
				children.e();
			}
		}
		private void AssignHorizontalPositions(zs h)
		{
			DH root = h.b();
			// The root is fixed at x 0. Every other x is the parent's x plus the child's contour
			// offset.
			graph.I(root, 0d, graph.r(root));
			PlaceChildren(root);
		}
		private void PlaceChildren(DH h)
		{
			DM children = h.WQ();
			while (children.r)
			{
				DH child = children.c;
				AmU contour = (AmU)contours.l(child);
				graph.I(child, graph.k(h) + contour.l, graph.r(child));
				PlaceChildren(child);
				children.e();
			}
		}
		/// <summary>
		/// Post-order: each child's contour is finished before it is merged. An Amq list stores
		/// half-widths and offsets relative to the previous entry, one entry per depth.
		/// </summary>
		private void ComputeContour(DH h)
		{
			// A leaf's left and right lists each hold one entry of half its width.
			if (tree.L(h))
			{
				contours.U(h, new AmU(this, h));
				return;
			}
			DM children = h.WQ();
			DH child = children.c;
			children.e();
			ComputeContour(child);
			AmU childContour = (AmU)contours.l(child);
			// The first child's lists become this node's lists directly, so later changes reach
			// both.
			AmU contour = new AmU(this, childContour.N, childContour.A, 0d);
			// A single child keeps offset 0 and so sits straight below its parent.
			if (!children.r)
			{
				contour.N.R(new Amq(graph.I(h) / 2d, 0d));
				contour.A.R(new Amq(graph.I(h) / 2d, 0d));
				contours.U(h, contour);
				return;
			}
			while (children.r)
			{
				child = children.c;
				children.e();
				ComputeContour(child);
				childContour = (AmU)contours.l(child);
				ng rightCursor = contour.A.K();
				ng leftCursor = childContour.N.K();
				double minGap = 2147483647.0;
				double leftSum = 0d;
				double rightSum = 0d;
				while (rightCursor.r && leftCursor.r)
				{
					Amq right = (Amq)rightCursor.t;
					rightCursor.e();
					Amq left = (Amq)leftCursor.t;
					leftCursor.e();
					rightSum += right.w;
					leftSum += left.w;
					// Gap between the accumulated right outline and the new child's left outline
					// at this depth. With both offsets at 0 and half-widths of 10 and 15, the gap
					// is -25.
					minGap = Math.Min(minGap, leftSum - rightSum - right.E - left.E);
				}
				// This shifts the child so that its tightest depth is exactly nodeDistance apart.
				// In the example above, 20 - (-25) gives 45, measured from the first child.
				childContour.l = nodeDistance - minGap;
				leftSum += childContour.l;
				Amq head = (Amq)childContour.A.I;
				head.w = childContour.l;
				// The existing siblings reach deeper, so their remaining right entries are
				// appended to the new child's right list, re-based so that the first appended
				// offset continues from that list's sum.
				if (rightCursor.r)
				{
					double shift = rightSum - SumOffsets(childContour.A);
					while (rightCursor.r)
					{
						Amq right = (Amq)rightCursor.t;
						rightCursor.e();
						childContour.A.U(new Amq(right.E, right.w + shift));
						shift = 0d;
					}
				}
				else if (leftCursor.r)
				{
					// The new child reaches deeper, so its remaining left entries extend the
					// merged left list.
					double shift = leftSum - SumOffsets(contour.N);
					while (leftCursor.r)
					{
						Amq left = (Amq)leftCursor.t;
						leftCursor.e();
						contour.N.U(new Amq(left.E, left.w + shift));
						shift = 0d;
					}
				}
				contour.A = childContour.A;
			}
			contours.U(h, contour);
			// Centres the children under the parent. If the last child is at 45, every offset
			// drops by 22.5, so the first child sits at -22.5 and the last at 22.5.
			double centerShift = -childContour.l / 2d;
			children = h.WQ();
			while (children.r)
			{
				child = children.c;
				children.e();
				childContour = (AmU)contours.l(child);
				childContour.l += centerShift;
				Amq head = (Amq)childContour.A.I;
				head.w += centerShift;
				head = (Amq)childContour.N.I;
				head.w += centerShift;
			}
			// Prepended last so that the parent's own half-width heads both lists, at offset 0.
			contour.N.R(new Amq(graph.I(h) / 2d, 0d));
			contour.A.R(new Amq(graph.I(h) / 2d, 0d));
		}

		private double SumOffsets(nH n5)
		{
			double num = 0d;
			ng ng = n5.K();
			while (ng.r)
			{
				Amq amq = (Amq)ng.t;
				num += amq.w;
				ng.e();
			}
			return num;
		}
		/// <summary>
		/// One contour entry. E is half the node width and w is the offset from the previous entry
		/// in its list.
		/// </summary>
		internal sealed class Amq
		{
			internal double E;
			internal double w;
			internal Amq(double h, double j)
			{
				E = h;
				w = j;
			}
			public override string ToString()
			{
				object[] newArray = new object[5];
				newArray[0] = "{offset:";
				newArray[1] = w;
				newArray[2] = " hw:";
				newArray[3] = E;
				newArray[4] = "}";
				return string.Concat(newArray);
			}
		}
		internal sealed partial class AmU
		{
			/// <summary>
			/// N is the left list, A the right list, and l the subtree's x offset from its parent.
			/// </summary>
			internal AmU(neH h) : this(h, new nH(), new nH(), 0d)
			{
			}
			internal AmU(neH h, DH j) : this(h)
			{
				Amq item = new Amq(owner.graph.I(j) / 2d, 0d);
				N.R(item);
				item = new Amq(owner.graph.I(j) / 2d, 0d);
				A.R(item);
			}
			internal AmU(neH h, nH j, nH k, double p)
			{
				owner = h;
				N = j;
				A = k;
				l = p;
			}
			private readonly neH owner;
			internal double l;
			public override string ToString()
			{
				return "offset=" + l;
			}
		}
	}
}
