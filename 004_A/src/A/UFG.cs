/*
 * Internal contract with one method, R, that accepts an RFG.
 */
namespace A {
internal interface UFG {
	void R(RFG U);
}
}
