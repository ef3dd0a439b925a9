/*
 * Public contract with one method, L, that returns a UA given a YFK, a QR and a KJ.
 */
namespace A
{
	public interface EOZ
	{
		UA L(YFK K, QR Z, KJ I);
	}
}
