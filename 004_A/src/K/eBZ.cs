/*
 * Builds a three-dimensional force model for nested node groups. gO creates one eUp and registers
 * its setup, update and release steps plus two extra forces. Mz and XJ supply the edge force eUD
 * and the pairwise force eUW, whose exponents ct/cu and cv/cw expose. eUp owns the state H and G,
 * shared by all of its steps: eUt builds them and computes per-group values, eUa recomputes them
 * on later steps, eUU acts on group nodes, and ReleaseGroupingStep clears H. Each force works out
 * one offset vector per pair and scales it by a factor chosen by an exponent of 1, 2 or another
 * value.
 */
using System;
using System.Runtime.CompilerServices;

namespace K
{
    using System;
    using System.Xml;
    
    internal sealed partial class eBZ : eIv
    {
        /// <summary>
        /// The base setup runs first, then C is set to false. The eUp steps are handed over in this
        /// order: its setup step to b, its per-step update to c, and its release step to F.
        /// </summary>
        public override void gO(eID configuration)
        {
            base.gO(configuration);
            configuration.C = false;
            // One instance serves the whole configuration. a() returns eUt, d() returns eUa, c()
            // returns eUU and b() returns a new ReleaseGroupingStep, and all of them hold a
            // reference back to this eUp, so they read and write the same H and G.
            eBZ.eUp grouping = new eBZ.eUp();
            configuration.b(grouping.a());
            configuration.c(grouping.d());
            configuration.F(grouping.b());
            // eUR keeps no shared state, so a new instance is wrapped here. The eUU added on the
            // next line comes from the grouping, so it sees the H that the setup step fills.
            configuration.a((eIX) (new eIS(new eBZ.eUR(), eIS.Y, 0, 200)));
            configuration.a((eIX) (new eIS(grouping.c(), eIS.Y, 0, 200)));
        }
        
        
        /// <summary>
        /// Supplies the edge force eUD; cv and cw cast this.v.d() to this type to reach its
        /// exponent.
        /// </summary>
        internal override eIX Mz()
        {
            return new eBZ.eUD();
        }
        
        
        /// <summary>
        /// Supplies the pairwise force eUW; ct and cu cast base.r.d() to this type to reach its
        /// exponent.
        /// </summary>
        internal override eIX XJ()
        {
            return new eBZ.eUW();
        }
        
        /// <summary>
        /// Returns the eUW exponent, which is 2 unless changed. The cast throws
        /// InvalidCastException unless base.r.d() returns an eUW.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public override int ct()
        {
            return ((eBZ.eUW) (base.r.d())).a();
        }

        /// <summary>
        /// Any value other than 1 or 2 makes eUW compute its factor as eek.j(strength / gap,
        /// exponent) / distance.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public override void cu(int value)
        {
            ((eBZ.eUW) (base.r.d())).a(value);
        }
        
