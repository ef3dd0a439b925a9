/*
 * Public contract of twelve members; O and F each have three overloads taking two objects plus
 * zero, one or two ints, and every overload returns a PXK.
 */
namespace A
{
	public interface EXK
	{
		object I
		{
			get;
		}
		void U();
		PXK O(object K, object Z);
		PXK O(object K, object Z, int I);
		PXK O(object K, object Z, int I, int U);
		PXK F(object K, object Z);
		PXK F(object K, object Z, int I);
		PXK F(object K, object Z, int I, int U);
		PXK S(object K, object Z);
		PXK T(object K);
		PXK L(object K);
		void H(object K);
	}
}
