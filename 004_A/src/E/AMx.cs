/*
 * Maps AML keys to values in an hM; ME accepts only AML keys.
 */
namespace E
{
	internal sealed class AMx : hQ
	{
		private hM map;

		public AMx()
		{
			map = new hM();
		}

		public override bool ME(object key)
		{
			return key is AML;
		}

		public override object E(object key)
		{
			return map.MN(key);
		}

		public void F(AML candidate, object value)
		{
			map.u(candidate, value);
		}
	}
}
