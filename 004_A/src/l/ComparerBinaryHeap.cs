namespace l {
using System;
using System.Collections;

/// <summary>
/// A binary min-heap whose keys are compared by an <see cref="IComparer"/>.
/// </summary>
internal sealed class ComparerBinaryHeap {
        private Node[] nodes;
        private int size;
        private int capacity;
        private IComparer comparer;

        /// <param name="initialCapacity">
        /// the initial capacity of the heap.
        /// </param>
        /// <param name="keyComparer">
        /// the comparer used to compare the keys of the nodes.
        /// </param>
        public ComparerBinaryHeap(int initialCapacity, IComparer keyComparer) {
            // The extra two slots are for the sentinel at 0 and the spare slot past the end.
            nodes = new Node[initialCapacity + 2];
            size = 0;
            capacity = initialCapacity;
            comparer = keyComparer;
        }

        /// <summary>
        /// Inserts a value with the given key and returns the node that holds it.
        /// </summary>
        public Node en (object key, object value) {
            // Grows in steps of 1024, not by doubling. For example, with capacity 10 the 11th
            // insert gives an array of 1036 slots.
            if (size == capacity) {
                capacity += 1024;
                Node[] grown = new Node[capacity + 2];
                Array.Copy(nodes, 0, grown, 0, nodes.Length);
                nodes = grown;
            }

            size++;
            Node node = new Node(key, value, size);
            SiftUp(size, node);
            return node;
        }

        /// <summary>
        /// Deletes all elements from this heap.
        /// </summary>
        public void l() {
            // Clears the whole array, including the sentinel and spare slots.
            for (int i = nodes.Length - 1; i >= 0; i--) {
                nodes[i] = null;
            }

            size = 0;
        }

        internal void SiftUp (int index, Node node) {
            // Putting the node at slot 0 as a sentinel stops the loop at the root, since
            // Compare(node, node) is not > 0. This relies on the comparer treating a key as equal
            // to itself.
            nodes[0] = node;
            int parentIndex = index / 2;
            Node parent = nodes[parentIndex];
            while (comparer.Compare(parent.Key, node.Key) > 0) {
                nodes[index] = parent;
                parent.Index = index;
                index = parentIndex;
                parentIndex >>= 1;
                parent = nodes[parentIndex];
            }

            nodes[index] = node;
            node.Index = index;
        }

        internal void SiftDown (int index, Node node) {
            int childIndex = index << 1;
            // Copies the last node into the spare slot so that checking childIndex+1 never reads
            // null. For a single-child case, the loop guard childIndex < size already skips that
            // read.
            nodes[size + 1] = nodes[size];
            while (childIndex <= size) {
                Node child = nodes[childIndex];
                if (childIndex < size && comparer.Compare(nodes[childIndex + 1].Key, child.Key) < 0) {
                    child = nodes[++childIndex];
                }

                if (comparer.Compare(node.Key, child.Key) <= 0) {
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
        public void l(Node node) {
            // The last node fills the hole left by the removed one and is then moved down or up
            // depending on its key.
            Node last = nodes[size];
            nodes[size] = null;
            size--;
            if (node != last) {
                if (comparer.Compare(last.Key, node.Key) > 0) {
                    SiftDown(node.Index, last);
                } else {
                    SiftUp(node.Index, last);
                }
            }
        }

        /// <summary>
        /// Decreases the key of the given node.
        /// </summary>
        public void u (Node node, object key) {
            node.Key = key;
            SiftUp(node.Index, node);
        }

        /// <summary>
        /// Decreases the key if the new value is smaller than the old one, or increases it otherwise.
        /// </summary>
        public void en (Node node, object key) {
            if (comparer.Compare(key, node.Key) < 0) {
                u(node, key);
            } else {
                er(node, key);
            }
        }

        /// <summary>
        /// Increases the key of the given node.
        /// </summary>
        public void er (Node node, object key) {
            node.Key = key;
            SiftDown(node.Index, node);
        }

        /// <returns>
        /// the minimum node in the heap, or <code>null</code> if the heap is empty.
        /// </returns>
        public Node H() {
            // Slot 1 is null when the heap is empty, so this returns null for an empty heap.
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
        public int N() {
            return size;
        }

        internal sealed class Node {
            internal object Value;
            internal object Key;
            internal int Index;


            internal Node(object key, object value, int index) {
                Key = key;
                Value = value;
                Index = index;
            }
        }
    }
}
