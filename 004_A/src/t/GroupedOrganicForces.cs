/*
 * Supplies the force model for an organic layout in which nodes can be nested in groups. cK wires
 * one shared GroupSupport into the settings: its initializer builds the group structure and gives
 * groups starting sizes, its size updater refits group sizes to their children, and its cleanup
 * disposes the structure. cK also adds a parent attraction and a children attraction force, while
 * Aw and Av supply an edge spring force and a pairwise repulsion. The group callbacks that read
 * GroupSupport.Structure do nothing while it is null, which is the case before initialization,
 * after cleanup, and whenever ss.YK rejects the graph.
 */
namespace t
{
    internal sealed partial class GroupedOrganicForces : FFa
    {
        /// <summary>
        /// Runs the base configuration first and then adds the group-specific parts. The
        /// initializer, size updater and cleanup all come from one GroupSupport, so they act on the
        /// same Structure. Both group forces are wrapped in FFN with FFN.bui and the bounds 0 and
        /// 200.
        /// </summary>
        public override void cK(FFw settings)
        {
            base.cK(settings);
            settings.h = false;
            GroupSupport support = new GroupSupport();
            settings.b(support.Initializer);
            settings.c(support.SizeUpdater);
            settings.G(support.Cleanup);
            settings.a((FFG)new FFN(new ParentAttraction(), FFN.bui, 0d, 200d));
            settings.a((FFG)new FFN(support.ChildrenAttraction, FFN.bui, 0d, 200d));
        }

        internal override FFG Aw()
        {
            return new SpringForce();
        }

        internal override FFG Av()
        {
            return new RepulsionForce();
        }

        /// <summary>
        /// Casts I.d() to RepulsionForce, so any other object there throws InvalidCastException.
        /// The exponent chooses the falloff branch in RepulsionForce.yy.
        /// </summary>
        public override int ct()
        {
            return ((RepulsionForce)I.d()).Exponent;
        }

        public override void cu(int exponent)
        {
            ((RepulsionForce)I.d()).Exponent = exponent;
        }

        /// <summary>
        /// Casts btk.d() to SpringForce, so any other object there throws InvalidCastException. The
        /// exponent chooses the branch in SpringForce.yy for edges within one group.
        /// </summary>
        public override int cv()
        {
            return ((SpringForce)btk.d()).Exponent;
        }

        public override void cw(int exponent)
        {
            ((SpringForce)btk.d()).Exponent = exponent;
        }

        public GroupedOrganicForces()
        {
        }

