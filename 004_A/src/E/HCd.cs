/*
 * Lays out a rooted tree. FU rejects non-trees, then caches the graph, a Fr view and the Sa map
 * from RY. Unless tree.G is set, it sorts each node's edges with the comparer and builds left and
 * right contours bottom-up. It then assigns positions from the root down and calls G(treeInfo).
 * Afterwards the edges from Gu.lA are passed to aG.G and tree.ol, and the map is handed back
 * through oc. CalculateContours must finish before AssignXCoordinates, because the latter reads
 * the offsets the former stores.
 */
using System;
using System.Collections;

namespace E
{
	internal sealed partial class HCd : rq
	{
		private Fr treeInfo;

		/// <summary>
		/// Minimum gap kept between neighbouring subtrees on any level they share.
		/// </summary>
		private double nodeDistance = 20.0;

		private double layerDistance = 40.0;

		private Sk graph;

		private IComparer comparer;

		private Sa shapeMap;

		private int settingC;

		private int settingE;

		public HCd()
		{
			comparer = new HCX();
		}

		public IComparer f()
		{
			return comparer;
		}

		public void a(IComparer value)
		{
			comparer = value;
		}

		public int e()
		{
			return settingE;
		}

		public void a(int value)
		{
			settingE = value;
		}

		public int c()
		{
			return settingC;
		}

		public void b(int value)
		{
			settingC = value;
		}

		public double d()
		{
			return nodeDistance;
		}

		public void a(double value)
		{
			nodeDistance = value;
		}

		public double b()
		{
			return layerDistance;
		}

		public void b(double value)
		{
			layerDistance = value;
		}

		public override bool Fy(Sk tree)
		{
			return Gu.lG(tree);
		}

		public override void FU(Sk tree)
		{
			if (!Fy(tree))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			SW cursor = Gu.lA(tree);
			graph = tree;
			treeInfo = new Fr(tree);
			aG.Q(tree);
			shapeMap = tree.RY();
			if (!tree.G)
			{
				SortChildEdges();
				SN root = treeInfo.b();
				CalculateContours(root);
				AssignXCoordinates(treeInfo);
				G(treeInfo);
			}
			// This loop runs even when tree.G skipped the layout.
			while (!cursor.g)
			{
				HZ edge = cursor.f();
				aG.G(tree.gk(edge));
				tree.ol(edge);
			}
			tree.oc(shapeMap);
		}

		/// <summary>
		/// Sorts each node's edge list with the comparer. A null comparer leaves the order as it
		/// is.
		/// </summary>
		private void SortChildEdges()
		{
			if (comparer != null)
			{
				So nodes = graph.Rt();
				while (nodes.m)
				{
					nodes.w.GG(comparer);
					nodes.J();
				}
			}
		}

		private ai[] GetNodesByDepth(Fr tree)
		{
			ai[] layers = new ai[tree.c()];
			for (int index = 0; index < layers.Length; index++)
			{
				layers[index] = new ai();
			}
			tree.b();
			AddNodesByDepth(tree.b(), 0, layers);
			return layers;
		}

		/// <summary>
		/// Recursive. layers must have an entry for every depth reached, or the indexing throws.
		/// </summary>
		private void AddNodesByDepth(SN node, int depth, ai[] layers)
		{
			layers[depth].X(node);
			So children = node.py();
			while (children.m)
			{
				AddNodesByDepth(children.w, depth + 1, layers);
				children.J();
			}
		}

		private void AssignXCoordinates(Fr tree)
		{
			SN root = tree.b();
			graph.A(root, 0.0, graph.D(root));
			PlaceChildren(root);
		}

		/// <summary>
		/// Pre-order walk. A parent is placed before its children because each child adds its
		/// stored offset to the parent's current w value.
		/// </summary>
		private void PlaceChildren(SN parent)
		{
			So children = parent.py();
			while (children.m)
			{
				SN child = children.w;
				SubtreeShape shape = (SubtreeShape)shapeMap.q(child);
				graph.A(child, graph.w(parent) + shape.offset, graph.D(child));
				PlaceChildren(child);
				children.J();
			}
		}

