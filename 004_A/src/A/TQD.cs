/*
 * Internal contract where K, G, P and L return TQD, beside two int queries and one double query.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface TQD
	{
		TQD K(TQD I);

		TQD G(TQD I);

		TQD P(TQD I);

		int O();

		TQD L();

		int Z(object I);

		double U();
	}
}
