/*
 * Internal contract with one method, Q, taking an SHG.
 */
namespace A {
internal interface ZSG {
	void Q(SHG U);
}
}
