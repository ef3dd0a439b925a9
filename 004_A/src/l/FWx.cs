/*
 * Represents one of four directions with indices 0 to 3 (^, >, _, <), plus a special instance j
 * that holds 1000. J returns the shared static instance for an index, and Q returns it for a
 * symbol, so instances can be compared by reference. Turning, reversing and comparing work on the
 * index with wraparound modulo 4. Every turn or reversal of j yields j, and j is never equal to
 * any direction.
 */
namespace l
{
    sealed class FWx
    {
        int index;
        /// <summary>
        /// Wraps any value except 1000 into 0 to 3, so 5 becomes 1 and -1 becomes 3.
        /// </summary>
        internal FWx(int value)
        {
            if (value != 1000)
            {
                while (value > 3)
                    value -= 4;
                while (value < 0)
                    value += 4;
            }
            this.index = value;
        }
        /// <summary>
        /// Normalizes in the same way as the constructor and then returns the shared instance:
        /// J(-1) gives cgu and J(6) gives cgt.
        /// </summary>
        public static FWx J(int value)
        {
            if (value != 1000)
            {
                while (value < 0)
                    value += 4;
                while (value > 3)
                    value -= 4;
            }
            switch (value)
            {
                case 0:
                    return FWx.E;
                case 2:
                    return FWx.cgt;
                case 1:
                    return FWx.s;
                case 3:
                    return FWx.cgu;
            }
            if (value == 1000)
                return FWx.j;
            throw new System.Exception(zA.I<object, object>("Invalid number in direction construction: ", (object)value, 16, 24));
        }
        /// <summary>
        /// '+' maps to j, and each of ^, &gt;, _ and &lt; maps to its index; any other character
        /// throws.
        /// </summary>
        public static FWx Q(char symbol)
        {
            int value = -1;
            switch (symbol)
            {
                case '+':
                    value = 1000;
                    break;
                case '^':
                    value = 0;
                    break;
                case '>':
                    value = 1;
                    break;
                case '_':
                    value = 2;
                    break;
                case '<':
                    value = 3;
                    break;
                default:
                    throw new System.Exception(zA.I<object, object>("Direction Constructor: Invalid character: ", (object)symbol, 416, 424));
            }
            return FWx.J(value);
        }
        /// <summary>
        /// Steps one index forward, wrapping 3 to 0, so &lt; becomes ^.
        /// </summary>
        public FWx c()
        {
            if (object.ReferenceEquals(this, FWx.j))
                return FWx.J(this.index);
            int next = this.index + 1;
            if (next > 3)
                next = 0;
            return FWx.J(next);
        }
        public FWx oL(int steps)
        {
            if (object.ReferenceEquals(this, FWx.j))
                return FWx.J(this.index);
            FWx result = this;
            for (int step = 0; step < steps; ++step)
                result = result.c();
            return result;
        }
        public FWx h()
        {
            if (object.ReferenceEquals(this, FWx.j))
                return FWx.J(this.index);
            int previous = this.index - 1;
            if (previous < 0)
                previous = 3;
            return FWx.J(previous);
        }
        public FWx oU(int steps)
        {
            if (object.ReferenceEquals(this, FWx.j))
                return FWx.J(this.index);
            FWx result = this;
            for (int step = 0; step < steps; ++step)
                result = result.h();
            return result;
        }
        /// <summary>
        /// Adds 2 modulo 4: ^ becomes _ and &gt; becomes &lt;.
        /// </summary>
        public FWx d()
        {
            if (object.ReferenceEquals(this, FWx.j))
                return FWx.j;
            int opposite = this.index + 2;
            while (opposite > 3)
                opposite -= 4;
            return FWx.J(opposite);
        }
        public bool a()
        {
            int value = this.N();
            return value == 1 || value == 3;
        }
        public bool g()
        {
            int value = this.N();
            return value == 0 || value == 2;
        }
        /// <summary>
        /// True when the two index sums are even and below 1000, that is when both directions lie
        /// on the same axis: ^ with _ gives 2 and is true, ^ with &gt; gives 1 and is false. Any
        /// pairing with j gives false.
        /// </summary>
        public bool i(FWx other)
        {
            int sum = index + other.index;
            if (sum >= 1000 || sum%2!=0)
                return false;
            return true;
        }
        /// <summary>
        /// Index equality, except that j equals nothing, including itself.
        /// </summary>
        public bool oL(FWx other)
        {
            if (object.ReferenceEquals(this, FWx.j))
                return false;
            if (object.ReferenceEquals(other, FWx.j))
                return false;
            return index == other.N();
        }
        public int N()
        {
            return index;
        }
        public int v()
        {
            return index;
        }
        public char P()
        {
            if (object.ReferenceEquals(this, FWx.j))
                return '+';
            return FWx.Symbols[index];
        }
        public override string ToString()
        {
            if (object.ReferenceEquals(this, FWx.j))
                return "+";
            return FWx.Names[index];
        }
        /// <summary>
        /// Counts forward steps from this to b modulo 4: from &gt; to ^ gives -1 + 4 = 3. Equal
        /// directions give 2, the same count as opposite ones.
        /// </summary>
        internal int oU(FWx b)
        {
            int steps = b.index - index;
            if (steps == 4)
                steps = 2;
            else
                if (steps == 0)
                    steps = 2;
                else
                    if (steps < 0)
                        steps += 4;
            return steps;
        }

        public static readonly FWx E = new FWx(0);
        public static readonly FWx s = new FWx(1);
        public static readonly FWx cgt = new FWx(2);
        public static readonly FWx cgu = new FWx(3);
        public static readonly FWx j = new FWx(1000);
        private static readonly string[] Names = new string[] { "^", ">", "_", "<" };
        private static readonly char[] Symbols = new char[] { '^', '>', '_', '<' };
        private static double Epsilon = 0.0001;
    }
}
