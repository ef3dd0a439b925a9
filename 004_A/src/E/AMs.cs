/*
 * Stores values against AG keys in one hM. ME accepts only AG, t passes pairs to u, and E answers
 * through MN.
 */
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMs : hQ
	{
		private hM values;

		public AMs()
		{
			this.values = new hM();
		}

		public override bool ME(object obj)
		{
			return obj is AG;
		}

		public override object E(object obj)
		{
			return this.values.MN(obj);
		}

		public void t(AG ag, object obj)
		{
			this.values.u(ag, obj);
		}
	}
}
