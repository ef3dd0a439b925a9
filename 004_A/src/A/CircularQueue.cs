namespace A
{
    // a circular buffer implementation of a FIFO queue
    using Collection = System.Collections.ICollection;
    using Enumeration = System.Collections.IEnumerator;

	/// <summary>
	/// A FIFO ring with one more slot than the requested size, so head == tail can only mean empty.
	/// Nothing checks for overflow: more than size items pushed without dequeues makes tail reach
	/// head, and the queue then looks empty.
	/// </summary>
	internal class CircularQueue
	{
		private const bool AssertionsEnabled = true;
		private object[] items;
		private int start;
		private int end;
		private int head;
		private int tail;

		// isEmpty iff head=tail
		// indices wrap around from end to start

		// create queue with specified size
		public CircularQueue(int size)
		{
			// With size 4 this gives slots 0..4 and end = 5. Indices wrap from 5 back to 0.
			items = new object[size + 1];
			start = 0;
			end = start + size + 1;
			head = tail = start;
		}

		// create queue with specified content
		public CircularQueue(object[] content, int size) : this(size)
		{
			// Items must fit in size. The content length is not checked against it.
			for (int i = 0; i < content.Length; i++)
			{
				Push(content[i]);
			}
		}


		public CircularQueue(DES content, int size) : this(content.HE(), size)
		{
		}


		public CircularQueue(HG content, int size) : this(size)
		{
			while (content.I)
			{
				Push(content.Z());
			}
		}


		public CircularQueue(Enumeration content, int size) : this(size)
		{
			while (content.MoveNext())
			{
				Push(content.Current);
			}
		}


		public CircularQueue(MBE content, int size) : this(size)
		{
			QEE cell = content.LE;
			while (cell != null)
			{
				Push(cell.K);
				cell = cell.T();
			}
		}


		public CircularQueue(JU content, int size) : this(size)
		{
			while (content.O)
			{
				Push(content.SE);
				content.G();
			}
		}


		public static CircularQueue Create(Collection content, int size)
		{
			return new CircularQueue(content.GetEnumerator(), size);
		}


		public static CircularQueue Create<T>(System.Collections.Generic.ICollection<T> content, int size)
		{
			return new CircularQueue((Enumeration)content.GetEnumerator(), size);
		}


		// return "head" of queue without modifying it.
		public virtual object Peek()
		{
			// This does not check for empty. On an empty queue it returns whatever stale value is
			// in the head slot.
			return(items[head]);
		}


		// get first item out of queue
		public virtual object Dequeue()
		{
			// Dequeue and Pop are identical, and so are Enqueue and Push. Neither one checks for
			// empty or full.
			object item = items[head++];
			if (head == end)
                head = start;
			return item;
		}


		// same as dequeue
		public virtual object Pop()
		{
			object item = items[head++];
			if (head == end)
                head = start;
			return item;
		}

		// put value at end of queue
		public virtual void Enqueue(object item)
		{
			items[tail++] = item;
			if (tail == end)
                tail = start;
		}

		// same as enqueue
		public virtual void Push(object item)
		{
			items[tail++] = item;
			if (tail == end)
                tail = start;
		}

		// make it empty.
		public virtual void Clear()
		{
			// Stale references in the slots are not cleared. They are only overwritten by later
			// pushes.
			head = tail = start;
		}


		// how many elements in queue?
		public virtual int Count()
		{
			// If tail has wrapped behind head, the count comes out negative and is corrected by
			// the ring length. For example, end = 5, head = 3, tail = 1 gives -2 + 5 = 3.
			int count = tail - head;
			if (count >= 0)
				return count;
			return end - start + count;
		}


		public virtual int Capacity()
		{
			return items.Length - 1;
		}


		// return true if queue is empty
		[System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsEmpty()
		{
			return head == tail;
		}

		// return string of size plus elements of this queue
		public override string ToString()
		{
			string text = "size=[" + Count() + ']';
			// The first loop runs from head to tail, or to the end of the array. The second loop
			// then covers the wrapped part from start to tail.
			for (int i = head; i != tail && i < end; i++)
                text = text + ' ' + items[i].ToString();
            if (tail < head)
                for (int i = start; i < tail; i++)
                    text = text + ' ' + items[i].ToString();
			return text;
		}
	}
}
