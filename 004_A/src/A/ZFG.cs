/*
 * Internal contract with one method, H, returning an RFG.
 */
namespace A {
internal interface ZFG {
	RFG H();
}
}
