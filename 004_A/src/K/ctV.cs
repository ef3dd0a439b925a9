/*
 * Implements rj with no behaviour: Nq always returns null and oy ignores its arguments.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{

	public class ctV : rj
	{

		public virtual rK Nq(rV layout, Xa graph, Hg node)
		{
			return null;
		}

		public virtual void oy(Hg node, Xd data)
		{
		}
	}

}
