/*
 * Stores values against YG keys in one hM. ME accepts only YG, r passes pairs to u, and E answers
 * through MN.
 */
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMp : hQ
	{
		private hM values;

		public AMp()
		{
			this.values = new hM();
		}

		public override bool ME(object obj)
		{
			return obj is YG;
		}

		public override object E(object obj)
		{
			return this.values.MN(obj);
		}

		public void r(YG yg, object obj)
		{
			this.values.u(yg, obj);
		}
	}
}
