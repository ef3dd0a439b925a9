/*
 * Public contract with one void method, NG, taking an XLU, a ZSU, an FSU and an ASU.
 */
namespace A {
public interface QUU {
	void NG(XLU U, ZSU G, FSU T, ASU R);
}
}
