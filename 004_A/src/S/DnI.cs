/*
 * Internal interface extending Ia that adds one void method accepting a DnC.
 */
namespace S {
	internal interface DnI : Ia {
		void hb(DnC p0);
	} // DnI
}
