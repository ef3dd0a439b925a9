/*
 * Declares an internal contract whose M maps a DLM to an EYM.
 */
namespace A
{
	internal interface XJL
	{
		EYM M(DLM M);
	}
}
