/*
 * Min-heap of Node entries held in a 1-based array and ordered by comparing each Node's Value
 * through the supplied IComparer, with the smallest at index 1. Each Node stores its own array
 * position in Index, which PullUp and PushDown keep current, so callers holding the Node from Push
 * can remove it or change its value in place. Push, Remove and the value updates all end in one of
 * those two sift routines, and the array grows by 1024 slots when full.
 */
using System;
using System.Collections;

namespace E
{
    //=======================================================================================
    //                                     BinaryHeap
    //=======================================================================================
    internal sealed class BinaryHeap
    {
        private Node[] nodes;
        private int count;
        private int capacity;
        private IComparer comparer;

        public BinaryHeap(int capacity, IComparer comparer)
        {
            // Two extra slots: index 0 takes the sentinel PullUp writes, and index count+1 takes
            // PushDown's copy even when count equals capacity.
            this.nodes = new Node[capacity + 2];
            this.count = 0;
            this.capacity = capacity;
            this.comparer = comparer;
        }

        //-- Node push(Object value, Object item)
        public Node Push(object value, object item)
        {
            // When full, capacity rises by 1024 and a new array of capacity+2 slots replaces nodes
            // after the Huj.h call.
            if (this.count == this.capacity)
            {
                this.capacity += 1024;
                var grown = new Node[this.capacity + 2];
                Huj.h<Array, Array>(this.nodes, 0, grown, 0, this.nodes.Length, 1001, 'η');
                this.nodes = grown;
            }
            this.count++;
            // The new node starts in the first free slot, count, and PullUp moves it toward index
            // 1 while its parent compares greater.
            var node = new Node(value, item, this.count);
            this.PullUp(this.count, node);
            return node;
        }

        //-- void clear()
        public void Clear()
        {
            // Every slot is nulled, including 0 and count+1, so no references remain after
            // clearing.
            for (var i = this.nodes.Length - 1; i >= 0; i--)
                this.nodes[i] = null;
            this.count = 0;
        }

        //-- void handlePullUp(int index, Node node)
        internal void PullUp(int index, Node node)
        {
            // Putting node at index 0 ends the loop at the top: index 1's parent index is 0, and
            // the comparer must return 0 when given node's value twice. Example: starting at index
            // 5, parents are checked at 2, then 1, then 0.
            this.nodes[0] = node; //-- useful as a sentinel
            var parentIndex = index / 2;
            var parent = this.nodes[parentIndex];
            while (this.comparer.Compare(parent.Value, node.Value) > 0)
            {
                this.nodes[index] = parent;
                parent.Index = index;
                index = parentIndex;
                parentIndex >>= 1;
                parent = this.nodes[parentIndex];
            }
            this.nodes[index] = node;
            node.Index = index;
        }

        //-- void handlePushDown(int index, Node node)
        internal void PushDown(int index, Node node)
        {
            // Children of index sit at 2*index and 2*index+1; the smaller is taken, ties going to
            // the lower index, and the loop ends once node is no greater than it or no child lies
            // within count.
            var childIndex = index << 1;
            this.nodes[this.count + 1] = this.nodes[this.count]; //-- useful as a sentinel
            while (childIndex <= this.count)
            {
                var child = this.nodes[childIndex];
                if (childIndex < this.count)
                {
                    if (this.comparer.Compare(this.nodes[childIndex + 1].Value, child.Value) < 0)
                    {
                        child = this.nodes[++childIndex];
                    }
                }
                if (this.comparer.Compare(node.Value, child.Value) <= 0)
                    break;
                this.nodes[index] = child;
                child.Index = index;
                index = childIndex;
                childIndex <<= 1;
            }
            this.nodes[index] = node;
            node.Index = index;
        }

        //-- void popNode(Node node)
        public void Remove(Node node)
        {
            // The last entry fills the removed node's slot: if it compares no greater than the
            // removed value it can only need to move up, otherwise only down, and removing the
            // last entry itself needs no move; node.Index must be its current slot.
            var last = this.nodes[this.count];
            this.nodes[this.count] = null;
            this.count--;
            if (node != last)
            {
                if (this.comparer.Compare(last.Value, node.Value) <= 0)
                    this.PullUp(node.Index, last);
                else
                    this.PushDown(node.Index, last);
            }
        }

        //-- void decreaseValue(Node node, Object value)
        public void DecreaseValue(Node node, object value)
        {
            // The new value must not be greater than the old one, because PullUp can only move
            // node toward index 1.
            node.Value = value;
            this.PullUp(node.Index, node);
        }

        //-- void updateValue(Node node, Object value)
        public void UpdateValue(Node node, object value)
        {
            // Strictly smaller values go up; equal or larger ones go through IncreaseValue, where
            // an equal value leaves node in place.
            if (this.comparer.Compare(value, node.Value) < 0)
                this.DecreaseValue(node, value);
            else
                this.IncreaseValue(node, value);
        }

        //-- void increaseValue(Node node, Object value)
        public void IncreaseValue(Node node, object value)
        {
            // Only correct for a value no smaller than the old one, since PushDown only moves node
            // away from index 1.
            node.Value = value;
            this.PushDown(node.Index, node);
        }

        //-- Node peek()
        public Node Peek()
        {
            // Index 1 holds the smallest value while the heap is not empty; the Node is returned
            // without being removed.
            return this.nodes[1];
        }

        //-- boolean isEmpty()
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsEmpty()
        {
            return this.count == 0;
        }

        //-- int size()
        public int Size()
        {
            return this.count;
        }

        internal sealed class Node
        {
            internal object Item;
            internal object Value;
            internal int Index;
            internal Node(object value, object item, int index)
            {
                this.Value = value;
                this.Item = item;
                this.Index = index; //-- position in the heap
            }
        }
    }
}
