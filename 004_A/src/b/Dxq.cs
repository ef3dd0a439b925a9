/*
 * Key-value store whose Jv reports any wG key as present, whether or not t has stored a value for
 * it.
 */
namespace B{
#pragma warning disable
	internal sealed class Dxq : Uw
	{
		
		private UM map;
		
		public Dxq() : base()
		{
			map = new UM();
		}
		
		public override bool Jv(object key)
		{
			if (key is wG)
			{
				return true;
			}
			return false;
		}
		
		public override object m(object key)
		{
			return map.JB(key);
		}
		
		public void t(wG node, object value)
		{
			map.T(node, value);
		}
	}
}
