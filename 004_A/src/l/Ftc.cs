/*
 * Single-method contract: Tn takes an FJb value and returns nothing.
 */
namespace l
{
	internal interface Ftc
	{
		void Tn(FJb value);
	}
}
