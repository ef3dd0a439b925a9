/*
 * Declares members keyed by uA nodes with object values, plus Bh, BF, the j property and BL.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	public interface FxK
	{
		void BZ(uA node, object value);

		void Ip(uA node, object value);

		uA Bh();

		void BF();

		bool hp(uA node);

		object hx(uA node);

		bool j { get; }

		int BL();
	}
}
