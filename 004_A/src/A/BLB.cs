/*
 * Holds one sequencing constraint: a signed type code, a reference object, an amount and a
 * modifier, all fixed at construction, plus a weight that can still be changed. The type constants
 * run from -2 to 2. The factory in this document creates types -1, 0 and 1 with a reference, and
 * types 2 and -2 with a null reference. The two-argument-plus-amount constructor uses a modifier
 * of 0.
 */
using zaldaNia.jalsaTro.Layout;

namespace A
{

    /// <inheritdoc />
    internal class BLB : ISC
    {
        public const sbyte aiu = 0;

        public const sbyte aiv = -1;

        public const sbyte aiw = 1;

        public const sbyte aix = 2;

        public const sbyte U = -2;

        private object reference;

        private int amount;

        private sbyte type;

        private int modifier;

        /// <summary>Creates a new constraint of the given type for the given reference.</summary>
        public BLB(sbyte type, object reference, int amount) : this(type, reference, amount, 0)
        {
        }

        /// <summary>
        /// Weight starts at 1, and the setter of F keeps it at 1 or above.
        /// </summary>
        private int weight = 1;

        /// <summary>Creates a new constraint of the given type for the given reference.</summary>
        public BLB(sbyte type, object reference, int amount, int modifier)
        {
            this.reference = reference;
            this.amount = amount;
            this.type = type;
            this.modifier = modifier;
        }

        /// <inheritdoc />
        public virtual int I()
        {
            return modifier;
        }

        /// <inheritdoc />
        public virtual int F
        {
            get
            {
                return weight;
            }

            set
            {
                // Values below 1, such as 0 or -3, are clamped to 1 rather than rejected.
                if (value < 1)
                {
                    weight = 1;
                    return;
                }
                weight = value;
            }

        }

        /// <inheritdoc />
        public virtual sbyte P()
        {
            return type;
        }

        /// <inheritdoc />
        public virtual object G()
        {
            return reference;
        }

        /// <inheritdoc />
        public virtual int M()
        {
            return amount;
        }
    }

}
