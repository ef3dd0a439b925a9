/*
 * Internal contract whose method R takes an AV, a CH and an sbyte.
 */
namespace A
{
	internal interface UFM
	{
		void R(AV I, CH Q, sbyte D);
	}
}
