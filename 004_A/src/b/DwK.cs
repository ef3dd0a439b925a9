/*
 * Computes per-cell force vectors for a layout of nested nodes and hands them to the force object.
 * VRS works along each edge toward the other end. VRG works against every unrelated node. VRA
 * works toward a parent once the cell is past half the parent's ib() value. The VRF group builds a
 * partition, sizes each group from its members and works each member toward its group mates. DwK
 * hands out a VRS and a VRG through vp and vR and exposes their exponents through ct/cu and cv/cw.
 * K is a separate table-driven state machine that returns either DateTime.Now or the default
 * DateTime.
 */
using System;

namespace B
{
    internal sealed partial class DwK : DMF
    {
        /// <summary>
        /// Returns a fresh VRS, the edge-based term whose exponent cv and cw read and write.
        /// </summary>
        internal override DMR vp()
        {
            return new VRS();
        }

        /// <summary>
        /// Returns a fresh VRG, the all-pairs term whose exponent ct and cu read and write.
        /// </summary>
        internal override DMR vR()
        {
            return new VRG();
        }

        /// <summary>
        /// Reads the VRG exponent from the object returned by O.d(); the cast throws
        /// InvalidCastException if that object is a different non-null type.
        /// </summary>
        public override int ct()
        {
            return ((VRG)O.d()).a();
        }

        public override void cu(int g)
        {
            ((VRG)O.d()).a(g);
        }

        /// <summary>
        /// Reads the VRS exponent from the object returned by v.d(); the same cast rule applies as
        /// in ct.
        /// </summary>
        public override int cv()
        {
            return ((VRS)v.d()).a();
        }

        public override void cw(int g)
        {
            ((VRS)v.d()).a(g);
        }

        /// <summary>
        /// Runs a state machine whose start state and several jumps are read from shared static
        /// tables, so its path depends on those entries, on code, on mask and on the loop counter.
        /// It leaves only through state 7, returning result, which is only ever set to DateTime.Now
        /// or default(DateTime).
        /// </summary>
        internal static DateTime K(short code, int mask)
        {
            DateTime result = default(DateTime);
            int limit = 0, step = 0;
            byte[] fallbackStates = DGU.U;
            int[] initialStates = EC.aO;
            int[] branchStates = Va.pc;
            byte[] resetStates = Dji.aI;
            byte[] loopStates = DHV.pf;
            int counter = 0;
            int state = initialStates[176] - 52977;
            for (; ;)
            {
                switch (state)
                {
                    case 0:
                    case 6:
                        {
                            state = 8;
                            break;
                        }

                    case 1:
                    case 11:
                        {
                            // This is the only place result gets a real timestamp; state 5 always
                            // follows.
                            result = System.DateTime.Now;
                            state = 5;
                            break;
                        }

                    case 2:
                        {
                            // Same test as in case 5, but with whatever limit and step hold now;
                            // with their initial zeros, 534 > 0 holds and the table entry is
                            // taken.
                            state = 534 > limit - step * 6 ? loopStates[24] - 116 : 0;
                            break;
                        }

                    case 3:
                    case 10:
                        {
                            // Clears any timestamp set earlier before jumping to the table-chosen
                            // state.
                            result = default(DateTime);
                            state = resetStates[88] - 244;
                            break;
                        }

                    case 5:
                        {
                            // Each pass bumps counter, which feeds the selector in case 8, so
                            // repeated passes can change which branch case 8 takes.
                            counter++;
                            step = 24;
                            limit = 89;
                            // With step 24 and limit 89 the right side is 89 - 144 = -55, so the
                            // comparison is always true and the next state always comes from
                            // loopStates[24].
                            state = 534 > limit - step * 6 ? loopStates[24] - 116 : 0;
                            break;
                        }

                    case 7:
                        {
                            return result;
                        }

                    case 8:
                        {
                            int next;
                            // Precedence makes this ((code ^ mask) - 21) ^ counter. For example,
                            // code ^ mask equal to 21 with counter 0 gives selector 0 and the
                            // case-0 branch, while any nonzero selector goes to state 10, which
                            // resets result.
                            switch ((code ^ mask) - 21 ^ counter)
                            {
                                case 0:
                                    {
                                        int branch = branchStates[8];
                                        int offset = 31015;
                                        // Side effect on shared static state: ORs mask into
                                        // EC.aO[12] and masks the result with 154, so later
                                        // readers of that table see the changed entry.
                                        EC.aO[12] = (EC.aO[12] | mask) & 154;
                                        next = branch - offset;
                                        break;
                                    }

                                default:
                                    {
                                        next = 10;
                                        break;
                                    }
                            }

                            state = next;
                            break;
                        }

                    case 9:
                        {
                            // Resets counter and returns to the start state, so the selector in
                            // case 8 starts over.
                            counter = 0;
                            state = initialStates[176] - 52977;
                            break;
                        }

                    default:
                        {
                            // Any unlisted state, including 4, jumps to the state held in
                            // fallbackStates[57].
                            state = fallbackStates[57];
                            break;
                        }
                }
            }
        }

