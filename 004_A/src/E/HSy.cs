/*
 * Combines the HHW children from Fy. Unless the list's g flag is set, each child's HH writes into
 * one shared scratch HBF after scratch.Fk(), and the result goes to c.vN.
 */
namespace E;

internal abstract class HSy : HHW {
	private HBF scratch;

	protected abstract Sr Fy(HBk node, HBX context);

	public virtual HBT HH(HBk a, HBX b, HBF c) {
		Sr sr = Fy(a, b);
		if (sr != null && !((Sv)sr).g) {
			for (int i = 0; i < sr.i; i++) {
				HHW hHW = (HHW)sr.J(i);
				scratch.Fk();
				c.vN(hHW.HH(a, b, scratch));
			}
		}
		return c;
	}

	public HSy() {
		scratch = new HHC();
	}
}
