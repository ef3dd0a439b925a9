/*
 * Internal contract with two void methods, FQ and SQ, each taking a ZOQ.
 */
namespace A
{
	internal interface MLD
	{
		void FQ(ZOQ I);

		void SQ(ZOQ I);
	}
}
