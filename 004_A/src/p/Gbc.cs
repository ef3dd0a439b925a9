/*
 * Entry points, options and helper types of a min-cost-flow solver. t creates a flow map and
 * passes it, with cost, weight and supply, to the seven-argument l overload. The source/target
 * overload of l turns a two-terminal problem into node supplies and calls t. Nested types provide
 * heap entries, an indexed binary min-heap with key decrease and removal of any entry, and run
 * statistics whose text a() returns.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
    internal sealed partial class Gbc
    {
        private Graph N;
        private int[] K;
        private int[] x;
        private int[] L;
        private int[] E;
        private int[] w;
        private int[] Y;
        private int[] M;
        private int cnh;
        private int cni;
        private int X;
        private Gbc.jiL cnj;
        private bool s;
        private bool Q;
        private Gbc.jie cnk;
        private Gbc.jio[] B;
        private int[] cnl;
        private int P;

        /// <summary>
        /// Statistics start empty, debug output starts off and Q starts true; of the members here,
        /// only a(kZ) sets Q to false.
        /// </summary>
        public Gbc()
        {
            cnj = new Gbc.jiL();
            s = false;
            Q = true;
        }

        public string a()
        {
            return ((object)cnj).ToString();
        }

        public void a(bool debug)
        {
            s = debug;
        }

        public void a(kZ canceler)
        {
            Q = false;
        }

        public int t(Graph graph, Gt cost, Gt weight, Gt supply, WV flow, WQ extractedFlow)
        {
            // A fresh map from graph.UV is handed to l ahead of cost, weight and supply.
            WV flows = graph.UV();
            return l(graph, (Gt)flows, cost, weight, supply, flow, extractedFlow);
        }

        public int l(Graph graph, Wc source, Wc target, Gt cost, Gt weight, WV bends, WQ extractedFlow)
        {
            // The result of XV.N becomes the amount shipped: the source gets +num and the target
            // -num, so the supplies sum to zero before t runs.
            int num = XV.N(graph, source, target, cost, bends);
            WQ flows = graph.Uk();
            flows.J(source, num);
            flows.J(target, -num);
            return t(graph, cost, weight, (Gt)flows, bends, extractedFlow);
        }

        /// <summary>
        /// Heap entry: U is the key, V the node and S an index given at construction. p is the
        /// entry's current slot in jie's array, updated on every move so that j and the key change
        /// can reach the entry without a search.
        /// </summary>
        internal sealed class jio
        {
            internal int U;
            internal Wc V;
            internal int S;
            internal int p;

            internal jio(Wc node, int index)
            {
                this.V = node;
                this.S = index;
            }
        }

        /// <summary>
        /// Binary min-heap on U, stored from slot 1, with the children of slot i at 2i and 2i+1.
        /// The array has capacity+2 slots: slot 0 holds a sentinel during sift-up, and slot size+1
        /// gets a copy of the last entry during sift-down.
        /// </summary>
        internal sealed class jie
        {
            private Gbc.jio[] heap;
            private int size;

            internal jie(int capacity)
            {
                heap = new Gbc.jio[capacity + 2];
                size = 0;
            }

            public void G(int key, Gbc.jio item)
            {
                ++size;
                item.U = key;
                item.p = size;
                R(size, item);
            }

            public void s()
            {
                for (int index = 1; index <= size; ++index)
                    heap[index] = (Gbc.jio)null;
                size = 0;
            }

            /// <summary>
            /// Sift-up sets heap[0] to item so the loop stops at the root without a bounds test,
            /// since heap[0].U is never greater than item.U. Example: inserting key 3 at slot 3
            /// under a root with key 5 moves the 5 to slot 3 and the item to slot 1.
            /// </summary>
            public void R(int position, Gbc.jio item)
            {
                heap[0] = item;
                int index = position / 2;
                for (Gbc.jio parent = heap[index]; parent.U > item.U; parent = heap[index])
                {
                    heap[position] = parent;
                    parent.p = position;
                    position = index;
                    index >>= 1;
                }
                heap[position] = item;
                item.p = position;
            }

            /// <summary>
            /// Sift-down from position: each step takes the smaller child and stops once item.U is
            /// not larger, so on equal keys the item does not move.
            /// </summary>
            public void mK(int position, Gbc.jio item)
            {
                int num = position << 1;
                heap[size + 1] = heap[size];
                while (num <= size)
                {
                    Gbc.jio child = heap[num];
                    if (num < size && heap[num + 1].U < child.U)
                        child = heap[++num];
                    if (item.U <= child.U)
                        break;
                    heap[position] = child;
                    child.p = position;
                    position = num;
                    num <<= 1;
                }
                heap[position] = item;
                item.p = position;
            }

            /// <summary>
            /// Removes any entry by moving the last entry into its slot. That entry sifts down if
            /// its key is larger and up otherwise. Removing the last entry only shrinks the heap.
            /// </summary>
            public void j(Gbc.jio item)
            {
                Gbc.jio last = heap[size];
                heap[size] = (Gbc.jio)null;
                --size;
                if (item == last)
                    return;
                if (last.U > item.U)
                    mK(item.p, last);
                else
                    R(item.p, last);
            }

            /// <summary>
            /// Sets the new key and only sifts up, so heap order holds only if the key does not
            /// increase.
            /// </summary>
            public void mK(Gbc.jio item, int key)
            {
                item.U = key;
                R(item.p, item);
            }

            /// <summary>
            /// Returns the minimum without removing it. An empty heap yields null, because removal
            /// and clearing set vacated slots to null.
            /// </summary>
            public Gbc.jio G()
            {
                return heap[1];
            }

            public bool a()
            {
                return size == 0;
            }

            public int y()
            {
                return size;
            }
        }

        /// <summary>
        /// Run statistics, per the labels in ToString: w counts scalings, U augmentations and cnn
        /// extract-mins. B zeroes them and calls L then B on the timer, and E stores the timer's
        /// text.
        /// </summary>
        private sealed class jiL
        {
            private string time;
            private GM timer;
            internal int w;
            internal int U;
            internal int cnn;

            internal jiL()
            {
                timer = new GM();
            }

            public void B()
            {
                w = 0;
                U = 0;
                cnn = 0;
                time = "0";
                timer.L();
                timer.B();
            }

            public void E()
            {
                time = timer.ToString();
            }

            public override string ToString()
            {
                return "\nMinCostFlow-Statistics:\n   Time: " + time + "\n   Scalings: " + w + "\n   Augmentations : " + U + "\n   ExtractMins: " + cnn;
            }
        }
    }
}
