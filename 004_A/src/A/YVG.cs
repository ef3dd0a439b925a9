/*
 * Extends EO with four void methods that each take an SVG, followed by an object, bool, double or
 * int respectively.
 */
namespace A {
internal interface YVG : EO {
	void UU(SVG U, object G);
	void GU(SVG U, bool G);
	void TU(SVG U, double G);
	void RU(SVG U, int G);
}
}
