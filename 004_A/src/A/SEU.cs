/*
 * Public contract with a read-only object property L and three methods that each take an XEU: W
 * yields a BZ, F a TO, and Z maps a BZ to an object.
 */
namespace A {
public interface SEU {
	object L { get; }
	BZ W(MZ U, XEU G, object T);
	TO F(KLU U, XEU G);
	object Z(BZ U, XEU G);
}
}
