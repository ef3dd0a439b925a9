/*
 * Extends MRX with a single double field R and adds nothing else.
 */
namespace A
{
	
	
	internal class XAY : MRX
	{
		internal double R;
	}
}
