/*
 * Wraps a cursor p taken from a BM list and forwards its movement calls to it. S and U first step
 * with E or X, and if the cursor is then invalid they call A or k.
 */
namespace M
{
	sealed class BFW : BGH
	{
		public BGx hd()
		{
			return (BGx)p.t;
		}
		internal Bt p;

		public void S()
		{
			E();
			if (!Ok)
			{
				A();
			}
		}

		public void U()
		{
			X();
			if (!Ok)
			{
				k();
			}
		}

		public bool Ok
		{
			get
			{
				return p.I;
			}
		}

		public void X()
		{
			p.X();
		}

		public void E()
		{
			p.E();
		}

		public void k()
		{
			p.k();
		}

		public void A()
		{
			p.A();
		}

		public object Current
		{
			get
			{
				return p.t;
			}
		}

		public int Size
		{
			get
			{
				return p.g;
			}
		}

		internal BFW(BM a)
		{
			p = a.w();
		}
	}
}
