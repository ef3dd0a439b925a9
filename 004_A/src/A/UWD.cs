/*
 * Internal contract with one method M that accepts an RWD.
 */
namespace A
{
	internal interface UWD
	{
		void M(RWD I);
	}
}
