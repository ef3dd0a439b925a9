namespace p
{
    internal sealed class GVh
    {
        private System.Int16 first;
        private System.Int16 second;
        private System.Int16 third;
        private System.Int16 fourth;
        private bool flag;
        /// <summary>
        /// The flag k is the fourth argument, and the fourth short l comes fifth.
        /// </summary>
        public GVh(System.Int16 a, System.Int16 i, System.Int16 j, bool k, System.Int16 l)
        {
            this.first = a;
            this.second = i;
            this.third = j;
            this.flag = k;
            this.fourth = l;
        }
        public System.Int16 h()
        {
            return this.first;
        }
        public System.Int16 b()
        {
            return this.second;
        }
        public System.Int16 c()
        {
            return this.third;
        }
        public bool g()
        {
            return this.flag;
        }
        public System.Int16 f()
        {
            return this.fourth;
        }
        public bool e()
        {
            return this.second != 2;
        }
        public bool I()
        {
            return this.first == 1;
        }
        public bool d()
        {
            return this.third == 2;
        }
        /// <summary>
        /// Two static string keys, usable to look up data.
        /// </summary>
        public static readonly System.Object W = "yext.layout.orthogonal.mixed.Group.SOURCE_GROUP_KEY";
        public static readonly System.Object r = "yext.layout.orthogonal.mixed.Group.TARGET_GROUP_KEY";
    }
}
