/*
 * A weighted LeN edge: xk() returns a settable weight instead of 1, xh() is always true and xP()
 * is always false.
 */
namespace i
{
	internal sealed class LeF : LeN
	{
		internal int o;

		public LeF(Leg from, Leg to, int weight)
			: base(from, to)
		{
			o = weight;
		}

		internal override int xk()
		{
			return o;
		}

		internal void Fn(int weight)
		{
			o = weight;
		}

		internal override bool xh()
		{
			return true;
		}

		internal override bool xP()
		{
			return false;
		}
	}
}
