/*
 * Sets up a force-directed layout for graphs with nested groups. Besides an edge term (Tjx) and an
 * all-pairs term (Tjv), it adds a pull from each node toward its parent (TjN) and a pull from each
 * group toward its tree children (TrZ). TjA holds the state these share. TjT builds a kU tree from
 * the layouter's graph, collects the group list B and sizes each group from its children. Tjp
 * recomputes those sizes when called, and TrU calls l() on the tree and drops it. The exponents of
 * the Tjv and Tjx terms are read and written through ct/cu and cv/cw.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;
using zaldaNia.jalsaTro.Util;

namespace p
{
    internal sealed partial class Lyi : LnT
    {
        public Lyi()
        {
        }

        /// <summary>
        /// Runs the base setup, sets P to false, then registers the hooks of a single TjA: TjT
        /// through b, Tjp through c and a fresh TrU through F. All of them, and the TrZ force added
        /// below, therefore read and write the same tree and group list. TjN and TrZ are each
        /// wrapped in an Lng with the arguments Lng.D, 0 and 200.
        /// </summary>
        public override void jv(LLh layouter)
        {
            base.jv(layouter);
            layouter.P = false;
            Lyi.TjA groups = new Lyi.TjA();
            layouter.b(groups.a());
            layouter.c(groups.d());
            layouter.F(groups.b());
            layouter.a((Lny)new Lng(new Lyi.TjN(), Lng.D, 0d, 200d));
            layouter.a((Lny)new Lng(groups.c(), Lng.D, 0d, 200d));
        }

        /// <summary>
        /// Builds the edge term, whose exponent starts at 1.
        /// </summary>
        internal override Lny Ga()
        {
            return new Lyi.Tjx();
        }

        /// <summary>
        /// Builds the all-pairs term, whose exponent starts at 2.
        /// </summary>
        internal override Lny GZ()
        {
            return new Lyi.Tjv();
        }

        /// <summary>
        /// Casts the object from N.d() to Tjv, so this throws InvalidCastException if that object
        /// is of any other type; cu does the same.
        /// </summary>
        public override int ct()
        {
            return ((Lyi.Tjv)N.d()).a();
        }

        public override void cu(int value)
        {
            ((Lyi.Tjv)N.d()).a(value);
        }

        /// <summary>
        /// Casts the object from Q.d() to Tjx, with the same cast failure as ct; cw writes through
        /// the same cast.
        /// </summary>
        public override int cv()
        {
            return ((Lyi.Tjx)Q.d()).a();
        }

        public override void cw(int value)
        {
            ((Lyi.Tjx)Q.d()).a(value);
        }

        /// <summary>
        /// Starts at node's parent rather than node itself, so a node is never its own ancestor.
        /// Returns true as soon as ancestor appears on the hy() chain, and false once the chain
        /// ends in null.
        /// </summary>
        private static bool IsAncestor(LLB ancestor, LLB node)
        {
            for (LLB current = node.hy(); current != null; current = current.hy())
            {
                if (current == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        internal sealed partial class TjA : Object
        {

            /// <summary>
            /// Creates each hook once and binds it to this instance, so L, R and ccb all share m
            /// and B.
            /// </summary>
            public TjA()
            {
                this.L = new Lyi.TjA.Tjp(this);
                this.R = new Lyi.TjA.TjT(this);
                this.ccb = new Lyi.TjA.TrZ(this);
            }

            public LLx d()
            {
                return this.L;
            }

            public LLx a()
            {
                return this.R;
            }

            public Lny c()
            {
                return this.ccb;
            }

            /// <summary>
            /// Unlike the other accessors, this returns a new TrU on every call, but each one still
            /// points at this instance.
            /// </summary>
            public LLx b()
            {
                return new Lyi.TjA.TrU(this);
            }

            /// <summary>
            /// The tree built by TjT. It is null before TjT runs, when kU.sb rejects the graph, and
            /// after TrU releases it; every reader checks for null first.
            /// </summary>
            internal kU m;
            internal LLx L;
            internal LLx R;
            internal Lny ccb;

            /// <summary>
            /// Calls l() on the shared tree and nulls the field, so a second call does nothing and
            /// TrZ, Tjp and later hooks then see no tree.
            /// </summary>
            private sealed class TrU : Object, LLx
            {

                public TrU(Lyi.TjA owner)
                {
                    this.owner = owner;
                }

                public void cB(LLM context, LLF graph)
                {
                    if (this.owner.m != null)
                    {
                        this.owner.m.l();
                        this.owner.m = null;
                    }
                }

                private readonly Lyi.TjA owner;
            }

            internal sealed class TrZ : Object, Lny
            {

                internal TrZ(Lyi.TjA owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// Acts only on a node the tree's F accepts. For each of that node's tree children,
                /// it adds the vector to the child divided by this node's ia() radius, so a group
                /// is drawn harder toward members that are farther away. Example: radius 50 and a
                /// child 100 units along x add (2, 0, 0). Children closer than 0.001 are skipped,
                /// and a radius of 0 becomes 0.001 to avoid dividing by zero.
                /// </summary>
                public LLW rr(LLB node, LLM context, LLE force)
                {
                    kU tree = this.owner.m;
                    nD graphNode = node.h8();
                    if (tree != null && tree.F(graphNode))
                    {
                        LLW position = node.h0();
                        Lgg graph = context.d();
                        double radius = node.ia();
                        for (Li cell = tree.N(graphNode).K; cell != null; cell = cell.e())
                        {
                            nD child = (nD)cell.u;
                            LLB childNode = graph.jB(child);
                            LLW childPosition = childNode.h0();
                            double dx = childPosition.ex() - position.ex();
                            double dy = childPosition.ez() - position.ez();
                            double dz = childPosition.e1() - position.e1();
                            double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                            if (!(distance < 0.001))
                            {
                                // power is fixed at 1 here, so only the first case runs and the
                                // vector is divided by the radius alone.
                                int power = 1;
                                if (radius == 0.0)
                                {
                                    radius = 0.001;
                                }
                                double factor;
                                switch (power)
                                {
                                    case 1:
                                        factor = 1.0 / radius;
                                        break;
                                    case 2:
                                        factor = distance / (radius * radius);
                                        break;
                                    default:
                                        factor = Lgk.e(distance / radius, power) / distance;
                                        break;
                                }
                                force.rP(dx * factor, dy * factor, dz * factor);
                            }
                        }
                    }
                    return force;
                }

                private readonly Lyi.TjA owner;
            }

            internal sealed class Tjp : Object, LLx
            {

                internal Tjp(Lyi.TjA owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// For each group in B that F accepts and whose layout node is not hx(), finds the
                /// box enclosing its children, each widened by its ia() radius. It takes half the
                /// box's largest side, with a floor of 50, and moves the stored value 60% of the
                /// way toward it. Example: a stored 100 and a half-side of 200 give 0.4·100 +
                /// 0.6·200 = 160.
                /// </summary>
                public void cB(LLM context, LLF graph)
                {
                    kU tree = this.owner.m;
                    if (tree != null)
                    {
                        for (Li cell = this.owner.B.n; cell != null; cell = cell.t())
                        {
                            nD groupNode = (nD)cell.u;
                            if (tree.F(groupNode) && !graph.jB(groupNode).hx())
                            {
                                nn children = tree.N(groupNode);
                                // If a group has no children, the bounds keep these extremes, the
                                // half-sides overflow to negative infinity and the floor of 50 is
                                // used.
                                double minX = double.MaxValue;
                                double minY = double.MaxValue;
                                double minZ = double.MaxValue;
                                double maxX = double.MinValue;
                                double maxY = double.MinValue;
                                double maxZ = double.MinValue;
                                for (Li child = children.K; child != null; child = child.e())
                                {
                                    LLB childNode = graph.jB((nD)child.u);
                                    double x = childNode.h1();
                                    double y = childNode.h2();
                                    double z = childNode.h3();
                                    double radius = childNode.ia();
                                    minX = Math.Min(minX, x - radius);
                                    maxX = Math.Max(maxX, x + radius);
                                    minY = Math.Min(minY, y - radius);
                                    maxY = Math.Max(maxY, y + radius);
                                    minZ = Math.Min(minZ, z - radius);
                                    maxZ = Math.Max(maxZ, z + radius);
                                }
                                LLF.TKv info = graph.jn(groupNode);
                                double size = (maxX - minX) / 2.0;
                                size = Math.Max(size, (maxY - minY) / 2.0);
                                size = Math.Max(size, (maxZ - minZ) / 2.0);
                                size = Math.Max(50.0, size);
                                info.a(info.ia() * 0.4 + size * 0.6);
                            }
                        }
                    }
                }

                private readonly Lyi.TjA owner;
            }

            internal sealed class TjT : Object, LLx
            {

                internal TjT(Lyi.TjA owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// Clears the shared tree and group list first. If kU.sb rejects the graph, both
                /// stay null and TrZ, Tjp and TrU do nothing.
                /// </summary>
                public void cB(LLM context, LLF graph)
                {
                    this.owner.m = null;
                    this.owner.B = null;
                    aq original = graph.@do();
                    if (kU.sb(original))
                    {
                        kU tree = new kU(original);
                        this.owner.m = tree;
                        // For every node, sets info.a(true) when the tree's F accepts it. When
                        // tree.l(node) differs from the tree's b, it also hands info.a the layout
                        // node of tree.l(node).
                        ng nodes = original.gp();
                        while (((LU)nodes).u)
                        {
                            nD node = nodes.u;
                            LLF.TKv info = graph.jn(node);
                            if (tree.F(node))
                            {
                                info.a(true);
                            }
                            if (tree.l(node) != tree.b)
                            {
                                info.a(graph.jB(tree.l(node)));
                            }
                            nodes.s();
                        }
                        // B becomes tree.U(tree.b); both this loop and Tjp walk it with t().
                        this.owner.B = tree.U(tree.b);
                        // This value is midway between the context's i() and b(); b() is also the
                        // value that Tjv divides by the gap.
                        double baseDistance = context.i() * 0.5 + context.b() * 0.5;
                        for (Li cell = this.owner.B.n; cell != null; cell = cell.t())
                        {
                            nD groupNode = (nD)cell.u;
                            if (tree.F(groupNode) && !graph.jB(groupNode).hx())
                            {
                                double sizeSum = 0.0;
                                nn children = tree.N(groupNode);
                                double minX = double.MaxValue;
                                double minY = double.MaxValue;
                                double minZ = double.MaxValue;
                                double maxX = double.MinValue;
                                double maxY = double.MinValue;
                                double maxZ = double.MinValue;
                                for (Li child = children.K; child != null; child = child.e())
                                {
                                    LLB childNode = graph.jB((nD)child.u);
                                    double radius = childNode.ia();
                                    sizeSum += radius * radius * 3.0;
                                    double x = childNode.h1();
                                    double y = childNode.h2();
                                    double z = childNode.h3();
                                    minX = Math.Min(minX, x - radius);
                                    maxX = Math.Max(maxX, x + radius);
                                    minY = Math.Min(minY, y - radius);
                                    maxY = Math.Max(maxY, y + radius);
                                    minZ = Math.Min(minZ, z - radius);
                                    maxZ = Math.Max(maxZ, z + radius);
                                }
                                // Example with children.A = 2, two children of radius 10 and
                                // baseDistance 40: sizeSum is 600 and dividing by 3 gives 200. Its
                                // square root 14.14 plus 36 gives 50.14, which squared is about
                                // 2514. Then spread = sqrt(5028)·0.5 + 40 ≈ 75.5, and c receives
                                // about 67.9. The +1 keeps the division defined when children.A is
                                // 0.
                                double averageSize = sizeSum / (children.A + 1);
                                averageSize = Math.Sqrt(averageSize) + baseDistance * 0.9;
                                averageSize *= averageSize;
                                double spread = Math.Sqrt(averageSize * children.A) * 0.5 + baseDistance;
                                LLF.TKv groupInfo = graph.jn(groupNode);
                                groupInfo.c(spread * 0.9);
                                double size = (maxX - minX) / 2.0;
                                size = Math.Max(size, (maxY - minY) / 2.0);
                                size = Math.Max(size, (maxZ - minZ) / 2.0);
                                size = Math.Max(50.0, size);
                                // Unlike Tjp, this stores the half-side directly rather than
                                // blending it with the previous value.
                                groupInfo.a(size);
                            }
                        }
                    }
                }

                private readonly Lyi.TjA owner;
            }
        }

        internal sealed class TjN : Object, Lny
        {

            /// <summary>
            /// Pulls a node back toward its parent only once it lies more than half the parent's
            /// ib() from the parent's position. Nodes without a parent, or whose parent is hx(),
            /// get the force back unchanged. The vector to the parent is scaled so its length is
            /// overshoot / halfSize: ib 200 and distance 150 give an overshoot of 50 and a length
            /// of 0.5. When the parent's ia() exceeds its ib(), the length is multiplied by
            /// sqrt(ia/ib). The vector goes to rI, whereas the other terms here use rP.
            /// </summary>
            public LLW rr(LLB node, LLM context, LLE force)
            {
                LLB parent = node.hy();
                if (parent != null && !parent.hx())
                {
                    LLW position = node.h0();
                    LLW parentPosition = parent.h0();
                    double dx = parentPosition.ex() - position.ex();
                    double dy = parentPosition.ez() - position.ez();
                    double dz = parentPosition.e1() - position.e1();
                    double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    double overshoot = distance - parent.ib() * 0.5;
                    if (overshoot < 0.001)
                    {
                        return force;
                    }
                    double halfSize = parent.ib() * 0.5;
                    // power is fixed at 1, so the first case always applies; a halfSize of 0 is
                    // raised to 0.001 before dividing.
                    int power = 1;
                    if (halfSize == 0.0)
                    {
                        halfSize = 0.001;
                    }
                    double factor;
                    switch (power)
                    {
                        case 1:
                            factor = overshoot / (halfSize * distance);
                            break;
                        case 2:
                            factor = overshoot * overshoot / (halfSize * halfSize * distance);
                            break;
                        default:
                            factor = Lgk.e(overshoot / halfSize, power) / distance;
                            break;
                    }
                    if (parent.ia() > parent.ib())
                    {
                        factor *= Math.Sqrt(parent.ia() / parent.ib());
                    }
                    force.rI(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }
        }

        internal sealed class Tjv : Object, Lny
        {

            public Tjv()
            {
            }

            public int a()
            {
                return this.exponent;
            }

            public void a(int value)
            {
                this.exponent = value;
            }

            /// <summary>
            /// Compares this node with every node in the graph, so each call costs one full pass.
            /// It skips the node itself, any node that is hx(), and any pair where one side is hz()
            /// and an ancestor of the other, so a group and its own members are left out. The
            /// vector from the other node to this one goes to rP, scaled up as the gap between
            /// their radii shrinks.
            /// </summary>
            public LLW rr(LLB node, LLM context, LLE force)
            {
                nD graphNode = node.h8();
                LLW position = node.h0();
                Lgg graph = context.d();
                double radius = node.ia();
                ng nodes = graph.@do().gp();
                while (((LU)nodes).u)
                {
                    nD other = nodes.u;
                    if (other != graphNode)
                    {
                        LLB otherNode = graph.jB(other);
                        if (!otherNode.hx()
                            && !(node.hz() && Lyi.IsAncestor(node, otherNode))
                            && !(otherNode.hz() && Lyi.IsAncestor(otherNode, node)))
                        {
                            LLW otherPosition = otherNode.h0();
                            double dx = position.ex() - otherPosition.ex();
                            double dy = position.ez() - otherPosition.ez();
                            double dz = position.e1() - otherPosition.e1();
                            double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                            // Nodes at the same position give no direction and are skipped.
                            if (distance != 0.0)
                            {
                                double otherRadius = otherNode.ia();
                                // The gap is the distance minus both radii, floored at 0.001, so
                                // overlapping nodes give a large but finite factor.
                                double gap = Math.Max(distance - (radius + otherRadius), 0.001);
                                double preferredDistance = context.b();
                                double factor;
                                // With the default exponent 2, the added vector has length
                                // b²/gap²: b 40 and gap 20 give 4. With exponent 1 it is b/gap.
                                // Other exponents go through Lgk.e.
                                switch (this.exponent)
                                {
                                    case 1:
                                        factor = preferredDistance / (gap * distance);
                                        break;
                                    case 2:
                                        factor = preferredDistance * preferredDistance / (gap * gap * distance);
                                        break;
                                    default:
                                        factor = Lgk.e(preferredDistance / gap, this.exponent) / distance;
                                        break;
                                }
                                force.rP(dx * factor, dy * factor, dz * factor);
                            }
                        }
                    }
                    nodes.s();
                }
                return force;
            }

            private int exponent = 2;
        }

        internal sealed class Tjx : Object, Lny
        {

            public Tjx()
            {
            }

            public int a()
            {
                return this.exponent;
            }

            public void a(int value)
            {
                this.exponent = value;
            }

            /// <summary>
            /// Walks the edges of this node's graph node. For each other endpoint, it adds to force
            /// the vector toward that endpoint, scaled by the distance and the edge's am() length.
            /// force.Gv() is called before any edge is processed. Self-loops are skipped.
            /// </summary>
            public LLW rr(LLB node, LLM context, LLE force)
            {
                nD graphNode = node.h8();
                LLW position = node.h0();
                LLB parent = node.hy();
                force.Gv();
                nL edges = graphNode.z();
                while (edges.u)
                {
                    LZ edge = edges.X;
                    nD other = edge.nL(graphNode);
                    if (other != graphNode)
                    {
                        Lgg graph = context.d();
                        LLB otherNode = graph.jB(other);
                        double length = graph.jc(edge).am();
                        int power = this.exponent;
                        bool nested = false;
                        // Endpoints with different parents make a cross-group edge, which uses the
                        // length times groupLengthFactor and the exponent groupExponent. If one
                        // end is hz() and an ancestor of the other, the edge is not used here at
                        // all.
                        if (parent != otherNode.hy())
                        {
                            length *= this.groupLengthFactor;
                            power = this.groupExponent;
                            if ((node.hz() || otherNode.hz())
                                && (Lyi.IsAncestor(node, otherNode) || Lyi.IsAncestor(otherNode, node)))
                            {
                                nested = true;
                            }
                        }
                        if (!nested)
                        {
                            LLW otherPosition = otherNode.h0();
                            double dx = otherPosition.ex() - position.ex();
                            double dy = otherPosition.ez() - position.ez();
                            double dz = otherPosition.e1() - position.e1();
                            double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                            if (!(distance < 0.001))
                            {
                                if (length == 0.0)
                                {
                                    length = 0.001;
                                }
                                double factor;
                                // Power 1 gives a vector of length distance/length (length 100 and
                                // distance 150 give 1.5); power 2 gives (distance/length)². A
                                // length of 0 is first raised to 0.001.
                                switch (power)
                                {
                                    case 1:
                                        factor = 1.0 / length;
                                        break;
                                    case 2:
                                        factor = distance / (length * length);
                                        break;
                                    default:
                                        factor = Lgk.e(distance / length, power) / distance;
                                        break;
                                }
                                force.rP(dx * factor, dy * factor, dz * factor);
                            }
                        }
                    }
                    edges.s();
                }
                return force;
            }

            private int exponent = 1;
            /// <summary>
            /// No member here changes these two fields, so as written a cross-group edge uses its
            /// normal length and exponent 1.
            /// </summary>
            private int groupExponent = 1;
            private double groupLengthFactor = 1.0;
        }
    }
}
