/*
 * Public contract: T and F each have overloads adding one or two int arguments, and all of these,
 * along with S, K and G, return SEQ.
 */
namespace A
{
	public interface KEQ
	{
		object D
		{
			get;
		}

		void M();

		SEQ T(object I, object Q);

		SEQ T(object I, object Q, int D);

		SEQ T(object I, object Q, int D, int M);

		SEQ F(object I, object Q);

		SEQ F(object I, object Q, int D);

		SEQ F(object I, object Q, int D, int M);

		SEQ S(object I, object Q);

		SEQ K(object I);

		SEQ G(object I);

		void P(object I);
	}
}
