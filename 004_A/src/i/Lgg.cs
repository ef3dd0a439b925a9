/*
 * Builds replacement nodes and edges in a graph for a given key. Each node's size is picked by a
 * kind code through m, and each edge's direction comes from a flag, a node field or the original
 * edge's endpoint. kS and Mb then call l, which can grow the new node to fit the key's node labels
 * and copies each label onto it through H.
 */
namespace i
{
	public class Lgg : zh
	{
		public virtual Lz u(zz graph, NF source, NF target, object key, bool forward)
		{
			// When forward is false, source and target swap places, so the new edge points the
			// other way.
			Lz created = forward ? graph.X(source, target, key) : graph.X(target, source, key);
			Lz original = graph.ME(key);
			LgL.H(original, created, graph);
			return created;
		}

		public virtual NF kS(zz graph, LF layout, object key)
		{
			NF node = graph.E(null);
			graph.M.L(node, this.m(graph, key, 4));
			NF original = graph.MH(key);
			Lgg.l(original, node, graph, true);
			return node;
		}

		public virtual NF Mx(zz graph, object key)
		{
			NF node = graph.E(null);
			graph.M.L(node, this.m(graph, key, 3));
			return node;
		}

		public virtual NF Mb(zz graph, object key)
		{
			NF node = graph.E(key);
			graph.M.L(node, this.m(graph, key, 2));
			NF original = graph.MH(key);
			Lgg.l(original, node, graph, true);
			return node;
		}

		public virtual Lz Pu(zz graph, NF source, NF target, object key)
		{
			NF node = graph.l(key);
			if (node == null)
			{
				node = graph.MH(key);
			}
			// A positive r on the key's node reverses the new edge, while zero or a negative value
			// keeps it running from source to target.
			if (node.r > 0)
			{
				return graph.X(target, source, null);
			}
			return graph.X(source, target, null);
		}

		public virtual Lz j(zz graph, NF source, NF target, object key, object data)
		{
			Lz original = graph.X(key);
			if (original == null)
			{
				original = graph.ME(key);
			}
			Lz created;
			// When the original edge's c is target, the new edge keeps source to target; otherwise
			// the two endpoints are swapped.
			if (original.c == target)
			{
				created = graph.X(source, target, key);
			}
			else
			{
				created = graph.X(target, source, key);
			}
			LgL.H(original, created, graph);
			return created;
		}

		/// <summary>
		/// Kinds 4, 3 and 2 return the shared 40 by 30 sizes, and any other kind gets a new 30 by
		/// 30 size.
		/// </summary>
		protected virtual LP m(zz graph, object key, sbyte kind)
		{
			if (kind == 4)
			{
				return Lgg.edgeNodeSize;
			}
			if (kind == 3)
			{
				return Lgg.plainNodeSize;
			}
			if (kind == 2)
			{
				return Lgg.mappedNodeSize;
			}
			return new LP(30d, 30d);
		}

		internal static void l(NF source, NF target, zz graph, bool resize)
		{
			Mw[] labels = ((BI) source.y).kh(source);
			// A null or empty label array returns at once, so the target keeps its size and gets
			// no labels.
			if (labels == null)
			{
				return;
			}
			if (labels.Length == 0)
			{
				return;
			}
			if (resize)
			{
				// The width used is the widest label plus the w and e insets. For example, labels
				// 20 and 35 wide give 35 + 5 + 5 = 45, which cP.M then weighs against the current
				// width.
				double width = 0;
				double height = 0;
				for (int index = 0; index < labels.Length; index++)
				{
					Lk labelSize = labels[index].k;
					height = cP.M(height, labelSize.d, 145, 'É');
					width = System.Math.Max(width, ((LP) labelSize).r);
				}
				BI targetLayout = (BI) target.y;
				LP currentSize = targetLayout.uN(target);
				targetLayout.g(target, cP.M(currentSize.S, width + Lgg.insets.w + Lgg.insets.e, 179, 'ë'), cP.M(currentSize.t, height + Lgg.insets.N + Lgg.insets.em, 660, 'ˌ'));
			}
			OF targetBounds = ((BI) target.y).Pe(target);
			for (int index = 0; index < labels.Length; index++)
			{
				Mw copy = Lgg.H(labels[index], target, graph);
				NQ position = labels[index].h;
				// The label's h is set to the center of the target bounds. For example, i = 10 and
				// h = 40 give x = 10 + 40 × 0.5 = 30.
				position.A(targetBounds.i + targetBounds.h * 0.5, targetBounds.W + targetBounds.a * 0.5);
				copy.a = copy.B.PR(position, targetBounds);
			}
		}

		internal static Mw H(Mw label, NF target, zz graph)
		{
			// The copy takes the label's h, a and B. It gets a wrapped model only when ST returns
			// one, and is then passed with target to the graph's l.
			Qr copy = new Qr();
			copy.h = label.h;
			copy.a = label.a;
			copy.B = label.B;
			LgN model = graph.ST(label);
			if (model != null)
			{
				graph.MY(copy, new LgL.YwL(copy, model));
			}
			graph.l(copy, target);
			return copy;
		}

		private static readonly LP edgeNodeSize = new LP(40d, 30d);

		private static readonly LP plainNodeSize = new LP(40d, 30d);

		private static readonly LP mappedNodeSize = new LP(40d, 30d);

		private static readonly Bg insets = new Bg(5d, 5d, 5d, 5d);
	}
}
