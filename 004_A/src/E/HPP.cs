/*
 * Delegates to a ry inner stage, through which s and i read and write the inner stage's q and b.
 * The check passes only if the core (when present) accepts the graph and s is set. A run executes
 * the core layout first and the inner stage afterwards.
 */
using System.Runtime;

using zaldaNia.jalsaTro.Algorithms;

namespace E
{
    public class HPP : oI
    {
        private ry innerStage;

        public HPP() : this((oZ)new WN())
        {
        }

        public HPP (oZ a)
        {
            innerStage = new ry();
            s = a;
        }

        /// <summary>
        /// A null graph is rejected. Without a core, only the presence of s decides the result.
        /// </summary>
        public override bool He (Sk input)
        {
            if (input != null) {
                if (q == null) {
                    return !(s == null);
                }
                if (!q.He(input)) {
                    return false;
                }
                return !(s == null);
            }
            return false;
        }

        public override void Ho (Sk input)
        {
            oZ c;

            c = q;
            if (c != null) {
                c.Ho(input);
            }
            innerStage.Ho(input);
        }

        public virtual vy i
        {
            get
            {
                return innerStage.b;
            }
            set
            {
                innerStage.b = value;
            }
        }

        public virtual oZ s
        {
            get
            {
                return innerStage.q;
            }
            set
            {
                innerStage.q = value;
            }
        }
    }
}
