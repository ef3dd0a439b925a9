/*
 * Min-heap keyed by a double Priority stored in each Node, with the same 1-based layout, sentinel
 * slots and stored position as BinaryHeap, but compared with the < and > operators instead of an
 * IComparer. Callers keep the Node returned by Push to remove it or change its priority later.
 * Every change ends in PullUp or PushDown, which keep each HeapIndex equal to the node's slot, and
 * CheckHeap scans the array to confirm the order.
 */
using System;
using System.Runtime.CompilerServices;

namespace E
{
    //=======================================================================================
    //                                     DoubleHeap
    //=======================================================================================
    internal sealed class DoubleHeap
    {
        internal sealed class Node
        {
            internal double Priority;
            internal object Value;
            internal int HeapIndex;
            internal Node(double priority, object value, int heapIndex)
            {
                this.Priority = priority;
                this.Value = value;
                this.HeapIndex = heapIndex;
            }
        }

        private Node[] nodes;
        private int count;
        private int capacity;

        public DoubleHeap(int capacity)
        {
            // capacity + 2 slots leave room for the sentinel at 0 and for PushDown's copy at
            // count+1 even when the heap is full.
            this.nodes = new Node[capacity + 2];
            this.count = 0;
            this.capacity = capacity;
        }

        public Node Push(double priority, object value)
        {
            // Growth is by a fixed 1024 slots whenever count reaches capacity.
            if (this.count == this.capacity)
            {
                this.capacity += 1024;
                var grown = new Node[this.capacity + 2];
                Huj.h<Array, Array>(this.nodes, 0, grown, 0, this.nodes.Length, 515, 'ɝ');
                this.nodes = grown;
            }
            this.count++;
            var node = new Node(priority, value, this.count);
            this.PullUp(this.count, node);
            return node;
        }

        public void Clear()
        {
            // Only slots 1 through count are nulled; the two sentinel slots are left as they are.
            for (var i = 1; i <= this.count; i++)
                this.nodes[i] = null;
            this.count = 0;
        }

        public void PullUp(int index, Node node) //-- void handlePullUp(int index, Node node)
        {
            // With node at index 0, the climb stops after index 1 because a priority is never
            // greater than itself; any comparison with NaN is false, so a NaN priority never
            // passes a parent and a NaN parent never gives way.
            this.nodes[0] = node;
            var parentIndex = index / 2;
            var parent = this.nodes[parentIndex];
            // Example: with 2.0 at index 1 and 5.0 at index 2, pushing 1.0 starts at index 3,
            // moves 2.0 down to 3, then stops against the sentinel and lands at index 1 with
            // HeapIndex 1.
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
        }

        public void PushDown(int index, Node node) //-- void handlePushDown(int index, Node node)
        {
            // childIndex is 2*index; of two children the smaller priority wins, ties going to the
            // lower index, and node stops once its priority is no larger than that child's.
            var childIndex = index << 1;
            this.nodes[this.count + 1] = this.nodes[this.count];
            while (childIndex <= this.count)
            {
                var child = this.nodes[childIndex];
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
        }

        public void Remove(Node node) //-- void popNode(Node node)
        {
            var last = this.nodes[this.count];
            this.nodes[this.count] = null;
            this.count--;
            if (node != last)
            {
                // The last node takes the freed slot and moves up if its priority is no larger
                // than the removed one, otherwise down; removing the last node itself just drops
                // it.
                if (last.Priority <= node.Priority)
                    this.PullUp(node.HeapIndex, last);
                else
                    this.PushDown(node.HeapIndex, last);
            }
        }

        /// <summary>
        /// Only for a priority no larger than the current one; UpdatePriority chooses the direction
        /// for callers that don't know.
        /// </summary>
        public void DecreasePriority(Node node, double priority) //-- void decreaseValue(Node node, double priority)
        {
            node.Priority = priority;
            this.PullUp(node.HeapIndex, node);
        }

        public void IncreasePriority(Node node, double priority) //-- void increaseValue(Node node, double priority)
        {
            node.Priority = priority;
            this.PushDown(node.HeapIndex, node);
        }

        public void UpdatePriority(Node node, double priority) //-- void updateValue(Node node, double priority)
        {
            // An equal priority goes to IncreasePriority, where PushDown leaves the node in place.
            if (priority < node.Priority)
                this.DecreasePriority(node, priority);
            else
                this.IncreasePriority(node, priority);
        }

        public Node Peek() //-- Node peek()
        {
            // Returns the node with the lowest priority without removing it.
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
            // Checks each slot from 2 up against its parent at i/2, reports the first child
            // smaller than its parent through Sq.i and returns false; a heap with 0 or 1 entries
            // always passes.
            for (var i = 2; i <= this.count; i++)
            {
                if (this.nodes[i].Priority < this.nodes[i / 2].Priority)
                {
                    Sq.i(WZ.M<object, object>("check failed at ", i, 650, 674));
                    Sq.i(Iv.i(new object[] { "child = ", this.nodes[i].Priority, " parent = ", this.nodes[i / 2].Priority }, 634, 598));
                    return false;
                }
            }
            return true;
        }
    }
}
