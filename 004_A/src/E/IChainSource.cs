/*
 * Exposes the head of a chain of IChainEntry nodes, from which the Next links can be followed.
 */
namespace E
{
	internal interface IChainSource 
	{
		IChainEntry First { get; }
	}
}
