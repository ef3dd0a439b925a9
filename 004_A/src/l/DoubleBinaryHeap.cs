namespace l {
using System;


/// <summary>
/// A binary min-heap with <code>double</code> keys.
/// </summary>
internal sealed class DoubleBinaryHeap {
        private Node[] nodes;
        private int size;
        private int capacity;

        /// <param name="initialCapacity">
        /// the initial capacity of the heap.
        /// </param>
        public DoubleBinaryHeap(int initialCapacity) {
            nodes = new Node[initialCapacity + 2];
            size = 0;
            capacity = initialCapacity;
        }

        /// <summary>
        /// Inserts a value with the given key and returns the node that holds it.
        /// </summary>
        public Node eZ(double key, object value) {
            if (size == capacity) {
                capacity += 1024;
                Node[] grown = new Node[capacity + 2];
                Array.Copy(nodes, 0, grown, 0, nodes.Length);
                nodes = grown;
            }

            size++;
            Node node = new Node(key, value, size);
            Mp(size, node);
            return node;
        }

        /// <summary>
        /// Deletes all elements from this heap.
        /// </summary>
        public void J() {
            // Only clears slots 1..size. The sentinel at slot 0 and the spare slot past the end
            // keep their old references.
            for (int i = 1; i <= size; i++) {
                nodes[i] = null;
            }

            size = 0;
        }

        public void Mp (int index, Node node) {
            // Slot 0 acts as a sentinel, since parent.Key > node.Key is false for the node itself.
            // The reference stays there after the loop.
            nodes[0] = node;
            int parentIndex = index / 2;
            Node parent = nodes[parentIndex];
            while (parent.Key > node.Key) {
                nodes[index] = parent;
                parent.Index = index;
                index = parentIndex;
                parentIndex >>= 1;
                parent = nodes[parentIndex];
            }

            nodes[index] = node;
            node.Index = index;
        }

        public void eZ (int index, Node node) {
            int childIndex = index << 1;
            // Copies the last node into the spare slot so the sibling comparison never reads null.
            nodes[size + 1] = nodes[size];
            while (childIndex <= size) {
                Node child = nodes[childIndex];
                if (childIndex < size && nodes[childIndex + 1].Key < child.Key) {
                    child = nodes[++childIndex];
                }

                if (node.Key <= child.Key) {
                    break;
                }

                nodes[index] = child;
                child.Index = index;
                index = childIndex;
                childIndex <<= 1;
            }

            nodes[index] = node;
            node.Index = index;
        }

        /// <summary>
        /// Removes the given node from the heap.
        /// </summary>
        public void R(Node node) {
            Node last = nodes[size];
            nodes[size] = null;
            size--;
            if (node != last) {
                // If the last node is heavier than the removed one it can only move down,
                // otherwise it can only move up.
                if (last.Key > node.Key) {
                    eZ(node.Index, last);
                } else {
                    Mp(node.Index, last);
                }
            }
        }

        /// <summary>
        /// Decreases the key of the given node.
        /// </summary>
        public void Q (Node node, double key) {
            node.Key = key;
            Mp(node.Index, node);
        }

        /// <summary>
        /// Increases the key of the given node.
        /// </summary>
        public void Mp (Node node, double key) {
            node.Key = key;
            eZ(node.Index, node);
        }

        /// <summary>
        /// Decreases the key if the new value is smaller than the old one, or increases it otherwise.
        /// </summary>
        public void eZ (Node node, double key) {
            if (key < node.Key) {
                Q(node, key);
            } else {
                Mp(node, key);
            }
        }

        /// <returns>
        /// the minimum node in the heap, or <code>null</code> if the heap is empty.
        /// </returns>
        public Node Q() {
            return nodes[1];
        }

        /// <returns>
        /// a value indicating if the heap is empty.
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public bool a () {
            return size == 0;
        }

        /// <returns>
        /// the number of elements in the heap.
        /// </returns>
        public int i() {
            return size;
        }

        /// <returns>
        /// <code>true</code> if the structure is correct, <code>false</code> otherwise.
        /// </returns>
        public bool R () {
            // Checks each child against its parent i/2, starting at 2, the first slot that has a
            // parent. The loop stops at the first failure.
            for (int i = 2; i <= size; i++) {
                if (nodes[i].Key < nodes[i / 2].Key) {
                    ut.f("check failed at " + i);
                    ut.f("child = " + nodes[i].Key + " parent = " + nodes[i / 2].Key);
                    return false;
                }
            }

            return true;
        }

        internal sealed class Node {
            // this can be any value, because only the comparative order of the nodes matters
            internal double Key;
            internal object Value;
            internal int Index;


            internal Node(double key, object value, int index) {
                Key = key;
                Value = value;
                Index = index;
            }
        }
    }
}
