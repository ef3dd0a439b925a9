/*
 * Builds replacement nodes and edges through a YLs factory and carries over data from the
 * originals that the factory finds for the given data object. Edges get a direction chosen
 * relative to the source and target, then go to YLP.t together with their original. Nodes get a
 * fixed size picked by a kind code, and most of them also get copies of the original node's
 * labels. The label helper can grow the new node so the labels fit inside 5-unit insets, then
 * places each copy starting from the node's center.
 */
using System;

namespace r
{
	public class YLR : YLd
	{
		public virtual Yz C(YLs factory, tK source, tK target, object data, bool forward)
		{
			Yz created;
			// When forward is false the new edge runs from target to source.
			if (!forward)
			{
				created = factory.c(target, source, data);
			}
			else
			{
				created = factory.c(source, target, data);
			}
			Yz edge = created;
			Yz original = factory.BH(data);
			YLP.t(original, edge, factory);
			return edge;
		}

		public virtual tK kI(YLs factory, YR layer, object data)
		{
			tK node = factory.l(null);
			factory.b.r(node, this.B(factory, data, 4));
			tK original = factory.Bo(data);
			YLR.H(original, node, factory, true);
			return node;
		}

		public virtual tK OL(YLs factory, object data)
		{
			tK node = factory.l(null);
			// This node gets a kind-3 size and no copied labels.
			factory.b.r(node, this.B(factory, data, 3));
			return node;
		}

		public virtual tK OE(YLs factory, object data)
		{
			tK node = factory.l(data);
			factory.b.r(node, this.B(factory, data, 2));
			tK original = factory.Bo(data);
			YLR.H(original, node, factory, true);
			return node;
		}

		public virtual Yz Qv(YLs factory, tK source, tK target, object data)
		{
			tK node = factory.j(data);
			if (node == null)
			{
				node = factory.Bo(data);
			}
			if (node.I > 0)
			{
				return factory.c(target, source, null);
			}
			return factory.c(source, target, null);
		}

		public virtual Yz v(YLs factory, tK source, tK target, object data, object context)
		{
			Yz original = factory.Bg(data);
			if (original == null)
			{
				original = factory.BH(data);
			}
			Yz created;
			// If the original's S is the given target, the new edge runs source to target;
			// otherwise it runs target to source.
			if (original.S == target)
			{
				created = factory.c(source, target, data);
			}
			else
			{
				created = factory.c(target, source, data);
			}
			Yz edge = created;
			YLP.t(original, edge, factory);
			return edge;
		}

		protected virtual Ya B(YLs factory, object data, sbyte kind)
		{
			if (kind == 4)
			{
				return YLR.typeFourSize;
			}
			if (kind == 3)
			{
				return YLR.typeThreeSize;
			}
			if (kind == 2)
			{
				return YLR.typeTwoSize;
			}
			// Any other kind code gets 30 by 30.
			return new Ya(30.0, 30.0);
		}

		internal static void H(tK original, tK node, YLs factory, bool resize)
		{
			Nq[] labels = ((tx)original.B).Qu(original);
			// A node with no labels keeps its size and gets nothing.
			if (labels == null || labels.Length == 0)
			{
				return;
			}
			if (resize)
			{
				double width = 0.0;
				double height = 0.0;
				for (int i = 0; i < labels.Length; i++)
				{
					Yq labelSize = labels[i].R;
					height = Vf.d(height, ((Ya)labelSize).B, 103, 17);
					width = Math.Max(width, labelSize.k);
				}
				tx graph = (tx)node.B;
				Ya nodeSize = graph.Cy(node);
				// Each side gets 5 plus 5 of insets, so a widest label of 20 gives 30 as the width
				// argument.
				graph.t(node, Vf.d(nodeSize.v, width + YLR.insets.F + YLR.insets.B, 791, 865), Vf.d(nodeSize.t, height + YLR.insets.W + YLR.insets.I, 48, 70));
			}
			Ej bounds = ((tx)node.B).QS(node);
			for (int n = 0; n < labels.Length; n++)
			{
				Nq copy = YLR.H(labels[n], node, factory);
				ti position = labels[n].f;
				// Center of the bounds, e.g. x 10 and width 40 give 30.
				position.U(bounds.p + bounds.P * 0.5, bounds.v + bounds.T * 0.5);
				copy.t = copy.r.QJ(position, bounds);
			}
		}

		internal static Nq H(Nq label, tK node, YLs factory)
		{
			xE copy = new xE();
			copy.f = label.f;
			((xt)copy).t = label.t;
			copy.r = label.r;
			YLi layoutInfo = factory.IJ(label);
			// Layout info is carried over only when the factory has some for the original label.
			if (layoutInfo != null)
			{
				factory.On(copy, new YLP.qLs(copy, layoutInfo));
			}
			factory.D(copy, node);
			return copy;
		}

		private static readonly Ya typeFourSize = new Ya(40.0, 30.0);

		private static readonly Ya typeThreeSize = new Ya(40.0, 30.0);

		private static readonly Ya typeTwoSize = new Ya(40.0, 30.0);

		private static readonly tC insets = new tC(5.0, 5.0, 5.0, 5.0);
	}
}
