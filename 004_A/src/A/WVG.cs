/*
 * Internal int enumeration that declares U as 1 before G as 0, so default(WVG) is G.
 */
namespace A {
internal enum WVG : int {
	U = 1,
	G = 0
}
}
