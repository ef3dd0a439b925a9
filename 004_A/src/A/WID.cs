using System;

namespace A
{
	/// <summary> A thoroughly tested priority queue implementation with constant time
	/// minimum function and logarithmic time push and pop. It is based on
	/// heap data structure.
	/// <p>
	/// This PriorityQueue has a dynamic set of PriorityQueue.Entry node objects, which can be inspected
	/// to read the key information for the nodes.
	/// </p>
	/// <p>An entry in the PriorityQueue can be removed on demand, if a valid handle
	/// to this entry is known.
	/// </p>
	/// </summary>
	internal class WID
	{
		/// <summary>
		/// Priorities closer together than this are equal and are then ordered by insertion
		/// sequence.
		/// </summary>
		private const double Epsilon = 0.000001;
		private const int InitialCapacity = 4096;
		private UID heap = new UID(InitialCapacity, new WID.EntryComparer());
		private int counter = 0;
		
		public virtual void  P(WF path, double priority)
		{
			// Each insert takes a new sequence number and stores the heap handle on the path; a
			// null handle means the path is not queued.
			UID.SID entry = this.heap.P(new WID.PriorityKey(priority, this.counter++), path);
			path.J = entry;
		}
		
		public virtual bool  V()
		{
			return this.heap.P();
		}
		
		public virtual bool  D(WF path)
		{
			return path.J != null;
		}
		
		public virtual void  P(WF path)
		{
			this.heap.P(path.J);
			path.J = null;
		}
		
		public virtual WF Z()
		{
			UID.SID min = this.heap.D();
			this.heap.P(min);
			WF tempObject = (WF) min.bvs;
			// Clears the handle so that D(path) reports false for the path just taken out.
			tempObject.J = null;
			return tempObject;
		}
		
		public virtual WF O()
		{
			UID.SID min = this.heap.D();
			return (WF) min.bvs;
		}
		
		public virtual void  D(WF path, double priority)
		{
			// Changing a priority also gives a new sequence number, so the updated path counts as
			// the newest among equal priorities.
			this.heap.P(path.J, new WID.PriorityKey(priority, this.counter++));
		}
		
		public virtual void  D()
		{
			BL iter = this.R().TA();
			while (iter.J)
			{
				WF path = (WF) iter.M();
				path.J = null;
				// Clearing detaches every path first, then empties the heap.
				path.DA(false);
			}
			this.heap.V();
		}
		
		public virtual double R(WF path)
		{
			return ((WID.PriorityKey) path.J.bvt).Priority;
		}
		
		public virtual void  P()
		{
			D();
		}
		
		public virtual VK R()
		{
			return this.heap.R();
		}
		
		/// <summary> Compares two objects in our heap.
		/// </summary>
		private sealed class EntryComparer : System.Collections.IComparer
		{
			public int Compare(System.Object o1, System.Object o2)
			{
				WID.PriorityKey first = (WID.PriorityKey) o1;
				WID.PriorityKey second = (WID.PriorityKey) o2;
				if (System.Math.Abs(first.Priority - second.Priority) < Epsilon)
				{
					// With equal priority the higher sequence comes first, so the heap takes the
					// most recent insert first.
					return SI.J(second.Sequence, first.Sequence);
				}
				return SI.J(first.Priority, second.Priority);
			}
		}
		
		/// <summary> A class combining a double with an int to be compared by double
		/// and then by int.
		/// </summary>
		private class PriorityKey
		{
			internal double Priority;
			internal int Sequence;
			
			internal PriorityKey(double priority, int sequence)
			{
				this.Priority = priority;
				this.Sequence = sequence;
			}
		}
	}
}
