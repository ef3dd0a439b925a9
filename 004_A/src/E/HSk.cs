/*
 * Default handler for HSI: casts b to SN for Fk and to HZ for FR before calling a.vg, so an object
 * of another type throws InvalidCastException.
 */
namespace E;

internal sealed class HSk : HHZ {
	public override HBe.pFR Fk(HBe a, object b) {
		return a.vg((SN)b);
	}

	public override HBe.pFU FR(HBe a, object b) {
		return a.vg((HZ)b);
	}
}
