using System;
namespace K
{
	// Summary description for PriorityQueue.
	// input priorities, output node with smalles

	//
	// The priority heap is full of nodes
	//

	internal sealed class Ngx
	{
		// creates a new node with priority 'p' and a value 'v'

		public Oax RF(double p,Object v)
		{
			// if enlargement of heap is needed

			if(nodeCount==maxNode)
			{
				// Grows in steps of 1024 slots. Entries keep their indices, so every stored h
				// stays valid.
				maxNode+=1024;
				Oax[] bla=new Oax[maxNode+2];
				Array.Copy(heap,0,bla,0,heap.Length);
				heap=bla;
			}

			// insertion is fairly simple: increment nodeCount,
			// put new node at end of heap, read priority-queue
			// from end to front, moving nodes down and maximum
			// up the heap

			nodeCount++;
			Oax pn=new Oax(p,v,nodeCount);

			Rz(nodeCount,pn);

			return pn;
		}

		//
		// delete all nodes
		//

		public void v()
		{
			// Only the live slots 1..nodeCount are cleared; the sentinel and end slots keep their
			// last references.
			for(int i=1;i<=nodeCount;i++)heap[i]=null;
			nodeCount=0;
		}

		public void Rz(int position, Oax node)
		{
			// index 0 is sentinel

			heap[0]=node;

			int p=position/2;
			Oax x=heap[p];
			// Slot 0 holds node itself, so at the root x.g equals node.g and the loop stops. Ties
			// never move an entry up.
			while(x.g>node.g)
			{
				heap[position]=x; x.h=position;

				position=p;
				p>>=1;

				x=heap[p];
			}

			heap[position]=node;
			node.h=position;
		}

		public void RF(int position, Oax node)
		{
			// move root down the queue

			int child=position<<1;

			// that makes termination easier

			heap[nodeCount+1]=heap[nodeCount];

			Oax o;
			while(child<=nodeCount)
			{
				o=heap[child];
				if(child<nodeCount)
					if(heap[child+1].g<o.g)o=heap[++child];
				if(node.g<=o.g)break;

				heap[position]=o; o.h=position;

				position=child;
				child<<=1;
			}

			heap[position]=node;
			node.h=position;
		}

		//
		// delete the node from the queue
		//

		public void D(Oax node)
		{
			// take last node, insert at the removed node's position, check if that
			// must move up or down

			Oax last=heap[nodeCount];
			heap[nodeCount]=null;
			nodeCount--;

			// Removing the last entry needs no sifting.
			if(node!=last)
			{
				if(last.g<=node.g)
				{
					Rz(node.h,last);
				}
				else
					RF(node.h,last);
			}
		}

		//
		// lower the priority of node to send it up
		//

		public void K(Oax node, double priority)
		{
			node.g=priority;
			Rz(node.h,node);
		}

		//
		// alter the node's priority to send it from the root
		// to the end of the queue
		//

		public void Rz(Oax node, double priority)
		{
			node.g=priority;
			RF(node.h,node);
		}

		public void RF(Oax node, double priority)
		{
			if(priority<node.g)
			{
				K(node,priority);
				return;
			}

			Rz(node,priority);
		}

		//
		// priority heap Pop/Top functions
		//

		public Oax n()
		{
			return heap[1];
		}

		public bool a()
		{
			return nodeCount==0;
		}

		public int S()
		{
			return nodeCount;
		}

		/// <summary>
		/// Checks the min-heap rule for every child against its parent, i/2. It logs the first
		/// failure and returns false.
		/// </summary>
		public bool D()
		{
			for(int i=2;i<=nodeCount;i++)
			{
				if(heap[i].g<heap[i/2].g)
				{
					AL.M("check failed at "+i);
					AL.M("child = "+heap[i].g+
						" parent = "+heap[i/2].g);
					return false;
				}
			}

			return true;
		}

		//
		// private stuff
		//


		//
		// The priority heap is an array of PQueueNodes. It has maxNode
		// storage positions, of which nodeCount are currently occupied.
		// We start to index the array at [1]. heap[nodeCount+1] is used
		// as an end-marker.
		//

		Oax[] heap;
		int nodeCount;
		int maxNode;

		//
		// constructor
		//

		///
		/// @param length
		///		max number of nodes (should be bigger than twice the max. degree)
		///
		public Ngx(int length)
		{
			heap=new Oax[length+2];
			nodeCount=0;
			maxNode=length;
		}

		internal sealed class Oax
		{
			internal double g;  // priority
			internal object H;  // value
			internal int h; // heap-position
			internal Oax(double priority, object value, int position)
			{
				g=priority;
				H=value;
				h=position;
			}
		}
	}
}
