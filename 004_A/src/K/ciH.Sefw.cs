/*
 * Adds two strategy classes to ciH. The first is a stage whose NM check passes when either the
 * graph or t is missing and otherwise returns t's answer. The second is a shape provider that,
 * when p.H is set, builds a DK shape from the node's box values instead of using the base result.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace k
{
    public partial class ciH
    {
        private sealed class OwnerStage : Xz
        {
            private readonly ciH _owner;

            public override bool NM(Xa c)
            {
                if (c != null && this.t != null)
                {
                    return this.t.NM(c);
                }
                return true;
            }

            internal OwnerStage(ciH owner)
            {
                this._owner = owner;
            }
        }

        private sealed class NodeShapeProvider : Oi
        {
            public override cO F(Xa c, Hg l, Ht p)
            {
                if (!p.H)
                {
                    return base.F(c, l, p);
                }
                // The box's four values are passed to DK in the order j, h, P, p.
                FF box = c.NV(l);
                return new cO.DK(box.j, box.h, box.P, box.p);
            }
        }
    }
}
