/*
 * Declares a bool test hb and a double query hA on a DDe.
 */
namespace S
{
	internal interface DDP
	{
		bool hb(DDe p0);
		double hA(DDe p0);
	}
}
