/*
 * Sets the third force component to the node's e1() value, negated and scaled by context.h()
 * raised to exponent through oEC.W. The nested aUB additionally passes weight to result.jQ for
 * nodes whose hw() is true.
 */
using Yp;

namespace K
{
    internal class owE : okA
    {
        /// <summary>
        /// Character table read by owQ.F.
        /// </summary>
        internal static char[] uc;

        public owE()
        {
        }

        private int exponent = 1;

        public virtual okg ww(okB node, okw context, okM result)
        {
            okg position = node.h0();
            result.e2(-position.e1() * oEC.W(context.h(), exponent));
            return result;
        }

        public virtual int b()
        {
            return exponent;
        }

        /// <summary>
        /// A negative exponent makes oEC.W throw on the next ww.
        /// </summary>
        public virtual void a(int value)
        {
            exponent = value;
        }

        public sealed class aUB : owE
        {
            private double weight = 1;

            public double a()
            {
                return weight;
            }

            public void a(double value)
            {
                weight = value;
            }

            public override okg ww(okB node, okw context, okM result)
            {
                base.ww(node, context, result);
                if (node.hw())
                {
                    result.jQ(weight);
                }

                return result;
            }
        }
    }
}
