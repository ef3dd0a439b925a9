/*
 * Internal contract with one method that accepts a single boolean argument.
 */
namespace A
{
	internal interface BTD
	{
		void I(bool I);
	}
}
