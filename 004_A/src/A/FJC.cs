/*
 * Internal contract that extends UH with one method, BK, returning an OJC.
 */
namespace A
{
	internal interface FJC : UH
	{
		OJC BK();
	}
}
