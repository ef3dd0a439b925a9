/*
 * Abstract base that keeps a collection of items and two replaceable references, each with virtual
 * getters and setters, plus an empty Mq hook and an abstract SV that subclasses implement against
 * a layout.
 */
namespace l
{
    internal abstract class FcO : Fce
    {
        protected uO p;
        protected Fcv j;
        protected Fcx u;

        public FcO()
        {
            p = new uh();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual uO e()
        {
            return Yx.P(p);
        }

        virtual public void Sr(uO items)
        {
            // Clearing first makes Sr replace the contents instead of adding to them.
            p.Clear();
            p.p(items);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual Fcv c()
        {
            return j;
        }

        virtual public void Sn(Fcv value)
        {
            j = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual Fcx d()
        {
            return u;
        }

        virtual public void SZ(Fcx value)
        {
            u = value;
        }

        virtual public void Mq()
        {
        }

        public abstract void SV(FYY layout);
    }
}
