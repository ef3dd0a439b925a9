using System;
using System.Collections;
namespace K
{
	/// <summary>
	/// Summary description for PriorityQueue.
	/// input priorities, output node with smalles
	/// </summary>
	internal sealed class NgM
	{
		/// <summary>
		/// Heap entry handed back to callers; g must always equal its index in the heap so that M
		/// and the priority changes can find it.
		/// </summary>
		internal sealed class OaS
		{
			internal object q;  // value
			internal object r;  // priority
			internal int g; // heap-position
			internal OaS(object priority, object value, int position)
			{
				r=priority;
				q=value;
				g=position;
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


		private OaS[] heap;
		private int nodeCount;
		private int maxNode;
		private IComparer comparer;
		/// <summary>
		/// creates a new node with priority 'priority' and a value 'value'
		/// </summary>
		/// <param name="priority"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public OaS Rc(object priority,object value)
		{
			// if enlargement of heap is needed
			if(nodeCount==maxNode)
			{
				maxNode+=1024;
				// Two slots are kept beyond maxNode: index 0 for the sentinel and nodeCount+1 for
				// the end copy made in the sift-down.
				OaS[] bla=new OaS[maxNode+2];
				Array.Copy(heap,0,bla,0,heap.Length);
				heap=bla;
			}

			// insertion is fairly simple: increment nodeCount,
			// put new node at end of heap, read priority-queue
			// from end to front, moving nodes down and maximum
			// up the heap

			nodeCount++;
			OaS pn=new OaS(priority,value,nodeCount);

			// Sifts up from the new last slot; the entry already carries that index.
			Ru(nodeCount,pn);

			return pn;
		}

		/// <summary>
		/// Deletes all the elements in the queue.
		/// </summary>
		public void P()
		{
			for(int i=heap.Length-1;i>=0;i--)heap[i]=null;
			nodeCount=0;
		}

		/// <summary>
		/// Sift-up. heap[0] holds the node itself, so at the root the comparison returns 0 and the
		/// loop stops without a bounds check.
		/// </summary>
		internal void Ru(int position, OaS node)
		{
			heap[0]=node;
			// Parent of slot i is i/2, e.g. slot 5 has parent 2 and children 10 and 11.
			int p=position/2;
			OaS x=heap[p];
			while(comparer.Compare(x.r,node.r)>0)
			{
				heap[position]=x; x.g=position;

				position=p;
				p>>=1;

				x=heap[p];
			}

			heap[position]=node;
			node.g=position;
		}

		/// <summary>
		/// Sift-down: at each level the node is swapped toward the smaller child. Equal priorities
		/// stop the move.
		/// </summary>
		internal void Rc(int position, OaS node)
		{
			int child=position<<1;

			// that makes termination easier

			heap[nodeCount+1]=heap[nodeCount];
			OaS o;
			while(child<=nodeCount)
			{
				o=heap[child];
				if(child<nodeCount)
					if(comparer.Compare(heap[child+1].r,o.r)<0)o=heap[++child];
				if(comparer.Compare(node.r,o.r)<=0)break;

				heap[position]=o; o.g=position;

				position=child;
				child<<=1;
			}

			heap[position]=node;
			node.g=position;
		}

		/// <summary>
		/// Removes the node from the queue.
		/// </summary>
		/// <param name="node">the node to be removed</param>
		public void M(OaS node)
		{
			// The count is lowered before sifting, so the old last slot lies outside the live
			// range.
			OaS last=heap[nodeCount];
			heap[nodeCount]=null;
			nodeCount--;

			// take last node, insert at the removed node's position, check if that
			// must move up or down

			if(node!=last)
			{
				// The replacement can only move one way: up if it is not larger than the removed
				// entry, down otherwise.
				if(comparer.Compare(last.r,node.r)<=0)
				{
					Ru(node.g,last);
					return;
				}
				else
					Rc(node.g,last);
			}
		}


		/// <summary>
		/// Alters the priority of the node to send it up the queue.
		/// </summary>
		/// <param name="node">the node to examnine</param>
		/// <param name="priority">the new priority of this node</param>
		public void U(OaS node, object priority)
		{
			node.r=priority;
			Ru(node.g,node);
		}

		/// <summary>
		/// Alters the priority of the node to send it either up or down the queue.
		/// </summary>
		/// <param name="node">the node to move</param>
		/// <param name="priority">the new priority of the node</param>
		public void Rc(OaS node, object priority)
		{
			// Smaller new priorities sift up, all others sift down.
			if(comparer.Compare(priority,node.r)<0)
				U(node,priority);
			else
				Ru(node,priority);
		}

		public void Ru(OaS node, object priority)
		{
			node.r=priority;
			Rc(node.g,node);
		}


		//
		// Priority Heap Pop/Top functions
		//

		public OaS D()
		{
			// Gives null on an empty queue and leaves the entry in the queue.
			return heap[1];
		}
		public bool a()
		{
			return nodeCount==0;
		}
		public int e(){return nodeCount;}


		/// <summary>
		/// A constructor for the priority queue.
		/// </summary>
		/// <param name="length">the maximal number of nodes (should be at least twice the max. degree)</param>
		/// <param name="comparer">is used to compare the priorities</param>
		public NgM(int length, IComparer comparer)
		{
			heap=new OaS[length+2];
			nodeCount=0;
			maxNode=length;
			this.comparer=comparer;
		}
	}
}