        public DwK()
        {
        }

        internal sealed partial class VRF
        {
            /// <summary>
            /// The partition built by VRk. It is null until VRk succeeds and again after
            /// PartitionReleaser runs, and VRq and VRC do nothing while it is null.
            /// </summary>
            internal Ga I;
            internal zz G;
            internal zz s;
            internal DMR i;

            public VRF()
            {
                G = new VRC(this);
                s = new VRk(this);
                i = new VRq(this);
            }

            public zz d()
            {
                return G;
            }

            public zz a()
            {
                return s;
            }

            public DMR c()
            {
                return i;
            }

            /// <summary>
            /// Unlike d, a and c, this builds a new PartitionReleaser on every call.
            /// </summary>
            public zz b()
            {
                return new PartitionReleaser(this);
            }

            private sealed class PartitionReleaser : zz
            {
                private readonly VRF owner;

                public PartitionReleaser(VRF owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// Calls h() on the partition and clears I, but leaves owner.q as it is; the null
                /// check makes a second call do nothing.
                /// </summary>
                public void WW(DMM context, DMD data)
                {
                    if (owner.I != null)
                    {
                        owner.I.h();
                        owner.I = null;
                    }
                }
            }

            internal sealed class VRq : DMR
            {
                private readonly VRF owner;

                /// <summary>
                /// For every member that partition.E lists for this cell's node, passes to force.JF
                /// the offset from this cell's center to the member's center divided by this cell's
                /// ia() value. With ia() 10 and a member offset of (30, 40, 0) the vector is (3, 4,
                /// 0). Calls with no partition, or for nodes where partition.P is false, return
                /// force unchanged.
                /// </summary>
                public DMU JJ(DMV cell, DMM context, DMG force)
                {
                    Ga partition = owner.I;
                    wG node = cell.h8();
                    if (partition == null || !partition.P(node))
                        return force;
                    DMU center = cell.h0();
                    DDE data = context.d();
                    double radius = cell.ia();
                    Dj entry = partition.E(node).G;
                    while (entry != null)
                    {
                        wG member = (wG)entry.l;
                        DMV memberCell = data.IW(member);
                        DMU memberCenter = memberCell.h0();
                        double dx = memberCenter.ex() - center.ex();
                        double dy = memberCenter.ez() - center.ez();
                        double dz = memberCenter.e1() - center.e1();
                        double distance = jK.L(dx * dx + dy * dy + dz * dz, 191, '\u00AD');
                        // Members whose jK.L value is below 0.001 contribute nothing.
                        if (!(distance < 0.001))
                        {
                            // exponent is fixed at 1 here, so only the case-1 branch runs and
                            // distance does not enter the factor.
                            int exponent = 1;
                            if (radius == 0d)
                            {
                                // Replaces a zero ia() before it is used as a divisor; the
                                // replacement stays for the remaining members because radius is
                                // reused.
                                radius = 0.001;
                            }

                            double factor;
                            switch (exponent)
                            {
                                case 2:
                                    {
                                        factor = distance / (radius * radius);
                                        break;
                                    }

                                case 1:
                                    {
                                        factor = 1d / radius;
                                        break;
                                    }

                                default:
                                    {
                                        factor = DDi.E(distance / radius, exponent) / distance;
                                        break;
                                    }
                            }

                            force.JF(dx * factor, dy * factor, dz * factor);
                        }

                        entry = entry.R();
                    }

                    return force;
                }

