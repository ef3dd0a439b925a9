/*
 * Internal interface extending Kf that exposes a non-generic IComparer plus two untyped object
 * results.
 */
namespace S {
	internal interface DXO : Kf {
		System.Collections.IComparer wq();
		object wz();
		object ep();
	} // DXO
}
