/*
 * Internal contract of three methods, each taking a ZOQ and two CQQ values.
 */
namespace A
{
	internal interface TND
	{
		void I(ZOQ I, CQQ Q, CQQ D);

		ADQ Q(ZOQ I, WIQ Q, CQQ D, CQQ M);

		void D(ZOQ I, CQQ Q, CQQ D);
	}
}
