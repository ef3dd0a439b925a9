/*
 * Files graph edges under per-group CCC objects held by V, the CCM that closure q supplies, and
 * can temporarily swap edges for new ones between ends chosen by CMn. The constructor registers
 * this instance with V through i(), and C() hands V back to q and passes the bpg map to u.vI. G()
 * creates the replacement edges, lists them in bpf and maps each to its original in bpg. M()
 * undoes this by sending each original to u.Pt and each replacement to u.q. p() and w() visit
 * every CCC in V through KbM or Kbr.
 */
using System;
using System.IO;
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
	internal sealed partial class CCY : CCH, CMo
	{
		protected Graph u;

		protected CMI q;

		protected CCM V;

		/// <summary>
		/// Maps each replacement edge made by G() to the edge it stands for; M() and er(YC) read it
		/// back.
		/// </summary>
		private YY bpg;

		public CCY(Graph graph, CMI closure)
		{
			u = graph;
			q = closure;
			V = q.o();
			bpf = new YP();
			this.bpg = u.AO();
			i();
		}

		public void i()
		{
			V.em(this);
		}

		public void C()
		{
			q.a(V);
			u.vI(this.bpg);
		}

		public object ih()
		{
			// Returns a new CCC on every call; U(), j() and er() cast what V.em returns to CCC.
			return new CCC();
		}

		public CMH ex()
		{
			return V.ex();
		}

		public void U()
		{
			YC edge;
			CCC component;
			CMq source;
			CMq target;
			i();
			YU cursor = u.AP();
			while (cursor.g)
			{
				edge = cursor.v;
				source = this.q.a(edge.J);
				target = this.q.a(edge.R);
				// An edge whose endpoints resolve to different es() values cannot be filed under a
				// single component, so U() throws rather than pick one side.
				if ((object)source.es() != (object)target.es())
				{
					throw new Exception("Replace edges by their representatives!");
				}
				component = (CCC)this.V.em((CMB)(object)source.es());
				component.eh(edge);
				cursor.e();
			}
		}

		public void j(CMq wrapper)
		{
			CCC component = (CCC)this.V.em((CMB)wrapper);
			component.a(u);
		}

		public void er(CMq wrapper)
		{
			CCC component = (CCC)this.V.em((CMB)wrapper);
			component.eh(u);
		}

		public void p()
		{
			CMj.U(new KbM(this), V);
		}

		public void w()
		{
			CMj.U(new Kbr(this), V);
		}

		public void G()
		{
			YC edge;
			CMq source;
			CMq target;
			CMq first = null;
			CMq second = null;
			CMH[] ends = null;
			YU cursor = this.u.AP();
			while (cursor.g)
			{
				edge = cursor.v;
				source = this.q.a(edge.J);
				target = this.q.a(edge.R);
				// Only edges for which CMn.G returns false get a replacement; the others stay in u
				// as they are.
				if (!CMn.G(source, target))
				{
					ends = CMn.j(source, target);
					first = (CMq)(object)ends[0];
					second = (CMq)(object)ends[1];
					YC replacement = this.u.Q(first.a(), second.a());
					this.bpf.Add(replacement);
					// Keying on the replacement lets M() and er(YC) recover the original later.
					this.bpg.I(replacement, edge);
					this.u.PP(edge);
				}
				cursor.e();
			}
		}

		public void M()
		{
			// Each replacement's original goes back through Pt before the replacement is passed to
			// q; bpf then starts empty.
			YU cursor = this.bpf.f();
			while (cursor.g)
			{
				YC replacement = cursor.v;
				YC original = (YC)this.bpg.D(replacement);
				this.u.Pt(original);
				this.u.q(replacement);
				cursor.e();
			}
			bpf = new YP();
		}

		public YP g()
		{
			return this.bpf;
		}

		public YC er(YC replacement)
		{
			return (YC)this.bpg.D(replacement);
		}

		internal static string[] Y<T0>(T0 value, char[] separators, char first, int second) where T0 : class
		{
			// Splits only when first XOR second equals 121; any other pair yields null.
			if ((second ^ first) - 121 == 0)
			{
				return ((string)(object)value).Split(separators);
			}
			return null;
		}

        public sealed class KbM : CMf
        {
            private readonly CCY owner;

            internal KbM(CCY owner)
            {
                this.owner = owner;
            }

            public void es(CMH a)
            {
                CCC component;
                // Entries whose et() is true are skipped, so only the rest are cast to CCC.
                if (a.et())
                {
                    return;
                }
                component = (CCC)(object)a;
                component.a(this.owner.u);
            }

            internal static TextWriter h(short first, short second)
            {
                // Console.Error is returned only when the XOR of both arguments equals 110.
                if ((second ^ first) - 110 == 0)
                {
                    return Console.Error;
                }
                return null;
            }
        }

        public sealed class Kbr : CMf
        {
            private readonly CCY owner;

            internal Kbr(CCY owner)
            {
                this.owner = owner;
            }

            public void es(CMH a)
            {
                CCC component;
                if (a.et())
                {
                    return;
                }
                component = (CCC)(object)a;
                component.eh(this.owner.u);
            }
        }
    }
}
