/*
 * Configures a force-directed layout in which cross link ends (nodes that an oG reports through B)
 * are pulled toward their partner nodes and sized after them. vv registers three AAj steps that
 * share one SBC. SBU builds the oG, flags the ends and passes partner data; SBT adapts the sizes
 * of the ends; the release step drops the oG. vv also adds two extra forces: SBx pulls a node
 * toward its hy partner and SBY pulls an end toward its partners. gx and gO supply the spring
 * force SBk and the repulsive force SBl, whose exponents ct, cu, cv and cw read and write.
 */
namespace E
{
    internal sealed partial class Ajs : AAQ
    {
        public override void vv(AAu settings)
        {
            // The base configuration is applied first, so the assignments below override it.
            base.vv(settings);
            settings.s = false;
            // One SBC is shared by the three steps and by the cross link force, which is how the
            // oG built in SBU reaches SBT, SBY and the release step.
            Ajs.SBC crossLinks = new Ajs.SBC();
            settings.b(crossLinks.a());
            settings.c(crossLinks.d());
            settings.j(crossLinks.b());
            // Both extra forces are wrapped in AAW with the same AAW.E, 0 and 200 arguments; SBC.c
            // yields the shared SBY.
            settings.a(new AAW(new Ajs.SBx(), AAW.E, 0, 200));
            settings.a(new AAW(crossLinks.c(), AAW.E, 0, 200));
        }

        ///  <summary>
        ///  Returns the spring force calculation for this configuration.
        ///  </summary>
        internal override AAk gx()
        {
            // A new SBk is returned on each call, so its spring exponent starts at 1 until cw
            // changes it.
            return new Ajs.SBk();
        }

        ///  <summary>
        ///  Returns the repulsive force calculation for this configuration.
        ///  </summary>
        internal override AAk gO()
        {
            // Each call yields a fresh SBl whose exponent starts at 2.
            return new Ajs.SBl();
        }

        ///  <summary>
        ///  Returns the exponent of the repulsive force.
        ///  </summary>
        public override int ct()
        {
            // The cast requires P.d() to yield an SBl; any other AAk makes it throw
            // InvalidCastException.
            return ((Ajs.SBl) ((AAk) this.P.d())).a();
        }

        ///  <summary>
        ///  Sets the exponent of the repulsive force.
        ///  </summary>
        public override void cu(int value)
        {
            ((Ajs.SBl) ((AAk) this.P.d())).a(value);
        }

        ///  <summary>
        ///  Returns the exponent of the spring force.
        ///  </summary>
        public override int cv()
        {
            // Same pattern on r, which must hold an SBk for the cast to succeed.
            return ((Ajs.SBk) ((AAk) this.r.d())).a();
        }

        ///  <summary>
        ///  Sets the exponent of the spring force.
        ///  </summary>
        public override void cw(int value)
        {
            ((Ajs.SBk) ((AAk) this.r.d())).a(value);
        }

        ///  <summary>
        ///  Acquires the monitor of the given object.
        ///  </summary>
        internal static void N<T0>(T0 target, int key, char check)
        {
            // Stores a value into a static table and then blocks in Monitor.Enter; each call must
            // be paired with a Monitor.Exit on the same object, as GraphCompletion.gN does in its
            // finally.
            QR.anf[322] = Ak.Yc[42];
            System.Threading.Monitor.Enter((object) target);
        }

        internal sealed partial class SBC
        {
            /// <summary>
            /// Cross link structure for the current graph; it is null when SBU built none or after
            /// the release step ran, and SBT and SBY then add nothing.
            /// </summary>
            internal oG U;
            internal AAj r;
            internal AAj G;
            internal AAk h;
            public SBC()
            {
                // These steps are created once per SBC and handed out by d, a and c.
                this.r = new Ajs.SBC.SBT(this);
                this.G = new Ajs.SBC.SBU(this);
                this.h = new Ajs.SBC.SBY(this);
            }

            public AAj d()
            {
                return this.r;
            }

            public AAj a()
            {
                return this.G;
            }

            public AAk c()
            {
                return this.h;
            }

            public AAj b()
            {
                // A fresh release step is created on every call; each one acts on this SBC's U.
                return new Ajs.SBC.CrossLinkRelease(this);
            }

            private sealed class CrossLinkRelease : AAj
            {
                private readonly Ajs.SBC owner;
                public CrossLinkRelease(Ajs.SBC owner)
                {
                    this.owner = owner;
                }

