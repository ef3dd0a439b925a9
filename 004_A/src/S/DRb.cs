/*
 * Internal interface whose iv returns another DRb, so calls can chain through instances of the
 * same contract.
 */
namespace S {
	internal interface DRb {
		DRb iv();
		Df it();
		bool ix();
		bool iw();
		int iu();
	} // DRb
}
