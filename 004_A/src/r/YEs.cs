/*
 * Keeps a list of edges and hands out evenly spaced positions in two directions. One sequence
 * starts at D + n and steps by r; the other starts at B + L and steps by x. OM and OS return the
 * current value and then advance, and l rewinds both, which the constructor and every setter call.
 * Subclasses map (along, across) to offsets through Tu and Tg.
 */
using y.geom;
namespace r
{
	internal abstract partial class YEs : jB
	{
		protected double B;
		protected double D;
		protected double n;
		protected double w;
		protected double F;
		private double u = 0.0;
		private double v = 0.0;
		protected double x = 10.0;
		protected double L = 20.0;
		protected double r = 10.0;
		public YEs()
		{
			this.l();
		}
		public virtual double f0()
		{
			// Extent for count edges, or D alone when there are none. With D = 0, n = 5, r = 10
			// and three edges: 0 + 5 + 2·10 = 25, the value the third OM call returns after l.
			int count = this.OJ();
			return checked((count < 1) ? this.D : (this.D + this.n + (double)(count - 1) * this.r));
		}
		public virtual double f1()
		{
			int count = this.OJ();
			return checked((count < 1) ? this.B : (this.B + this.L + (double)(count - 1) * this.x));
		}
		public virtual double f2()
		{
			int count = this.OJ();
			// f2 and f3 add the trailing gap w or F on top of f0 and f1.
			return checked((count < 1) ? this.D : (this.D + this.n + (double)(count - 1) * this.r + this.w));
		}
		public virtual double f3()
		{
			int count = this.OJ();
			return checked((count < 1) ? this.B : (this.B + this.L + (double)(count - 1) * this.x + this.F));
		}
		public virtual void l()
		{
			this.u = this.D + this.n;
			this.v = this.B + this.L;
		}
		public virtual double OM()
		{
			double current = this.u;
			this.u += this.r;
			return current;
		}
		public virtual double OS()
		{
			double current = this.v;
			this.v += this.x;
			return current;
		}
		public virtual void f6(double value)
		{
			this.n = value;
			this.l();
		}
		public virtual void f7(double value)
		{
			this.L = value;
			this.l();
		}
		public virtual void f8(double value)
		{
			this.D = value;
			this.l();
		}
		public virtual void f9(double value)
		{
			// Sets both the step and the trailing gap; ga changes only the trailing gap.
			this.r = value;
			this.w = value;
			this.l();
		}
		public virtual void ga(double value)
		{
			this.w = value;
			this.l();
		}
		public virtual void gb(double value)
		{
			this.B = value;
			this.l();
		}
		public virtual void gc(double value)
		{
			this.x = value;
			this.F = value;
			this.l();
		}
		public virtual void gd(double value)
		{
			this.F = value;
			this.l();
		}
		public abstract YN TM(double along, double across);
		public abstract double Tu(double along, double across);
		public abstract double Tg(double along, double across);
		public virtual void IP(Yz edge)
		{
			this.gg().q(edge);
		}
		public virtual int OJ()
		{
			return (this.bwd == null) ? 0 : this.bwd.y;
		}
		public virtual td gg()
		{
			// Created on first use, so OJ reports 0 until an edge is added.
			if (this.bwd == null)
			{
				this.bwd = new td();
			}
			return this.bwd;
		}
		public virtual YN TS(double along, double across)
		{
			return new YN(this.Tu(along, across), this.Tg(along, across));
		}
		public virtual void IQ(Yz edge)
		{
			this.gg().u(edge);
		}
	}
}
