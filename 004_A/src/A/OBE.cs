/*
 * Declares object-keyed reads that return object, int, double and bool; IEE pairs these same reads
 * with writes.
 */
namespace A
{
	public interface OBE
	{
		object Q(object S);
		int J(object S);
		double D(object S);
		bool M(object S);
	}
}
