namespace l {
using System;

/// <summary>
/// A binary min-heap with <code>int</code> keys.
/// </summary>
internal sealed class IntBinaryHeap {
        private Node[] nodes;
        private int size;
        private int capacity;

        /// <param name="initialCapacity">
        /// the initial capacity of the heap.
        /// </param>
        public IntBinaryHeap(int initialCapacity) {
            nodes = new Node[initialCapacity + 2];
            size = 0;
            capacity = initialCapacity;
        }

        /// <summary>
        /// Inserts a value with the given key and returns the node that holds it.
        /// </summary>
        public Node Mx (int key, object value) {
            if (size == capacity) {
                capacity += 1024;
                Node[] grown = new Node[capacity + 2];
                Array.Copy(nodes, 0, grown, 0, nodes.Length);
                nodes = grown;
            }

            size++;
            Node node = new Node(key, value, size);
            MY(size, node);
            return node;
        }

        /// <summary>
        /// Deletes all elements from this heap.
        /// </summary>
        public void m() {
            for (int i = 1; i <= size; i++) {
                nodes[i] = null;
            }

            size = 0;
        }

        public void MY (int index, Node node) {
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
            // Clears the sentinel so the heap does not keep a reference to the node.
            nodes[0] = null;
        }

        public void Mx (int index, Node node) {
            int childIndex = index << 1;
            // Copies the last node into the spare slot so the sibling read is never null. The slot
            // is cleared again at the end.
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
            nodes[size + 1] = null;
        }

        /// <summary>
        /// Removes the given node from the heap.
        /// </summary>
        public void R(Node node) {
            // The last node fills the hole. A bigger key can only move down, and an equal or
            // smaller key can only move up.
            Node last = nodes[size];
            nodes[size] = null;
            size--;
            if (node != last) {
                if (last.Key > node.Key) {
                    Mx(node.Index, last);
                } else {
                    MY(node.Index, last);
                }
            }
        }

        /// <summary>
        /// Decreases the key of the given node.
        /// </summary>
        public void H(Node node, int key) {
            node.Key = key;
            MY(node.Index, node);
        }

        /// <summary>
        /// Increases the key of the given node.
        /// </summary>
        public void MY (Node node, int key) {
            node.Key = key;
            Mx(node.Index, node);
        }

        /// <summary>
        /// Decreases the key if the new value is smaller than the old one, or increases it otherwise.
        /// </summary>
        public void Mx (Node node, int key) {
            // Equal keys go through the increase path. Sift-down stops right away because of <=,
            // so nothing moves.
            if (key < node.Key) {
                H(node, key);
            } else {
                MY(node, key);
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
        public int R() {
            return size;
        }

        /// <returns>
        /// <code>true</code> if the structure is correct, <code>false</code> otherwise.
        /// </returns>
        public bool f () {
            // Checks every parent-child pair, starting at 2, the first slot that has a parent.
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
            // this can be anything, we're only interested in the relative ordering of nodes
            internal int Key;
            internal object Value;
            internal int Index;


            internal Node(int key, object value, int index) {
                Key = key;
                Value = value;
                Index = index;
            }
        }
    }
}
