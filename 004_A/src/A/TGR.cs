using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class TGR:JGR
	{
		private double x;
		private double y;
		private double width;
		private double height;
		public TGR()
		{
		}
		public TGR(JGR R):this(R.W, R.M, R.I, R.V)
		{
		}
		public TGR(double R, double L, double S, double U)
		{
			this.x = R;
			this.y = L;
			this.width = S;
			this.height = U;
		}
		public TGR(IP R, WP L):this(R.R, R.L, L.R, L.L)
		{
		}
		public virtual void J(double R, double L)
		{
			this.x = R;
			this.y = L;
		}
		/// <summary>
		/// Centres the box on (R, L) using the current size, so call T first: width 4 and height 2
		/// centred on (10, 10) gives x 8 and y 9.
		/// </summary>
		public virtual void O(double R, double L)
		{
			this.x = R - width / 2;
			this.y = L - height / 2;
		}
		public virtual void T(double R, double L)
		{
			width = R;
			height = L;
		}
		public virtual double V
		{
			get
			{
				return height;
			}
		}
		public virtual double I
		{
			get
			{
				return width;
			}
		}
		public virtual double W
		{
			get
			{
				return x;
			}
		}
		public virtual double M
		{
			get
			{
				return y;
			}
		}
	}
}
