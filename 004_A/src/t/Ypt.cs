/*
 * Adds group-aware forces for nested graphs to the Yfv force model. boM builds a Gt grouping of
 * the graph, marks the group nodes and sets their sizes from their members. bok then adjusts those
 * sizes, boV pulls each group node toward its members, and bou pulls each child toward its parent.
 * bon and boR, returned by Je and JN, push nodes apart and pull them along edges, skipping any
 * pair where one node is an ancestor of the other. UU wires these into the Yfk configuration. The
 * handlers and boV all share the k and p fields of one boI, which the reset handler clears.
 */
namespace T
{

    internal sealed partial class Ypt : Yfv
    {

        /// <summary>
        /// The base configuration is applied first, so the settings below override it. All three
        /// YYR handlers and the boV force come from one boI, so they share its k and p. Both YfG
        /// entries use YfG.cch with 0.0 and 200.0.
        /// </summary>
        public override void UU(Yfk g)
        {
            base.UU(g);
            g.C = false;
            boI handlers = new boI();
            g.b(handlers.a());
            g.c(handlers.d());
            g.j(handlers.b());
            g.a(new YfG(new bou(), YfG.cch, 0.0, 200.0));
            g.a(new YfG(handlers.c(), YfG.cch, 0.0, 200.0));
        }

        /// <summary>
        /// The force objects created here are reached again through r.d() and J.d() by cv/cw and
        /// ct/cu.
        /// </summary>
        internal override YfN JN()
        {
            return new boR();
        }

        internal override YfN Je()
        {
            return new bon();
        }

        public override int ct()
        {
            // J.d() must return the bon that Je creates, or the cast throws InvalidCastException.
            // The value chosen selects a case of the factor switch in bon.xx.
            return ((bon) J.d()).a();
        }

        public override void cu(int value)
        {
            ((bon) J.d()).a(value);
        }

        public override int cv()
        {
            return ((boR) r.d()).a();
        }

        public override void cw(int value)
        {
            ((boR) r.d()).a(value);
        }

        internal sealed partial class boI
        {

            /// <summary>
            /// The Gt of the current graph, built by boM and cleared by the reset handler. boV and
            /// bok do nothing while it is null.
            /// </summary>
            internal Gt k;
            internal YYR X;
            internal YYR M;
            internal YfN cfy;

            public boI()
            {
                this.X = new bok(this);
                this.M = new boM(this);
                this.cfy = new boV(this);
            }

            public YYR d()
            {
                return this.X;
            }

            public YYR a()
            {
                return this.M;
            }

            public YfN c()
            {
                return this.cfy;
            }

            /// <summary>
            /// Returns a new ResetHandler on every call, while the other accessors return the same
            /// instance each time.
            /// </summary>
            public YYR b()
            {
                return new ResetHandler(this);
            }

            private sealed class ResetHandler : YYR
            {

                private readonly boI owner;

                public ResetHandler(boI owner)
                {
                    this.owner = owner;
                }

                public void Lb(YYD context, YYJ model)
                {
                    // Calls B on the Gt before dropping it. Nulling k stops boV and bok from
                    // acting until boM builds a new grouping.
                    if (this.owner.k != null)
                    {
                        this.owner.k.B();
                        this.owner.k = null;
                    }
                }
            }

            internal sealed class boV : YfN
            {

                private readonly boI owner;

                /// <summary>
                /// Only group nodes get this force: the sum, over the members, of the offset from
                /// the group to each member times 1/radius. For radius 20 and a member 10 units
                /// away along x, the added vector is (0.5, 0, 0). Members closer than 0.001 are
                /// skipped, and a radius of 0 is replaced with 0.001.
                /// </summary>
                public YYw xx(YYl item, YYD context, YYZ force)
                {
                    Gt groups = this.owner.k;
                    fU node = item.h8();
                    if (groups != null && groups.i(node))
                    {
                        YYw position = item.h0();
                        YvG graph = context.d();
                        double radius = item.ia();
                        for (YN member = ((Yi) groups.P(node)).k; member != null; member = member.g())
                        {
                            YYl other = graph.vR((fU) member.a);
                            YYw otherPosition = other.h0();
                            double dx = otherPosition.ex() - position.ex();
                            double dy = otherPosition.ez() - position.ez();
                            double dz = otherPosition.e1() - position.e1();
                            double distance = OJ.V(dx * dx + dy * dy + dz * dz, 545, 537);
                            if (distance < 0.001)
                            {
                                continue;
                            }

                            // exponent is set to 1 here, so only the case 1 branch runs, and
                            // factor does not depend on distance.
                            int exponent = 1;
                            if (radius == 0.0)
                            {
                                radius = 0.001;
                            }

                            double factor;
                            switch (exponent)
                            {
                                case 2:
                                    factor = distance / (radius * radius);
                                    break;
                                case 1:
                                    factor = 1.0 / radius;
                                    break;
                                default:
                                    factor = Yvc.s(distance / radius, exponent) / distance;
                                    break;
                            }

                            force.xC(dx * factor, dy * factor, dz * factor);
                        }
                    }

                    return force;
                }