                internal VRq(VRF owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class VRC : zz
            {
                private readonly VRF owner;

                public void WW(DMM context, DMD data)
                {
                    Ga partition = owner.I;
                    if (partition == null)
                        return;
                    Dj entry = owner.q.R;
                    while (entry != null)
                    {
                        wG node = (wG)entry.l;
                        if (partition.P(node) && !data.IW(node).hx())
                        {
                            ww members = partition.E(node);
                            // The seeds are the extreme doubles; double.MinValue is the most
                            // negative double, not the smallest positive one.
                            double minX = double.MaxValue;
                            double minY = double.MaxValue;
                            double minZ = double.MaxValue;
                            double maxX = double.MinValue;
                            double maxY = double.MinValue;
                            double maxZ = double.MinValue;
                            Dj member = members.G;
                            while (member != null)
                            {
                                wG child = (wG)member.l;
                                DMV childCell = data.IW(child);
                                double x = childCell.h1();
                                double y = childCell.h2();
                                double z = childCell.h3();
                                double reach = childCell.ia();
                                minX = xb.A(minX, x - reach, 756, 656);
                                maxX = CE.VCO.e(maxX, x + reach, 'ɤ', 'ɨ');
                                minY = xb.A(minY, y - reach, 367, 267);
                                maxY = CE.VCO.e(maxY, y + reach, '˝', 'ˑ');
                                minZ = xb.A(minZ, z - reach, 850, 822);
                                maxZ = CE.VCO.e(maxZ, z + reach, 'Ȗ', 'Ț');
                                member = member.R();
                            }

                            DMD.VGG info = data.IJ(node);
                            // The half-span on each axis is combined through CE.VCO.e and then
                            // combined with 50. With no members, maxX - minX is MinValue -
                            // MaxValue, which overflows to negative infinity.
                            double extent = (maxX - minX) / 2d;
                            extent = CE.VCO.e(extent, (maxY - minY) / 2d, 'Ć', 'Ċ');
                            extent = CE.VCO.e(extent, (maxZ - minZ) / 2d, 'ˢ', 'ˮ');
                            extent = CE.VCO.e(50d, extent, '\u0080', '\u008C');
                            // An old ia() of 100 and an extent of 60 store 100 * 0.4 + 60 * 0.6 =
                            // 76, so the value moves toward the new extent over repeated calls
                            // instead of jumping to it.
                            info.a(info.ia() * 0.4 + extent * 0.6);
                        }

                        entry = entry.P();
                    }
                }

                internal VRC(VRF owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class VRk : zz
            {
                private readonly VRF owner;

                public void WW(DMM context, DMD data)
                {
                    owner.I = null;
                    owner.q = null;
                    wa graph = data.@do();
                    if (!Ga.YA(graph))
                        return;
                    Ga partition = new Ga(graph);
                    owner.I = partition;
                    wU nodes = graph.OT();
                    while (nodes.C)
                    {
                        wG node = nodes.f;
                        DMD.VGG info = data.IJ(node);
                        if (partition.P(node))
                        {
                            // Nodes for which partition.P is true get info.a(true).
                            info.a(true);
                        }

                        // The object casts force a reference comparison, so only nodes whose
                        // partition.X result is a different object from partition.C get that
                        // node's cell passed to info.a.
                        if ((object)partition.X(node) != (object)partition.C)
                        {
                            info.a(data.IW(partition.X(node)));
                        }

                        nodes.T();
                    }

                    owner.q = partition.U(partition.C);
                    // spacing is the mean of context.i() and context.b(); for 20 and 40 it is 30.
                    double spacing = context.i() * 0.5 + context.b() * 0.5;
                    Dj entry = owner.q.R;
                    while (entry != null)
                    {
                        wG group = (wG)entry.l;
                        if (partition.P(group) && !data.IW(group).hx())
                        {
                            double area = 0d;
                            ww members = partition.E(group);
                            double minX = double.MaxValue;
                            double minY = double.MaxValue;
                            double minZ = double.MaxValue;
                            double maxX = double.MinValue;
                            double maxY = double.MinValue;
                            double maxZ = double.MinValue;
                            Dj member = members.G;
                            while (member != null)
                            {
                                wG child = (wG)member.l;
                                DMV childCell = data.IW(child);
                                double weight = childCell.ia();
                                // Each member adds three times the square of its ia(), so three
                                // members with ia() 2 give an area of 36.
                                area += weight * weight * 3d;
                                double x = childCell.h1();
                                double y = childCell.h2();
                                double z = childCell.h3();
                                double reach = childCell.ia();
                                minX = xb.A(minX, x - reach, 587, 559);
                                maxX = CE.VCO.e(maxX, x + reach, 'Ě', 'Ė');
                                minY = xb.A(minY, y - reach, 565, 593);
                                maxY = CE.VCO.e(maxY, y + reach, 'á', 'í');
                                minZ = xb.A(minZ, z - reach, 584, 556);
                                maxZ = CE.VCO.e(maxZ, z + reach, 'G', 'K');
                                member = member.R();
                            }

                            // The +1 keeps an empty group from dividing by zero; in the example
                            // above, 36 / (3 + 1) = 9 before jK.L and the spacing term are
                            // applied.
                            double size = area / (members.C + 1);
                            size = jK.L(size, 763, '˩') + spacing * 0.9;
                            // Squared after adding 0.9 times spacing, then multiplied by the
                            // member count before the second jK.L call.
                            size *= size;
                            double groupRadius = jK.L(size * members.C, 441, 'ƫ') * 0.5 + spacing;
                            DMD.VGG info = data.IJ(group);
                            // info.c receives 90% of groupRadius, whose formula already adds the
                            // full spacing once more.
                            info.c(groupRadius * 0.9);
                            double extent = (maxX - minX) / 2d;
                            extent = CE.VCO.e(extent, (maxY - minY) / 2d, 'ϩ', 'ϥ');
                            extent = CE.VCO.e(extent, (maxZ - minZ) / 2d, 'Ϙ', 'ϔ');
                            extent = CE.VCO.e(50d, extent, '˸', '˴');
                            // Unlike VRC, stores the extent directly instead of blending it with
                            // the previous ia().
                            info.a(extent);
                        }

                        entry = entry.P();
                    }
                }

                internal VRk(VRF owner)
                {
                    this.owner = owner;
                }
            }
        }

        internal sealed class VRA : DMR
        {
            /// <summary>
            /// Returns force unchanged in three cases: the cell has no parent, the parent reports
            /// hx(), or the cell lies within half the parent's ib() value of the parent's center.
            /// Otherwise it scales the offset toward the parent by excess / (halfSize * distance)
            /// and passes it to force.JN. For distance 30 and ib() 40, halfSize is 20 and excess is
            /// 10, so each component is multiplied by 10 / (20 * 30) = 1/60.
            /// </summary>
            public DMU JJ(DMV cell, DMM context, DMG force)
            {
                DMV parent = cell.hy();
                if (parent == null || parent.hx())
                    return force;
                DMU center = cell.h0();
                DMU parentCenter = parent.h0();
                double dx = parentCenter.ex() - center.ex();
                double dy = parentCenter.ez() - center.ez();
                double dz = parentCenter.e1() - center.e1();
                double distance = jK.L(dx * dx + dy * dy + dz * dz, 188, '®');
                double excess = distance - parent.ib() * 0.5;
                if (excess < 0.001)
                    return force;
                double halfSize = parent.ib() * 0.5;
                // Fixed at 1, so only the case-1 branch runs.
                int exponent = 1;
                if (halfSize == 0d)
                    halfSize = 0.001;
                double factor;
                switch (exponent)
                {
                    case 2:
                        {
                            factor = excess * excess / (halfSize * halfSize * distance);
                            break;
                        }

                    case 1:
                        {
                            factor = excess / (halfSize * distance);
                            break;
                        }

                    default:
                        {
                            factor = DDi.E(excess / halfSize, exponent) / distance;
                            break;
                        }
                }

                // When the parent's ia() exceeds its ib(), the factor is further multiplied by
                // jK.L of their ratio.
                if (parent.ia() > parent.ib())
                    factor *= jK.L(parent.ia() / parent.ib(), 141, '\u009F');
                // Uses JN, while every other term in this file calls JF.
                force.JN(dx * factor, dy * factor, dz * factor);
                return force;
            }

            public VRA()
            {
            }
        }

        internal sealed class VRG : DMR
        {
            /// <summary>
            /// Defaults to 2 and is changed only through a(int), which DwK.cu calls.
            /// </summary>
            private int exponent = 2;

            public int a()
            {
                return exponent;
            }

            public void a(int g)
            {
                exponent = g;
            }

            /// <summary>
            /// Compares this cell with every other node of the graph, so each call walks all nodes.
            /// A pair is skipped when the other cell reports hx(), when either cell is an ancestor
            /// of the other along the hy() chain (checked only from a side whose hz() is true), or
            /// when distance is exactly zero.
            /// </summary>
            public DMU JJ(DMV cell, DMM context, DMG force)
            {
                wG node = cell.h8();
                DMU center = cell.h0();
                DDE data = context.d();
                double radius = cell.ia();
                wU nodes = data.@do().OT();

                while (nodes.C)
                {
                    wG other = nodes.f;
                    if (other != node)
                    {
                        DMV otherCell = data.IW(other);
                        if (!otherCell.hx())
                        {
                            bool nested = false;
                            if (cell.hz())
                            {
                                for (DMV ancestor = otherCell.hy(); ancestor != null; ancestor = ancestor.hy())
                                {
                                    if (ancestor == cell)
                                    {
                                        nested = true;
                                        break;
                                    }
                                }
                            }

                            if (!nested && otherCell.hz())
                            {
                                for (DMV ancestor = cell.hy(); ancestor != null; ancestor = ancestor.hy())
                                {
                                    if (ancestor == otherCell)
                                    {
                                        nested = true;
                                        break;
                                    }
                                }
                            }

                            if (!nested)
                            {
                                DMU otherCenter = otherCell.h0();
                                // The offset points from the other cell to this one, the opposite
                                // direction from VRS and VRq.
                                double dx = center.ex() - otherCenter.ex();
                                double dy = center.ez() - otherCenter.ez();
                                double dz = center.e1() - otherCenter.e1();
                                double distance = jK.L(dx * dx + dy * dy + dz * dz, 446, 'Ƭ');
                                if (distance != 0d)
                                {
                                    double otherRadius = otherCell.ia();
                                    // gap is the distance left after subtracting both ia() values;
                                    // it is combined with 0.001 through CE.VCO.e before it is used
                                    // as a divisor.
                                    double gap = CE.VCO.e(distance - (radius + otherRadius), 0.001, 'q', '}');
                                    double strength = context.b();
                                    double factor;
                                    switch (exponent)
                                    {
                                        case 2:
                                            {
                                                // With strength 10 and gap 5, each offset component
                                                // is multiplied by 100 / (25 * distance) = 4 /
                                                // distance, so the factor grows quickly as gap
                                                // shrinks.
                                                factor = strength * strength / (gap * gap * distance);
                                                break;
                                            }

                                        case 1:
                                            {
                                                factor = strength / (gap * distance);
                                                break;
                                            }

                                        default:
                                            {
                                                // Other exponents raise strength / gap to that power
                                                // through DDi.E and then divide by distance.
                                                factor = DDi.E(strength / gap, exponent) / distance;
                                                break;
                                            }
                                    }

                                    force.JF(dx * factor, dy * factor, dz * factor);
                                }
                            }
                        }
                    }

                    nodes.T();
                }

                return force;
            }
        }

        internal sealed class VRS : DMR
        {
            private int exponent = 1;
            /// <summary>
            /// For edges whose ends have different parents, nestedExponent replaces exponent and
            /// nestedFactor scales the edge length; both keep their initial 1 because this class
            /// has no setter for them.
            /// </summary>
            private int nestedExponent = 1;
            private double nestedFactor = 1d;

            public int a()
            {
                return exponent;
            }

            public void a(int g)
            {
                exponent = g;
            }

            /// <summary>
            /// Walks the edges of this cell's node from node.rj(), skipping self-loops. For each
            /// other end it scales the offset toward that end by the distance and by the edge
            /// length from data.Iv(edge).am(), then passes it to force.JF. Edges between a cell and
            /// one of its ancestors are skipped, but that check runs only when the parents differ
            /// and one side reports hz().
            /// </summary>
            public DMU JJ(DMV cell, DMM context, DMG force)
            {
                wG node = cell.h8();
                DMU center = cell.h0();
                DMV parent = cell.hy();
                // force.vD() is called before any edge term is passed in.
                force.vD();
                wD edges = node.rj();
                while (edges.C)
                {
                    Dz edge = edges.b;
                    wG other = edge.U(node);
                    if (other != node)
                    {
                        DDE data = context.d();
                        DMV otherCell = data.IW(other);
                        double length = data.Iv(edge).am();
                        int mode = exponent;
                        DMV otherParent = otherCell.hy();
                        bool nested = false;
                        if (parent != otherParent)
                        {
                            // With nestedFactor at 1 the length is unchanged.
                            length *= nestedFactor;
                            mode = nestedExponent;
                            if (cell.hz() || otherCell.hz())
                            {
                                for (DMV ancestor = otherCell.hy(); ancestor != null; ancestor = ancestor.hy())
                                {
                                    if (ancestor == cell)
                                    {
                                        nested = true;
                                        break;
                                    }
                                }

                                if (!nested)
                                {
                                    for (DMV ancestor = parent; ancestor != null; ancestor = ancestor.hy())
                                    {
                                        if (ancestor == otherCell)
                                        {
                                            nested = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (!nested)
                        {
                            DMU otherCenter = otherCell.h0();
                            double dx = otherCenter.ex() - center.ex();
                            double dy = otherCenter.ez() - center.ez();
                            double dz = otherCenter.e1() - center.e1();
                            double distance = jK.L(dx * dx + dy * dy + dz * dz, 259, 'đ');
                            // Ends closer than 0.001 add nothing.
                            if (!(distance < 0.001))
                            {
                                if (length == 0d)
                                {
                                    length = 0.001;
                                }

                                double factor;
                                switch (mode)
                                {
                                    case 2:
                                        {
                                            // Mode 2 multiplies the offset by distance / length².
                                            // Length 50 and distance 100 give 100 / 2500 = 0.04
                                            // per component, twice the 1 / 50 = 0.02 of mode 1.
                                            factor = distance / (length * length);
                                            break;
                                        }

                                    case 1:
                                        {
                                            factor = 1d / length;
                                            break;
                                        }

                                    default:
                                        {
                                            factor = DDi.E(distance / length, mode) / distance;
                                            break;
                                        }
                                }

                                force.JF(dx * factor, dy * factor, dz * factor);
                            }
                        }
                    }

                    edges.T();
                }

                return force;
            }
        }
    }
}
