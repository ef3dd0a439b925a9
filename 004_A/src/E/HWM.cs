namespace E {
    /// <summary> fast heap implementation heap gives instant access to the smallest element stored.
    /// Operations
    /// - Enqueue
    /// - DecreaseKey
    /// - ExtractMin
    /// </summary>
    internal sealed class HWM {
        /// <summary>heap elements </summary>
        private HWT[] heap;
        /// <summary>actual number of heapElements </summary>
        private int size;
        /// <param name="es">maximal number of heap elements
        /// </param>
        public HWM(int es) {
            // Slot 0 holds the sentinel for siftUp and slot size+1 the copy used by siftDown, so
            // the array needs two slots more than the element count.
            heap = new HWT[es + 2];
            /* Heap container is a 1-based-array */
            size = 0;
        }
        /// <summary> Inserts element x at given key position and stores heap index in x.
        /// </summary>
        /// <param name="key">
        /// </param>
        /// <param name="x">
        /// </param>
        public void insert(int key, HWT x) {
            size++;
            x.key = key;
            x.index = size;
            siftUp(size, x);
        }
        /// <summary> Clears the heap and frees all elements in the heap. </summary>
        public void clear() {
            int oj = 1;
            while (oj <= size) {
                heap[oj] = null;
                /* release all elements in heap for GC */
                oj++;
            }
            size = 0;
        }
        /// <summary> Inserts element x within the tree at given index.
        /// Reorders the tree to fix the heap condition (lowest element is at
        /// top position heap[1]) and updates the heap index in x.
        /// </summary>
        public void siftUp(int i, HWT x) {
            // The element is placed at slot 0 as a sentinel: the index reaches 0 once the root is
            // passed, and the loop stops there because the key is not greater than itself.
            heap[0] = x;
            int k = (i >> 1);
            HWT kg = heap[k];
            while (kg.key > x.key) {
                heap[i] = kg;
                kg.index = i;
                i = k;
                k = k >> 1;
                kg = heap[k];
            }
            heap[i] = x;
            x.index = i;
        }
        /// <summary> Moves element x down from the given index until the heap condition holds
        /// and updates the heap index in all affected elements.</summary>
        public void siftDown(int i, HWT x) {
            int k = i << 1;
            // The last element is copied to size+1 as the comment below says, so a read just
            // beyond the heap still finds an element.
            heap[size + 1] = heap[size];
            /* add a dummy at top of heap to avoid boundary checks */
            while (k <= size) {
                // Descend toward the smaller child; on equal keys the left child is kept.
                if (k < size && heap[k + 1].key < heap[k].key) {
                    k++;
                }
                /* (k < size) ensures existence of heap[k+1]; */
                HWT kg = heap[k];
                if (x.key <= kg.key) {
                    break;
                }
                heap[i] = kg;
                kg.index = i;
                i = k;
                k <<= 1;
            }
            heap[i] = x;
            x.index = i;
        }
        /// <summary> Extracts the given element from the heap.
        /// All elements in heap keep their original order and still satisfy
        /// the heap condition. Updates heap index in all affected elements.
        /// </summary>
        public void remove(HWT x) {
            HWT last = heap[size];
            heap[size] = null;
            size--;
            if (x != last) {
                // The last element is moved into the freed slot and sifted up or down, depending
                // on how its key compares with the key of the removed element.
                if (last.key <= x.key) {
                    siftUp(x.index, last);
                } else {
                    siftDown(x.index, last);
                }
            }
        }
        /// <summary> Lower the key of an element already stored in the heap and update 
        /// the heap structure to the satisfy the heap condition.
        /// </summary>
        public void decreaseKey(HWT e, int keyNew) {
            // Only correct for a key that is not larger than the old one, since the element is
            // only sifted upward.
            e.key = keyNew;
            siftUp(e.index, e);
        }
        /// <summary> Returns a element with the smallest key.</summary>
        public HWT min() {
            /* minimum element is stored at top of heap, i.e heap[1] */
            return heap[1];
        }
        public bool IsEmpty {
            get {
                return size == 0;
            }
        }
        public int count() {
            return size;
        }
    }
}
