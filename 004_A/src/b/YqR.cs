namespace b
{
	public class YqR : zM
	{
		internal double G;
		internal int H;

		/// <summary>
		/// Default constructor creates a new instance with default settings
		/// that are appropriate for orthogonal layout.
		/// </summary>
		public YqR()
		{
			zM.FPk h = new zM.FPk();
			base.H = h;
			Yqb g = new Yqb();
			g.k = true;
			g.I = YqL.j;
			x = g;
			zM.FPV w = new zM.FPV();
			base.G = w;
			J = new zM.FPD();
			// Y must be set after base.G and J are assigned, because its setter pushes the value
			// into the FPV evaluator and sets the FPD factor.
			Y = 1.0d;
			W = 20;
		}

		public virtual int W
		{
			get
			{
				return H;
			}
			set
			{
				H = value;
			}
		}

		public virtual double Y
		{
			get
			{
				return G;
			}
			set
			{
				G = value;
				if (base.G is zM.FPV)
				{
					((zM.FPV)base.G).S.u(value, 1.0d);
				}
				if (J is zM.FPD)
				{
					((zM.FPD)J).C = 0.125d;
				}
			}
		}
	}

}
