/*
 * Declares one member that maps an ABE to another ABE.
 */
namespace A
{
	internal interface WUS
	{
		ABE P(ABE S);
	}
}
