/*
 * Works on one node in one graph. It picks an OU for an edge from a direction code, and it adds
 * the node's labels to a shape at positions relative to the node's centre. Missing label data
 * leaves the shape unchanged.
 */
using System;

namespace b
{
	internal sealed partial class YGt
	{
		private RL C;
		private RW Q;

		internal YGt(RL node, RW graph)
		{
			this.C = node;
			this.Q = graph;
		}

		private sealed partial class FDh : IComparable
		{
			internal iW F;
			internal int W;

			internal FDh(iW label, int index)
			{
				this.F = label;
				this.W = index;
			}
		}

		/// <summary>
		/// Each direction code from 0 to 3 maps to one OU pair. Whether the edge has a value in the
		/// bp.azy provider chooses between the two; other codes throw.
		/// </summary>
		private OU t(Yh edge, sbyte direction)
		{
			var provider = (Yz) this.Q.yT(bp.azy);
			bool hasValue = provider.j(edge) != null;
			switch (direction) {
				case 0:
					return hasValue ? OU.K : OU.y;
				case 1:
					return hasValue ? OU.I : OU.R;
				case 2:
					return hasValue ? OU.y : OU.K;
				case 3:
					return hasValue ? OU.R : OU.I;
				default:
					throw new InvalidOperationException("Unknown node placer direction " + direction);
			}
		}

		internal void H(bp.zl shape)
		{
			LU box = this.Q.yG(this.C);
			Yx provider = this.Q.yT(iz.t);
			if (provider == null) {
				return;
			}

			var labels = (iW[]) provider.j(this.C);
			if (labels == null) {
				return;
			}

			// Label bounds are relative to the node's centre. For example, a box at 10 with width
			// 20 gives centerX 20, so a label H of -5 lands at 15.
			double centerX = box.D + (box.G / 2.0);
			double centerY = box.i + (box.x / 2.0);
			for (int index = 0; index < labels.Length; index++) {
				iW label = labels[index];
				Yd bounds = label.R.t;
				shape.p(bounds.H + centerX, bounds.da + centerY, bounds.q, ((Yp) bounds).Y);
			}
		}
	}
}
