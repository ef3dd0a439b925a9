/*
 * Binary tree node with value y, parent J, children M (left) and w (right) and balance byte bsp; r
 * and l attach a child and point its J back.
 */
namespace i
{
	internal sealed class LLc
	{
		internal LLc J;

		internal LLc M;

		internal LLc w;

		internal object y;

		internal sbyte bsp;

		public LLc(object a)
		{
			this.y = a;
		}

		internal void r(LLc a)
		{
			this.M = a;
			if (a != null)
			{
				a.J = this;
			}
		}

		internal void l(LLc a)
		{
			this.w = a;
			if (a != null)
			{
				a.J = this;
			}
		}

		public LLc B()
		{
			return this.M;
		}

		public LLc X()
		{
			return this.w;
		}

		public override string ToString()
		{
			return Sr.i<object>(this.y, 425, 447) + " / " + this.bsp.ToString();
		}
	}
}
