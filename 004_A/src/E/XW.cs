/*
 * XW.r chooses a search result through a state loop: when key XOR seed, less 110, is zero it takes
 * text.IndexOf(value, startIndex), otherwise startIndex itself. Later states are read from shared
 * character tables. pDK stores an int at construction and returns it from D.
 */
namespace E
{
    internal sealed class XW : ai
    {
        public XW()
        {
        }

        /// <summary>
        /// text must be a string at run time, because it is cast to string before the search.
        /// </summary>
        internal static int r<T0>(T0 text, char value, int startIndex, short seed, int key) where T0 : class
        {
            int result = 0;
            int counter = 0;
            char[] first = vd.Be;
            char[] second = HCv.pKJ.R;
            int state = 3;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 7:
                        return result;
                    case 1:
                        state = second[77] - 13512;
                        break;
                    case 2:
                    case 10:
                        result = ((string)(object)text).IndexOf(value, startIndex);
                        state = second[273] - 27732;
                        break;
                    case 3:
                        counter = 0;
                        state = 5;
                        break;
                    case 5:
                        int mixed = (key ^ seed) - 110;
                        int current = counter;
                        // Every pass through state 5 rewrites entry 283 of the shared vd.Be table,
                        // which other readers of that table see.
                        vd.Be[283] = (char)((vd.Be[283] | startIndex) & 145);
                        state = (mixed ^ current) == 0 ? 2 : 9;
                        break;
                    case 8:
                        counter++;
                        // seed*seed+seed equals seed*(seed+1), a product of consecutive integers,
                        // so it is always even and this branch always returns.
                        state = (seed * seed + seed) % 2 == 0 ? 7 : 11;
                        break;
                    case 9:
                        result = startIndex;
                        state = first[189] - 43195;
                        break;
                    case 11:
                        state = 5;
                        break;
                    default:
                        state = 3;
                        break;
                }
            }
        }
    }

    public class HHP : WX
    {
        internal sealed class pDK : SS
        {
            internal pDK(int A_0)
            {
                C = A_0;
            }

            internal int D()
            {
                return C;
            }
        }
    }
}
