/*
 * Keeps per-edge label lists for a graph and adjusts them as edges change during a layout. YI must
 * run first: it reads each edge's labels from a provider, stores a copy per edge in map N,
 * collects every label in bwb and attaches map bvw to the graph under key x. K removes those
 * again. eq passes label counts to E, eB routes edge splits to u while eq runs and to v otherwise,
 * and helpers turn an edge's direction from E into a Jq segment.
 */
using System.Collections;

namespace l
{
	internal partial class Fgq : FtF
	{
		protected FWF E;
		protected FJb bvv;
		protected uM D;
		protected ug N;
		protected uc bvw;
		protected xi bvx;
		protected ug bvy;
		protected bool bvz;
		protected int f;
		protected Kr bwa;
		protected uO bwb;
		public static readonly object x = "EDGE_LABEL_REF";


		public virtual void YI(FJb owner, Fs labelProvider, int flags)
		{
			bvv = owner;
			f = flags;
			D = (uM) owner.k();
			N = D.Ot();
			bvw = D.OK();
			bvx = null;
			D.h(x, bvw);
			uF edges = D.Oi();
			while (edges.l)
			{
				Fz edge = edges.W;

				JF[] labels = (JF[]) labelProvider.U(edge);

				if (labels == null)
				{
					edges.D();
					continue;
				}

			    uh labelList = new uh(labels.Length);
			    for (int index = 0; index < labels.Length; index++)
			    {
			        labelList.Add(labels[index]);
			    }

			    // Every label also enters bwb, which X later walks; the per-edge copy is ordered
			    // with the TKN comparer before N stores it.
			    bwb.p(labelList);
				Fr.G(labelList, new TKN());
				N.S(edge, labelList);

				// bvx comes from the first xu entry of the first edge that has any, and is then
				// kept.
				if (bvx == null)
				{
					xu[] infos = D.xG(edge);

					if (infos != null)
					{
						if (infos.Length > 0)
						{

							xu first = infos [0];
							bvx = first.d;
						}
					}
				}

				edges.D();
			}

			owner.b(this);
			bwa = new Kr();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(ug value)
		{
			bvy = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(FWF value)
		{
			E = value;
		}


		public virtual void K()
		{
			D.wj(x);
			D.wt(N);
			D.ww(bvw);
			bvv.a(this);
		}

		public virtual void eq()
		{
			// The flag is set only for this loop, so eB calls made during it go to u.
			bvz = true;
			Fz[] edges = D.OO();

			for (int index = 0; index < edges.Length; index++)
			{
                // Only edges that bvv.R rejects and that carry at least one label reach E.K, with
                // their label count.
                if (bvv.R(edges[index])) continue;
                uh labels = (uh)N.U(edges[index]);
                if (labels == null) continue;
                int count = labels.Count;
                if (count == 0) continue;

                E.K(edges[index], count);
			}

			bvz = false;

		}

		private static Fb l(Fb bounds, Fc point)
		{
			// Grows the box by 5 on each side, so (0,0,20,10) becomes (-5,-5,30,20), then combines
			// the point with the near corner through Fec.O and with the far corner through Fxi.K.
			Fb enlarged = new Fb(bounds.f - 5, bounds.w - 5, bounds.l + 10, bounds.D + 10);
			double left = Fec.O(enlarged.f, point.a_, 'ä', 252);
			double top = Fec.O(enlarged.w, point.Q, 'ό', 980);
			double right = Fxi.K(enlarged.f + enlarged.l, point.a_, 8, '\u0004');
			double bottom = Fxi.K(enlarged.w + enlarged.D, point.Q, 430, 'Ƣ');
			return new Fb(left, top, right - left, bottom - top);
		}

		private Ft J(Fb bounds, Ft candidates)
		{
			Ft result = new Ft();

			for (Fp cursor = candidates.o(); cursor.l; cursor.D())
			{
				Fb rect = (Fb) cursor.C;

				if (Fb.D(rect, bounds) || rect.L(bounds) || bounds.L(rect))
				{
					result.Add(rect);
				}
			}

			return result;
		}

		public virtual void eB(Fz edge, Fz[] parts)
		{
			if (bvz)
			{
				u(edge, parts);
			}
			else
			{
				v(edge, parts);
			}
		}
		
		private static zM Q(double value)
		{
			zM result = new zM();
			result.h = 0.0;
			result.Q = 0.0;
			result.M = value;
			return result;
		}

		private Jq J(Fz edge)
		{
			// The directions E, s, cgt and cgu map to N, v, W and P; any other direction yields
			// null, which gives s no offset and makes R return 4.
			FWx direction = E.K(edge);

			if (FWx.E.oL(direction))
			{
				return Jq.N;
			}

			if (FWx.s.oL(direction))
			{
				return Jq.v;
			}

			if (FWx.cgt.oL(direction))
			{
				return Jq.W;
			}

			if (FWx.cgu.oL(direction))
			{
				return Jq.P;
			}

			return null;
		}

		private Fq s(JF label, Fz edge)
		{
			Jq segment = J(edge);
			JY model = label.T;
			double posX = label.h;
			double posY = label.o;

			// Offsets from model.x go to posX on W and N segments and to posY on P and v segments.
			if (!model.J)
			{
				if (segment == Jq.W)
				{
					posX += Fxi.K(0.0, model.x, 303, 'ģ');
				}
				else if (segment == Jq.N)
				{
					posX += Fxi.K(0.0, model.x, 303, 'ģ');
				}
				else if (segment == Jq.P)
				{
					posY += Fxi.K(0.0, model.x, 762, '˶');
				}
				else if (segment == Jq.v)
				{
					posY += Fxi.K(0.0, model.x, 762, '˶');
				}
			}

			return new Fq(posX, posY);
		}

		private Fz w(uA node)
		{
			Fz edge = node.D;

			if (E.P(edge))
			{
				edge = E.oB(edge);
			}

			return edge;
		}

		public virtual void X()
		{
			if (bwa != null)
			{
				up cursor = ((un) bwb).x();

				while (cursor.J)
				{
					JF label = (JF) cursor.M();
					bwa.f(D, label);
				}
			}
		}
		
		private int R(Fz edge, JY model)
		{
			// Position 16 or 32 on one of the four segments gives a code from 0 to 3; for example,
			// 16 on N gives 3 and 16 on W gives 2. Anything else gives 4.
			sbyte position = (sbyte) model.G;
			Jq segment = J(edge);

			if (position == 16 && segment == Jq.N)
			{
				return 3;
			}

			if (position == 32 && segment == Jq.W)
			{
				return 3;
			}

			if (position == 32 && segment == Jq.N)
			{
				return 2;
			}

			if (position == 16 && segment == Jq.W)
			{
				return 2;
			}

			if (position == 32 && segment == Jq.P)
			{
				return 0;
			}

			if (position == 16 && segment == Jq.v)
			{
				return 0;
			}

			if (position == 16 && segment == Jq.P)
			{
				return 1;
			}

			if (position == 32 && segment == Jq.v)
			{
				return 1;
			}

			return 4;
		}

		public virtual void eI(Fz[] edges, Fz target)
		{
			// The first non-null list itself becomes the result, and later lists go to its p; if
			// no edge has a list, target gets null.
			uh merged = null;

			for (int index = 0; index < edges.Length; index++)
			{
				uh labels = (uh) N.U(edges[index]);

				if (labels == null)
				{
					continue;
				}

				if (merged != null)
				{
					merged.p(labels);
				}
				else
				{
					merged = labels;
				}
			}

			N.S(target, merged);
		}

		public virtual void YM(Fz edge, FWd[] first, FWd[] second)
		{
		}

		public virtual void YB(Fz edge, FWd[] first, FWd[] second)
		{
		}

		private JF i(uA node)
		{
			return (JF) bvw.U(node);
		}

		public Fgq()
		{
			bwb = new uh();
		}

		/// <summary>
		/// Compares by values.n, ascending or reversed when descending is set: 2 against 5 gives -1
		/// ascending and 1 descending. A NaN on either side compares as equal.
		/// </summary>
		internal sealed class TKc : IComparer
		{
		    private uc values;
		    private bool descending;

		    internal TKc(uc values, bool descending)
		    {
		        this.values = values;
		        this.descending = descending;
		    }

		    public int Compare(object first, object second)
		    {
		        double firstValue = values.n(first);
		        double secondValue = values.n(second);

		        if (firstValue < secondValue)
		        {
		            if (descending)
		            {
		                return 1;
		            }

		            return -1;
		        }

		        if (!(firstValue > secondValue))
		        {
		            return 0;
		        }

		        if (descending)
		        {
		            return -1;
		        }

		        return 1;
		    }
		}

		internal sealed partial class TKN : IComparer
		{
			/// <summary>
			/// Orders labels by the rank l gives their T model, lower rank first.
			/// </summary>
			public int Compare(object first, object second) 
			{
				JF firstLabel = (JF)first;
				JF secondLabel = (JF)second;

				int firstRank = this.l(firstLabel.T);
				int secondRank = this.l(secondLabel.T);
				
				if (firstRank >= secondRank)
				{
					return (firstRank > secondRank) ? 1 : 0;
				}

				return -1;
			}
		}

	}
}
