/*
 * Binary min-heap of PQEntry keyed by dist, stored from slot 1 of an array. Each entry records its
 * own slot in heapIndex, so Remove and Update find it without searching.
 */
namespace y.layout.orthogonal.general
{
    sealed class PQHeap
    {
        PQEntry[] queue;
        int size;
        public PQHeap(int maxSize)
        {
            // Slot 0 is a sentinel for sifting up, and slot size + 1 is written when sifting down,
            // so maxSize entries need two extra slots. More than maxSize enqueues run past the
            // array.
            this.queue = new PQEntry[maxSize + 2];
            size = 0;
        }
        public void Enqueue(int d, PQEntry node)
        {
            size++;
            node.dist = d;
            node.heapIndex = size;
            heappush(size, node);
        }
        public void Clear()
        {
            for (var i = 1; i <= size; i++)
            {
                queue[i] = null;
            }
            size = 0;
        }
        public void heappush(int index, PQEntry node)
        {
            // With the entry itself in slot 0, the loop stops at the root: the parent of slot 1 is
            // slot 0, and a dist is never greater than itself.
            queue[0] = node;
            var index2 = index / 2;
            var heapnode = queue[index2];
            while (heapnode.dist > node.dist)
            {
                queue[index] = heapnode;
                heapnode.heapIndex = index;
                index = index2;
                index2 /= 2;
                heapnode = queue[index2];
            }
            queue[index] = node;
            node.heapIndex = index;
        }
        public void heappop(int index, PQEntry node)
        {
            // Sifts node down from index, moving the smaller child up while that child is smaller
            // than node.
            var index2 = index << 1;
            queue[size + 1] = queue[size];
            while (index2 <= size)
            {
                var heapnode = queue[index2];
                if (index2 < size && queue[index2 + 1].dist < heapnode.dist)
                {
                    index2++;
                    heapnode = queue[index2];
                }
                if (node.dist <= heapnode.dist)
                    break;
                queue[index] = heapnode;
                heapnode.heapIndex = index;
                index = index2;
                index2 <<= 1;
            }
            queue[index] = node;
            node.heapIndex = index;
        }
        public void Remove(PQEntry node)
        {
            var node2 = queue[size];
            queue[size] = null;
            size--;
            if (node == node2)
                return;
            // The last entry fills the removed slot. It is sifted up if its key is not larger than
            // the removed one, and down otherwise. Example: removing dist 5 when the last entry
            // has dist 2 sifts up.
            if (node2.dist <= node.dist)
                heappush(node.heapIndex, node2);
            else
                heappop(node.heapIndex, node2);
        }
        public void Update(PQEntry node, int dist)
        {
            // Only sifts up, so the new dist must not be larger than the old one, or the heap
            // order breaks.
            node.dist = dist;
            heappush(node.heapIndex, node);
        }
        public PQEntry Peek()
        {
            // The smallest dist sits in slot 1. On a new or cleared heap this slot is null.
            return queue[1];
        }
        public bool IsEmpty
        {
            get { return size == 0; }
        }
        public int Count()
        {
            return size;
        }
    }
}