                internal boV(boI owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class bok : YYR
            {

                private readonly boI owner;

                public void Lb(YYD context, YYJ model)
                {
                    Gt groups = this.owner.k;
                    if (groups == null)
                    {
                        return;
                    }

                    // Walks the node list that boM stored in owner.p, skipping non-group nodes and
                    // nodes for which hx is true. Each group's box is its members' positions
                    // widened by each member's radius on every side.
                    for (YN cell = this.owner.p.m; cell != null; cell = cell.A())
                    {
                        fU node = (fU) cell.a;
                        if (!groups.i(node) || model.vR(node).hx())
                        {
                            continue;
                        }

                        fG members = groups.P(node);
                        // The bounds start at opposite extremes so that the first member sets the
                        // box.
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        for (YN member = ((Yi) members).k; member != null; member = member.g())
                        {
                            YYl memberItem = model.vR((fU) member.a);
                            double x = memberItem.h1();
                            double y = memberItem.h2();
                            double z = memberItem.h3();
                            double memberRadius = memberItem.ia();
                            minX = Yts.J(minX, x - memberRadius, 136, '\u00A7');
                            maxX = YYY.bYn.c(maxX, x + memberRadius, 285, 298);
                            minY = Yts.J(minY, y - memberRadius, 459, '\u01E4');
                            maxY = YYY.bYn.c(maxY, y + memberRadius, 135, 176);
                            minZ = Yts.J(minZ, z - memberRadius, 120, 'W');
                            maxZ = YYY.bYn.c(maxZ, z + memberRadius, 1010, 965);
                        }

                        YYJ.bsn info = model.vf(node);
                        // extent starts as half the largest side of the box and is then combined
                        // with 50.0 through YYY.bYn.c.
                        double extent = (maxX - minX) / 2.0;
                        extent = YYY.bYn.c(extent, (maxY - minY) / 2.0, 786, 805);
                        extent = YYY.bYn.c(extent, (maxZ - minZ) / 2.0, 616, 607);
                        extent = YYY.bYn.c(50.0, extent, 669, 682);
                        // The new value blends 40% of the current ia() with 60% of extent. For
                        // example, ia 100 and extent 50 give 40 + 30 = 70, so the size changes
                        // gradually instead of jumping.
                        info.a(info.ia() * 0.4 + extent * 0.6);
                    }
                }

                internal bok(boI owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class boM : YYR
            {

                private readonly boI owner;

                public void Lb(YYD context, YYJ model)
                {
                    // Both shared fields are cleared first, so when Gt.l is false for the graph,
                    // the other handlers are left with no grouping.
                    this.owner.k = null;
                    this.owner.p = null;
                    vt graph = model.@do();
                    if (!Gt.l(graph))
                    {
                        return;
                    }

                    Gt groups = new Gt(graph);
                    this.owner.k = groups;
                    for (fN cursor = graph.xG(); cursor.X; cursor.v())
                    {
                        fU node = cursor.T;
                        YYJ.bsn info = model.vf(node);
                        // Every group node is flagged with info.a(true). Every node whose Y
                        // differs from groups.X is also given the YYl of Y(node) through info.a.
                        if (groups.i(node))
                        {
                            info.a(true);
                        }

                        if (!ReferenceEquals(groups.Y(node), groups.X))
                        {
                            info.a(model.vR(groups.Y(node)));
                        }
                    }

                    this.owner.p = groups.F(groups.X);
                    // padding is the mean of context.i() and context.b(); it is added both inside
                    // the square root term and to the final radius below.
                    double padding = context.i() * 0.5 + context.b() * 0.5;
                    for (YN cell = this.owner.p.m; cell != null; cell = cell.A())
                    {
                        fU node = (fU) cell.a;
                        if (!groups.i(node) || model.vR(node).hx())
                        {
                            continue;
                        }

                        double area = 0.0;
                        fG members = groups.P(node);
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        for (YN member = ((Yi) members).k; member != null; member = member.g())
                        {
                            YYl memberItem = model.vR((fU) member.a);
                            double size = memberItem.ia();
                            // area sums 3·size² over the members; two members of size 10 give 600.
                            area += size * size * 3.0;
                            double x = memberItem.h1();
                            double y = memberItem.h2();
                            double z = memberItem.h3();
                            double memberRadius = memberItem.ia();
                            minX = Yts.J(minX, x - memberRadius, 799, '\u0330');
                            maxX = YYY.bYn.c(maxX, x + memberRadius, 75, 124);
                            minY = Yts.J(minY, y - memberRadius, 245, '\u00DA');
                            maxY = YYY.bYn.c(maxY, y + memberRadius, 80, 103);
                            minZ = Yts.J(minZ, z - memberRadius, 423, '\u0188');
                            maxZ = YYY.bYn.c(maxZ, z + memberRadius, 64, 119);
                        }

                        // Dividing by members.X + 1 keeps the result finite when the group is
                        // empty; 600 over 2 + 1 gives 200.
                        double span = area / (members.X + 1);
                        span = OJ.V(span, 585, 625) + padding * 0.9;
                        span *= span;
                        double radius = OJ.V(span * members.X, 5, 61) * 0.5 + padding;
                        YYJ.bsn groupInfo = model.vf(node);
                        // The radius is stored scaled by 0.9 through c. The box extent, combined
                        // with 50.0, is stored through a, and bok later blends that value.
                        groupInfo.c(radius * 0.9);
                        double extent = (maxX - minX) / 2.0;
                        extent = YYY.bYn.c(extent, (maxY - minY) / 2.0, 136, 191);
                        extent = YYY.bYn.c(extent, (maxZ - minZ) / 2.0, 246, 193);
                        extent = YYY.bYn.c(50.0, extent, 382, 329);
                        groupInfo.a(extent);
                    }
                }

                internal boM(boI owner)
                {
                    this.owner = owner;
                }
            }
        }

        internal sealed class bou : YfN
        {

            /// <summary>
            /// Pulls a node toward its parent only when the parent exists, hx is false for it, and
            /// the node is at least parent.ib()/2 + 0.001 from the parent. With exponent 1,
            /// distance 60 and ib 80 give gap 20 and scale 40, so factor = 20/(40·60).
            /// </summary>
            public YYw xx(YYl item, YYD context, YYZ force)
            {
                YYl parent = item.hy();
                if (parent != null && !parent.hx())
                {
                    YYw position = item.h0();
                    YYw parentPosition = parent.h0();
                    double dx = parentPosition.ex() - position.ex();
                    double dy = parentPosition.ez() - position.ez();
                    double dz = parentPosition.e1() - position.e1();
                    double distance = OJ.V(dx * dx + dy * dy + dz * dz, 616, 592);
                    double gap = distance - parent.ib() * 0.5;
                    if (gap < 0.001)
                    {
                        return force;
                    }

                    double scale = parent.ib() * 0.5;
                    int exponent = 1;
                    if (scale == 0.0)
                    {
                        scale = 0.001;
                    }

                    double factor;
                    switch (exponent)
                    {
                        case 2:
                            factor = gap * gap / (scale * scale * distance);
                            break;
                        case 1:
                            factor = gap / (scale * distance);
                            break;
                        default:
                            factor = Yvc.s(gap / scale, exponent) / distance;
                            break;
                    }

                    // When the parent's ia exceeds its ib, the pull is made larger by OJ.V of
                    // their ratio.
                    if (parent.ia() > parent.ib())
                    {
                        factor *= OJ.V(parent.ia() / parent.ib(), 996, 988);
                    }

                    // The vector is added with xq, not with the xC that the other forces use.
                    force.xq(dx * factor, dy * factor, dz * factor);
                }

                return force;
            }

        }

        internal sealed class bon : YfN
        {

            internal static int[] Jt;

            public int a()
            {
                return this.power;
            }

            public void a(int value)
            {
                this.power = value;
            }

            /// <summary>
            /// Visits every node of the graph for each item, so the cost is linear in node count
            /// per call. It skips the item itself, nodes for which hx is true, and any pair where
            /// one is an ancestor of the other through hy. The ancestor walk is only made from the
            /// side whose hz is true.
            /// </summary>
            public YYw xx(YYl item, YYD context, YYZ force)
            {
                fU node = item.h8();
                YYw position = item.h0();
                YvG graph = context.d();
                double radius = item.ia();
                for (fN cursor = graph.@do().xG(); cursor.X; cursor.v())
                {
                    fU otherNode = cursor.T;
                    if (ReferenceEquals(otherNode, node))
                    {
                        continue;
                    }

                    YYl other = graph.vR(otherNode);
                    if (other.hx())
                    {
                        continue;
                    }

                    bool related = false;
                    if (item.hz())
                    {
                        for (YYl ancestor = other.hy(); ancestor != null; ancestor = ancestor.hy())
                        {
                            if (ReferenceEquals(ancestor, item))
                            {
                                related = true;
                                break;
                            }
                        }
                    }

                    if (!related && other.hz())
                    {
                        for (YYl ancestor = item.hy(); ancestor != null; ancestor = ancestor.hy())
                        {
                            if (ReferenceEquals(ancestor, other))
                            {
                                related = true;
                                break;
                            }
                        }
                    }

                    if (related)
                    {
                        continue;
                    }

                    YYw otherPosition = other.h0();
                    // The offset points from the other node to the item, so the added vector
                    // pushes the item away.
                    double dx = position.ex() - otherPosition.ex();
                    double dy = position.ez() - otherPosition.ez();
                    double dz = position.e1() - otherPosition.e1();
                    double distance = OJ.V(dx * dx + dy * dy + dz * dz, 773, 829);
                    if (distance == 0.0)
                    {
                        continue;
                    }

                    double otherRadius = other.ia();
                    // gap is the space left between the two radii. Combining it with 0.001 keeps
                    // the divisor above zero when the nodes overlap.
                    double gap = YYY.bYn.c(distance - (radius + otherRadius), 0.001, 533, 546);
                    double strength = context.b();
                    double factor;
                    // power defaults to 2. For example, strength 10 and gap 5 give factor =
                    // 100/(25·distance).
                    switch (this.power)
                    {
                        case 2:
                            factor = strength * strength / (gap * gap * distance);
                            break;
                        case 1:
                            factor = strength / (gap * distance);
                            break;
                        default:
                            factor = Yvc.s(strength / gap, this.power) / distance;
                            break;
                    }

                    force.xC(dx * factor, dy * factor, dz * factor);
                }

                return force;
            }

            /// <summary>
            /// Default of 2 selects the inverse-square case; Ypt.cu changes it through J.d().
            /// </summary>
            private int power = 2;
        }

        internal sealed class boR : YfN
        {

            public int a()
            {
                return this.power;
            }

            public void a(int value)
            {
                this.power = value;
            }

            /// <summary>
            /// Calls JK on force before summing. Each incident edge pulls the item toward the
            /// opposite endpoint, and self-loops are skipped. When the other node has a different
            /// parent, the weight is multiplied by foreignFactor and foreignPower is used. If
            /// either end also has hz set, the edge is skipped when one end is an ancestor of the
            /// other.
            /// </summary>
            public YYw xx(YYl item, YYD context, YYZ force)
            {
                fU node = item.h8();
                YYw position = item.h0();
                YYl parent = item.hy();
                force.JK();
                for (fp cursor = node.t(); cursor.X; cursor.v())
                {
                    YZ edge = cursor.k;
                    fU opposite = edge.M(node);
                    if (ReferenceEquals(opposite, node))
                    {
                        continue;
                    }

                    YvG graph = context.d();
                    YYl other = graph.vR(opposite);
                    double weight = graph.vS(edge).am();
                    int exponent = this.power;
                    if (!ReferenceEquals(parent, other.hy()))
                    {
                        weight *= this.foreignFactor;
                        exponent = this.foreignPower;
                        if (item.hz() || other.hz())
                        {
                            bool related = false;
                            for (YYl ancestor = other.hy(); ancestor != null; ancestor = ancestor.hy())
                            {
                                if (ReferenceEquals(ancestor, item))
                                {
                                    related = true;
                                    break;
                                }
                            }

                            if (!related)
                            {
                                for (YYl ancestor = parent; ancestor != null; ancestor = ancestor.hy())
                                {
                                    if (ReferenceEquals(ancestor, other))
                                    {
                                        related = true;
                                        break;
                                    }
                                }
                            }

                            if (related)
                            {
                                continue;
                            }
                        }
                    }

                    // The offset points from the item to the other node, so the added vector
                    // attracts.
                    YYw otherPosition = other.h0();
                    double dx = otherPosition.ex() - position.ex();
                    double dy = otherPosition.ez() - position.ez();
                    double dz = otherPosition.e1() - position.e1();
                    double distance = OJ.V(dx * dx + dy * dy + dz * dz, 281, 289);
                    if (distance < 0.001)
                    {
                        continue;
                    }

                    if (weight == 0.0)
                    {
                        weight = 0.001;
                    }

                    // With exponent 1, distance 30 and weight 10, factor is 0.1, so the added
                    // vector is one tenth of the offset. Exponent 2 gives distance/weight² = 0.3.
                    double factor;
                    switch (exponent)
                    {
                        case 2:
                            factor = distance / (weight * weight);
                            break;
                        case 1:
                            factor = 1.0 / weight;
                            break;
                        default:
                            factor = Yvc.s(distance / weight, this.power) / distance;
                            break;
                    }

                    force.xC(dx * factor, dy * factor, dz * factor);
                }

                return force;
            }

            /// <summary>
            /// Default of 1 selects the case that divides by weight alone; Ypt.cw changes it
            /// through r.d().
            /// </summary>
            private int power = 1;

            /// <summary>
            /// With foreignPower 1 and foreignFactor 1.0, edges between nodes with different
            /// parents use the same formula as sibling edges; only the ancestor check differs.
            /// </summary>
            private int foreignPower = 1;

            private double foreignFactor = 1.0;
        }
    }
}
