/*
 * Declares nine members: double queries against another DDu, plus ee, which yields a DDn.
 */
namespace S
{
	internal interface DDu
	{
		double Ak(DDu p0);
		double ef();
		DDn ee(DDu p0, DDn p1);
		double Aq(DDu p0);
		double Az(DDu p0);
		double ex();
		double ez();
		double e1();
		bool eu();
	}
}
