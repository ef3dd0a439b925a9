/*
 * Maps emK keys to info through a TO. gh accepts only emK objects, k stores an entry and U looks
 * one up.
 */
namespace m
{
	internal sealed class emH: Tp
	{
		private TO map;

		public emH( )
		{
			this.map = new TO( );
		}

		public override bool gh(object o)
		{
			if (o is emK)
			{
					return true;
			}
			else
			{
				return false;
			}
		}

		public override object U(object o)
		{
			return this.map.Pz(o);
		}

		public void k(emK key, object info)
		{
			this.map.V(key, info);
		}
	}
}
