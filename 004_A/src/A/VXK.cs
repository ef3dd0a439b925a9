using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// FK is UK with an extra AKK argument.
	/// </summary>
	public interface VXK
	{
		void UK(YFK K, NXK Z, HXK I);
		void FK(YFK K, NXK Z, HXK I, AKK U);
	}
}
