/*
 * Declares one member that takes EQS's nested BQS type.
 */
namespace A
{
	internal interface XZS
	{
		void P(EQS.BQS S);
	}
}
