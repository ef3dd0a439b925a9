/*
 * Holds a list of items plus a YLM and a YLa, each with a getter and a setter. e returns q passed
 * through bs.Q, and Py does nothing.
 */
namespace b
{
	abstract internal class YLW : YLp
	{
		protected RG q;
		protected YLM j;
		protected YLa L;

		public abstract void Tb(YbG context);

		[System.Runtime.CompilerServices.SpecialName]
		virtual public RG e()
		{
			return bs.Q(q);
		}

		/// <summary>
		/// Replaces rather than appends: q is cleared before x adds the items.
		/// </summary>
		virtual public void Ts(RG items)
		{
			q.Clear();
			q.x(items);
		}

		[System.Runtime.CompilerServices.SpecialName]
		virtual public YLM c()
		{
			return j;
		}

		virtual public void TL(YLM value)
		{
			j = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		virtual public YLa d()
		{
			return L;
		}

		virtual public void TR(YLa value)
		{
			L = value;
		}

		virtual public void Py()
		{
		}
		/* does nothing */

		public YLW()
		{
			q = new Rt();
		}
	}

}
