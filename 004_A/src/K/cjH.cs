namespace k
{
    internal sealed partial class cjH : System.Collections.IComparer
    {
        internal Xa h;
        internal Hg X;
        public cjH(Xa layout, Hg node)
        {
            this.h = layout;
            this.X = node;
        }
        /// <summary>
        /// The vertical case measures az against h.u(X), and the other measures the absolute ay
        /// offset from h.d(X).
        /// </summary>
        private double g(cF point, bool vertical)
        {
            if (vertical)
            {
                return cyO.DAQ.H(point.az - this.h.u(X), 186, 246);
            }
            return System.Math.Abs(point.ay - this.h.d(X));
        }
        /// <summary>
        /// Tests along the axis the first segment does not run along, the one with the smaller gap.
        /// For example, first (0,0) and second (1,5) differ more in az, so third passes when
        /// third.ay &lt;= 1.
        /// </summary>
        private bool s(cF first, cF second, cF third)
        {
            if (cyO.DAQ.H(first.ay - second.ay, 369, 317) < cyO.DAQ.H(first.az - second.az, 1017, 949))
            {
                return third.ay <= second.ay;
            }
            return third.az <= second.az;
        }
        private bool C(cF first, cF second)
        {
            return cyO.DAQ.H(first.ay - second.ay, 474, 406) < System.Math.Abs(first.az - second.az);
        }
    }
}