        /// <summary>
        /// Walks upward through hy(), starting at the item's parent, so an item is never its own
        /// ancestor. The walk ends at the first item whose hy() is null. For the chain c -&gt; b
        /// -&gt; a, IsAncestor(a, c) is true and IsAncestor(c, a) is false.
        /// </summary>
        private static bool IsAncestor(FFs ancestor, FFs item)
        {
            for (FFs parent = item.hy(); parent != null; parent = parent.hy())
            {
                if (parent == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        internal sealed partial class GroupSupport
        {
            /// <summary>
            /// Group structure built by GroupInitializer and shared by every nested callback. Null
            /// means there is no grouping to act on, and each callback that reads it checks for
            /// that first.
            /// </summary>
            internal ss Structure;
            internal FFF sizeUpdater;
            internal FFF initializer;
            internal FFG childrenAttraction;

            /// <summary>
            /// Creates the size updater, initializer and children attraction once, each holding
            /// this instance, so they all share Structure and i.
            /// </summary>
            public GroupSupport()
            {
                sizeUpdater = new GroupSizeUpdater(this);
                initializer = new GroupInitializer(this);
                childrenAttraction = new GroupChildrenAttraction(this);
            }

            public FFF SizeUpdater
            {
                get { return sizeUpdater; }
            }

            public FFF Initializer
            {
                get { return initializer; }
            }

            public FFG ChildrenAttraction
            {
                get { return childrenAttraction; }
            }

            /// <summary>
            /// Returns a new GroupCleanup on every read, unlike the other properties, which return
            /// the instances made in the constructor. Every one of them still clears this same
            /// owner's Structure.
            /// </summary>
            public FFF Cleanup
            {
                get { return new GroupCleanup(this); }
            }

            private sealed class GroupCleanup : FFF
            {
                private readonly GroupSupport owner;

                public GroupCleanup(GroupSupport owner)
                {
                    this.owner = owner;
                }

                public void Ph(FFr settings, FFl simulation)
                {
                    // Calls HH on the structure before dropping it. The null check makes a
                    // repeated cleanup, or one with no structure, do nothing.
                    if (owner.Structure != null)
                    {
                        owner.Structure.HH();
                        owner.Structure = null;
                    }
                }
            }

            internal sealed class GroupChildrenAttraction : FFG
            {
                private readonly GroupSupport owner;

                /// <summary>
                /// Acts only on an item whose node the structure accepts through YG. For such a
                /// group it adds, for each child, the vector from the group to the child divided by
                /// the group's ia(), so the pull grows linearly with separation. For example, a
                /// child 30 units from a group with ia 15 adds a vector of length 2 toward the
                /// child.
                /// </summary>
                public FFB yy(FFs g, FFr l, FFV n)
                {
                    ss structure = owner.Structure;
                    rB node = g.h8();
                    if (structure == null || !structure.YG(node))
                    {
                        return n;
                    }
                    FFB position = g.h0();
                    FrN simulation = l.d();
                    double radius = g.ia();
                    for (FV cell = structure.N(node).K; cell != null; cell = cell.b())
                    {
                        rB child = (rB)cell.b;
                        FFs childItem = simulation.cA(child);
                        FFB childPosition = childItem.h0();
                        double dx = childPosition.ex() - position.ex();
                        double dy = childPosition.ez() - position.ez();
                        double dz = childPosition.e1() - position.e1();
                        double distance = Ft.b(dx * dx + dy * dy + dz * dz, 602, 588);
                        // Children closer than 0.001 add nothing, which keeps a child sitting on
                        // the group's own position out of the sum.
                        if (distance < 0.001)
                        {
                            continue;
                        }
                        // A zero ia is replaced by 0.001 so that the factor stays finite.
                        if (radius == 0d)
                        {
                            radius = 0.001;
                        }
                        double factor = 1d / radius;
                        n.yX(dx * factor, dy * factor, dz * factor);
                    }
                    return n;
                }

                internal GroupChildrenAttraction(GroupSupport owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class GroupSizeUpdater : FFF
            {
                private readonly GroupSupport owner;

                /// <summary>
                /// Refits groups during the run. For every group in i that YG accepts and whose
                /// item does not report hx, it folds each child's center plus or minus its ia into
                /// per-axis bounds through MV.g and Vh.b. It then combines half the span on each
                /// axis, and 50, through Vh.b, and blends the result into the group's size.
                /// </summary>
                public void Ph(FFr g, FFl l)
                {
                    ss structure = owner.Structure;
                    if (structure == null)
                    {
                        return;
                    }
                    for (FV cell = owner.i.a; cell != null; cell = cell.G())
                    {
                        rB group = (rB)cell.b;
                        // Non-group nodes and items that report hx are skipped, so their size is
                        // not touched here.
                        if (!structure.YG(group) || l.cA(group).hx())
                        {
                            continue;
                        }
                        rr children = structure.N(group);
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        for (FV child = children.K; child != null; child = child.b())
                        {
                            FFs childItem = l.cA((rB)child.b);
                            double x = childItem.h1();
                            double y = childItem.h2();
                            double z = childItem.h3();
                            double childRadius = childItem.ia();
                            minX = MV.g(minX, x - childRadius, 791, 807);
                            maxX = Vh.b(maxX, x + childRadius, 165, 222);
                            minY = MV.g(minY, y - childRadius, 760, 712);
                            maxY = Vh.b(maxY, y + childRadius, 220, 167);
                            minZ = MV.g(minZ, z - childRadius, 427, 411);
                            maxZ = Vh.b(maxZ, z + childRadius, 46, 85);
                        }
                        FFl.Gjp info = l.ch(group);
                        double extent = (maxX - minX) / 2d;
                        extent = Vh.b(extent, (maxY - minY) / 2d, 119, 12);
                        extent = Vh.b(extent, (maxZ - minZ) / 2d, 180, 207);
                        extent = Vh.b(50d, extent, 165, 222);
                        // Blending rather than replacing damps changes between rounds. A current
                        // ia of 100 and an extent of 200 give 100 * 0.4 + 200 * 0.6 = 160.
                        info.a(info.ia() * 0.4 + extent * 0.6);
                    }
                }

                internal GroupSizeUpdater(GroupSupport owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class GroupInitializer : FFF
            {
                private readonly GroupSupport owner;

                /// <summary>
                /// Resets Structure and i first, so when ss.YK rejects the graph the shared state
                /// stays null and the other callbacks skip their work. Otherwise it builds the
                /// structure, flags group nodes in their item info, and passes each node whose V
                /// differs from the structure's o the item of its V. It then fills i from
                /// structure.m(structure.o) and gives each group a starting pair of sizes.
                /// </summary>
                public void Ph(FFr g, FFl l)
                {
                    owner.Structure = null;
                    owner.i = null;
                    rt graph = l.@do();
                    if (!ss.YK(graph))
                    {
                        return;
                    }
                    ss structure = new ss(graph);
                    owner.Structure = structure;
                    for (rl cursor = graph.aL(); cursor.V; cursor.l())
                    {
                        rB node = cursor.D;
                        FFl.Gjp info = l.ch(node);
                        if (structure.YG(node))
                        {
                            info.a(true);
                        }
                        if (structure.V(node) != structure.o)
                        {
                            info.a(l.cA(structure.V(node)));
                        }
                    }
                    // i must be set before the sizing loop below, which iterates it.
                    // GroupSizeUpdater also walks this same list later.
                    owner.i = structure.m(structure.o);
                    // baseRadius is the mean of the settings' i() and b(); for example, 20 and 40
                    // give 30.
                    double baseRadius = g.i() * 0.5 + g.b() * 0.5;
                    for (FV cell = owner.i.a; cell != null; cell = cell.G())
                    {
                        rB group = (rB)cell.b;
                        if (!structure.YG(group) || l.cA(group).hx())
                        {
                            continue;
                        }
                        double areaSum = 0d;
                        rr children = structure.N(group);
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        for (FV child = children.K; child != null; child = child.b())
                        {
                            FFs childItem = l.cA((rB)child.b);
                            double childSize = childItem.ia();
                            areaSum += childSize * childSize * 3d;
                            double x = childItem.h1();
                            double y = childItem.h2();
                            double z = childItem.h3();
                            double childRadius = childItem.ia();
                            minX = MV.g(minX, x - childRadius, 571, 523);
                            maxX = Vh.b(maxX, x + childRadius, 503, 396);
                            minY = MV.g(minY, y - childRadius, 996, 980);
                            maxY = Vh.b(maxY, y + childRadius, 634, 513);
                            minZ = MV.g(minZ, z - childRadius, 781, 829);
                            maxZ = Vh.b(maxZ, z + childRadius, 256, 379);
                        }
                        double size = areaSum / (children.I + 1);
                        size = Ft.b(size, 262, 272) + baseRadius * 0.9;
                        size *= size;
                        double radius = Ft.b(size * children.I, 667, 653) * 0.5 + baseRadius;
                        FFl.Gjp groupInfo = l.ch(group);
                        // groupInfo.c receives the area-based radius scaled by 0.9. The value set
                        // through groupInfo.a comes separately from the children's current bounds.
                        groupInfo.c(radius * 0.9);
                        double extent = (maxX - minX) / 2d;
                        extent = Vh.b(extent, (maxY - minY) / 2d, 836, 831);
                        extent = Vh.b(extent, (maxZ - minZ) / 2d, 410, 481);
                        extent = Vh.b(50d, extent, 47, 84);
                        groupInfo.a(extent);
                    }
                }

                internal GroupInitializer(GroupSupport owner)
                {
                    this.owner = owner;
                }
            }
        }

        internal sealed class ParentAttraction : FFG
        {
            /// <summary>
            /// Pulls an item back toward its parent only once it is farther than half the parent's
            /// ib from the parent's position. Items with no parent, or whose parent reports hx, are
            /// left alone. The pull has length overshoot / halfSize: with ib 100 and distance 80,
            /// the overshoot is 30 and the pull is 30 / 50 = 0.6.
            /// </summary>
            public FFB yy(FFs g, FFr l, FFV n)
            {
                FFs parent = g.hy();
                if (parent == null || parent.hx())
                {
                    return n;
                }
                FFB position = g.h0();
                FFB parentPosition = parent.h0();
                double dx = parentPosition.ex() - position.ex();
                double dy = parentPosition.ez() - position.ez();
                double dz = parentPosition.e1() - position.e1();
                double distance = Ft.b(dx * dx + dy * dy + dz * dz, 57, 47);
                double overshoot = distance - parent.ib() * 0.5;
                if (overshoot < 0.001)
                {
                    return n;
                }
                double halfSize = parent.ib() * 0.5;
                if (halfSize == 0d)
                {
                    halfSize = 0.001;
                }
                double factor = overshoot / (halfSize * distance);
                // When the parent's ia exceeds its ib, the factor is also multiplied by Ft.b of
                // the ia / ib ratio.
                if (parent.ia() > parent.ib())
                {
                    factor *= Ft.b(parent.ia() / parent.ib(), 705, 727);
                }
                // This force is applied through n.yr, while the other forces in this class use
                // n.yX.
                n.yr(dx * factor, dy * factor, dz * factor);
                return n;
            }

            public ParentAttraction()
            {
            }
        }

        internal sealed class RepulsionForce : FFG
        {
            private int exponent = 2;

            public int Exponent
            {
                get { return exponent; }
                set { exponent = value; }
            }

            /// <summary>
            /// Compares the item with every other node in the simulation's graph, so each call
            /// costs time linear in the node count. A pair is skipped when the other item reports
            /// hx, or when the one reporting hz is an ancestor of the other, so a group does not
            /// push its own descendants away. The vector points from the other item toward this
            /// one.
            /// </summary>
            public FFB yy(FFs g, FFr l, FFV n)
            {
                rB node = g.h8();
                FFB position = g.h0();
                FrN simulation = l.d();
                double radius = g.ia();
                for (rl cursor = simulation.@do().aL(); cursor.V; cursor.l())
                {
                    rB other = cursor.D;
                    if (other == node)
                    {
                        continue;
                    }
                    FFs otherItem = simulation.cA(other);
                    if (otherItem.hx())
                    {
                        continue;
                    }
                    if (g.hz() && IsAncestor(g, otherItem))
                    {
                        continue;
                    }
                    if (otherItem.hz() && IsAncestor(otherItem, g))
                    {
                        continue;
                    }
                    FFB otherPosition = otherItem.h0();
                    double dx = position.ex() - otherPosition.ex();
                    double dy = position.ez() - otherPosition.ez();
                    double dz = position.e1() - otherPosition.e1();
                    // The gap subtracts both ia values from the center distance, so the push
                    // depends on the space between the two extents rather than on the distance
                    // between centers.
                    double distance = Ft.b(dx * dx + dy * dy + dz * dz, 663, 641);
                    // Coincident centers give no push, because the direction is undefined and
                    // dividing by a zero distance would produce infinities or NaN.
                    if (distance == 0d)
                    {
                        continue;
                    }
                    double otherRadius = otherItem.ia();
                    double gap = Vh.b(distance - (radius + otherRadius), 0.001, 928, 987);
                    double strength = l.b();
                    double factor;
                    // Exponent 2 gives a push of length strength squared over gap squared, so
                    // strength 10 and gap 5 give 100 / 25 = 4. Exponent 1 gives strength / gap =
                    // 2. Any other value passes strength / gap and the exponent to FrC.Y.
                    switch (exponent)
                    {
                        case 2:
                            factor = strength * strength / (gap * gap * distance);
                            break;
                        case 1:
                            factor = strength / (gap * distance);
                            break;
                        default:
                            factor = FrC.Y(strength / gap, exponent) / distance;
                            break;
                    }
                    n.yX(dx * factor, dy * factor, dz * factor);
                }
                return n;
            }

            public RepulsionForce()
            {
            }
        }

        internal sealed class SpringForce : FFG
        {
            private int exponent = 1;
            /// <summary>
            /// Both cross-group values are fixed at 1. Edges between items with different parents
            /// therefore always use the linear branch with the unscaled preferred length, whatever
            /// Exponent is set to.
            /// </summary>
            private readonly int crossGroupExponent = 1;
            private readonly double crossGroupLengthFactor = 1d;

            public int Exponent
            {
                get { return exponent; }
                set { exponent = value; }
            }

            /// <summary>
            /// Calls n.AJ() before the loop. Then, for each edge of the node, it adds a pull toward
            /// the other endpoint, scaled by the edge's preferred length from
            /// simulation.cs(edge).am(). Self-loops are skipped.
            /// </summary>
            public FFB yy(FFs g, FFr l, FFV n)
            {
                rB node = g.h8();
                FFB position = g.h0();
                FFs parent = g.hy();
                n.AJ();
                for (rF cursor = node.jY(); cursor.V; cursor.l())
                {
                    FZ edge = cursor.J;
                    rB other = edge.q(node);
                    if (other == node)
                    {
                        continue;
                    }
                    FrN simulation = l.d();
                    FFs otherItem = simulation.cA(other);
                    double length = simulation.cs(edge).am();
                    int power = exponent;
                    if (parent != otherItem.hy())
                    {
                        length *= crossGroupLengthFactor;
                        power = crossGroupExponent;
                        // Across groups, an edge between an item and one of its own ancestors or
                        // descendants is ignored when either end reports hz, so a group is not
                        // pulled by its members through such edges.
                        if (g.hz() || otherItem.hz())
                        {
                            if (IsAncestor(g, otherItem) || IsAncestor(otherItem, g))
                            {
                                continue;
                            }
                        }
                    }
                    FFB otherPosition = otherItem.h0();
                    double dx = otherPosition.ex() - position.ex();
                    double dy = otherPosition.ez() - position.ez();
                    double dz = otherPosition.e1() - position.e1();
                    double distance = Ft.b(dx * dx + dy * dy + dz * dz, 858, 844);
                    if (distance < 0.001)
                    {
                        continue;
                    }
                    // A zero length becomes 0.001 so that the divisions below stay finite.
                    if (length == 0d)
                    {
                        length = 0.001;
                    }
                    double factor;
                    // Power 1 gives a pull of length distance / length, and power 2 gives distance
                    // squared over length squared. With length 50 and distance 100, these are 2
                    // and 4.
                    switch (power)
                    {
                        case 2:
                            factor = distance / (length * length);
                            break;
                        case 1:
                            factor = 1d / length;
                            break;
                        default:
                            factor = FrC.Y(distance / length, power) / distance;
                            break;
                    }
                    n.yX(dx * factor, dy * factor, dz * factor);
                }
                return n;
            }

            public SpringForce()
            {
            }
        }
    }
}