        /// <summary>
        /// Returns the eUD exponent, which is 1 unless changed. The cast throws
        /// InvalidCastException unless this.v.d() returns an eUD.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public override int cv()
        {
            return ((eBZ.eUD) (this.v.d())).a();
        }

        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public override void cw(int value)
        {
            ((eBZ.eUD) (this.v.d())).a(value);
        }
        
        
        /// <summary>
        /// The loop starts in the default case, which sets round to 0. State 0 then tests ((salt ^
        /// key) - 43) ^ round. When salt ^ key is 43 the method reads document.DocumentElement and
        /// returns it cast to XmlElement. Example: key 40 and salt 3 give 40 ^ 3 = 43, so the
        /// states run 0, 11, 7, 3, 1. Any other input sets element to null and takes its next state
        /// from bytes[83].
        /// </summary>
        internal static System.Xml.XmlElement r<TDocument>(TDocument document, short key, short salt) where TDocument : System.Xml.XmlDocument
        {
            object element = null;
            int parity = 0;
            int round = 0;
            byte[] bytes = Wv.Pq;
            char[] chars = eUZ.eWJ.Pu;
            int[] numbers = eea.dP;
            int state = 2;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    {
                        state = ((salt ^ key) - 43 ^ round) == 0 ? 11 : 4;
                        break;
                    }

                    case 1:
                    {
                        return element as System.Xml.XmlElement;
                    }

                    case 3:
                    {
                        // parity is key * key + key, the product of two consecutive integers, so
                        // it stays even even under int wraparound, and this case moves on to state
                        // 1.
                        state = parity % 2 != 0 ? chars[238] - chars[238] : 1;
                        break;
                    }

                    case 4:
                    case 9:
                    {
                        element = null;
                        state = bytes[83];
                        break;
                    }

                    case 5:
                    case 7:
                    {
                        round++;
                        parity = key * key;
                        parity = key + parity;
                        state = 3;
                        break;
                    }

                    case 6:
                    case 10:
                    {
                        state = numbers[194] - 23441;
                        break;
                    }

                    case 11:
                    {
                        element = document.DocumentElement;
                        state = 7;
                        break;
                    }

                    default:
                    {
                        round = 0;
                        state = 0;
                        break;
                    }
                }
            }
        }
        
        
        
        internal sealed partial class eUp
        {
            /// <summary>
            /// H is the grouping that eUt builds for the current run. It stays null when QL.mg
            /// rejects the graph, and eUa, eUU and ReleaseGroupingStep all do nothing while it is
            /// null.
            /// </summary>
            internal QL H;
            internal eIM S;
            internal eIM X;
            internal eIX k;
            /// <summary>
            /// Each cached step is created once with a back reference. As a result d(), a() and c()
            /// return the same objects on every call, while b() creates a new object each time.
            /// </summary>
            public eUp()
            {
                S = new eBZ.eUp.eUa(this);
                X = new eBZ.eUp.eUt(this);
                k = new eBZ.eUp.eUU(this);
            }
            
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public eIM d()
            {
                return S;
            }
            
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public eIM a()
            {
                return X;
            }
            
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public eIX c()
            {
                return k;
            }
            
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public eIM b()
            {
                return new eBZ.eUp.ReleaseGroupingStep(this);
            }
            
            private sealed class ReleaseGroupingStep : eIM
            {
                private readonly eBZ.eUp owner;
                public ReleaseGroupingStep(eBZ.eUp owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// Calls H.j() once and then sets H to null, so running this step twice calls j()
                /// only once. G is left unchanged.
                /// </summary>
                public void Nr(eIU context, eIa state)
                {
                    if (owner.H != null)
                    {
                        owner.H.j();
                        owner.H = null;
                    }
                }
            }
            
            internal sealed class eUU : eIX
            {
                private readonly eBZ.eUp owner;
                /// <summary>
                /// Acts only on nodes that H.Z accepts. For each node in H.p of that node, it
                /// passes the offset from this node to that one, scaled by a factor, to force.rP.
                /// Offsets whose eCR.eaO.G length is under 0.001 are skipped.
                /// </summary>
                public eIp rr(eIR node, eIU context, eIW force)
                {
                    QL grouping = owner.H;
                    BW graphNode = node.h8();
                    if (grouping != null && grouping.Z(graphNode))
                    {
                        eIp position = node.h0();
                        eeS nodes = context.d();
                        double radius = node.ia();
                        // The list walk starts at T and follows b(). eUa and eUt walk H.p lists
                        // the same way, while G lists are walked from q along v().
                        eR cell = ((eW) (grouping.p(graphNode))).T;
                        while (cell != null)
                        {
                            BW child = (BW) cell.I;
                            eIR childNode = nodes.gN(child);
                            eIp childPosition = childNode.h0();
                            double dx = childPosition.ex() - position.ex();
                            double dy = childPosition.ez() - position.ez();
                            double dz = childPosition.e1() - position.e1();
                            double distance = eCR.eaO.G(dx * dx + dy * dy + dz * dz, 'Ɋ', 546);
                            if (!(distance < 0.001))
                            {
                                // exponent is fixed at 1, so the factor is 1 / radius and does not
                                // depend on distance: the result grows linearly with the offset.
                                // Example: ia() 20 and an offset of (30, 40, 0) give a factor of
                                // 0.05 and (1.5, 2, 0).
                                int exponent = 1;
                                // A zero radius is replaced by 0.001 so the division stays finite.
                                // radius is a method-level variable, so the replacement holds for
                                // the rest of the list.
                                if (radius == 0)
                                {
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
                                        factor = 1 / radius;
                                        break;
                                    }
                                    
                                    default: 
                                    {
                                        factor = eek.j(distance / radius, exponent) / distance;
                                        break;
                                    }
                                }
                                force.rP(dx * factor, dy * factor, dz * factor);
                            }
                            cell = cell.b();
                        }
                    }
                    return force;
                }
                
                internal eUU(eBZ.eUp owner)
                {
                    this.owner = owner;
                }
            }
            
            internal sealed class eUa : eIM
            {
                private readonly eBZ.eUp owner;
                /// <summary>
                /// Walks G from q along v(). For each entry that Z accepts and whose eIR has hx()
                /// false, it folds every H.p member's h1/h2/h3 centre, plus and minus that member's
                /// ia(), into minX through maxZ using eBh.s and OO.o. The three half-spans and 50
                /// are then combined through OO.o, and the result is blended into the group data.
                /// </summary>
                public void Nr(eIU context, eIa state)
                {
                    QL grouping = owner.H;
                    if (grouping != null)
                    {
                        eR cell = ((eW) (owner.G)).q;
                        while (cell != null)
                        {
                            BW node = (BW) cell.I;
                            // Uses the same test as eUt, so both steps process entries selected
                            // the same way.
                            if (grouping.Z(node) && !state.gN(node).hx())
                            {
                                Bt children = grouping.p(node);
                                // These start at double.MaxValue and double.MinValue. An empty H.p
                                // list therefore leaves them unchanged, and maxX - minX then
                                // evaluates to negative infinity.
                                double minX = double.MaxValue;
                                double minY = double.MaxValue;
                                double minZ = double.MaxValue;
                                double maxX = double.MinValue;
                                double maxY = double.MinValue;
                                double maxZ = double.MinValue;
                                eR childCell = ((eW) children).T;
                                while (childCell != null)
                                {
                                    BW child = (BW) childCell.I;
                                    eIR childNode = state.gN(child);
                                    double centerX = childNode.h1();
                                    double centerY = childNode.h2();
                                    double centerZ = childNode.h3();
                                    double childRadius = childNode.ia();
                                    minX = eBh.s(minX, centerX - childRadius, 653, 'ˁ');
                                    maxX = OO.o(maxX, centerX + childRadius, 79, 1);
                                    minY = eBh.s(minY, centerY - childRadius, 506, 'ƶ');
                                    maxY = OO.o(maxY, centerY + childRadius, 388, 458);
                                    minZ = eBh.s(minZ, centerZ - childRadius, 723, 'ʟ');
                                    maxZ = OO.o(maxZ, centerZ + childRadius, 530, 604);
                                    childCell = childCell.b();
                                }
                                eIa.egW groupData = state.gr(node);
                                double radius = (maxX - minX) / 2;
                                radius = OO.o(radius, (maxY - minY) / 2, 541, 595);
                                radius = OO.o(radius, (maxZ - minZ) / 2, 343, 281);
                                radius = OO.o(50, radius, 764, 690);
                                // The new value is blended with the current ia() as 0.4 * ia() +
                                // 0.6 * radius. Example: ia() 100 and radius 50 give 40 + 30 = 70,
                                // so the value passed to a() moves only part of the way on each
                                // run.
                                groupData.a(groupData.ia() * 0.4 + radius * 0.6);
                            }
                            cell = cell.v();
                        }
                    }
                }
                
                internal eUa(eBZ.eUp owner)
                {
                    this.owner = owner;
                }
            }
            
            internal sealed class eUt : eIM
            {
                private readonly eBZ.eUp owner;
                /// <summary>
                /// Rebuilds the shared state for a run. When QL.mg accepts the graph, it builds a
                /// QL and stores it in H. It calls a(true) on the data of nodes that Z accepts, and
                /// passes the eIR of w(node) to the data of each node whose w() differs from
                /// grouping.b. It then sets G and computes two values for every accepted entry of
                /// G.
                /// </summary>
                public void Nr(eIU context, eIa state)
                {
                    // H and G are cleared first. A graph that QL.mg rejects therefore leaves both
                    // null, which makes eUa, eUU and ReleaseGroupingStep do nothing.
                    owner.H = null;
                    owner.G = null;
                    CQ graph = state.@do();
                    if (QL.mg(graph))
                    {
                        QL grouping = new QL(graph);
                        owner.H = grouping;
                        Bp nodes = graph.vS();
                        while (nodes.b)
                        {
                            BW node = nodes.m;
                            eIa.egW data = state.gr(node);
                            if (grouping.Z(node))
                            {
                                data.a(true);
                            }
                            if (grouping.w(node) != grouping.b)
                            {
                                data.a(state.gN(grouping.w(node)));
                            }
                            nodes.Q();
                        }
                        // G must be set before the loop below, which walks it from q along v();
                        // eUa walks the same list on later steps.
                        owner.G = grouping.y(grouping.b);
                        // baseRadius is the mean of context.i() and context.b(); for example, 20
                        // and 40 give 30.
                        double baseRadius = context.i() * 0.5 + context.b() * 0.5;
                        eR cell = ((eW) (owner.G)).q;
                        while (cell != null)
                        {
                            BW groupNode = (BW) cell.I;
                            if (grouping.Z(groupNode) && !state.gN(groupNode).hx())
                            {
                                double area = 0;
                                Bt children = grouping.p(groupNode);
                                double minX = double.MaxValue;
                                double minY = double.MaxValue;
                                double minZ = double.MaxValue;
                                double maxX = double.MinValue;
                                double maxY = double.MinValue;
                                double maxZ = double.MinValue;
                                eR childCell = ((eW) children).T;
                                while (childCell != null)
                                {
                                    BW child = (BW) childCell.I;
                                    eIR childNode = state.gN(child);
                                    double childRadius = childNode.ia();
                                    // Each listed node adds 3 * ia() * ia(); two nodes with ia()
                                    // 10 give 600.
                                    area += childRadius * childRadius * 3;
                                    double centerX = childNode.h1();
                                    double centerY = childNode.h2();
                                    double centerZ = childNode.h3();
                                    double extent = childNode.ia();
                                    minX = eBh.s(minX, centerX - extent, 235, '§');
                                    maxX = OO.o(maxX, centerX + extent, 559, 609);
                                    minY = eBh.s(minY, centerY - extent, 86, '\u001A');
                                    maxY = OO.o(maxY, centerY + extent, 257, 335);
                                    minZ = eBh.s(minZ, centerZ - extent, 720, 'ʜ');
                                    maxZ = OO.o(maxZ, centerZ + extent, 933, 1003);
                                    childCell = childCell.b();
                                }
                                // Dividing by w + 1 rather than w keeps the division defined when
                                // w is 0. Example: area 600 and w 2 give an average of 200. That
                                // average then goes through eCR.eaO.G, has 0.9 * baseRadius added,
                                // and is squared.
                                double average = area / (children.w + 1);
                                average = eCR.eaO.G(average, 'κ', 978) + baseRadius * 0.9;
                                average *= average;
                                // eCR.eaO.G of the squared value times w is halved and baseRadius
                                // is added. 0.9 of the result goes to c(), and the half-span
                                // combined with 50 through OO.o goes to a().
                                double radius = eCR.eaO.G(average * children.w, '\u0006', 110) * 0.5 + baseRadius;
                                eIa.egW groupData = state.gr(groupNode);
                                groupData.c(radius * 0.9);
                                double extentRadius = (maxX - minX) / 2;
                                extentRadius = OO.o(extentRadius, (maxY - minY) / 2, 157, 211);
                                extentRadius = OO.o(extentRadius, (maxZ - minZ) / 2, 98, 44);
                                extentRadius = OO.o(50, extentRadius, 997, 939);
                                groupData.a(extentRadius);
                            }
                            cell = cell.v();
                        }
                    }
                }
                
                internal eUt(eBZ.eUp owner)
                {
                    this.owner = owner;
                }
                /// <summary>
                /// Follows the same pattern as r. It starts in state 8 with round 0. It returns
                /// AppDomain.CurrentDomain when key ^ seed equals 78, and null otherwise.
                /// </summary>
                internal static System.AppDomain p(char key, short seed)
                {
                    System.MarshalByRefObject domain = null;
                    int round = 0;
                    char[] offsets = Wt.O;
                    int[] codes = Cy.S;
                    int state = 8;
                    while (true)
                    {
                        switch (state)
                        {
                            case 0:
                            case 7:
                            {
                                domain = System.AppDomain.CurrentDomain;
                                state = 2;
                                break;
                            }

                            case 1:
                            case 11:
                            {
                                return (System.AppDomain) domain;
                            }

                            case 2:
                            case 5:
                            {
                                round++;
                                // seed * seed + seed is always even, so both the matching path
                                // (through 7) and the other path (through 6) reach state 11 and
                                // return.
                                state = (seed * seed + seed) % 2 == 0 ? 11 : 4;
                                break;
                            }

                            case 3:
                            {
                                state = codes[94] - 109;
                                break;
                            }

                            case 4:
                            {
                                state = 9;
                                break;
                            }

                            case 6:
                            {
                                domain = null;
                                state = 2;
                                break;
                            }

                            case 8:
                            {
                                round = 0;
                                state = 9;
                                break;
                            }

                            case 9:
                            {
                                state = ((key ^ seed) - 78 ^ round) == 0 ? 7 : 6;
                                break;
                            }

                            default:
                            {
                                state = offsets[109] - 13849;
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        internal sealed class eUR : eIX
        {
            /// <summary>
            /// Acts only when hy() is non-null and that node's hx() is false. The offset to it is
            /// scaled by how far the distance exceeds half its ib(), then passed to force.rW.
            /// Within that half size, meaning an overshoot below 0.001, the force is returned
            /// unchanged.
            /// </summary>
            public eIp rr(eIR node, eIU context, eIW force)
            {
                eIR parent = node.hy();
                if (parent != null && !parent.hx())
                {
                    eIp position = node.h0();
                    eIp parentPosition = parent.h0();
                    double dx = parentPosition.ex() - position.ex();
                    double dy = parentPosition.ez() - position.ez();
                    double dz = parentPosition.e1() - position.e1();
                    double distance = eCR.eaO.G(dx * dx + dy * dy + dz * dz, '͉', 801);
                    // Example: distance 60 and ib() 80 give an overshoot of 20 and a halfSize of
                    // 40. With exponent 1 the factor is 20 / (40 * 60) = 1/120, so an offset of
                    // (60, 0, 0) becomes (0.5, 0, 0).
                    double overshoot = distance - parent.ib() * 0.5;
                    if (overshoot < 0.001)
                    {
                        return force;
                    }
                    double halfSize = parent.ib() * 0.5;
                    int exponent = 1;
                    // halfSize is 0 only when ib() is 0. In that case the early return has already
                    // ensured the distance is at least 0.001, so only halfSize needs guarding.
                    if (halfSize == 0)
                    {
                        halfSize = 0.001;
                    }
                    double factor;
                    switch (exponent)
                    {
                        case 2: 
                        {
                            factor = overshoot * overshoot / (halfSize * halfSize * distance);
                            break;
                        }
                        
                        case 1: 
                        {
                            factor = overshoot / (halfSize * distance);
                            break;
                        }
                        
                        default: 
                        {
                            factor = eek.j(overshoot / halfSize, exponent) / distance;
                            break;
                        }
                    }
                    if (parent.ia() > parent.ib())
                    {
                        factor *= eCR.eaO.G(parent.ia() / parent.ib(), 'ʥ', 717);
                    }
                    force.rW(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }
            
            public eUR()
            {
            }
            
            /// <summary>
            /// Starts in state 10 with round 0. Every pass through state 8 overwrites the shared
            /// entry Cy.S[115]; eUt.p also reads the Cy.S array, at index 94. When salt ^ key
            /// equals 28, the loop reads license.LicenseKey. The next state on that path, and on
            /// the other path, comes from entries of codes.
            /// </summary>
            internal static string b<TLicense>(TLicense license, int key, int salt) where TLicense : System.ComponentModel.License
            {
                object result = null;
                int round = 0;
                int probe;
                char[] table = WQ.PG;
                char[] codes = eav.rd;
                char[] offsets = Wt.O;
                int state = 10;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                        {
                            state = offsets[154] - 58621;
                            break;
                        }

                        case 1:
                        case 3:
                        {
                            state = 8;
                            break;
                        }

                        case 2:
                        {
                            probe = 1899;
                            // 1899 * 1899 + 1899 is even, so this case always goes to state 4 and
                            // returns whatever result holds at that point.
                            state = (probe * probe + probe) % 2 == 0 ? 4 : 3;
                            break;
                        }

                        case 4:
                        case 7:
                        {
                            return (string) result;
                        }

                        case 5:
                        {
                            result = license.LicenseKey;
                            state = codes[473] - 17622;
                            break;
                        }

                        case 6:
                        {
                            result = null;
                            state = 9;
                            break;
                        }

                        case 8:
                        {
                            Cy.S[115] = Cy.S[115] * eUZ.eWJ.Pu[192] & 55;
                            state = ((salt ^ key) - 28 ^ round) == 0 ? 5 : codes[418] - 31459;
                            break;
                        }

                        case 9:
                        {
                            round++;
                            state = 2;
                            break;
                        }

                        case 10:
                        {
                            round = 0;
                            state = 8;
                            break;
                        }

                        default:
                        {
                            state = table[150] - 36234;
                            break;
                        }
                    }
                }
            }
        }
        
        internal sealed class eUW : eIX
        {
            /// <summary>
            /// rr reads this exponent. It is 2 unless changed through a(int), which cu calls.
            /// </summary>
            private int exponent = 2;
            
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public int a()
            {
                return exponent;
            }

            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public void a(int value)
            {
                exponent = value;
            }
            
            /// <summary>
            /// Handles every node from vS() other than itself whose hx() is false. For each, it
            /// passes the offset from that node to this one, scaled by context.b() and the gap
            /// between their ia() radii, to force.rP. Pairs where one node lies on the other's hy()
            /// chain are skipped.
            /// </summary>
            public eIp rr(eIR node, eIU context, eIW force)
            {
                BW graphNode = node.h8();
                eIp position = node.h0();
                eeS nodes = context.d();
                double radius = node.ia();
                Bp others = nodes.@do().vS();
                while (others.b)
                {
                    BW other = others.m;
                    if (other != graphNode)
                    {
                        eIR otherNode = nodes.gN(other);
                        if (!otherNode.hx())
                        {
                            // A node is searched for on the other's hy() chain only when its own
                            // hz() is true. So when neither node has hz() true, the pair is never
                            // treated as related.
                            bool related = false;
                            if (node.hz())
                            {
                                for (eIR ancestor = otherNode.hy(); ancestor != null && !related; ancestor = ancestor.hy())
                                {
                                    related = ancestor == node;
                                }
                                if (!related && otherNode.hz())
                                {
                                    for (eIR ancestor = node.hy(); ancestor != null && !related; ancestor = ancestor.hy())
                                    {
                                        related = ancestor == otherNode;
                                    }
                                }
                            }
                            else if (otherNode.hz())
                            {
                                for (eIR ancestor = node.hy(); ancestor != null && !related; ancestor = ancestor.hy())
                                {
                                    related = ancestor == otherNode;
                                }
                            }
                            if (!related)
                            {
                                eIp otherPosition = otherNode.h0();
                                double dx = position.ex() - otherPosition.ex();
                                double dy = position.ez() - otherPosition.ez();
                                double dz = position.e1() - otherPosition.e1();
                                double distance = eCR.eaO.G(dx * dx + dy * dy + dz * dz, 'Ɠ', 507);
                                // A distance of 0 is skipped, which also keeps the divisions by
                                // distance below defined.
                                if (distance != 0)
                                {
                                    double otherRadius = otherNode.ia();
                                    // The gap is the distance minus both ia() values, combined
                                    // with 0.001 through OO.o before any division by it.
                                    double gap = OO.o(distance - (radius + otherRadius), 0.001, 88, 22);
                                    double strength = context.b();
                                    double factor;
                                    switch (exponent)
                                    {
                                        case 2:
                                        {
                                            // Example: context.b() 40, gap 10 and distance 30 give
                                            // 1600 / (100 * 30) ≈ 0.533, so an offset of (30, 0,
                                            // 0) becomes about (16, 0, 0). Halving the gap
                                            // quadruples the factor.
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
                                            factor = eek.j(strength / gap, exponent) / distance;
                                            break;
                                        }
                                    }
                                    force.rP(dx * factor, dy * factor, dz * factor);
                                }
                            }
                        }
                    }
                    others.Q();
                }
                return force;
            }
        }
        
        internal sealed class eUD : eIX
        {
            /// <summary>
            /// groupFactor and groupExponent replace the length multiplier and the exponent for
            /// edges whose ends have different hy(). Both start at 1.
            /// </summary>
            private double groupFactor = 1;
            private int exponent = 1;
            private int groupExponent = 1;
            
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public int a()
            {
                return exponent;
            }

            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public void a(int value)
            {
                exponent = value;
            }
            
            /// <summary>
            /// Calls force.MI() first. Then, for each edge of the graph node, self-loops excluded,
            /// it passes the offset to the other end to force.rP. The offset is scaled by a factor
            /// built from the edge's am() length and the current power.
            /// </summary>
            public eIp rr(eIR node, eIU context, eIW force)
            {
                BW graphNode = node.h8();
                eIp position = node.h0();
                eIR parent = node.hy();
                force.MI();
                Ba edges = graphNode.Fu();
                while (edges.b)
                {
                    BM edge = edges.t;
                    BW neighbor = edge.D(graphNode);
                    if (neighbor != graphNode)
                    {
                        eeS nodes = context.d();
                        eIR neighborNode = nodes.gN(neighbor);
                        double length = nodes.gM(edge).am();
                        int power = this.exponent;
                        eIR neighborParent = neighborNode.hy();
                        bool skip = false;
                        // Edges between nodes with different hy() use groupFactor and
                        // groupExponent. When either end has hz() true, such an edge is dropped if
                        // one end lies on the other's hy() chain.
                        if (parent != neighborParent)
                        {
                            length *= this.groupFactor;
                            power = this.groupExponent;
                            if (node.hz() || neighborNode.hz())
                            {
                                for (eIR ancestor = neighborNode.hy(); ancestor != null && !skip; ancestor = ancestor.hy())
                                {
                                    skip = ancestor == node;
                                }
                                // Starting at parent is the same as starting at node.hy(), so this
                                // checks whether neighborNode is on node's chain.
                                for (eIR ancestor = parent; ancestor != null && !skip; ancestor = ancestor.hy())
                                {
                                    skip = ancestor == neighborNode;
                                }
                            }
                        }
                        if (!skip)
                        {
                            eIp neighborPosition = neighborNode.h0();
                            double dx = neighborPosition.ex() - position.ex();
                            double dy = neighborPosition.ez() - position.ez();
                            double dz = neighborPosition.e1() - position.e1();
                            double distance = eCR.eaO.G(dx * dx + dy * dy + dz * dz, '·', 223);
                            if (!(distance < 0.001))
                            {
                                // A zero am() length becomes 0.001 so the factors stay finite;
                                // distances under 0.001 were already skipped.
                                if (length == 0)
                                {
                                    length = 0.001;
                                }
                                double factor;
                                switch (power)
                                {
                                    case 2: 
                                    {
                                        // Example: power 2, distance 30 and length 10 give 30 /
                                        // 100 = 0.3, so an offset of (30, 0, 0) becomes (9, 0, 0).
                                        // With power 1 the factor is 0.1 and the result is (3, 0,
                                        // 0).
                                        factor = distance / (length * length);
                                        break;
                                    }
                                    
                                    case 1: 
                                    {
                                        factor = 1 / length;
                                        break;
                                    }
                                    
                                    default: 
                                    {
                                        factor = eek.j(distance / length, this.exponent) / distance;
                                        break;
                                    }
                                }
                                force.rP(dx * factor, dy * factor, dz * factor);
                            }
                        }
                    }
                    edges.Q();
                }
                return force;
            }
        }
    }
}
