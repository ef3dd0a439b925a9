/*
 * Declares a single parameterless method, Mh, with no return value.
 */
namespace l
{
	internal interface Fct
	{
		void Mh();
	}
}
