/*
 * Internal contract whose J returns an AHG from a VJ and whose V returns a WHG from an IB, while
 * the remaining parameterless members return an int, eight doubles, an FLG, another int and an
 * XLU.
 */
namespace A {
internal interface QHG {
	AHG J(VJ U);
	WHG V(IB U);
	int K();
	double I();
	double XU();
	double UU();
	double GU();
	double TU();
	double RU();
	double SU();
	double QU();
	FLG HU();
	int LU();
	XLU EU();
}
}
