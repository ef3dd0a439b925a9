/*
 * Keeps items in an integer-keyed priority queue while storing each item's queue handle outside
 * the queue. handleAcceptor records the handle on Add and sets it to null on removal, and
 * handleProvider reads it back for every later lookup. Contains relies on that null, so both must
 * reach the same storage.
 */
namespace O
{
	public class NodePriorityQueue
	{
		private ZI queue;

		private Dx handleProvider;

		private Rx handleAcceptor;

		public NodePriorityQueue(int capacity, Dx handleProvider, Rx handleAcceptor)
		{
			this.handleProvider = handleProvider;
			this.handleAcceptor = handleAcceptor;
			queue = new ZI(capacity);
		}

		public virtual void Add(object item, int priority)
		{
			ZI.muG handle = queue.hW(priority, item);
			handleAcceptor.u(item, handle);
		}

		public virtual void DecreasePriority(object item, int priority)
		{
			ZI.muG handle = (ZI.muG)handleProvider.p(item);
			queue.m(handle, priority);
		}

		public virtual void IncreasePriority(object item, int priority)
		{
			ZI.muG handle = (ZI.muG)handleProvider.p(item);
			queue.hJ(handle, priority);
		}

		public virtual void ChangePriority(object item, int priority)
		{
			ZI.muG handle = (ZI.muG)handleProvider.p(item);
			queue.hW(handle, priority);
		}

		/// <summary>
		/// Takes the same handle Min reads, removes it and nulls the item's stored handle, so
		/// Contains then returns false.
		/// </summary>
		public virtual object RemoveMin()
		{
			ZI.muG handle = queue.m();
			queue.n(handle);
			object result = handle.I;
			handleAcceptor.u(result, null);
			return result;
		}

		public virtual object Min
		{
			get
			{
				return queue.m().I;
			}
		}

		public virtual int MinPriority
		{
			get
			{
				return queue.m().U;
			}
		}

		public virtual bool Contains(object item)
		{
			return handleProvider.p(item) != null;
		}

		public virtual bool IsEmpty
		{
			get
			{
				return queue.a();
			}
		}

		public virtual int Size()
		{
			return queue.o();
		}

		public virtual int GetPriority(object item)
		{
			// For an item not in the queue the handle is null, and reading U throws
			// NullReferenceException.
			ZI.muG handle = (ZI.muG)handleProvider.p(item);
			return handle.U;
		}

		public virtual void Remove(object item)
		{
			ZI.muG handle = (ZI.muG)handleProvider.p(item);
			queue.n(handle);
			handleAcceptor.u(item, null);
		}

		public virtual void Clear()
		{
			// Removes items one by one through RemoveMin, so every item's stored handle is set to
			// null before queue.s() runs.
			while (true)
			{
				if (IsEmpty)
				{
					break;
				}
				RemoveMin();
			}
			queue.s();
		}

		public virtual void Dispose()
		{
			// After this, every member that uses the queue or the handle objects throws
			// NullReferenceException.
			handleProvider = null;
			handleAcceptor = null;
			queue = null;
		}
	}
}
