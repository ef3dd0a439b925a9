/*
 * Maps uA keys to values in a Yg: xU accepts only uA keys, R stores an entry and U looks one up.
 */
namespace l
{
	internal sealed class Fvb : Yu
	{
		
		private Yg map;
		
		public Fvb()
		{
			map = new Yg();
		}
		
		override public bool xU(object key)
		{
			if (key is uA)
			{
				
				return true;
			}
			
			return false;
		}
		
		override public object U(object key)
		{
			return map.xq(key);
		}
		
		public void R(uA key, object value)
		{
			map.W(key, value);
		}
	}
}
