using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface UBZ
	{
		void Z(UV K);
		void I();
	}
}
