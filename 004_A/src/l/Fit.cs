/*
 * Declares a8 taking FWF, status members a9, bg, bh, BY, BA, and six queries on a uA node.
 */
namespace l
{
	internal interface Fit
	{
		void a8(FWF value);

		bool a9();

		double bg();

		int bh();

		bool BY();

		void BA();

		bool GM(uA node);

		bool GB(uA node);

		int GI(uA node);

		int GC(uA node);

		int Gj(uA node);

		int GD(uA node);
	}
}
