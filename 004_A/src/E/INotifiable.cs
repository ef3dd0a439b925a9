/*
 * Declares a parameterless notification callback, the type that IElementSettings.AddListener
 * registers.
 */
namespace E
{
	internal interface INotifiable
	{
		void Notify();
	}
}
