/*
 * Public contract where L returns an int, S and Q return a PSU from an int or from a YGU with an
 * int, H takes an int, and R returns another ZSU.
 */
namespace A {
public interface ZSU {
	int L();
	PSU S(int U);
	PSU Q(YGU U, int G);
	void H(int U);
	ZSU R();
}
}