                public void RJ(AAh context, AAF state)
                {
                    // Calls h on the structure and then clears it, so forces evaluated afterwards
                    // see no cross links.
                    if (this.owner.U != null)
                    {
                        this.owner.U.h();
                        this.owner.U = null;
                    }
                }
            }

            ///  <summary>
            ///  Attracts a cross link end towards its partners, scaled by its own size.
            ///  </summary>
            internal sealed class SBY : AAk
            {
                private readonly Ajs.SBC owner;
                public AAo bb(AAI data, AAh context, AAM force)
                {
                    // Reads the shared oG, which is null unless SBU built one and the release step
                    // has not run since.
                    oG crossLinks = this.owner.U;
                    YG node = data.h8();
                    // Only nodes that the oG marks with B get this force; for every other node the
                    // force is returned untouched.
                    if (crossLinks != null && crossLinks.B(node))
                    {
                        AAo position = data.h0();
                        AYW nodeData = context.d();
                        double size = data.ia();
                        for (Ao cell = ((AI) crossLinks.Q(node)).S; cell != null; cell = cell.s())
                        {
                            YG partner = (YG) cell.W;
                            AAI partnerData = nodeData.pH(partner);
                            AAo partnerPosition = partnerData.h0();
                            double dx = (partnerPosition.ex() - position.ex());
                            double dy = (partnerPosition.ez() - position.ez());
                            double dz = (partnerPosition.e1() - position.e1());
                            double distance = Bz.V(dx * dx + dy * dy + dz * dz, 466, 413);
                            // Partners closer than 0.001 are skipped.
                            if (distance < 0.001)
                            {
                                continue;
                            }
                            int exponent = 1;
                            // A zero size becomes 0.001 so the division below stays finite; since
                            // size is not reread, the change also holds for later partners.
                            if (size == 0)
                            {
                                size = 0.001;
                            }
                            double factor;
                            // Exponent is fixed at 1, so the factor is 1 / size; with size 4, a
                            // partner 8 units along x adds (2, 0, 0).
                            switch (exponent)
                            {
                            case 2:
                                factor = distance / (size * size);
                                break;
                            case 1:
                                factor = 1d / size;
                                break;
                            default:
                                factor = AYt.o(distance / size, exponent) / distance;
                                break;
                            }
                            // bT receives one contribution per partner.
                            force.bT(dx * factor, dy * factor, dz * factor);
                        }
                    }
                    return force;
                }
                internal SBY(Ajs.SBC owner)
                {
                    this.owner = owner;
                }
            }

            ///  <summary>
            ///  Adapts the size of cross link ends to the extent of their partners.
            ///  </summary>
            internal sealed class SBT : AAj
            {
                private readonly Ajs.SBC owner;
                public void RJ(AAh context, AAF state)
                {
                    oG crossLinks = this.owner.U;
                    if (crossLinks != null)
                    {
                        // Walks the end list Q made by SBU, skipping nodes that are not ends and
                        // nodes whose data reports hx.
                        for (Ao cell = this.owner.Q.A; cell != null; cell = cell.j())
                        {
                            YG node = (YG) cell.W;
                            if (!crossLinks.B(node) || state.pH(node).hx())
                            {
                                continue;
                            }
                            YM partners = crossLinks.Q(node);
                            double minX = double.MaxValue;
                            double minY = double.MaxValue;
                            double minZ = double.MaxValue;
                            double maxX = double.MinValue;
                            double maxY = double.MinValue;
                            double maxZ = double.MinValue;
                            for (Ao partnerCell = ((AI) partners).S; partnerCell != null; partnerCell = partnerCell.s())
                            {
                                YG partner = (YG) partnerCell.W;
                                AAI partnerData = state.pH(partner);
                                double x = partnerData.h1();
                                double y = partnerData.h2();
                                double z = partnerData.h3();
                                double radius = partnerData.ia();
                                // Each partner adds its centre from h1, h2 and h3, plus and minus
                                // its ia, to the per-axis bounds.
                                minX = Ajd.U(minX, x - radius, 'ʀ', 'ˆ');
                                maxX = AYj.o(maxX, x + radius, 671, 721);
                                minY = Ajd.U(minY, y - radius, 'n', '(');
                                maxY = AYj.o(maxY, y + radius, 458, 388);
                                minZ = Ajd.U(minZ, z - radius, 'ϱ', 'η');
                                maxZ = AYj.o(maxZ, z + radius, 974, 896);
                            }
                            AAF.SAl info = state.pY(node);
                            // The half widths of the box on the three axes are folded together
                            // through AYj.o, and the result is then folded with 50.
                            double extent = (maxX - minX) / 2;
                            extent = AYj.o(extent, (maxY - minY) / 2, 597, 539);
                            extent = AYj.o(extent, (maxZ - minZ) / 2, 957, 1011);
                            extent = AYj.o(50, extent, 620, 546);
                            // The new size blends 40 percent of the old ia with 60 percent of the
                            // extent; for example, old 100 and extent 50 give 40 + 30 = 70.
                            info.a(info.ia() * 0.4 + extent * 0.6);
                        }
                    }
                }
                internal SBT(Ajs.SBC owner)
                {
                    this.owner = owner;
                }
            }

