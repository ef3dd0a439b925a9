/*
 * Internal interface with one method returning a DRb, whose own iv yields further DRb values.
 */
namespace S {
	internal interface DuK {
		DRb gy();
	} // DuK
}
