/*
 * U takes one OQB and two OJB arguments.
 */
namespace A
{
	internal interface XJB
	{
		void U(OQB G, OJB M, OJB I);
	}
}
