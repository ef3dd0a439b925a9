/*
 * Holds a single integer on a cdU link between two cde objects, returning it from ch and letting
 * qX replace it; cD always reports true and cb always false for this kind. It also carries a
 * static helper j that runs a state loop over shared lookup arrays and hands back text as a char
 * array.
 */
using System;
namespace k
{
    internal sealed class cdB : cdU
    {
        /// <summary>
        /// Stored integer read by ch and overwritten by qX; cdO.Kz adds the ch values of two links
        /// when it builds a new one.
        /// </summary>
        internal int h;
        public cdB(cde first, cde second, int value) : base(first, second)
        {
            this.h = value;
        }
        internal override int ch()
        {
            return h;
        }
        internal void qX(int value)
        {
            this.h = value;
        }
        internal override bool cD()
        {
            return true;
        }
        internal override bool cb()
        {
            return false;
        }
        /// <summary>
        /// Loops until the state reaches 7 and then returns result. The start state and several
        /// next states are read from shared arrays, so their contents decide the path. State 2
        /// casts text through object to string, so text must be a string at run time for that cast
        /// to succeed. Each pass through state 5 also rewrites cyM.Tf[265].
        /// </summary>
        internal static char[] j<T0>(T0 text, char key, short salt)
        where T0 : class
        {
            System.Array result = default;
            int counter, state;
            byte[] table = jX.lI;
            char[] chars = jN.hZ;
            byte[] codes = Vp.tw.hT;
            counter = 0;
            state = table[447];
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 4:
                        result = null;
                        state = table[8];
                        break;
                    case 1:
                        state = ((salt ^ key) - 52 ^ counter) == 0 ? 2 : 4;
                        break;
                    case 2:
                        result = ((string) (object) text).ToCharArray();
                        state = 5;
                        break;
                    case 3:
                        state = 1;
                        break;
                    case 5:
                        counter++;
                        int square = key * key;
                        char current = key;
                        cyM.Tf[265] = (char) ((cyM.Tf[265] ^ salt) & 113);
                        state = (square + current) % 2 == 0 ? chars[158] - 5556 : 9;
                        break;
                    case 7:
                        return (char[]) result;
                    case 9:
                        state = codes[85] - 121;
                        break;
                    case 10:
                        counter = 0;
                        state = table[447];
                        break;
                    case 11:
                        state = table[8];
                        break;
                    default:
                        state = 10;
                        break;
                }
            }
        }
    }
}
