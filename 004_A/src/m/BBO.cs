/*
 * Abstract base holding a list y, a BBv and a BBU, each behind a virtual getter and setter;
 * subclasses supply Ec.
 */
namespace M
{
	internal abstract class BBO : BBW
	{
		protected rI y;

		protected BBv byx;

		protected BBU E;

		[System.Runtime.CompilerServices.SpecialName]
		public virtual rI e()
		{
			return Ge.U(y);
		}

		/// <summary>
		/// Clears y before calling y.s, so the rv instance made in the constructor is kept.
		/// </summary>
		public virtual void Ev(rI p)
		{
			y.Clear();
			y.s(p);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual BBv c()
		{
			return byx;
		}

		public virtual void Er(BBv p)
		{
			byx = p;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual BBU d()
		{
			return E;
		}

		public virtual void Ez(BBU p)
		{
			E = p;
		}

		public virtual void on()
		{
		}

		public abstract void Ec(BaM dataAcceptor);

		public BBO()
		{
			y = new rv();
		}
	}
}
