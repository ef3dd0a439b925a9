/*
 * Casts the object to uA or Fz and returns layout.DF of it.
 */
using l;

namespace l
{
	internal sealed class FAJ : Fci
	{
		public override FYc.TVd Mk(FYc layout, object node)
		{
			return layout.DF((uA)node);
		}

		public override FYc.TVL MG(FYc layout, object edge)
		{
			return layout.DF((Fz)edge);
		}
	}
}
