/*
 * Defines a number abstraction in which each arithmetic operation returns another
 * IArithmeticValue, so calls can chain, and each value can also report its sign, compare itself
 * with an object and convert to double.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IArithmeticValue
	{
		IArithmeticValue Add(IArithmeticValue other);
		IArithmeticValue Subtract(IArithmeticValue other);
		IArithmeticValue Multiply(IArithmeticValue other);
		int Sign();
		IArithmeticValue Negate();
		int CompareTo(object other);
		double ToDouble();
	}
}
