/*
 * Abstract cMU base holding a TD collection bsj plus cMG and cMw references, each with a getter
 * and setter. Subclasses must implement hA.
 */
namespace k
{
	internal abstract class cMy : cMU
	{
		
		protected TD bsj;

		protected cMG bsk;

		protected cMw u;

		public virtual TD e()
		{
			return Pj.i(bsj);
		}

		/// <summary>
		/// Clears bsj before calling Q, so earlier contents do not mix with items.
		/// </summary>
		public virtual void hM(TD items)
		{
			bsj.Clear();
			bsj.Q(items);
		}

		public virtual cMG c()
		{
			return bsk;
		}

		public virtual void hj(cMG value)
		{
			bsk = value;
		}

		public virtual cMw d()
		{
			return u;
		}

		public virtual void hU(cMw value)
		{
			u = value;
		}

		public abstract void hA(cND context);

		public virtual void An()
		{
		}

		public cMy()
		{
			bsj = new Tf();
		}
	}
}
