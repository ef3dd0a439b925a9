/*
 * Maps objects to layout entries by direct cast, so any other type throws InvalidCastException.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class Yvl : Yvk
	{
		public override YYJ.bsn JI(YYJ a, object b)
		{
			return a.vf((fU)b);
		}

		public override YYJ.bsR Jy(YYJ a, object b)
		{
			return a.vf((YZ)b);
		}
	}
}
