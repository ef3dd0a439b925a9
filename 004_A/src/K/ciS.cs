/*
 * Keeps a yes/no mark per graph element on top of the per-item storage in base class cit. Items of
 * type Hd hold a MarkData object, supplied by the Xl override, whose Marked flag stores the mark.
 * Hg nodes are marked by storing the value 3 through XF, and bV is compared against 3 to read the
 * mark back. MarkData also carries a static Evaluate helper that does not read or write any mark.
 */
using zaldaNia.jalsaTro.Algorithms;
using System;
namespace k
{
    internal sealed class ciS : cit
    {
        public ciS(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if bb returns data of a type other than MarkData.
        /// </summary>
        public bool IsMarked(Hd item)
        {
            return ((ciS.MarkData)this.bb(item)).Marked;
        }

        public void Mark(Hd item)
        {
            ((ciS.MarkData)this.bb(item)).Marked = true;
        }

        /// <summary>
        /// A new MarkData starts unmarked because _marked defaults to false.
        /// </summary>
        protected override cit.DKU Xl()
        {
            return new ciS.MarkData(this);
        }

        /// <summary>
        /// Only the stored value 3 counts as marked; any other value reads as unmarked.
        /// </summary>
        public bool IsMarked(Hg node)
        {
            return this.bV(node) == 3;
        }

        public void Mark(Hg node)
        {
            this.XF(node, 3);
        }

        public sealed class MarkData : cit.DKU
        {
            private bool _marked;
            private readonly ciS _owner;

            public bool Marked
            {
                get
                {
                    return _marked;
                }
                set
                {
                    _marked = value;
                }
            }

            internal MarkData(ciS owner) : base(owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// A state machine that starts at state 9. With counter at 0, state 5 moves to 10 only
            /// when (seed ^ key) − 96 is zero. State 10 then reads type.IsGenericTypeDefinition,
            /// and its next state comes from an entry of cWH.lN. Otherwise state 8 sets false, and
            /// the path through states 0 and 6 returns that value.
            /// </summary>
            internal static bool Evaluate<TType>(TType type, int seed, char key) where TType : Type
            {
                bool result = false;
                int counter = 0;
                int[] first = caX.N;
                int[] second = cWH.lN;
                int state = 9;
                while (true)
                {
                    switch (state)
                    {
                        case 9:
                            counter = 0;
                            state = 5;
                            break;

                        case 5:
                            state = (((seed ^ key) - 96) ^ counter) == 0 ? 10 : 8;
                            break;

                        case 8:
                            result = false;
                            state = 0;
                            break;

                        case 4:
                        case 10:
                            result = type.IsGenericTypeDefinition;
                            state = second[107] - 13270;
                            break;

                        case 0:
                        case 2:
                        case 7:
                            if (state == 0)
                            {
                                counter++;
                            }
                            int step = 190;
                            int total = 1005;
                            // 1005 − 190·3 is 435, so this test always holds and states 0, 2 and 7
                            // always move to 6.
                            state = 3015 > total - step * 3 ? 6 : 1;
                            break;

                        case 1:
                            state = second[120] - 15252;
                            break;

                        case 3:
                            state = 5;
                            break;

                        case 6:
                            // Before returning, entry 29 of the shared table cWH.lN keeps only the
                            // bits also set in seed & 134, so each call that returns changes
                            // global state.
                            cWH.lN[29] = cWH.lN[29] & seed & 134;
                            return result;

                        default:
                            state = first[244] - 45656;
                            break;
                    }
                }
            }
        }
    }
}
