using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	/// <summary>
	/// A queue of nodes waiting to be placed, each with an integer key; the node with the least
	/// key is placed first (<see cref="PlaceNodesAtBarycenterStage"/>).
	/// </summary>
	internal interface IPlacementQueue
	{
		/// <summary>Puts the node into the queue with the given key.</summary>
		void Assign(Node node, int key);

		/// <summary>Gives a queued node a new key, or puts it into the queue with that key.</summary>
		void Push(Node node, int key);

		/// <summary>Whether the queue is empty.</summary>
		bool IsReady();

		/// <summary>Removes and returns the queued node with the least key.</summary>
		Node Pop();

		/// <summary>Whether the node is still in the queue.</summary>
		bool Contains(Node node);

		/// <summary>The key of a queued node.</summary>
		int IndexOf(Node node);
	}
}