		private void CalculateContours(SN node)
		{
			if (treeInfo.ie(node))
			{
				shapeMap.q(node, new SubtreeShape(this, node));
				return;
			}
			So children = node.py();
			SN child = children.w;
			children.J();
			CalculateContours(child);
			SubtreeShape childShape = (SubtreeShape)shapeMap.q(child);
			// The first child's contour lists are reused, not copied, so the parent's contours
			// grow in place on top of them.
			SubtreeShape shape = new SubtreeShape(this, childShape.K, childShape.U, 0.0);
			if (!children.m)
			{
				shape.K.G(new ContourSegment(graph.wV(node) / 2.0, 0.0));
				shape.U.G(new ContourSegment(graph.wV(node) / 2.0, 0.0));
				shapeMap.q(node, shape);
				return;
			}
			while (children.m)
			{
				child = children.w;
				children.J();
				CalculateContours(child);
				childShape = (SubtreeShape)shapeMap.q(child);
				HI right = shape.U.f();
				HI left = childShape.K.f();
				// Starts at int.MaxValue so that the first level pair sets it. Each step sums
				// offsets down both contours to get positions on one level. The gap is the new
				// child's left edge minus the right edge of the siblings placed so far.
				double minGap = 2.147483647E+09;
				double leftSum = 0.0;
				double rightSum = 0.0;
				while (right.m && left.m)
				{
					ContourSegment rightSegment = (ContourSegment)right.G;
					right.J();
					ContourSegment leftSegment = (ContourSegment)left.G;
					left.J();
					rightSum += rightSegment.offset;
					leftSum += leftSegment.offset;
					minGap = Math.Min(minGap, leftSum - rightSum - rightSegment.halfWidth - leftSegment.halfWidth);
				}
				// This puts the tightest level exactly nodeDistance apart. For example, siblings
				// of half width 15 at 0 and a child of half width 5 give minGap -20. The child's
				// offset becomes 40, leaving a gap of 20.
				childShape.offset = nodeDistance - minGap;
				leftSum += childShape.offset;
				// The child's right contour carries its offset in its first segment. Sums along
				// the running right contour are then relative to the first child.
				ContourSegment first = (ContourSegment)childShape.U.P;
				first.offset = childShape.offset;
				// If the siblings' right contour goes deeper than the new child, its remaining
				// levels are appended to the child's right contour. Only the first appended
				// segment is shifted, which rebases it onto the end of the child's contour. Later
				// offsets are relative, so they need no change.
				if (right.m && !left.m)
				{
					double shift = rightSum - SumOffsets(childShape.U);
					while (right.m)
					{
						ContourSegment segment = (ContourSegment)right.G;
						right.J();
						childShape.U.X(new ContourSegment(segment.halfWidth, segment.offset + shift));
						shift = 0.0;
					}
				}
				else if (!right.m && left.m)
				{
					// Mirror case: the new child is deeper. Its lower left-contour levels extend
					// the parent's left contour, rebased from leftSum, which already includes the
					// child's offset.
					double shift = leftSum - SumOffsets(shape.K);
					while (left.m)
					{
						ContourSegment segment = (ContourSegment)left.G;
						left.J();
						shape.K.X(new ContourSegment(segment.halfWidth, segment.offset + shift));
						shift = 0.0;
					}
				}
				// The newest child's right contour becomes the running right contour for the next
				// sibling.
				shape.U = childShape.U;
			}
			shapeMap.q(node, shape);
			// Children now span from 0 to the last child's offset. Shifting them all by half of
			// that centers the parent, so offsets 0 and 40 become -20 and 20.
			double correction = -childShape.offset / 2.0;
			children = node.py();
			while (children.m)
			{
				child = children.w;
				children.J();
				childShape = (SubtreeShape)shapeMap.q(child);
				childShape.offset += correction;
				ContourSegment segment = (ContourSegment)childShape.U.P;
				segment.offset += correction;
				segment = (ContourSegment)childShape.K.P;
				segment.offset += correction;
			}
			// The node's own segment goes on top of both contours last, so the corrections above
			// never touch it.
			shape.K.G(new ContourSegment(graph.wV(node) / 2.0, 0.0));
			shape.U.G(new ContourSegment(graph.wV(node) / 2.0, 0.0));
		}

		private double SumOffsets(ai contour)
		{
			double sum = 0.0;
			HI cursor = contour.f();
			while (cursor.m)
			{
				ContourSegment segment = (ContourSegment)cursor.G;
				sum += segment.offset;
				cursor.J();
			}
			return sum;
		}

		/// <summary>
		/// One contour level. halfWidth is half of the node's wV, and offset is the shift from the
		/// previous segment in the same list, so a position is a running sum.
		/// </summary>
		internal sealed class ContourSegment
		{
			internal double halfWidth;

			internal double offset;

			internal ContourSegment(double halfWidth, double offset)
			{
				this.halfWidth = halfWidth;
				this.offset = offset;
			}

			public override string ToString()
			{
				return "{offset:" + offset + " hw:" + halfWidth + "}";
			}
		}

		internal sealed partial class SubtreeShape
		{
			/// <summary>
			/// Position relative to the parent, after the parent's centering correction.
			/// </summary>
			internal double offset;

			private readonly HCd owner;

			internal SubtreeShape(HCd owner) : this(owner, new ai(), new ai(), 0.0)
			{
			}

			/// <summary>
			/// A leaf's contour is a single level on each side, taken from its own half width.
			/// </summary>
			internal SubtreeShape(HCd owner, SN node) : this(owner)
			{
				ContourSegment segment = new ContourSegment(this.owner.graph.wV(node) / 2.0, 0.0);
				K.G(segment);
				segment = new ContourSegment(this.owner.graph.wV(node) / 2.0, 0.0);
				U.G(segment);
			}

			internal SubtreeShape(HCd owner, ai left, ai right, double offset)
			{
				this.owner = owner;
				K = left;
				U = right;
				this.offset = offset;
			}

			public override string ToString()
			{
				return "offset=" + offset;
			}
		}
	}
}
