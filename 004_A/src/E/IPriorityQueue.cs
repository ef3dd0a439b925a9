/*
 * Declares a queue of YG items with integer priorities, supporting removal of the first item,
 * clearing and priority updates.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IPriorityQueue
	{
		YG RemoveFirst();
		bool IsEmpty();
		void Clear();
		void Add(YG item, int priority);
		void UpdatePriority(YG item, int priority);
	}
}
