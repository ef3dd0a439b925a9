/*
 * Extends BCC with pairs: T, Z, J and Q take an object and a value; F, K, O and W take that object
 * and return that value's type.
 */
namespace A
{
	public interface OCC : BCC
	{
		void T(object G, object M);
		object F(object G);
		void Z(object G, bool M);
		bool K(object G);
		void J(object G, double M);
		double O(object G);
		void Q(object G, int M);
		int W(object G);
	}
}
