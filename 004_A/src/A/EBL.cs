/*
 * Declares an internal contract with one parameterless method U that returns object.
 */
namespace A
{
	internal interface EBL
	{
		object U();
	}
}
