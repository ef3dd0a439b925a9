/*
 * Accepts only Hg items in NF and keeps a value per node in an Xj map, which O writes and F reads
 * back.
 */
namespace k
{
	internal sealed class cjX : Xt
	{
		private Xj map;
		
		public cjX()
		{
			map = new Xj();
		}


		public override bool NF(object item)
		{
			if (item is Hg)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		

		public  override object F(object key)
		{
			return map.NA(key);
		}
		public void O(Hg node, object value)
		{
			map.P(node, value);
		}
	}
}
