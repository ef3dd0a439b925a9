/*
 * Extends Av with one method that processes an array of Az items in a single call.
 */
namespace E
{
	internal interface IElementBatch : Av
	{
		void Process(Az[] items);
	}
}
