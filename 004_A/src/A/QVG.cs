/*
 * Internal extension of RZ that adds one parameterless method, WU, returning an SVG.
 */
namespace A {
internal interface QVG : RZ {
	SVG WU();
}
}
