/*
 * Builds a force as the sum of the contributors that Jq returns. Each contributor is evaluated
 * into one reused scratch after JK() and added to c with Up.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal abstract class Yvh : YfN
	{
		private YYZ scratch;

		protected abstract vk Jq(YYl p0, YYD p1);

		public virtual YYw xx(YYl a, YYD b, YYZ c)
		{
			vk contributors = Jq(a, b);
			// When contributors is null or its T is true, c is returned untouched.
			if (contributors != null && !contributors.T)
			{
				for (int i = 0; i < contributors.X; i++)
				{
					YfN contributor = (YfN)contributors.H(i);
					scratch.JK();
					c.Up(contributor.xx(a, b, scratch));
				}
			}
			return c;
		}

		public Yvh()
		{
			scratch = new Yft();
		}
	}
}
