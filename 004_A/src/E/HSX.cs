/*
 * Fills c with three values from b.j().n(-1.0, 1.0), one per axis, without using the node.
 */
namespace E;

internal sealed class HSX : HHW {
	public HBT HH(HBk a, HBX b, HBF c) {
		c.Hy(b.j().n(-1.0, 1.0), b.j().n(-1.0, 1.0), b.j().n(-1.0, 1.0));
		return c;
	}
}
