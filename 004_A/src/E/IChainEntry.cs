/*
 * Describes one node of a singly linked chain, exposing its successor, an index, its Av content
 * and two boolean state flags.
 */
using System;

namespace E
{
	internal interface IChainEntry 
	{
		IChainEntry Next { get; }
		int Index { get; }
		Av Content { get; }
		bool IsActive { get; }
		bool IsMarked { get; }
	}
}
