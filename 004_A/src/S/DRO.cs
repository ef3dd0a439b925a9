/*
 * Holds a constraint between a start node and an end node with a minimum, a maximum and a DRs
 * direction; DRq creates these between corner nodes and passes them to E.a.
 */
namespace S
{
    class DRO
    {
        private eP start;
        private eP end;
        private int minimum;
        private int maximum;
        private DRs direction;

        public DRO(eP alfa, eP bet, int min, int max, DRs dir)
        {
            start = alfa;
            end = bet;
            minimum = min;
            maximum = max;
            direction = dir;
        }

        /// <summary>
        /// The accessors e, b, d, a and c return start, end, minimum, maximum and direction in that
        /// order.
        /// </summary>
        public eP e() { 
            return start;
        }

        public eP b() {
            return end;
        }

        public int d() {
            return minimum;
        }

        public int a() {
            return maximum;
        }

        public DRs c() {
            return direction;
        }
    }
}
