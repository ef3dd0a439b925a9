/*
 * Spreads a graph's layout apart until an overlap remover moves nodes only a little. Ho runs the
 * core layouter, if any, and records node centres and padded sizes. Then it repeats these steps:
 * run WN, measure how far it displaced nodes from the recorded centres, and if too far, scale
 * those centres away from their centroid, move the nodes there and try again. K fixes the node
 * order shared by every array.
 */
using System;
namespace E
{
	public class HHu : oT
	{
		private oZ coreLayouter;
		protected Sk t;
		protected WI D;
		protected double[] L;
		protected double[] R;
		protected double[] s;
		protected double[] bsk;
		protected SN[] K;
		private double minimumDistance;
		public HHu(double a) : this(new WI(42L), a)
		{
		}
		public HHu(WI a, double b)
		{
			if (a == null)
			{
				a = new WI();
			}
			this.D = a;
			this.minimumDistance = b;
		}
		public virtual bool He(Sk a)
		{
			return this.coreLayouter == null || this.coreLayouter.He(a);
		}
		public virtual void Ho(Sk a)
		{
			if (this.coreLayouter != null)
			{
				this.coreLayouter.Ho(a);
			}
			if (a.F < 1)
			{
				return;
			}
			this.t = a;
			this.K = a.RN();
			this.L = new double[this.K.Length];
			this.R = new double[this.K.Length];
			this.s = new double[this.K.Length];
			this.bsk = new double[this.K.Length];
			double sumX = 0.0;
			double sumY = 0.0;
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			for (int i = this.K.Length - 1; i >= 0; i--)
			{
				oX bounds = a.gU(this.K[i]);
				if (this.minimumDistance > 0.0)
				{
					this.s[i] = bounds.P + this.minimumDistance;
					this.bsk[i] = bounds.V + this.minimumDistance;
				}
				else
				{
					this.s[i] = bounds.P;
					this.bsk[i] = bounds.V;
				}
				double centerX = bounds.G + bounds.P / 2.0;
				double centerY = bounds.j + bounds.V / 2.0;
				sumX += (this.L[i] = centerX);
				sumY += (this.R[i] = centerY);
				double halfWidth = 0.5 * bounds.P;
				double halfHeight = 0.5 * bounds.V;
				if (centerX + halfWidth > maxX)
				{
					maxX = centerX + halfWidth;
				}
				if (minX > centerX - halfWidth)
				{
					minX = centerX - halfWidth;
				}
				if (maxY < centerY + halfHeight)
				{
					maxY = centerY + halfHeight;
				}
				if (minY > centerY - halfHeight)
				{
					minY = centerY - halfHeight;
				}
			}
			// The area is floored at 1, so the threshold below is never zero.
			double area = Math.Max((maxX - minX) * (maxY - minY), 1.0);
			WN overlapRemover = new WN
			{
				s = this.minimumDistance,
				l = false,
				R = true,
				M = Mu.N
			};
			int iterations = 10;
			while (true)
			{
				overlapRemover.Ho(a);
				double sumSquared = 0.0;
				double maxSquared = 0.0;
				for (int j = this.K.Length - 1; j >= 0; j--)
				{
					double dx = this.L[j] - a.w(this.K[j]);
					double dy = this.R[j] - a.D(this.K[j]);
					sumSquared += dx * dx + dy * dy;
					maxSquared = Math.Max(maxSquared, dx * dx + dy * dy);
				}
				sumSquared /= this.K.Length;
				// Compares the root-mean-square displacement with 2.5% of the square root of the
				// area. For example, area 10000 gives a threshold of 2.5, so an RMS shift of 5
				// makes ratio 2.
				double ratio = Math.Sqrt(sumSquared) / (Math.Sqrt(area) * 0.025);
				// Stops when ratio is at most 1.01 or NaN, when the count runs out (at most eleven
				// WN runs, since the check decrements from 10), or when no node moved by
				// minimumDistance or more.
				if (!(ratio > 1.01) || iterations-- <= 0 || !(Math.Sqrt(maxSquared) >= this.minimumDistance))
				{
					return;
				}
				double centroidX = sumX / this.K.Length;
				double centroidY = sumY / this.K.Length;
				sumX = 0.0;
				sumY = 0.0;
				// The scale is at least 2 until ratio exceeds 361. With ratio 2 it is max(2, 1.12)
				// = 2, which doubles each centre's distance from the centroid and quadruples the
				// area.
				double scale = Math.Max(2.0, 1.05 + Math.Sqrt(ratio) * 0.05);
				area *= scale * scale;
				for (int k = this.K.Length - 1; k >= 0; k--)
				{
					sumX += (this.L[k] = centroidX + (this.L[k] - centroidX) * scale);
					sumY += (this.R[k] = centroidY + (this.R[k] - centroidY) * scale);
					a.A(this.K[k], this.L[k], this.R[k]);
				}
			}
		}
		protected virtual void B()
		{
			for (int i = this.K.Length - 1; i >= 0; i--)
			{
				this.L[i] = (this.t.w(this.K[i]));
				this.R[i] = (this.t.D(this.K[i]));
			}
		}
		public virtual oZ q
		{
			get
			{
				return this.coreLayouter;
			}
			set
			{
				this.coreLayouter = value;
			}
		}
	}
}