            ///  <summary>
            ///  Computes the graph of all cross link ends.
            ///  </summary>
            internal sealed class SBU : AAj
            {
                private readonly Ajs.SBC owner;
                public void RJ(AAh context, AAF state)
                {
                    // Both shared fields are cleared first, so a graph without cross links leaves
                    // the later steps with null.
                    this.owner.U = null;
                    this.owner.Q = null;
                    hY graph = state.@do();
                    // When oG.m rejects the graph, no oG is built; the cast requires the graph to
                    // be an algorithms Graph.
                    if (!(oG.m((zaldaNia.jalsaTro.Algorithms.Graph) graph)))
                    {
                        return;
                    }
                    oG crossLinks = new oG(graph);
                    this.owner.U = crossLinks;
                    for (Yu nodes = graph.SK(); nodes.r; nodes.v())
                    {
                        YG node = nodes.y;
                        AAF.SAl info = state.pY(node);
                        // Each end is flagged through a(true).
                        if (crossLinks.B(node))
                        {
                            info.a(true);
                        }
                        // When V returns something other than N, the data of the V node is passed
                        // to a.
                        if (crossLinks.V(node) != crossLinks.N)
                        {
                            info.a(state.pH(crossLinks.V(node)));
                        }
                    }
                    // Q is the list that y returns for N; SBT walks the same list later.
                    this.owner.Q = crossLinks.y(crossLinks.N);
                    // Spacing is the average of context.i() and context.b(); for example, 20 and
                    // 40 give 30.
                    double spacing = context.i() * 0.5 + context.b() * 0.5;
                    // Compute bounding box of cross link ends
                    for (Ao cell = this.owner.Q.A; cell != null; cell = cell.j())
                    {
                        YG node = (YG) cell.W;
                        if (!crossLinks.B(node) || state.pH(node).hx())
                        {
                            continue;
                        }
                        double sizeSum = 0;
                        YM partners = crossLinks.Q(node);
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        for (Ao partnerCell = ((AI) partners).S; partnerCell != null; partnerCell = partnerCell.s())
                        {
                            YG partner = (YG) partnerCell.W;
                            AAI partnerData = state.pH(partner);
                            double partnerSize = partnerData.ia();
                            // Each partner adds three times its size squared; two partners of size
                            // 10 give 600, which becomes 200 below when partners.m is 2 and the
                            // divisor is 3.
                            sizeSum += partnerSize * partnerSize * 3;
                            double x = partnerData.h1();
                            double y = partnerData.h2();
                            double z = partnerData.h3();
                            double radius = partnerData.ia();
                            minX = Ajd.U(minX, x - radius, '\u0325', '\u0363');
                            maxX = AYj.o(maxX, x + radius, 982, 920);
                            minY = Ajd.U(minY, y - radius, '\u0363', '\u0325');
                            maxY = AYj.o(maxY, y + radius, 276, 346);
                            minZ = Ajd.U(minZ, z - radius, '\u0099', 'ß');
                            maxZ = AYj.o(maxZ, z + radius, 904, 966);
                        }
                        double bodySize = sizeSum / (partners.m + 1); // average body size
                        // Bz.V of the average is padded by 0.9 times spacing and then squared
                        // before partners.m scales it.
                        bodySize = Bz.V(bodySize, 97, 46) + spacing * 0.9;
                        bodySize *= bodySize;
                        double stressSize = Bz.V(bodySize * partners.m, 255, 176) * 0.5 + spacing; // stress body size
                        AAF.SAl info = state.pY(node);
                        // c receives 90 percent of the stress size and a receives the extent,
                        // which is written directly here rather than blended as in SBT.
                        info.c(stressSize * 0.9);
                        double extent = (maxX - minX) / 2; // stress body extent
                        extent = AYj.o(extent, (maxY - minY) / 2, 234, 164);
                        extent = AYj.o(extent, (maxZ - minZ) / 2, 736, 686);
                        // The extent is folded with 50 through AYj.o, as in SBT.
                        extent = AYj.o(50, extent, 813, 867);
                        info.a(extent);
                    }
                }
                internal SBU(Ajs.SBC owner)
                {
                    this.owner = owner;
                }
            }
        }

