/*
 * Internal interface extending Df that adds one method returning a DRG.
 */
namespace S {
	internal interface DRa : Df {
		DRG hd();
	} // DRa
}
