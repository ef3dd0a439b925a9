/*
 * Internal contract whose R returns another RFG, so calls can be chained, alongside an RZ
 * accessor, two bool queries and an int.
 */
namespace A {
internal interface RFG {
	RFG R();
	RZ S();
	bool Q();
	bool H();
	int L();
}
}