        ///  <summary>
        ///  Attracts a node towards its cross link partner.
        ///  </summary>
        internal sealed class SBx : AAk
        {
            /// <summary>
            /// Pulls the node toward the partner data from hy, and does nothing when there is none
            /// or the partner reports hx.
            /// </summary>
            public AAo bb(AAI data, AAh context, AAM force)
            {
                AAI partner = data.hy();
                if (partner != null && !partner.hx())
                {
                    AAo position = data.h0();
                    AAo partnerPosition = partner.h0();
                    double dx = partnerPosition.ex() - position.ex();
                    double dy = partnerPosition.ez() - position.ez();
                    double dz = partnerPosition.e1() - position.e1();
                    double distance = Bz.V(dx * dx + dy * dy + dz * dz, 772, 843);
                    // Distance is measured to the partner's surface, taken as half its ib; a node
                    // already within it gets no force.
                    double gap = distance - partner.ib() * 0.5;
                    if (gap < 0.001)
                    {
                        return force;
                    }
                    double length = partner.ib() * 0.5;
                    int exponent = 1;
                    if (length == 0)
                    {
                        length = 0.001;
                    }
                    double factor;
                    // Exponent is fixed at 1. Distance 10 and ib 8 give length 4, gap 6 and factor
                    // 6 / (4 * 10) = 0.15, so a partner 10 units along x adds (1.5, 0, 0).
                    switch (exponent)
                    {
                    case 2:
                        factor = gap * gap / (length * length * distance);
                        break;
                    case 1:
                        factor = gap / (length * distance);
                        break;
                    default:
                        factor = AYt.o(gap / length, exponent) / distance;
                        break;
                    }
                    // When the partner's ia exceeds its ib, the pull grows by Bz.V of the ratio ia
                    // / ib.
                    if (partner.ia() > partner.ib())
                    {
                        factor *= Bz.V(partner.ia() / partner.ib(), 895, 816);
                    }
                    // Applied with bN, whereas the other forces here use bT.
                    force.bN(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }
        }

        ///  <summary>
        ///  Performing a force calculation similar to an electrical force.
        ///  </summary>
        internal sealed class SBl : AAk
        {
            /// <summary>
            /// Default exponent 2 gives an inverse-square repulsion; ct and cu read and write it.
            /// </summary>
            private int exponent = 2;
            [System.Runtime.CompilerServices.SpecialName]
            public int a()
            {
                return this.exponent;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void a(int value)
            {
                this.exponent = value;
            }
            public AAo bb(AAI data, AAh context, AAM force)
            {
                YG node = data.h8();
                AAo position = data.h0();
                AYW nodeData = context.d();
                double size = data.ia();
                // Every node of the graph is compared with this one, so one call costs time linear
                // in the node count.
                for (Yu nodes = nodeData.@do().SK(); nodes.r; nodes.v())
                {
                    YG other = nodes.y;
                    if (other == node)
                    {
                        continue;
                    }
                    AAI otherData = nodeData.pH(other);
                    // Nodes whose data reports hx exert no repulsion.
                    if (otherData.hx())
                    {
                        continue;
                    }
                    // Pairs linked through an hy chain in either direction do not repel. Each
                    // chain is walked only when the node being searched for reports hz.
                    bool linked = false;
                    if (data.hz())
                    {
                        for (AAI link = otherData.hy(); link != null; link = link.hy())
                        {
                            if (link == data)
                            {
                                linked = true;
                                break;
                            }
                        }
                    }
                    if (!linked && otherData.hz())
                    {
                        for (AAI link = data.hy(); link != null; link = link.hy())
                        {
                            if (link == otherData)
                            {
                                linked = true;
                                break;
                            }
                        }
                    }
                    if (linked)
                    {
                        continue;
                    }
                    AAo otherPosition = otherData.h0();
                    double dx = position.ex() - otherPosition.ex();
                    double dy = position.ez() - otherPosition.ez();
                    double dz = position.e1() - otherPosition.e1();
                    double distance = Bz.V(dx * dx + dy * dy + dz * dz, 86, 25);
                    // Coincident nodes are skipped, since dx, dy and dz are all zero.
                    if (distance == 0)
                    {
                        continue;
                    }
                    double otherSize = otherData.ia();
                    // Gap is the space between the two node boundaries, using ia as radii, folded
                    // with 0.001 through AYj.o.
                    double gap = AYj.o(distance - (size + otherSize), 0.001, 716, 642); // minimum for not reaching other node nor bend
                    double strength = context.b();
                    double factor;
                    // Dividing by distance turns dx, dy, dz into a unit direction, so exponent 2
                    // yields magnitude (strength / gap)^2. Strength 10, gap 5 and distance 20 give
                    // factor 100 / (25 * 20) = 0.2, and a node 20 units away along x is pushed by
                    // 4.
                    switch (this.exponent)
                    {
                    case 2:
                        factor = strength * strength / (gap * gap * distance);
                        break;
                    case 1:
                        factor = strength / (gap * distance);
                        break;
                    default:
                        factor = AYt.o(strength / gap, this.exponent) / distance;
                        break;
                    }
                    force.bT(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }

            internal static bool K<T0, T1>(T0 first, T1 second, System.StringComparison comparison, int key, int check) where T0 : class where T1 : class
            {
                // Both arguments are cast to string; a non-string throws InvalidCastException and
                // a null first argument throws NullReferenceException.
                return ((string) (object) first).Equals((string) (object) second, comparison);
            }
        }

        ///  <summary>
        ///  Computes the spring force, i.e. the attracting force between adjacent nodes.
        ///  </summary>
        internal sealed class SBk : AAk
        {
            /// <summary>
            /// Exponent used for edges between nodes that share the same hy partner; cv and cw read
            /// and write it.
            /// </summary>
            private int springExponent = 1;
            /// <summary>
            /// For edges whose ends have different hy partners, these two values replace the
            /// exponent and scale the length; both start at 1.
            /// </summary>
            private int crossLinkExponent = 1;
            private double crossLinkFactor = 1;
            [System.Runtime.CompilerServices.SpecialName]
            public int a()
            {
                return this.springExponent;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void a(int value)
            {
                this.springExponent = value;
            }
            public AAo bb(AAI data, AAh context, AAM force)
            {
                YG node = data.h8();
                AAo position = data.h0();
                AAI partner = data.hy();
                // force.gk is called before any contribution is added.
                force.gk();
                for (Yo edges = node.z(); edges.r; edges.v())
                {
                    Az edge = edges.l;
                    YG neighbor = edge.y(node); // adjacent node
                    if (neighbor == node)
                    {
                        continue; // ignore self-loop
                    }
                    AYW nodeData = context.d();
                    AAI neighborData = nodeData.pH(neighbor);
                    double length = nodeData.pE(edge).am(); // desired spring length
                    int exponent = this.springExponent;
                    AAI neighborPartner = neighborData.hy();
                    // Edges between nodes with different partners use the cross link factor and
                    // exponent. Such an edge is dropped entirely when either end reports hz and
                    // one side's hy chain reaches the other.
                    if (partner != neighborPartner)
                    {
                        length *= this.crossLinkFactor;
                        exponent = this.crossLinkExponent;
                        if (data.hz() || neighborData.hz())
                        {
                            bool linked = false;
                            for (AAI link = neighborData.hy(); link != null; link = link.hy())
                            {
                                if (link == data)
                                {
                                    linked = true;
                                    break;
                                }
                            }
                            if (!linked)
                            {
                                for (AAI link = partner; link != null; link = link.hy())
                                {
                                    if (link == neighborData)
                                    {
                                        linked = true;
                                        break;
                                    }
                                }
                            }
                            if (linked)
                            {
                                continue;
                            }
                        }
                    }
                    AAo neighborPosition = neighborData.h0();
                    double dx = (neighborPosition.ex() - position.ex());
                    double dy = (neighborPosition.ez() - position.ez());
                    double dz = (neighborPosition.e1() - position.e1());
                    double distance = Bz.V(dx * dx + dy * dy + dz * dz, 561, 638); // distance between the nodes
                    // Neighbours closer than 0.001 contribute nothing.
                    if (distance < 0.001)
                    {
                        continue;
                    }
                    if (length == 0)
                    {
                        length = 0.001;
                    }
                    double factor;
                    // Exponent 1 gives a pull of magnitude distance / length along the edge, and
                    // exponent 2 gives (distance / length)^2. With length 50 and a neighbour 100
                    // units along x, they add (2, 0, 0) and (4, 0, 0).
                    switch (exponent)
                    {
                    case 2:
                        factor = distance / (length * length);
                        break;
                    case 1:
                        factor = 1d / length;
                        break;
                    default:
                        factor = AYt.o(distance / length, this.springExponent) / distance;
                        break;
                    }
                    force.bT(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }
        }
    }
}
