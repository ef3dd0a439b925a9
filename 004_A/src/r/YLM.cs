/*
 * Keeps items in a YtN queue and tracks each item's queue entry through two collaborators:
 * entryStore is written when an item is added or removed, and entryLookup is read to find an
 * item's entry for reprioritising, querying or removal. Removal paths set the stored entry to
 * null, which is what the membership test m(object) checks for.
 */
namespace r
{
	public class YLM
	{
		private YtN queue;
		
		private Yo entryLookup;
		
		private EY entryStore;
		
		public YLM(int capacity, Yo entryLookup, EY entryStore)
		{
			this.entryLookup = entryLookup;
			this.entryStore = entryStore;
			this.queue = new YtN(capacity);
		}
		
		public virtual void a(object item, int priority)
		{
			// Stores the entry returned by the queue under the item, so later calls can reach it
			// by item alone.
			YtN.qYI entry = this.queue.Ob(priority, item);
			this.entryStore.g(item, entry);
		}
		
		public virtual void r(object item, int priority)
		{
			YtN.qYI entry = (YtN.qYI)this.entryLookup.g(item);
			this.queue.t(entry, priority);
		}
		
		public virtual void c(object item, int priority)
		{
			YtN.qYI entry = (YtN.qYI)this.entryLookup.g(item);
			this.queue.OZ(entry, priority);
		}
		
		public virtual void m(object item, int priority)
		{
			YtN.qYI entry = (YtN.qYI)this.entryLookup.g(item);
			this.queue.Ob(entry, priority);
		}
		
		public virtual object V()
		{
			YtN.qYI entry = this.queue.l();
			this.queue.r(entry);
			object item = entry.i;
			// Clears the item's mapping so m(object) reports it as no longer present.
			this.entryStore.g(item, null);
			return item;
		}
		
		public virtual object H
		{
			get
			{
				return this.queue.l().i;
			}
		}

        public virtual int i
		{
			get
			{
				return this.queue.l().H;
			}
		}
		
		public virtual bool m(object item)
		{
			return this.entryLookup.g(item) != null;
		}
		
		public virtual bool B
		{
			get
			{
				return this.queue.a();
			}
		}
		
		public virtual int K()
		{
			return this.queue.q();
		}
		
		public virtual int r(object item)
		{
			YtN.qYI entry = (YtN.qYI)this.entryLookup.g(item);
			return entry.H;
		}
		
		public virtual void q(object item)
		{
			YtN.qYI entry = (YtN.qYI)this.entryLookup.g(item);
			this.queue.r(entry);
			this.entryStore.g(item, null);
		}
		
		public virtual void t()
		{
			while (!(this.B)) this.V();
			// Draining through V first clears every remaining item's stored entry, and only then
			// is the queue reset by w.
			this.queue.w();
		}
		
		public virtual void e()
		{
			this.entryLookup = null;
			this.entryStore = null;
			this.queue = null;
		}
	}
}
