/*
 * Declares one method, SS, which builds a DDu from a DDj, DDe and DDn.
 */
namespace S
{
	internal interface DDH
	{
		DDu SS(DDj p0, DDe p1, DDn p2);
	}
}
