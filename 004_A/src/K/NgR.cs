using System;
namespace K
{
	/// <summary>
	/// Summary description for PriorityQueue.
	/// input priorities, output node with smallest
	/// </summary>
	internal sealed class NgR
	{
		/// <summary>
		/// S must always match the entry's index in the heap, because P, C and IN look the entry up
		/// by it.
		/// </summary>
		internal sealed class Oam
		{
			internal int U;  // priority
			internal object T;  // value
			internal int S; // heap-position
			internal Oam(int priority, object value, int position)
			{
				U=priority;
				T=value;
				S=position;
			}
			internal static string H<T0, T1>(T0 first, T1 second, char tag, short code)
			{
				return string.Concat(first, second);
			}
		}
		//
		// Priority Heap
		//
		// This is a priority queue implemented as a heap (an implicit
		// binary tree, stored in an array). The priority queue contains
		// nodeCount nodes (internal storage in heap[1..nodeCount]),
		// are array heap is not necessarily filled with all nodes
		// but has a maximum size (maxNode counts it). We have a one-based counting.


		private Oam[] heap;
		private int nodeCount;
		private int maxNode;
		/// <summary>
		/// creates a new node with priority 'priority' and a value 'value'
		/// </summary>
		/// <param name="priority"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public Oam Ig(int priority,Object value)
		{
			// if enlargement of heap is needed
			if(nodeCount==maxNode)
			{
				maxNode+=1024;
				// Two extra slots keep room for the sentinel at 0 and the end copy at nodeCount+1.
				Oam[] larger=new Oam[maxNode+2];
				Array.Copy(heap,0,larger,0,heap.Length);
				heap=larger;
			}
			// insertion is fairly simple: increment nodeCount,
			// put new node at end of heap, read priority-queue
			// from end to front, moving nodes down and maximum
			// up the heap
			nodeCount++;
			Oam pn=new Oam(priority,value,nodeCount);
			IN(nodeCount,pn);
			return pn;
		}
		/// <summary>
		/// Deletes all the elements in the queue.
		/// </summary>
		public void h()
		{
			for(int i=1;i<=nodeCount;i++)heap[i]=null;
			nodeCount=0;
		}
		/// <summary>
		/// Sift-up using integer priorities. Slot 0 holds the node as a sentinel so the loop stops
		/// at the root; it is cleared at the end so the queue does not keep a reference to it.
		/// </summary>
		public void IN(int position, Oam node)
		{
			// index 0 is sentinel
			heap[0]=node;
			int p=position/2;
			Oam x=heap[p];
			// Strictly greater: an entry never moves above another one with the same priority.
			while(x.U>node.U)
			{
				heap[position]=x; x.S=position;
				position=p;
				p>>=1;
				x=heap[p];
			}
			heap[position]=node;
			node.S=position;
			heap[0]=null;
		}
		/// <summary>
		/// Sift-down from position. When two children tie, the left one is taken, and the node
		/// stops as soon as it is not larger than the smaller child.
		/// </summary>
		public void Ig(int position, Oam node)
		{
			// move root down the queue
			int child=position<<1;
  
			// that makes termination easier
			heap[nodeCount+1]=heap[nodeCount];
			Oam x;
			while(child<=nodeCount)
			{
				x=heap[child];
				if(child<nodeCount)
					if(heap[child+1].U<x.U)x=heap[++child];
				if(node.U<=x.U)break;
				heap[position]=x; x.S=position;
				position=child;
				child<<=1;
			}
			heap[position]=node;
			node.S=position;
			// Clears the end copy so no stale reference stays past the live range.
			heap[nodeCount+1]=null;
		}
		/// <summary>
		/// Removes the node from the queue.
		/// </summary>
		/// <param name="node">the node to be removed</param>
		public void P(Oam node)
		{
			// take last node, insert at the removed node's position, check if that
			// must move up or down
			Oam last=heap[nodeCount];
			heap[nodeCount]=null;
			// Lowered first so that the sift-down below treats the moved entry's old slot as
			// outside the heap.
			nodeCount--;
			if(node!=last)
			{
				// Equal priority goes the sift-up way, which then leaves the entry in place.
				if(last.U<=node.U)
					IN(node.S,last);
				else
					Ig(node.S,last);
			}
		}
		/// <summary>
		/// Alters the priority of the node to send it up the queue.
		/// </summary>
		/// <param name="node">the node to examnine</param>
		/// <param name="priority">the new priority of this node</param>
		public void C(Oam node,int priority)
		{
			node.U=priority;
			IN(node.S,node);
		}
		/// <summary>
		/// Alters the node's priority to send it from the root to the end of the queue.
		/// </summary>
		/// <param name="node">the node to move</param>
		/// <param name="priority">the new priority of the node</param>
		public void IN(Oam node,int priority)
		{
			node.U=priority;
			Ig(node.S,node);
		}
		public void Ig(Oam node,int priority)
		{
			// Picks the sift direction from how the new priority compares with the old one.
			if(priority<node.U)
				C(node,priority);
			else
				IN(node,priority);
		}
		public Oam X()
		{
			// Null on an empty queue; the minimum stays queued.
			return heap[1];
		}
		public bool a()
		{
			return nodeCount==0;
		}

		public int D()
		{
			return nodeCount;
		}

		public bool r()
		{
			for(int i=2;i<=nodeCount;i++)
				if(heap[i].U<heap[i/2].U)
				{
					AL.M("check failed at "+i);
					AL.M("child = "+heap[i].U+" parent = "+heap[i/2].U);
					return false;
				}
			return true;
		}
		/// <summary>
		/// A constructor for the priority queue.
		/// </summary>
		/// <param name="length">the maximal number of nodes (should be at least twice the max. degree)</param>
		public NgR(int length)
		{
			heap=new Oam[length+2];
			nodeCount=0;
			maxNode=length;
		}
		internal static void H<T0, T1>(T0 document, T1 stream, char tag, short code) where T0 : System.Xml.XmlDocument where T1 : System.IO.Stream
		{
			// External references are not resolved while the document is loaded from the stream.
			document.XmlResolver=null;
			document.Load(stream);
		}
	}
}
