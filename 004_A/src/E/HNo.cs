/*
 * Represents a value standing for the HaT node bxc inside the HNa l. The iu, iw and ix tests go
 * straight to bxc, while iv() and it() turn HaT results back into values through l.JT, so both
 * a(node) and a(tree) must be set first, as NodeAssigner does.
 */
namespace E
{
	abstract class HNo : Hav
	{

		protected HaT bxc;

		protected HNa l;

		public virtual HaT c()
		{
			return bxc;
		}

		public virtual void a( HaT node )
		{
			bxc = node;
		}

		public virtual HNa b()
		{
			return l;
		}

		public virtual void a( HNa tree )
		{
			l = tree;
		}

		public virtual HI it()
		{
			HI inner = bxc.it();
			return new pRV( this, inner );
		}

		public virtual int iu()
		{
			return bxc.iu();
		}

		public virtual Hav iv()
		{
			HaT parent = ( HaT )bxc.iv();
			return ( Hav )l.JT( parent );
		}

		public virtual bool iw()
		{
			return bxc.iw();
		}

		public virtual bool ix()
		{
			return bxc.ix();
		}

		internal sealed class pRV : HI
		{
			internal HI M;

			private readonly HNo owner;

			public pRV( HNo owner, HI inner )
			{
				this.owner = owner;
				M = inner;
			}

			/// <summary>
			/// Each read maps the wrapped iterator's current HaT through owner.l, so callers see
			/// stored values, not HaT nodes.
			/// </summary>
			public object Current
			{
				get
				{
					HaT node = ( HaT )M.G;
					return owner.l.JT( node );
				}
			}

			public void J()
			{
				M.J();
			}

			public bool Ok
			{
				get
				{
					return M.m;
				}
			}

			public void R()
			{
				M.R();
			}

			public int Size
			{
				get
				{
					return M.M;
				}
			}

			public void y()
			{
				M.y();
			}

			public void X()
			{
				M.X();
			}
		}
	}
}
