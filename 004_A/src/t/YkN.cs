/*
 * Keeps objects in a YYO priority queue. On insert, each object's queue node is recorded through
 * the vB store; priority changes, reads and removals find that node again through the Yl lookup.
 * Removing an object writes null back to the store for it.
 */
namespace T
{
	public class YkN
	{
		private YYO queue;
		private Yl nodeLookup;
		private vB nodeStore;
		public YkN(int capacity, Yl lookup, vB store)
		{
			this.nodeLookup = lookup;
			nodeStore = store;
			queue = new YYO(capacity);
		}

		public virtual void u(object item, int priority)
		{
			YYO.bsk node = queue.Jm(priority, item);
			nodeStore.U(item, node);
		}

		public virtual void V(object item, int priority)
		{
			YYO.bsk node = (YYO.bsk)nodeLookup.S(item);
			queue.E(node, priority);
		}

		public virtual void h(object item, int priority)
		{
			YYO.bsk node = (YYO.bsk)nodeLookup.S(item);
			queue.Jx(node, priority);
		}

		public virtual void k(object item, int priority)
		{
			YYO.bsk node = (YYO.bsk)nodeLookup.S(item);
			queue.Jm(node, priority);
		}

		public virtual object n()
		{
			YYO.bsk node = queue.Y();
			// Takes the head node, unlinks it from the queue and clears the item's store entry
			// before returning the item.
			queue.Y(node);
			object item = node.T;
			nodeStore.U(item, null);
			return item;
		}

		public virtual object p
        {
			get
			{
				return queue.Y().T;
			}
		}

		public virtual int X
        {
			get
			{
				return queue.Y().e;
			}
		}

		public virtual bool u(object item)
		{
			return !(nodeLookup.S(item) == null);
		}

		public virtual bool IsEmpty
        {
			get
			{
				return queue.a();
			}
		}

		public virtual int w()
		{
			return queue.P();
		}

		public virtual int k(object item)
		{
			YYO.bsk node = (YYO.bsk)nodeLookup.S(item);
			return node.e;
		}

		public virtual void r(object item)
		{
			YYO.bsk node = (YYO.bsk)nodeLookup.S(item);
			queue.Y(node);
			nodeStore.U(item, null);
		}

		public virtual void E()
		{
			// After this, any member that uses these fields throws NullReferenceException.
			nodeLookup = null;
			nodeStore = null;
			queue = null;
		}
	}
}
