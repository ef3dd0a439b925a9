/*
 * Immutable record of four short codes and a flag, with predicates that test codes against fixed
 * values, plus two key objects that Kpv.Hf uses to fetch the source and target group data maps
 * from the graph.
 */
namespace W
{
    internal sealed class Kpg
    {
        private short first;
        private short second;
        private short third;
        private short fourth;
        private bool flag;

        /// <summary>
        /// The constructor takes flag before fourth, which is not the order of the fields.
        /// </summary>
        public Kpg(short first, short second, short third, bool flag, short fourth)
        {
            this.first = first;
            this.second = second;
            this.third = third;
            this.flag = flag;
            this.fourth = fourth;
        }

        public short h()
        {
            return this.first;
        }

        public short b()
        {
            return this.second;
        }

        public short c()
        {
            return this.third;
        }

        public bool g()
        {
            return this.flag;
        }

        public short f()
        {
            return this.fourth;
        }

        /// <summary>
        /// True for every second code other than 2, including 0 and negative values.
        /// </summary>
        public bool e()
        {
            return (int) this.second != 2;
        }

        public bool F()
        {
            return (int) this.first == 1;
        }

        public bool d()
        {
            return (int) this.third == 2;
        }

        public static readonly object V = "yext.layout.orthogonal.mixed.Group.SOURCE_GROUP_KEY";
        public static readonly object S = "yext.layout.orthogonal.mixed.Group.TARGET_GROUP_KEY";
    }
}
