/*
 * Declares one Accept method that takes an AFp; IConfigurableHandler builds on this interface.
 */
namespace E
{
	internal interface IVisitorHost
	{
		void Accept(AFp visitor);
	}
}
