/*
 * CKP wraps another Ix and forwards vD and Pu to it unchanged. x first lets the inner object build
 * the info for child, then rewrites the info's bounds from K. It records child as this.node's
 * entry in ownerMap and passes values from the same bounds to graph.H and graph.j for this.node.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
	internal sealed partial class CKP : Ix
	{
		private Ix inner;

		private Yn insets;

		private Ya node;

		private YG infoMap;

		private YG ownerMap;

		/// <summary>
		/// When wrapping another CKP, its a() result is taken, so stacked wrappers all share the
		/// same innermost non-CKP object.
		/// </summary>
		private Ix root;

		public CKP(Ix inner, Ya node, YV context, YG infoMap, YG ownerMap, Yn insets)
		{
			this.inner = inner;
			this.node = node;
			this.infoMap = infoMap;
			this.j = context;
			this.ownerMap = ownerMap;
			if (inner is CKP)
			{
				this.root = ((CKP)inner).a();
			}
			else
			{
				this.root = inner;
			}
			// A null insets argument becomes four zeros.
			if (insets == null)
			{
				this.insets = new Yn(0.0, 0.0, 0.0, 0.0);
				return;
			}
			this.insets = insets;
		}

		public Ix a()
		{
			return this.root;
		}

		public void vD(Ya node, Ua value)
		{
			this.inner.vD(node, value);
		}

		public Ij.QJ x(YM sourceMap, YM targetMap, Ys graph, Ya child, Io options)
		{
			Ij.QJ info = this.inner.x(sourceMap, targetMap, graph, child, options);
			Ct bounds = this.K(graph, child, info);
			info.S(bounds.M, bounds.C, ((Cl)bounds).A, bounds.R);
			this.ownerMap.I(this.node, child);
			graph.H(this.node, bounds.T, ((Cl)bounds).r);
			graph.j(this.node, bounds.O - info.b_, bounds.K - info.h);
			return info;
		}

		private CG GetOffset(Ya from, Ya to, Ys graph, Ij.QJ info)
		{
			// Walks up through O.J links from from until it reaches to. Each intermediate node
			// adds its info's axl/axm, and the node just below to adds b_ minus axl and h minus
			// axm instead.
			if (from == to)
			{
				return new CG(info.b_, info.h);
			}
			double dx = 0.0;
			double dy = 0.0;
			Ya current = from.O.J;
			while (current != to)
			{
				Ya next = current.O.J;
				Ij.QJ currentInfo = this.GetInfo(current);
				if (next != to)
				{
					dx += currentInfo.axl;
					dy += currentInfo.axm;
				}
				else
				{
					dx += currentInfo.b_ - currentInfo.axl;
					dy += currentInfo.h - currentInfo.axm;
				}
				current = next;
			}
			Yl layout = graph.Pm(from);
			return new CG(layout.j + dx, layout.M + dy);
		}

		private Ij.QJ GetInfo(Ya node)
		{
			return (Ij.QJ)this.infoMap.D(node);
		}

		private Ct Union(Ct first, Ct second)
		{
			// A null argument on either side returns the other unchanged.
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = zG.B(first.M, second.M, 557, 638);
			double maxX = CCU.KbW.J(first.M + ((Cl)first).A, second.M + ((Cl)second).A, 633, 519);
			double minY = zG.B(first.C, second.C, 14, 93);
			double maxY = CCU.KbW.J(first.C + first.R, second.C + second.R, 514, 636);
			return new Ct(minX, minY, maxX - minX, maxY - minY);
		}

		public IB Pu(Ij info, Ys graph, Ya node)
		{
			return this.inner.Pu(info, graph, node);
		}
	}
}
