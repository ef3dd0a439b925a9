/*
 * Declares a mapping from one Az item to another Az.
 */
namespace E
{
	internal interface IElementMapper {
		Az Map(Az item);
	}
}
