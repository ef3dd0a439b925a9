/*
 * Comparer for Nz edges that passes each argument through P and compares the two results with
 * NJ.d. Compare casts both arguments to Nz, so other types throw InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using zaldaNia.jalsaTro.Algorithms;

namespace K
{
    internal sealed partial class NMN: System.Collections.IComparer
    {
        private Ao A;
        private Uk N;

        public NMN(Ao context, Uk provider)
        {
            A = context;
            N = provider;
        }

        public int Compare(Object first, Object second)
        {
            return NJ.d(P((Nz)first), P((Nz)second));
        }

        /// <summary>
        /// Returns 0 for a null collection or one whose U holds. Each item starts at -16 when
        /// item.x holds, otherwise -4, and gains 1 for each of the flags Ub.A, Ub.j, Ub.y and Ub.L.
        /// An item therefore scores -16 to -12 or -4 to 0; for example, x set with two flags gives
        /// -14. Each weight is folded into result with YN.OTF.h.
        /// </summary>
        private int O(AC items)
        {
            int result = 0;
            if ((items != null) && (!items.U)) 
            {
                for (AP iterator = items.I(); iterator.X; ) 
                {
                    UY item = (UY)iterator.x();
                    int weight;
                    if (item.x) 
                    {
                        weight = -16;
                    }
                    else 
                    {
                        weight = -4;
                    }
                    if (item.b(Ub.A)) 
                    {
                        weight++;
                    }
                    if (item.b(Ub.j)) 
                    {
                        weight++;
                    }
                    if (item.b(Ub.y)) 
                    {
                        weight++;
                    }
                    if (item.b(Ub.L)) 
                    {
                        weight++;
                    }
                    result = YN.OTF.h(weight, result, 1, 4);
                }
            }
            return result;
        }
    }
}
