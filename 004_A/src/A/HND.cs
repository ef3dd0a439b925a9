/*
 * Internal contract of nine void methods, each taking a ZOQ first; seven also take BEQ and TEQ,
 * and two take NEQ, QEQ, DEQ, ADQ and WIQ.
 */
namespace A
{
	internal interface HND
	{
		void GQ(ZOQ I, BEQ Q, TEQ D);

		void EQ(ZOQ I, NEQ Q, QEQ D, DEQ M, ADQ T, WIQ F);

		void PQ(ZOQ I, NEQ Q, QEQ D, DEQ M, ADQ T, WIQ F);

		void OQ(ZOQ I, BEQ Q, TEQ D, DEQ M);

		void LQ(ZOQ I, BEQ Q, TEQ D, DEQ M);

		void AQ(ZOQ I, BEQ Q, TEQ D, DEQ M);

		void ZQ(ZOQ I, BEQ Q, TEQ D, DEQ M);

		void UQ(ZOQ I, BEQ Q, TEQ D, DEQ M);

		void WQ(ZOQ I, BEQ Q, TEQ D, DEQ M);
	}
}
