/*
 * Wraps another yk for a group node. N delegates to the inner placer, then refits the shape to the
 * bounds from j. It records groupNode against node in nodeMap and writes those bounds onto
 * groupNode through the graph's n and l. eU and gk only forward. innermost skips any chain of
 * nested HCe wrappers.
 */
using System;

namespace E
{
	internal sealed partial class HCe : yk
	{
		private yk innermost;

		private Sl insets;

		private yk inner;

		private SN groupNode;

		private Sa shapeMap;

		private Sa nodeMap;

		public HCe(yk inner, SN groupNode, SS info, Sa shapes, Sa nodes, Sl insets)
		{
			this.inner = inner;
			this.groupNode = groupNode;
			shapeMap = shapes;
			i = info;
			nodeMap = nodes;
			// One step is enough, because a nested HCe already stores its own innermost placer.
			if (inner is HCe)
			{
				innermost = ((HCe)inner).a();
			}
			else
			{
				innermost = inner;
			}
			// A null insets value becomes four zeros.
			if (insets == null)
			{
				this.insets = new Sl(0.0, 0.0, 0.0, 0.0);
			}
			else
			{
				this.insets = insets;
			}
		}

		public yk a()
		{
			return innermost;
		}

		public void eU(SN node, SZ value)
		{
			inner.eU(node, value);
		}

		/// <summary>
		/// The inner shape is resized to the computed bounds. The group node then gets the bounds'
		/// s and x through n. Through l it gets U and cn, less the shape's A and c.
		/// </summary>
		public yM.mQ N(HF first, HF second, Sk graph, SN node, yT context)
		{
			yM.mQ shape = inner.N(first, second, graph, node, context);
			Hj bounds = j(graph, node, shape);
			shape.G(bounds.M, bounds.b_, ((He)bounds).B, bounds.H);
			nodeMap.q((object)groupNode, (object)node);
			graph.n(groupNode, bounds.s, bounds.x);
			graph.l(groupNode, bounds.U - shape.A, bounds.cn - shape.c);
			return shape;
		}

		private yM.mQ GetShape(SN node)
		{
			return (yM.mQ)shapeMap.q(node);
		}

		/// <summary>
		/// Bounding box of two boxes, where either may be null. For example, (0,0,10,10) and
		/// (5,5,10,10) give (0,0,15,15).
		/// </summary>
		private Hj Union(Hj first, Hj second)
		{
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = Math.Min(first.M, second.M);
			double maxX = Math.Max(first.M + ((He)first).B, second.M + ((He)second).B);
			double minY = Math.Min(first.b_, second.b_);
			double maxY = Math.Max(first.b_ + first.H, second.b_ + second.H);
			return new Hj(minX, minY, maxX - minX, maxY - minY);
		}

		public yF gk(yM shape, Sk graph, SN node)
		{
			return inner.gk(shape, graph, node);
		}
	}
}
