/*
 * Combines the forces that bI lists for a node. Each force writes into the shared scratch vector,
 * which bG resets first so no earlier force's values carry over, and result.jf takes each outcome.
 */
namespace K
{
    internal abstract class owY : okA
    {
        private okM scratch;

        public virtual okg ww(okB node, okw context, okM result)
        {
            YA forces = bI(node, context);
            // A null list, or one whose o flag is set, leaves result as passed in.
            if (forces != null && !forces.o)
            {
                for (int i = 0; i < forces.j; i++)
                {
                    okA force = (okA) forces.I(i);
                    scratch.bG();
                    result.jf(force.ww(node, context, scratch));
                }
            }

            return result;
        }

        protected abstract YA bI(okB node, okw context);

        public owY()
        {
            scratch = new okt();
        }
    }
}
