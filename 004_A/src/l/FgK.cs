/*
 * Single-method contract: YC takes an FWF owner and two Ftb values.
 */
namespace l
{
	internal interface FgK
	{
		void YC(FWF owner, Ftb first, Ftb second);
	}
}
