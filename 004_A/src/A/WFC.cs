/*
 * Declares three members; PE returns DUC's nested MUC type, and LE takes a DUC.
 */
namespace A
{
	public interface WFC
	{
		void KE(KSE S, WBE P);
		DUC.MUC PE(OBE S, OBE P, FZE L, KSE T, KUC R);
		FHC LE(DUC S, FZE P, KSE L);
	}
}
