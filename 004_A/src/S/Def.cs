/*
 * Internal interface of mostly parameterless getters; @do carries the verbatim prefix because do
 * is a C# keyword.
 */
namespace S {
	internal interface Def {
		DDj Al(eP p0);
		DeC Au(Dz p0);
		int ed();
		double dk();
		double dl();
		double dm();
		double dg();
		double dh();
		double di();
		double dp();
		double df();
		DDu dj();
		int de();
		KX @do();
	}
}
