/*
 * Declares four object-keyed writes, one each for object, int, double and bool values; IEE
 * declares these four writes along with matching reads.
 */
namespace A
{
	public interface GBE
	{
		void H(object S, object P);
		void G(object S, int P);
		void O(object S, double P);
		void U(object S, bool P);
	}
}
