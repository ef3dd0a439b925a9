namespace A
{
	using System.Collections;
	internal class ANC
	{
		private sealed class PositionComparer : IComparer
		{
			public PositionComparer()
			{
			}

			public int Compare(object o1, object o2)
			{
				// Orders by V: for V values 3 and 7 the difference is -4, so the result is -1.
				ANC first = (ANC)o1;
				ANC second = (ANC)o2;
				int difference = first.V - second.V;
				if (difference < 0)
				{
					return -1;
				}
				if (difference > 0)
				{
					return 1;
				}
				return 0;
			}
		}
		internal double bre;
		internal double brf;
		internal double brg;
		internal double brh;
		internal double bri;
		internal double brj;
		internal int F;
		internal int V;
		internal ANC I;
		internal MBE Z;
		internal MBE Q;
		public ANC(int position, int layer)
		{
			this.V = position;
			this.F = layer;
		}
		internal virtual double K()
		{
			// For example, brf 10 and brg 4 give 12.
			return this.brf + this.brg / 2.0;
		}
		internal virtual void L()
		{
			this.brf = 0.0;
			this.brg = 0.0;
			this.bri = 0.0;
			this.brj = 0.0;
			this.brh = 0.0;
		}
		public virtual void S(ANC item)
		{
			if (this.Z == null)
			{
				this.Z = new MBE();
			}
			this.Z.M(item);
		}
		public virtual void P(ANC item)
		{
			if (this.Q == null)
			{
				this.Q = new MBE();
			}
			this.Q.M(item);
		}
		public virtual bool R()
		{
			return this.Z != null && !this.Z.G;
		}
		public virtual void T()
		{
			if (this.Z != null)
			{
				this.Z.XE(new ANC.PositionComparer());
			}
		}
	}
}
