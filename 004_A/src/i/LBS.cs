/*
 * Collects a node's force from a list of providers that a subclass picks in QG. Force is left as
 * passed when the list is null or its H flag is set.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal abstract class LBS : LNU
	{
		private LNM buffer;
		protected abstract BN QG(LNO p0, LNg p1);
		public virtual LNB kk(LNO node, LNg context, LNM force)
		{
			BN providers = QG(node, context);
			if (providers == null)
			{
				return force;
			}
			if (providers.H)
			{
				return force;
			}
			for (int index = 0; index < providers.B; index++)
			{
				LNU provider = (LNU)providers.O(index);
				// One buffer is reused for every provider; QT runs on it before each call, and
				// each result goes to force.uQ.
				buffer.QT();
				force.uQ(provider.kk(node, context, buffer));
			}
			return force;
		}
		public LBS()
		{
			buffer = new LNv();
		}
	}
}
