/*
 * Declares an internal contract with one parameterless method M that returns bool.
 */
namespace A
{
	internal interface OEL
	{
		bool M();
	}
}
