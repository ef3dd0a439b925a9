/*
 * Wraps the cursor that set.K returns and passes stepping, position and size through to it. F
 * steps with U and G steps with e. If Ok is false after the step, F repositions with T and G with
 * Q. Current returns the cursor's item, which hd casts to nif.
 */
namespace l
{
    internal sealed class nOX : nsz
    {
        internal ng E;

        internal nOX(nH set)
        {
            this.E = set.K();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public nif hd()
        {
            return (nif)E.t;
        }

        public void F()
        {
            U();
            if (!Ok)
            {
                this.T();
            }
        }

        public void G()
        {
            this.e();
            if (!Ok)
            {
                this.Q();
            }
        }

        /// <summary>
        /// Ok mirrors E.r, which F and G test right after stepping.
        /// </summary>
        public bool Ok
        {
            get
            {
                return E.r;
            }
        }

        public void e()
        {
            E.e();
        }

        public void U()
        {
            E.U();
        }

        public void Q()
        {
            E.Q();
        }

        public void T()
        {
            E.T();
        }

        public object Current
        {
            get
            {
                return E.t;
            }
        }

        public int Size
        {
            get
            {
                return E.V;
            }
        }
    }
}
