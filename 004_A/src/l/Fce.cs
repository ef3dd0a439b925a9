/*
 * Declares five members taking FYY, Fcv, uO or Fcx arguments, plus parameterless Mq.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface Fce
	{
		void SV(FYY value);

		void Sn(Fcv callback);

		void Sr(uO items);

		void SZ(Fcx evaluator);

		void Mq();
	}
}
