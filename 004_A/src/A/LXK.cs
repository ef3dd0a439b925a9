using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// All three methods take a YFK and an NXK; Z also takes a KV.
	/// </summary>
	public interface LXK
	{
		void K(YFK K, NXK Z);
		void Z(YFK K, NXK Z, KV I);
		void I(YFK K, NXK Z);
	}
}
