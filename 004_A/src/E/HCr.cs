/*
 * HH accepts only HCG keys, O hands a key and value to map.U, and q answers any key through map.gl
 * on that same map.
 */
namespace E
{
	internal sealed class HCr : oS
	{
		private oB map;

		public HCr()
		{
			map = new oB();
		}

		public override bool HH(object a)
		{
			if (a is HCG)
			{
				return true;
			}
			return false;
		}
		
		public override object q(object a)
		{
			return map.gl(a);
		}
		
		public void O(HCG a, object b)
		{
			map.U(a, b);
		}
	}
}
