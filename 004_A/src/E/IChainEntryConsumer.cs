/*
 * Declares a callback that receives one IChainEntry at a time.
 */
namespace E
{
	internal interface IChainEntryConsumer 
	{
		void Accept(IChainEntry entry);
	}
	
	
}
