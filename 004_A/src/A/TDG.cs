/*
 * Internal contract with one method, S, taking an XNG and two XDG values.
 */
namespace A {
internal interface TDG {
	void S(XNG U, XDG G, XDG T);
}
}
