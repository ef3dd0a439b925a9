/*
 * M tests an object and returns true or false.
 */
namespace A
{
	internal interface VBC
	{
		bool M(object G);
	}
}
