/*
 * Internal extension of AFG that adds one method, TU, taking a TOG.
 */
namespace A {
internal interface YBG : AFG {
	void TU(TOG U);
}
}
