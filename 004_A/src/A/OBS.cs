/*
 * Declares methods that take an OBS and return an OBS, plus int and double results.
 */
namespace A
{
	internal interface OBS
	{
		OBS V(OBS S);
		OBS I(OBS S);
		OBS Z(OBS S);
		int Q();
		OBS M();
		int D(object S);
		double J();
	}
}
