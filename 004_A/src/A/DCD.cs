/*
 * Internal contract of three methods, of which only IQ takes an argument.
 */
namespace A
{
	internal interface DCD
	{
		void IQ(CJD I);

		void QQ();

		void DQ();
	}
}
