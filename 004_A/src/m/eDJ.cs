/*
 * Walks the faces of an orthogonal graph and, for each face, turns the edges whose IW value is not
 * 2 into a cyclic list of eHO corner records. It then rewrites that list with pattern rules until
 * none match, and records each rewrite as eHv.w calls on one of two eHe networks. gy stores the
 * graph and both networks and drives the walk; a(...) may be called first so that some faces are
 * skipped. ApplyRules rotates the list and tries the nested ROQ rules at its head. A face that is
 * not down to four corners afterwards is rebuilt by Y into merged segments and passed through ROR.
 * Which network gets an entry depends on an eDU direction compared through ed.
 */
namespace m
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;

    /// <summary>
    /// Holds the state that the nested rules share through their owner reference: each rule writes
    /// into firstNetwork and secondNetwork, so the rules only work after gy has set those fields.
    /// </summary>
    internal sealed class eDJ : zK
    {
        /// <summary>
        /// Set by gy by casting its eDp argument, so an eDp that is not an eDa makes gy throw
        /// InvalidCastException before any face is read.
        /// </summary>
        private eDa graph;

        /// <summary>
        /// In CreateFaceCorners this network supplies the edge item for J and G edges and the node
        /// item for the other directions. It receives the J and G entries in SeparateCorner.
        /// </summary>
        private eHe firstNetwork;

        /// <summary>
        /// The counterpart of firstNetwork, with the lookup roles swapped. It receives the bvy and
        /// bvx entries in SeparateCorner.
        /// </summary>
        private eHe secondNetwork;

        /// <summary>
        /// Optional skip set, read only by gy. Null means every face is processed, and it must be
        /// assigned before gy for it to have any effect.
        /// </summary>
        private eB ignoredFaces;

        [System.Runtime.CompilerServices.SpecialName]
        public void a(eB faces)
        {
            this.ignoredFaces = faces;
        }

        /// <summary>
        /// Stores the graph and networks before the walk, because ProcessFace and every rule read
        /// them. Faces come from graph.Y() in cursor order. Nothing here clears the networks, so a
        /// second call adds to whatever entries the first one left.
        /// </summary>
        public void gy(eDp orthogonalGraph, eHe first, eHe second)
        {
            this.graph = (eDa) orthogonalGraph;
            this.firstNetwork = first;
            this.secondNetwork = second;
            exW faces = this.graph.Y();
            while (faces.Q)
            {
                // Both branches process the same face. The null test only avoids calling Contains
                // on a missing set.
                if (this.ignoredFaces != null)
                {
                    if (!this.ignoredFaces.Contains(faces.hd()))
                    {
                        this.ProcessFace(faces.hd());
                    }
                }
                else
                {
                    this.ProcessFace(faces.hd());
                }
                // Advances the face cursor after processing. Without it the loop would keep
                // handling the same face.
                faces.L();
            }
        }

        /// <summary>
        /// Rule order matters, because ApplyRules takes the first of ROp, ROd and RON that matches
        /// at the current rotation. Each rule that fires calls r() more times than it calls Add, so
        /// the list shrinks. When exactly four corners remain, ApplyRules has already dealt with
        /// the face. Any other count is rebuilt by Y and reduced again with ROR alone.
        /// </summary>
        private void ProcessFace(exT face)
        {
            eB corners = this.CreateFaceCorners(face);
            eB rules = new eB();
            rules.Add(new ROp(this));
            rules.Add(new ROd(this));
            rules.Add(new RON(this));
            this.ApplyRules(corners, rules);
            bool isRectangle = corners.u == 4;
            if (!isRectangle)
            {
                corners = this.Y(corners);
                eB finalRules = new eB();
                finalRules.Add(new ROR(this));
                this.ApplyRules(corners, finalRules);
            }
        }

        private eB CreateFaceCorners(exT face)
        {
            eB result = new eB();
            Wm cursor = face.w();
            while (cursor.Q)
            {
                Wv edge = cursor.M;
                // Edges with IW value 2 contribute nothing. Values 1, 3 and 4 build corners, and
                // any other value is reported through u.
                if (this.graph.IW(edge) != 2)
                {
                    eHe nodeNetwork;
                    eHe edgeNetwork;
                    // For J or G edges the edge item comes from firstNetwork and the target node's
                    // item from secondNetwork; every other direction swaps the two. Example: an
                    // edge whose Ip is G is looked up in firstNetwork, and its target is looked up
                    // in secondNetwork.
                    if (this.graph.Ip(edge) == eDU.J || this.graph.Ip(edge) == eDU.G)
                    {
                        nodeNetwork = this.secondNetwork;
                        edgeNetwork = this.firstNetwork;
                    }
                    else
                    {
                        nodeNetwork = this.firstNetwork;
                        edgeNetwork = this.secondNetwork;
                    }
                    eHT edgeItem = edgeNetwork.tI(edge);
                    WC target = edge.c;
                    eHv edgeSegment = new eHv(edgeItem);
                    eHT nodeItem = nodeNetwork.tI(target);
                    eHv nodeSegment = new eHv(nodeItem);
                    // kind starts at 2, becomes 1 when IK(target) holds, and becomes 0 when
                    // graph.a(target) holds. The second test runs last, so 0 wins when both are
                    // true.
                    int kind = 2;
                    if (this.graph.IK(target))
                    {
                        kind = 1;
                    }
                    if (this.graph.a(target))
                    {
                        kind = 0;
                    }
                    eHO corner;
                    switch (this.graph.IW(edge))
                    {
                        case 3:
                            // Node segment first, edge segment second, third argument 1. The two
                            // flags are set only when Ic(target) holds. Each flag comes from
                            // graph.a on IM of this edge, or on IM of the edge that o().QQ maps it
                            // to.
                            corner = new eHO(nodeSegment, edgeSegment, 1, this.graph.Ip(edge), kind);
                            if (this.graph.Ic(target))
                            {
                                if (this.graph.a(this.graph.IM(edge)))
                                {
                                    corner.a(true);
                                }
                                if (this.graph.a(this.graph.IM(this.graph.o().QQ(edge))))
                                {
                                    corner.b(true);
                                }
                            }
                            result.Add(corner);
                            break;
                        case 4:
                            // Two corners come from one edge. The first swaps the segment order
                            // and reverses the direction through h(); the second matches case 3
                            // but has no flags. The rules downstream therefore see two corners in
                            // a row with third argument 1.
                            eDU reverse = this.graph.Ip(edge).h();
                            corner = new eHO(edgeSegment, nodeSegment, 1, reverse, kind);
                            result.Add(corner);
                            corner = new eHO(nodeSegment, edgeSegment, 1, this.graph.Ip(edge), kind);
                            result.Add(corner);
                            break;
                        case 1:
                            // Same segment order as case 3, but it passes 0 rather than 1 as the
                            // third argument and sets no flags.
                            corner = new eHO(nodeSegment, edgeSegment, 0, this.graph.Ip(edge), kind);
                            result.Add(corner);
                            break;
                        default:
                            u<string, TextWriter>(vB.I(815, 806), yJ.RRz.V<object, object>("Impossible Angle :", this.graph.IW(edge), 650, 645), '\u009D', 198);
                            break;
                    }
                }
                cursor.L();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds a corner list into side records, each built with 2 as its last argument. A
        /// first pass rotates the list until a suitable start corner sits at its tail. A second
        /// pass consumes corners from the head in runs, collects segment pieces with the
        /// one-argument w on an eHv, joins consecutive runs by a side, and calls SeparateCorner
        /// when a run began at a different corner than it stopped at. ProcessFace uses the returned
        /// list in place of the input.
        /// </summary>
        internal eB Y(eB corners)
        {
            int state = 0;
            eHO current = null;
            eHO previous = null;
            // state counts the corners with e() == 1 that follow the last corner with e() == 0. It
            // is 1 right after a 0-corner and then 2 through 5 for one to four 1-corners; any
            // other case gives 0. Each inspected corner is moved to the tail, so on exit current
            // is last and previous sits just before it. Example: e-values 0, 1, 0 give state 1,
            // then 2, then a break on the second 0.
            while (true)
            {
                previous = current;
                current = (eHO) corners.A(0);
                corners.x();
                corners.Add(current);
                // A corner with c() == 2 is a start by itself. Resetting state to 0 tells the code
                // below not to take a piece from previous.
                if (current.c() == 2)
                {
                    state = 0;
                    break;
                }
                // Breaks on a 0-corner that follows one, three or four 1-corners. After exactly
                // two (state 3) a 0-corner only restarts the count at 1.
                if (current.e() == 0 && (state == 2 || state == 4 || state == 5))
                {
                    break;
                }
                if (current.e() == 1 && state == 4)
                {
                    state = 5;
                }
                else if (current.e() == 1 && state == 3)
                {
                    state = 4;
                }
                else if (current.e() == 1 && state == 2)
                {
                    state = 3;
                }
                else if (current.e() == 1 && state == 1)
                {
                    state = 2;
                }
                else if (current.e() == 0)
                {
                    state = 1;
                }
                else
                {
                    state = 0;
                }
            }

            eHO start = current;
            eHv firstSegment = null;
            eHv lastSegment = null;
            eDU direction = null;
            eHv segment = new eHv();
            // When the start came from the 0/1 pattern, the first segment also receives
            // previous.g().a() ahead of current.b().a().
            if (state != 0)
            {
                segment.w(previous.g().a());
            }
            segment.w(current.b().a());
            eB result = new eB();
            int kind = -1;
            // current is cleared so that the outer loop runs at least once, even though start was
            // just taken from it.
            current = null;
            eHv firstAnchor = null;
            // Stops when the corner just reached is start. The first pass left start at the tail,
            // so the whole input is consumed by then.
            while (current != start)
            {
                state = 0;
                eHv anchor = null;
                int oldState;
                // Takes corners from the head without putting them back, and anchor keeps the
                // first one's b(). A corner with c() == 2 ends the run with state -1. Otherwise
                // state steps 0→1 on e()==0, 1→2 on e()==1 (adding current.b().a()), 2→3 on
                // e()==1, and 3→0 on e()==0 (adding again). The loop stops at the first corner
                // that leaves state unchanged. Example: e-values 0, 1, 0 go 0→1→2 and stop on the
                // second 0 in state 2.
                do
                {
                    previous = current;
                    current = (eHO) corners.A(0);
                    corners.x();
                    if (anchor == null)
                    {
                        anchor = current.b();
                    }
                    if (current.c() == 2)
                    {
                        state = -1;
                        break;
                    }
                    oldState = state;
                    if (state == 0 && current.e() == 0)
                    {
                        state = 1;
                    }
                    else if (state == 1 && current.e() == 1)
                    {
                        segment.w(current.b().a());
                        state = 2;
                    }
                    else if (state == 2 && current.e() == 1)
                    {
                        state = 3;
                    }
                    else if (state == 3 && current.e() == 0)
                    {
                        segment.w(current.b().a());
                        state = 0;
                    }
                }
                while (oldState != state);

                // From the second run on, the previous run's segment and this one are joined by a
                // side. That side uses the kind and direction the previous iteration left behind.
                // A separation entry is added only when the run's first b() differs from the
                // stopping corner's b().
                if (firstSegment != null)
                {
                    eHO side = new eHO(lastSegment, segment, kind, direction, 2);
                    result.Add(side);
                    if (anchor != current.b())
                    {
                        this.SeparateCorner(direction, lastSegment, anchor);
                    }
                }
                else
                {
                    firstSegment = segment;
                    firstAnchor = anchor;
                }
                lastSegment = segment;
                segment = new eHv();
                // Seeds the next segment according to how the run stopped. After a c() == 2
                // corner, that corner's own b() starts the segment and also supplies the direction
                // and kind.
                if (state == -1)
                {
                    segment.w(current.b().a());
                    direction = current.d();
                    kind = current.e();
                }
                else if (state == 0 || state == 1)
                {
                    throw new Exception(yJ.RRz.V<object, object>("Consistency error: State == ", state, 146, 157));
                }
                else if (state == 2)
                {
                    segment.w(previous.g().a());
                    segment.w(current.b().a());
                    direction = current.d();
                    kind = 0;
                }
                else if (state == 3)
                {
                    segment.w(current.g().a());
                    eHO next = (eHO) corners.A(0);
                    corners.x();
                    if (next.e() == 0)
                    {
                        segment.w(next.b().a());
                        kind = 1;
                        direction = next.d();
                        current = next;
                    }
                    else
                    {
                        kind = 1;
                        direction = current.d();
                        eDU reverse = direction.h();
                        result.Add(new eHO(lastSegment, segment, 1, reverse, 2));
                        lastSegment = segment;
                        segment = new eHv();
                        segment.w(current.b().a());
                        eHO following = (eHO) corners.A(0);
                        corners.x();
                        segment.w(following.b().a());
                        current = following;
                    }
                }
            }
            // Closes the cycle from the last segment back to firstSegment, using the final kind
            // and direction. It then separates at the first run's anchor.
            result.Add(new eHO(lastSegment, firstSegment, kind, direction, 2));
            this.SeparateCorner(direction, lastSegment, firstAnchor);
            return result;
        }

        /// <summary>
        /// Reverses direction through h() and adds one entry with value 1 for each of J, G, bvy and
        /// bvx that ed reports for the reversed direction. J and G go to firstNetwork and bvy and
        /// bvx to secondNetwork, and within each network the pair differs only in argument order.
        /// Example: if the reversed direction matches G, the call is w(firstNetwork, to, from, 1).
        /// A null direction is logged and adds nothing.
        /// </summary>
        private void SeparateCorner(eDU direction, eHv from, eHv to)
        {
            if (direction == null)
            {
                WJ.w("Error: Corner separate: direction == null");
                return;
            }
            eDU opposite = direction.h();
            if (opposite.ed(eDU.J))
            {
                eHv.w(this.firstNetwork, from, to, 1);
            }
            if (opposite.ed(eDU.G))
            {
                eHv.w(this.firstNetwork, to, from, 1);
            }
            if (opposite.ed(eDU.bvy))
            {
                eHv.w(this.secondNetwork, to, from, 1);
            }
            if (opposite.ed(eDU.bvx))
            {
                eHv.w(this.secondNetwork, from, to, 1);
            }
        }

        /// <summary>
        /// Tries each rule in order on the list head and stops at the first one that returns true.
        /// A match restarts the scan with index 0 and the new count; no match moves the head to the
        /// tail. The loop ends after count rotations in a row without a match, meaning every
        /// rotation has been tried. Rules fire only at four or more corners (six for RON) and each
        /// shrinks the list, so the loop terminates.
        /// </summary>
        private void ApplyRules(eB corners, eB rules)
        {
            int index = 0;
            int count = corners.u;
            while (index < count)
            {
                bool applied = false;
                eU cursor = rules.L();
                while (cursor.Q && !applied)
                {
                    ROQ rule = (ROQ) cursor.F;
                    applied = rule.eh(corners);
                    cursor.L();
                }
                if (applied)
                {
                    index = 0;
                    count = corners.u;
                }
                else
                {
                    // x() hands back the removed head, so adding it again rotates the list by one.
                    corners.Add(corners.x());
                    index++;
                }
            }
            // Only a list of exactly four corners, all with e() == 0, gets the two extra entries
            // below.
            if (corners.u != 4)
            {
                return;
            }
            eHO[] sides = new eHO[4];
            sides[0] = (eHO) corners.A(0);
            sides[1] = (eHO) corners.A(1);
            sides[2] = (eHO) corners.A(2);
            sides[3] = (eHO) corners.A(3);
            if (sides[0].e() != 0 || sides[1].e() != 0 || sides[2].e() != 0 || sides[3].e() != 0)
            {
                return;
            }
            // j is the first side whose direction matches J. The entries use the sides after it
            // and before it in cyclic order. Example: with J at index 2, the secondNetwork entry
            // uses sides[3].b() and sides[2].g(), and the firstNetwork entry uses sides[1].g() and
            // sides[2].b().
            int j = 0;
            while (j < 4 && !sides[j].d().ed(eDU.J))
            {
                j++;
            }
            eHv.w(this.secondNetwork, sides[(j + 1) % 4].b(), sides[j].g(), 1);
            eHv.w(this.firstNetwork, sides[(j + 3) % 4].g(), sides[j].b(), 1);
        }

        /// <summary>
        /// Sets nothing. The skip set comes from a(...), and the graph and networks come from gy.
        /// </summary>
        public eDJ()
        {
        }

        /// <summary>
        /// A switch-driven loop around a single WriteLine. The starting state 1 falls to default,
        /// which resets attempt and goes to state 0. In state 0, ((seed ^ key) - 91 ^ attempt) == 0
        /// selects state 8, which writes message. Several later states take their next value from
        /// entries of the arrays read at the top, and the method returns only from state 3 or 4.
        /// </summary>
        internal static void u<T0, T1>(T1 writer, T0 message, char key, int seed) where T0 : class where T1 : TextWriter
        {
            int attempt = default, square = default;
            byte[] bytes = WC.Nj.I;
            byte[] others = eHf.yV;
            char[] chars = yJ.Rdp.yy;
            int state = 1;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        state = ((seed ^ key) - 91 ^ attempt) == 0 ? 8 : bytes[368] * 3;
                        break;
                    case 2:
                    case 8:
                        writer.WriteLine((string) (object) message);
                        state = 5;
                        break;
                    case 3:
                    case 4:
                        return;
                    case 5:
                        attempt++;
                        // key * key + key equals key times (key + 1), which is always even, so the
                        // test in states 6 and 7 never selects state 0.
                        square = key * key;
                        square = key + square;
                        state = chars[124] - 47104;
                        break;
                    case 6:
                    case 7:
                        state = square % 2 != 0 ? 0 : bytes[412] - 167;
                        break;
                    case 9:
                        state = others[254];
                        break;
                    default:
                        attempt = 0;
                        state = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// The reduction rule applied to Y's output. It matches when the fourth corner has e() == 1
        /// and the second and third have e() == 0, whatever the first is, and it does not check
        /// c(). It replaces the inspected corners with a corner from fourth.g() to second.b()
        /// carrying second's direction, followed by first. It then adds three entries chosen by the
        /// fourth corner's direction.
        /// </summary>
        internal sealed class ROR : ROQ
        {
            private readonly eDJ compactor;

            public bool eh(eB corners)
            {
                if (corners.u < 4)
                {
                    return false;
                }
                // Reads the first four corners by walking from the head node d with q(). The size
                // check above ensures that four exist.
                eO cursor = corners.d;
                eHO first = (eHO) cursor.E;
                cursor = cursor.q();
                eHO second = (eHO) cursor.E;
                cursor = cursor.q();
                eHO third = (eHO) cursor.E;
                cursor = cursor.q();
                eHO fourth = (eHO) cursor.E;
                if (fourth.e() != 1 || third.e() != 0 || second.e() != 0)
                {
                    return false;
                }
                corners.r();
                corners.r();
                corners.r();
                corners.r();
                // The new corner and first go to the tail, after the corners that were not
                // inspected, so later rotations reach them last.
                eHO closing = new eHO(fourth.g(), second.b(), 0, second.d(), 2);
                corners.Add(closing);
                corners.Add(first);
                eHv corner = fourth.g();
                eHv firstStart = first.b();
                eHv fourthStart = fourth.b();
                eHv secondStart = second.b();
                eHv thirdStart = third.b();
                // bvy writes (corner, firstStart) and (thirdStart, corner) into firstNetwork and
                // (fourthStart, secondStart) into secondNetwork, and bvx reverses each pair. G
                // uses bvx's orders and J uses bvy's, with the two networks swapped.
                if (fourth.d().ed(eDU.bvy))
                {
                    eHv.w(this.compactor.firstNetwork, corner, firstStart, 1);
                    eHv.w(this.compactor.firstNetwork, thirdStart, corner, 1);
                    eHv.w(this.compactor.secondNetwork, fourthStart, secondStart, 1);
                }
                else if (fourth.d().ed(eDU.bvx))
                {
                    eHv.w(this.compactor.firstNetwork, firstStart, corner, 1);
                    eHv.w(this.compactor.firstNetwork, corner, thirdStart, 1);
                    eHv.w(this.compactor.secondNetwork, secondStart, fourthStart, 1);
                }
                else if (fourth.d().ed(eDU.G))
                {
                    eHv.w(this.compactor.secondNetwork, firstStart, corner, 1);
                    eHv.w(this.compactor.secondNetwork, corner, thirdStart, 1);
                    eHv.w(this.compactor.firstNetwork, fourthStart, secondStart, 1);
                }
                else if (fourth.d().ed(eDU.J))
                {
                    eHv.w(this.compactor.secondNetwork, corner, firstStart, 1);
                    eHv.w(this.compactor.secondNetwork, thirdStart, corner, 1);
                    eHv.w(this.compactor.firstNetwork, secondStart, fourthStart, 1);
                }
                else
                {
                    // A direction matching none of the four is only logged. The list has already
                    // been rewritten and true is still returned.
                    WJ.w("Consistency Error in rect decomp.");
                }
                return true;
            }

            internal ROR(eDJ owner)
            {
                this.compactor = owner;
            }

            /// <summary>
            /// Returns Math.Atan2(first, second) when state 10 finds ((seed ^ key) - 52 ^ attempt)
            /// equal to zero. Otherwise state 11 stores a fixed constant and moves to state 0,
            /// whose next state comes from an array entry. The method returns only from state 1 or
            /// 2.
            /// </summary>
            internal static double x(double first, double second, int seed, char key)
            {
                double result = default;
                int attempt = 0;
                int offset;
                int limit;
                int state = 10;
                char[] chars = TJ.cO.Rt;
                char[] others = OK.vU.yb;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                            attempt++;
                            offset = 426;
                            limit = 966;
                            state = 1932 > limit - offset * 2 ? others[113] - 16897 : 6;
                            break;
                        case 1:
                        case 2:
                            return result;
                        case 3:
                        case 4:
                        case 6:
                            state = 10;
                            break;
                        case 5:
                        case 9:
                            attempt = 0;
                            state = 10;
                            break;
                        case 7:
                            result = Math.Atan2(first, second);
                            state = chars[116] - 52200;
                            break;
                        case 10:
                            state = ((seed ^ key) - 52 ^ attempt) == 0 ? 7 : 11;
                            break;
                        case 11:
                            result = 0.27715548312170507;
                            state = 0;
                            break;
                        default:
                            state = 5;
                            break;
                    }
                }
            }

            /// <summary>
            /// Stores Math.Min(first, second) in state 9 when ((seed ^ key) - 52 ^ attempt) is
            /// zero, and stores 8 in state 10 otherwise. State 8 returns through state 4 because
            /// key * key + key is always even. The other transitions come from array entries.
            /// </summary>
            internal static int l(int first, int second, int seed, char key)
            {
                int result = default, square = default;
                int attempt = 0;
                int state = 0;
                byte[] bytes = eTq.yw;
                byte[] others = eHf.yV;
                int[] table = Bv.V;
                int[] values = epC.yz;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                            state = ((seed ^ key) - 52 ^ attempt) == 0 ? 9 : 10;
                            break;
                        case 1:
                        case 2:
                            attempt++;
                            square = key * key;
                            square = key + square;
                            state = 8;
                            break;
                        case 3:
                            attempt = 0;
                            state = 0;
                            break;
                        case 4:
                            return result;
                        case 7:
                            state = 0;
                            break;
                        case 8:
                            state = square % 2 != 0 ? values[295] - 46210 : 4;
                            break;
                        case 9:
                            result = Math.Min(first, second);
                            state = table[207] - 43684;
                            break;
                        case 10:
                            result = 8;
                            state = others[318] - 150;
                            break;
                        case 11:
                            state = others[318] - 150;
                            break;
                        default:
                            state = bytes[279] / 7;
                            break;
                    }
                }
            }

            /// <summary>
            /// Calls rsa.ImportParameters(parameters) in state 0 or 1. Reaching those states
            /// depends on the check in states 7 and 9 and on an array entry. After the import,
            /// state 4 always goes to state 3 and returns, because key * key + key is even for any
            /// key.
            /// </summary>
            internal static void i<T0>(T0 rsa, RSAParameters parameters, int seed, char key) where T0 : RSA
            {
                int attempt = default;
                int state = 6;
                char[] chars = JG.yO;
                byte[] bytes = eHD.RE;
                int[] table = epC.yz;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                        case 1:
                            rsa.ImportParameters(parameters);
                            state = 4;
                            break;
                        case 2:
                            state = table[27] - 11176;
                            break;
                        case 3:
                            return;
                        case 4:
                        case 5:
                            attempt++;
                            state = (key * key + key) % 2 == 0 ? 3 : 2;
                            break;
                        case 7:
                        case 9:
                            state = ((seed ^ key) - 52 ^ attempt) == 0 ? chars[332] - 18585 : 8;
                            break;
                        case 8:
                            state = bytes[271] - 147;
                            break;
                        default:
                            attempt = 0;
                            state = 9;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches three corners with e() == 0 followed by a fourth with e() == 1, where the second
        /// and third have c() == 1 and the fourth has c() == 2. It rewrites the list like ROR but
        /// adds a single entry between fourth.g() and first.b(), chosen by the fourth corner's
        /// direction.
        /// </summary>
        internal sealed class ROd : ROQ
        {
            private readonly eDJ compactor;

            public bool eh(eB corners)
            {
                if (corners.u < 4)
                {
                    return false;
                }
                eO cursor = corners.d;
                eHO first = (eHO) cursor.E;
                cursor = cursor.q();
                eHO second = (eHO) cursor.E;
                cursor = cursor.q();
                eHO third = (eHO) cursor.E;
                cursor = cursor.q();
                eHO fourth = (eHO) cursor.E;
                if (fourth.e() != 1 || third.e() != 0 || second.e() != 0 || first.e() != 0)
                {
                    return false;
                }
                if (fourth.c() != 2 || third.c() != 1 || second.c() != 1)
                {
                    return false;
                }
                corners.r();
                corners.r();
                corners.r();
                corners.r();
                eHO closing = new eHO(fourth.g(), second.b(), 0, second.d(), 2);
                corners.Add(closing);
                corners.Add(first);
                eHv corner = fourth.g();
                eHv firstStart = first.b();
                // bvy uses (corner, firstStart) in firstNetwork and J uses the same order in
                // secondNetwork. bvx and G use the reverse order.
                if (fourth.d().ed(eDU.bvy))
                {
                    eHv.w(this.compactor.firstNetwork, corner, firstStart, 1);
                }
                else if (fourth.d().ed(eDU.bvx))
                {
                    eHv.w(this.compactor.firstNetwork, firstStart, corner, 1);
                }
                else if (fourth.d().ed(eDU.G))
                {
                    eHv.w(this.compactor.secondNetwork, firstStart, corner, 1);
                }
                else if (fourth.d().ed(eDU.J))
                {
                    eHv.w(this.compactor.secondNetwork, corner, firstStart, 1);
                }
                else
                {
                    WJ.w("Consistency Error in rect decomp.");
                }
                return true;
            }

            internal ROd(eDJ owner)
            {
                this.compactor = owner;
            }
        }

        /// <summary>
        /// Matches a corner with e() 1 and c() 2, then two corners with e() 0 and c() 1, then a
        /// fourth with e() 0. Only three r() calls are made, unlike ROd, and one corner from
        /// fourth.b() to first.b() with first's direction is appended. The entry is chosen by the
        /// second corner's direction.
        /// </summary>
        internal sealed class ROp : ROQ
        {
            private readonly eDJ compactor;

            public bool eh(eB corners)
            {
                if (corners.u < 4)
                {
                    return false;
                }
                eO cursor = corners.d;
                eHO first = (eHO) cursor.E;
                cursor = cursor.q();
                eHO second = (eHO) cursor.E;
                cursor = cursor.q();
                eHO third = (eHO) cursor.E;
                cursor = cursor.q();
                eHO fourth = (eHO) cursor.E;
                if (fourth.e() != 0 || third.e() != 0 || second.e() != 0 || first.e() != 1)
                {
                    return false;
                }
                if (first.c() != 2 || third.c() != 1 || second.c() != 1)
                {
                    return false;
                }
                corners.r();
                corners.r();
                corners.r();
                eHO closing = new eHO(fourth.b(), first.b(), 0, first.d(), 2);
                corners.Add(closing);
                eHv corner = fourth.g();
                eHv firstStart = first.b();
                if (second.d().ed(eDU.bvy))
                {
                    eHv.w(this.compactor.firstNetwork, corner, firstStart, 1);
                }
                else if (second.d().ed(eDU.bvx))
                {
                    eHv.w(this.compactor.firstNetwork, firstStart, corner, 1);
                }
                else if (second.d().ed(eDU.G))
                {
                    eHv.w(this.compactor.secondNetwork, firstStart, corner, 1);
                }
                else if (second.d().ed(eDU.J))
                {
                    eHv.w(this.compactor.secondNetwork, corner, firstStart, 1);
                }
                else
                {
                    WJ.w("Consistency Error in rect decomp.");
                }
                return true;
            }

            internal ROp(eDJ owner)
            {
                this.compactor = owner;
            }
        }

        /// <summary>
        /// Needs at least six corners and matches e() values 1, 0, 0, 1 with c() values 2, 1, 1, 2.
        /// If first.a() holds it hands the list to ROT, otherwise to ROc if fourth.f() holds, and
        /// it throws if neither flag is set. Both delegates repeat the same checks on the unchanged
        /// list.
        /// </summary>
        internal sealed class RON : ROQ
        {
            /// <summary>
            /// Both delegates are built once, in the constructor, with the same owner.
            /// </summary>
            private ROT startRule;

            private ROc endRule;

            private readonly eDJ compactor;

            public bool eh(eB corners)
            {
                if (corners.u < 6)
                {
                    return false;
                }
                eO cursor = corners.d;
                eHO first = (eHO) cursor.E;
                cursor = cursor.q();
                eHO second = (eHO) cursor.E;
                cursor = cursor.q();
                eHO third = (eHO) cursor.E;
                cursor = cursor.q();
                eHO fourth = (eHO) cursor.E;
                if (fourth.e() != 1 || third.e() != 0 || second.e() != 0 || first.e() != 1)
                {
                    return false;
                }
                if (fourth.c() != 2 || third.c() != 1 || second.c() != 1 || first.c() != 2)
                {
                    return false;
                }
                if (first.a())
                {
                    return this.startRule.eh(corners);
                }
                if (fourth.f())
                {
                    return this.endRule.eh(corners);
                }
                throw new Exception("Cannot dispatch 1001 rule in KanCompactor !");
            }

            public RON(eDJ owner)
            {
                this.compactor = owner;
                this.startRule = new ROT(this.compactor);
                this.endRule = new ROc(this.compactor);
            }
        }

        /// <summary>
        /// Reached only through RON. It matches exactly what RON matched and rewrites like ROp:
        /// three r() calls and a corner from fourth.b() to first.b(). Its entries use ROp's
        /// argument orders for each direction of the second corner.
        /// </summary>
        internal sealed class ROT : ROQ
        {
            private readonly eDJ compactor;

            public bool eh(eB corners)
            {
                if (corners.u < 4)
                {
                    return false;
                }
                eO cursor = corners.d;
                eHO first = (eHO) cursor.E;
                cursor = cursor.q();
                eHO second = (eHO) cursor.E;
                cursor = cursor.q();
                eHO third = (eHO) cursor.E;
                cursor = cursor.q();
                eHO fourth = (eHO) cursor.E;
                if (fourth.e() != 1 || third.e() != 0 || second.e() != 0 || first.e() != 1)
                {
                    return false;
                }
                if (fourth.c() != 2 || third.c() != 1 || second.c() != 1 || first.c() != 2)
                {
                    return false;
                }
                corners.r();
                corners.r();
                corners.r();
                eHO closing = new eHO(fourth.b(), first.b(), 0, first.d(), 2);
                corners.Add(closing);
                eHv corner = fourth.g();
                eHv firstStart = first.b();
                if (second.d().ed(eDU.bvy))
                {
                    eHv.w(this.compactor.firstNetwork, corner, firstStart, 1);
                }
                else if (second.d().ed(eDU.bvx))
                {
                    eHv.w(this.compactor.firstNetwork, firstStart, corner, 1);
                }
                else if (second.d().ed(eDU.G))
                {
                    eHv.w(this.compactor.secondNetwork, firstStart, corner, 1);
                }
                else if (second.d().ed(eDU.J))
                {
                    eHv.w(this.compactor.secondNetwork, corner, firstStart, 1);
                }
                else
                {
                    WJ.w("Consistency Error in rect decomp.");
                }
                return true;
            }

            internal ROT(eDJ owner)
            {
                this.compactor = owner;
            }

            /// <summary>
            /// Sets result to double.IsNaN(value) in state 8 and returns only from state 1. Whether
            /// state 8 is reached depends on array-derived states; states 6 and 9 set false
            /// instead.
            /// </summary>
            internal static bool O(double value, char key, char seed)
            {
                bool result = default;
                int offset = default;
                int attempt = 0;
                int limit;
                int state = 5;
                int[] table = epC.yz;
                byte[] bytes = exs.RR;
                char[] chars = eTq.RGY.O;
                char[] others = yJ.Rdp.yy;
                while (true)
                {
                    switch (state)
                    {
                        case 1:
                            return result;
                        case 2:
                        case 10:
                            attempt++;
                            offset = 397;
                            limit = 415;
                            state = 1660 > limit - offset * 4 ? others[134] - 8363 : 3;
                            break;
                        case 11:
                            limit = 415;
                            state = 1660 > limit - offset * 4 ? others[134] - 8363 : 3;
                            break;
                        case 3:
                        case 7:
                            state = 5;
                            break;
                        case 4:
                            attempt = 0;
                            state = 5;
                            break;
                        case 5:
                            state = ((seed ^ key) - 11 ^ attempt) == 0 ? bytes[17] * 4 : 9;
                            break;
                        case 6:
                        case 9:
                            result = false;
                            state = 2;
                            break;
                        case 8:
                            result = double.IsNaN(value);
                            state = chars[507] - 21515;
                            break;
                        default:
                            state = table[71] - 18055;
                            break;
                    }
                }
            }

            /// <summary>
            /// Stores module.FullyQualifiedName in state 0 when ((seed ^ key) - 97 ^ attempt) is
            /// zero, and returns the result through `as string` from state 4 or 5. State 6 sets the
            /// result to null. The remaining transitions come from array entries.
            /// </summary>
            internal static string P<T0>(T0 module, int key, int seed) where T0 : Module
            {
                ICloneable result = default;
                int factor = default, square = default;
                int attempt = 0;
                int state = 3;
                char[] chars = JG.yO;
                byte[] bytes = eHD.RE;
                int[] table = epC.yz;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                            result = module.FullyQualifiedName;
                            state = bytes[99];
                            break;
                        case 1:
                        case 10:
                            attempt++;
                            factor = 214;
                            square = factor * factor;
                            state = 2;
                            break;
                        case 7:
                            factor = 214;
                            square = factor * factor;
                            state = 2;
                            break;
                        case 2:
                            square = factor + square;
                            state = square % 2 != 0 ? 3 : table[284] - 4779;
                            break;
                        case 3:
                            state = ((seed ^ key) - 97 ^ attempt) == 0 ? 0 : chars[114] - 54726;
                            break;
                        case 4:
                        case 5:
                            return result as string;
                        case 6:
                            result = null;
                            state = 10;
                            break;
                        case 8:
                            state = 3;
                            break;
                        case 11:
                            attempt = 0;
                            state = 3;
                            break;
                        default:
                            state = 11;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reached only through RON. It matches like ROT but rewrites like ROd: four r() calls,
        /// then the new corner and first are appended. It picks the entry by the second corner's
        /// direction and uses the opposite argument order to ROd for each direction.
        /// </summary>
        internal sealed class ROc : ROQ
        {
            private readonly eDJ compactor;

            public bool eh(eB corners)
            {
                if (corners.u < 4)
                {
                    return false;
                }
                eO cursor = corners.d;
                eHO first = (eHO) cursor.E;
                cursor = cursor.q();
                eHO second = (eHO) cursor.E;
                cursor = cursor.q();
                eHO third = (eHO) cursor.E;
                cursor = cursor.q();
                eHO fourth = (eHO) cursor.E;
                if (fourth.e() != 1 || third.e() != 0 || second.e() != 0 || first.e() != 1)
                {
                    return false;
                }
                if (fourth.c() != 2 || third.c() != 1 || second.c() != 1 || first.c() != 2)
                {
                    return false;
                }
                corners.r();
                corners.r();
                corners.r();
                corners.r();
                eHO closing = new eHO(fourth.g(), second.b(), 0, second.d(), 2);
                corners.Add(closing);
                corners.Add(first);
                eHv corner = fourth.g();
                eHv firstStart = first.b();
                if (second.d().ed(eDU.bvy))
                {
                    eHv.w(this.compactor.firstNetwork, firstStart, corner, 1);
                }
                else if (second.d().ed(eDU.bvx))
                {
                    eHv.w(this.compactor.firstNetwork, corner, firstStart, 1);
                }
                else if (second.d().ed(eDU.G))
                {
                    eHv.w(this.compactor.secondNetwork, corner, firstStart, 1);
                }
                else if (second.d().ed(eDU.J))
                {
                    eHv.w(this.compactor.secondNetwork, firstStart, corner, 1);
                }
                else
                {
                    WJ.w("Consistency Error in rect decomp.");
                }
                return true;
            }

            internal ROc(eDJ owner)
            {
                this.compactor = owner;
            }
        }

        /// <summary>
        /// eh inspects the head of the cyclic list and returns true only after changing it.
        /// ApplyRules relies on false meaning the list is untouched, since it then rotates instead
        /// of restarting.
        /// </summary>
        internal interface ROQ
        {
            bool eh(eB corners);
        }
    }
}
