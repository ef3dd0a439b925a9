/*
 * Internal contract with one method that takes the nested OPM.APM, an MZM and a HAM.
 */
namespace A
{
	internal interface VZM
	{
		void L(OPM.APM W, MZM L, HAM M);
	}
}
