/*
 * Extends CB with QM, which returns an RLO.
 */
namespace A
{
	internal interface XLO : CB
	{
		RLO QM();
	}
}
