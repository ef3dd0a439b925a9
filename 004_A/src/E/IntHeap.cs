/*
 * Min-heap keyed by an int Priority, laid out like DoubleHeap: a 1-based array with the smallest
 * priority at index 1, each Node holding its slot in HeapIndex, and PullUp or PushDown restoring
 * order after Push, Remove or a priority change. Unlike DoubleHeap, PullUp and PushDown null their
 * sentinel slots before returning, so slots 0 and count+1 hold no node between calls. CheckHeap
 * confirms the order by scanning parent-child pairs.
 */
using System;
using System.Runtime.CompilerServices;

namespace E
{
    //=======================================================================================
    //                                       IntHeap
    //=======================================================================================
    internal sealed class IntHeap
    {
        internal sealed class Node
        {
            internal int Priority;
            internal object Value;
            internal int HeapIndex;
            internal Node(int priority, object value, int heapIndex)
            {
                this.Priority = priority;
                this.Value = value;
                this.HeapIndex = heapIndex;
            }
        }

        private Node[] nodes;
        private int count;
        private int capacity;

        public IntHeap(int capacity)
        {
            // Two slots beyond capacity cover the sentinel at 0 and the copy PushDown writes at
            // count+1.
            this.nodes = new Node[capacity + 2];
            this.count = 0;
            this.capacity = capacity;
        }

        public Node Push(int priority, object value)
        {
            if (this.count == this.capacity)
            {
                // A full heap grows by 1024 slots.
                this.capacity += 1024;
                var grown = new Node[this.capacity + 2];
                Huj.h<Array, Array>(this.nodes, 0, grown, 0, this.nodes.Length, 465, 'Ə');
                this.nodes = grown;
            }
            this.count++;
            var node = new Node(priority, value, this.count);
            this.PullUp(this.count, node);
            return node;
        }

        public void Clear()
        {
            // Nulling 1 through count suffices here, because PullUp and PushDown already clear
            // both sentinel slots.
            for (var i = 1; i <= this.count; i++)
                this.nodes[i] = null;
            this.count = 0;
        }

        public void PullUp(int index, Node node) //-- void handlePullUp(int index, Node node)
        {
            // The node at index 0 stops the climb after index 1, since its priority is not greater
            // than itself; the slot is nulled again at the end.
            this.nodes[0] = node;
            var parentIndex = index / 2;
            var parent = this.nodes[parentIndex];
            // Example: with 4, 7, 9 at indices 1 to 3, pushing 3 starts at index 4, moves 7 from 2
            // to 4 and 4 from 1 to 2, then stops against the sentinel and lands at index 1.
            while (parent.Priority > node.Priority)
            {
                this.nodes[index] = parent;
                parent.HeapIndex = index;
                index = parentIndex;
                parentIndex >>= 1;
                parent = this.nodes[parentIndex];
            }
            this.nodes[index] = node;
            node.HeapIndex = index;
            // Clearing slot 0 keeps the array from holding node a second time through the
            // sentinel.
            this.nodes[0] = null;
        }

        public void PushDown(int index, Node node) //-- void handlePushDown(int index, Node node)
        {
            var childIndex = index << 1; //-- childIndex = index * 2;
            this.nodes[this.count + 1] = this.nodes[this.count];
            Node child;
            // Each pass picks the smaller of the children at childIndex and childIndex+1, the
            // second only if it lies within count, and moves it up while node's priority is
            // larger; equal priorities stop the descent.
            while (childIndex <= this.count)
            {
                child = this.nodes[childIndex];
                if (childIndex < this.count)
                {
                    if (this.nodes[childIndex + 1].Priority < child.Priority)
                    {
                        child = this.nodes[++childIndex];
                    }
                }
                if (node.Priority <= child.Priority)
                    break;
                this.nodes[index] = child;
                child.HeapIndex = index;
                index = childIndex;
                childIndex <<= 1;
            }
            this.nodes[index] = node;
            node.HeapIndex = index;
            // The count+1 copy is cleared so no slot past count keeps a node.
            this.nodes[this.count + 1] = null;
        }

        public void Remove(Node node) //-- void popNode(Node node)
        {
            var last = this.nodes[this.count];
            this.nodes[this.count] = null;
            this.count--;
            if (node != last)
            {
                // The last node fills the removed slot and moves up if its priority is no larger
                // than the removed one, otherwise down.
                if (last.Priority <= node.Priority)
                    this.PullUp(node.HeapIndex, last);
                else
                    this.PushDown(node.HeapIndex, last);
            }
        }

        public void DecreasePriority(Node node, int priority) //-- void decreaseValue(Node node, int priority)
        {
            // The new priority must not be larger than the old one, since PullUp only moves toward
            // index 1.
            node.Priority = priority;
            this.PullUp(node.HeapIndex, node);
        }

        public void IncreasePriority(Node node, int priority) //-- void increaseValue(Node node, int priority)
        {
            node.Priority = priority;
            this.PushDown(node.HeapIndex, node);
        }

        public void UpdatePriority(Node node, int priority) //-- void updateValue(Node node, int priority)
        {
            // An equal priority takes the PushDown path, which leaves the node where it is.
            if (priority < node.Priority)
                this.DecreasePriority(node, priority);
            else
                this.IncreasePriority(node, priority);
        }

        public Node Peek() //-- Node peek()
        {
            return this.nodes[1];
        }

        [SpecialName]
        public bool IsEmpty() //-- boolean isEmpty()
        {
            return this.count == 0;
        }

        public int Size() //-- int size()
        {
            return this.count;
        }

        public bool CheckHeap()
        {
            for (var i = 2; i <= this.count; i++)
            {
                // Reports the first child smaller than its parent through Sq.i and returns false;
                // fewer than two entries always pass.
                if (this.nodes[i].Priority < this.nodes[i / 2].Priority)
                {
                    Sq.i(WZ.M<object, object>("check failed at ", i, 906, 930));
                    Sq.i(Iv.i(new object[] { "child = ", this.nodes[i].Priority, " parent = ", this.nodes[i / 2].Priority }, 492, 448));
                    return false;
                }
            }
            return true;
        }
    }
}
