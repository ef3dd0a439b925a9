using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// One method taking a YFK and a QR.
	/// </summary>
	public interface MYK
	{
		void D(YFK K, QR Z);
	}
}
