/*
 * Wraps another WCE so that, while its LI runs, the graph's HPE.S and HPE.P providers answer D
 * with at least the label overhang from RJ. Property setters forward to the wrapped core.
 */
namespace A
{
	public class OLE:WCE
	{
		private WCE core;
		private FZE graph;
		public OLE(WCE S)
		{
			this.core = S;
		}

		public virtual void LI(FZE S, VSE[] P, OBE L)
		{
			OBE previousLeft;
			OBE previousRight;
			// The current providers are saved in previousLeft and previousRight before the
			// wrappers replace them, so they can be put back.
			OBE leftProvider = new OLE.YLE(this, previousLeft = S.RE(HPE.S), true);
			OBE rightProvider = new OLE.YLE(this, previousRight = S.RE(HPE.P), false);
			this.graph = S;
			S.LC(HPE.S, leftProvider);
			S.LC(HPE.P, rightProvider);
			try
			{
				this.core.LI(S, P, L);
			}
			finally
			{
				this.graph = null;
				S.LC(HPE.S, previousLeft);
				S.LC(HPE.P, previousRight);
			}
		}

		/// <summary>
		/// Returns how far node S's labels reach past its layout. With P set, this is the largest
		/// layout.R minus box.KS; otherwise it is the largest box.KS+box.HE minus
		/// (layout.R+layout.F). The result is 0 with no labels and never negative, and it needs
		/// graph, which is set only during LI.
		/// </summary>
		protected virtual internal double RJ(KSE S, bool P)
		{
			FQE layout = this.graph.IC(S);
			RQE[] labels = this.graph.HC(S);
			if (labels != null && labels.Length > 0)
			{
				double extent = 0d;
				for (int index = 0; index < labels.Length; index++)
				{
					RQE label = labels[index];
					AY box = label.R;
					if (P)
					{
						extent = System.Math.Max(extent, layout.R-box.KS);
					}
					else
					{
						extent = System.Math.Max(extent, box.KS+box.HE-(layout.R+layout.F));
					}
				}
				return extent;
			}
			return 0d;
		}

		virtual public IEE TI
		{
			set
			{
				core.TI = value;
			}
		}
		virtual public double KI
		{
			set
			{
				core.KI = value;
			}
		}
		virtual public double GR
		{
			set
			{
				core.GR = value;
			}
		}
		virtual public double FI
		{
			set
			{
				core.FI = value;
			}
		}
		virtual public double RI
		{
			set
			{
				core.RI = value;
			}
		}
		
		internal sealed class YLE : OBE
		{
			internal OBE R;
			internal bool K;
			private readonly OLE owner;
			internal YLE(OLE S, OBE P, bool L)
			{
				owner = S;
				R = P;
				K = L;
			}

			public object Q(object S)
			{
				return R.Q(S);
			}

			public bool M(object S)
			{
				return R.M(S);
			}

			/// <summary>
			/// The wrapped D value is never reduced, only raised to the label extent; S must be a
			/// KSE.
			/// </summary>
			public double D(object S)
			{
				return System.Math.Max(R.D(S), owner.RJ((KSE)S, K));
			}

			public int J(object S)
			{
				return R.J(S);
			}
		}
	}
}
