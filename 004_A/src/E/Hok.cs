/*
 * Splits every face of a HoT layout graph that is not in X into a cyclic list of sides built from
 * its edges, then shrinks that list with pattern rules. Each rule joins neighbouring sides and
 * passes pairs of their endpoints to HWI.B on the vertical or horizontal HWu. Hq must run first,
 * because it sets graph, vertical and horizontal, which every nested rule reads through owner.
 * ApplyRules rotates the list and tries Step, Notch and Dispatch until none matches. If the list
 * does not then hold four sides, i regroups it and CornerRule runs the same way.
 */
using System;
using System.Runtime.CompilerServices;

namespace E
{
    internal sealed partial class Hok : FG
    {
        /// <summary>
        /// Set in Hq; nested rules reach it and the two HWu fields through owner.
        /// </summary>
        private HoT graph;

        /// <summary>
        /// Set in Hq; SeparateCorner, ApplyRules and the rules pass it to HWI.B, so it must be
        /// assigned before any face is compacted.
        /// </summary>
        private HWu vertical;

        private HWu horizontal;

        [SpecialName]
        public void a(ai excludedFaces)
        {
            X = excludedFaces;
        }

        public void Hq(Hoj layoutGraph, HWu verticalGraph, HWu horizontalGraph)
        {
            // The cast throws InvalidCastException if layoutGraph is not a HoT. All three fields
            // are set before any face is compacted because the rules read them.
            this.graph = (HoT)layoutGraph;
            vertical = verticalGraph;
            horizontal = horizontalGraph;
            Haq faces = this.graph.G();
            while (faces.m)
            {
                if (X == null || !X.Contains(faces.hd()))
                {
                    CompactFace(faces.hd());
                }
                faces.J();
            }
        }

        private void CompactFace(HaC face)
        {
            ai sides = CreateSides(face);
            ai rules = new ai();
            // Rules are tried in this order at each rotation and the first match wins, so Step
            // takes precedence when several patterns fit the same four sides.
            rules.Add(new Hok.StepRule(this));
            rules.Add(new Hok.NotchRule(this));
            rules.Add(new Hok.DispatchRule(this));
            ApplyRules(sides, rules);
            // A list of exactly four sides is left as it is; any other count is regrouped by i,
            // and the new list is reduced with CornerRule alone.
            bool isRectangle = sides.i == 4;
            if (!isRectangle)
            {
                sides = i(sides);
                ai cornerRules = new ai();
                cornerRules.Add(new Hok.CornerRule(this));
                ApplyRules(sides, cornerRules);
            }
        }

        private ai CreateSides(HaC face)
        {
            ai sides = new ai();
            SH edges = face.IF();
            while (edges.m)
            {
                HZ edge = edges.s;
                // Edges whose sU value is 2 add no side; the switch below handles 3, 4 and 1.
                if (this.graph.sU(edge) != 2)
                {
                    HWu nodeGraph;
                    HWu edgeGraph;
                    // Edges whose lG is HaS.x or HaS.L take the edge's item from vertical and the
                    // node's item from horizontal; every other direction swaps the two graphs.
                    if ((object)this.graph.lG(edge) == (object)HaS.x || (object)this.graph.lG(edge) == (object)HaS.L)
                    {
                        nodeGraph = horizontal;
                        edgeGraph = vertical;
                    }
                    else
                    {
                        nodeGraph = vertical;
                        edgeGraph = horizontal;
                    }
                    HWC edgeItem = edgeGraph.Ra(edge);
                    SN node = edge.j;
                    HWI edgeSet = new HWI(edgeItem);
                    HWC nodeItem = nodeGraph.Ra(node);
                    HWI nodeSet = new HWI(nodeItem);
                    // The weight starts at 2, drops to 1 when sX(node) holds and to 0 when the HoT
                    // has the node marked; the mark test runs last, so it wins when both hold.
                    int weight = 2;
                    if (this.graph.sX(node))
                    {
                        weight = 1;
                    }
                    if (this.graph.a(node))
                    {
                        weight = 0;
                    }
                    HWv side;
                    switch (this.graph.sU(edge))
                    {
                        // Sides are built as (first set, second set, e value, direction, weight).
                        // A value of 3 yields one kind-1 side from node to edge. When sc(node)
                        // holds, its a and b flags copy the marks of the edge from sk(edge) and of
                        // the edge from sk of o().aa(edge).
                        case 3:
                            side = new HWv(nodeSet, edgeSet, 1, this.graph.lG(edge), weight);
                            if (this.graph.sc(node))
                            {
                                if (this.graph.a(this.graph.sk(edge)))
                                {
                                    side.a(true);
                                }
                                if (this.graph.a(this.graph.sk(this.graph.o().aa(edge))))
                                {
                                    side.b(true);
                                }
                            }
                            sides.Add(side);
                            break;
                        // A value of 4 yields two kind-1 sides: edge to node in the h() of
                        // lG(edge), then node to edge in lG(edge) itself.
                        case 4:
                            {
                                HaS opposite = this.graph.lG(edge).h();
                                side = new HWv(edgeSet, nodeSet, 1, opposite, weight);
                                sides.Add(side);
                                side = new HWv(nodeSet, edgeSet, 1, this.graph.lG(edge), weight);
                                sides.Add(side);
                                break;
                            }
                        // A value of 1 yields a single kind-0 side.
                        case 1:
                            side = new HWv(nodeSet, edgeSet, 0, this.graph.lG(edge), weight);
                            sides.Add(side);
                            break;
                        case 2:
                        // Any other value goes to HBo.j together with the text "Impossible Angle
                        // :" and adds no side.
                        default:
                            HBo.j<System.IO.TextWriter, string>(HNu.t(518, 'ȕ'), WZ.M<object, object>("Impossible Angle :", (object)this.graph.sU(edge), 712, 736), 415, 402);
                            break;
                    }
                }
                edges.J();
            }
            return sides;
        }

        /// <summary>
        /// Regroups the sides into longer ones. The first loop rotates the list to a start
        /// position. The second loop consumes the sides from there, merging each run that follows
        /// the e() pattern 0,1,1,0 into one point set, and emits a new side with weight 2 between
        /// consecutive sets.
        /// </summary>
        internal ai i(ai sides)
        {
            int state = 0;
            HWv current = null;
            HWv previous = null;
            // Each side is read at the head and appended again, so this loop only rotates the
            // list. It stops on a side with c() 2, resetting the state to 0, or on an e() of 0
            // once the state has reached 2, 4 or 5.
            while (state != -4)
            {
                previous = current;
                current = (HWv)sides.HB(0);
                sides.u();
                sides.Add(current);
                if (current.c() == 2)
                {
                    state = 0;
                    break;
                }
                if (current.e() == 0 && (state == 2 || state == 4 || state == 5))
                {
                    break;
                }
                // The state counts consecutive e() 1 sides after an e() 0 side, from 2 up to 5. A
                // further 1 resets it to 0, as does any e() other than 0 or 1, while an e() 0 in
                // state 3 restarts it at 1. Example: e() values 0,1,0 with no c() of 2 give states
                // 1 and 2, and the third side stops the loop in state 2.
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

            // first is the side the scan stopped on, now at the tail, so the second loop removes
            // every side up to and including it.
            HWv first = current;
            HWI last = null;
            HWI start = null;
            HaS direction = null;
            HWI points = new HWI();
            // A stop with a nonzero state came from an e() 0 side, so the g() end of the side
            // before it also goes into the first point set.
            if (state != 0)
            {
                points.Q(previous.g().a());
            }
            points.Q(current.b().a());
            ai result = new ai();
            int kind = -1;
            current = null;
            HWI firstCorner = null;
            // Unlike in the first loop, sides taken from the head here are not appended again.
            while ((object)current != (object)first)
            {
                state = 0;
                HWI corner = null;
                // Consumes sides while they advance the pattern 0,1,1,0, adding b().a() of the
                // second and fourth side of each run to points; corner keeps b() of the first side
                // taken.
                for (; ; )
                {
                    previous = current;
                    current = (HWv)sides.HB(0);
                    sides.u();
                    if (corner == null)
                    {
                        corner = current.b();
                    }
                    // A c() 2 side ends the group at once, with state -1.
                    if (current.c() == 2)
                    {
                        state = -1;
                        break;
                    }
                    int oldState = state;
                    if (state == 0 && current.e() == 0)
                    {
                        state = 1;
                    }
                    else if (state == 1 && current.e() == 1)
                    {
                        points.Q(current.b().a());
                        state = 2;
                    }
                    else if (state == 2 && current.e() == 1)
                    {
                        state = 3;
                    }
                    else if (state == 3 && current.e() == 0)
                    {
                        points.Q(current.b().a());
                        state = 0;
                    }
                    // The side that did not change the state has already been removed and stays in
                    // current for the handling below.
                    if (oldState == state)
                    {
                        break;
                    }
                }

                // The first group's points and corner are kept so that the closing side and its
                // corner can be made after the last group.
                if (last == null)
                {
                    last = points;
                    firstCorner = corner;
                }
                else
                {
                    HWv side = new HWv(start, points, kind, direction, 2);
                    result.Add(side);
                    // corner equals current.b() when this group took only one side; otherwise the
                    // start set is separated from the group's first corner.
                    if ((object)corner != (object)current.b())
                    {
                        SeparateCorner(direction, start, corner);
                    }
                }
                start = points;
                points = new HWI();
                // State -1 starts the next set at the c() 2 side and copies its direction and
                // kind.
                if (state == -1)
                {
                    points.Q(current.b().a());
                    direction = current.d();
                    kind = current.e();
                }
                else if (state == 0 || state == 1)
                {
                    throw new Exception(WZ.M<object, object>("Consistency error: State == ", (object)state, 846, 870));
                }
                else if (state == 2)
                {
                    points.Q(previous.g().a());
                    points.Q(current.b().a());
                    direction = current.d();
                    kind = 0;
                }
                else if (state == 3)
                {
                    points.Q(current.g().a());
                    HWv next = (HWv)sides.HB(0);
                    sides.u();
                    if (next.e() != 0)
                    {
                        kind = 1;
                        direction = current.d();
                        HaS turned = direction.h();
                        result.Add(new HWv(start, points, 1, turned, 2));
                        start = points;
                        points = new HWI();
                        points.Q(current.b().a());
                        HWv after = (HWv)sides.HB(0);
                        sides.u();
                        points.Q(after.b().a());
                        current = after;
                    }
                    else
                    {
                        points.Q(next.b().a());
                        kind = 1;
                        direction = next.d();
                        current = next;
                    }
                }
            }
            // Closes the ring from the last start to the first group's points, then separates the
            // first corner using the final direction.
            result.Add(new HWv(start, last, kind, direction, 2));
            SeparateCorner(direction, start, firstCorner);
            return result;
        }

        /// <summary>
        /// Passes from, to and 1 to HWI.B on the graph chosen by the h() turn of direction:
        /// vertical for x and L, horizontal for k and bwe. The order is to-then-from for L and k.
        /// </summary>
        private void SeparateCorner(HaS direction, HWI from, HWI to)
        {
            if (direction != null)
            {
                HaS turned = direction.h();
                if (turned.Je(HaS.x))
                {
                    HWI.B(vertical, from, to, 1);
                }
                if (turned.Je(HaS.L))
                {
                    HWI.B(vertical, to, from, 1);
                }
                if (turned.Je(HaS.k))
                {
                    HWI.B(horizontal, to, from, 1);
                }
                if (turned.Je(HaS.bwe))
                {
                    HWI.B(horizontal, from, to, 1);
                }
            }
            else
            {
                Sq.i((object)"Error: Corner separate: direction == null");
            }
        }

        /// <summary>
        /// Tries the rules at each rotation of the list. After a rule changes the list, the scan
        /// restarts at 0 with the new count, so the loop ends only after a full turn in which no
        /// rule matched.
        /// </summary>
        private void ApplyRules(ai sides, ai rules)
        {
            int index = 0;
            int count = sides.i;
            while (index < count)
            {
                bool applied = false;
                HI cursor = rules.f();
                while (cursor.m && !applied)
                {
                    Hok.pOD rule = (Hok.pOD)cursor.G;
                    applied = rule.JH(sides);
                    cursor.J();
                }
                if (applied)
                {
                    index = 0;
                    count = sides.i;
                }
                else
                {
                    // Appending the side that u() takes off brings the next side to the head,
                    // where the rules read their four sides.
                    sides.Add(sides.u());
                    index++;
                }
            }
            // Only a list of exactly four sides, each with e() 0, gets the two extra HWI.B calls.
            if (sides.i != 4)
            {
                return;
            }
            HWv[] corners = new HWv[4];
            corners[0] = (HWv)sides.HB(0);
            corners[1] = (HWv)sides.HB(1);
            corners[2] = (HWv)sides.HB(2);
            corners[3] = (HWv)sides.HB(3);
            if (corners[0].e() != 0 || corners[1].e() != 0 || corners[2].e() != 0 || corners[3].e() != 0)
            {
                return;
            }
            int k;
            // k is the index of the side whose d() is HaS.x. Example: with k 2, horizontal gets
            // corners[3].b() and corners[2].g(), and vertical gets corners[1].g() and
            // corners[2].b().
            for (k = 0; k < 4; ++k)
            {
                if (corners[k].d().Je(HaS.x))
                {
                    break;
                }
            }
            HWI.B(horizontal, corners[(k + 1) % 4].b(), corners[k].g(), 1);
            HWI.B(vertical, corners[(k + 3) % 4].g(), corners[k].b(), 1);
        }


        /// <summary>
        /// Matches when the fourth side has e() 1 and the second and third have e() 0. After four
        /// B() calls it adds a kind-0 side from fourth.g() to second.b(), puts first back behind
        /// it, and makes three HWI.B calls on the corner points, chosen by fourth's direction.
        /// </summary>
        internal sealed class CornerRule : Hok.pOD
        {
            private readonly Hok owner;

            public bool JH(ai b)
            {
                // With fewer than four sides the list is left unchanged and false lets ApplyRules
                // try the next rule.
                if (b.i < 4)
                {
                    return false;
                }
                // The four sides are read from the head cell V onward through h(), without
                // changing the list.
                Hu cell = b.V;
                HWv first = (HWv)cell.i;
                cell = cell.h();
                HWv second = (HWv)cell.i;
                cell = cell.h();
                HWv third = (HWv)cell.i;
                cell = cell.h();
                HWv fourth = (HWv)cell.i;
                // first's e() is not checked, so any side may come before the pattern.
                if (fourth.e() != 1)
                {
                    return false;
                }
                if (third.e() != 0)
                {
                    return false;
                }
                if (second.e() != 0)
                {
                    return false;
                }
                b.B();
                b.B();
                b.B();
                b.B();
                HWv joined = new HWv(fourth.g(), second.b(), 0, second.d(), 2);
                b.Add(joined);
                b.Add(first);
                HWI fourthEnd = fourth.g();
                HWI firstStart = first.b();
                HWI fourthStart = fourth.b();
                HWI secondStart = second.b();
                HWI thirdStart = third.b();
                // Every direction uses the same points with the graphs and argument order
                // mirrored; for k, vertical gets fourthEnd before firstStart and thirdStart before
                // fourthEnd.
                if (fourth.d().Je(HaS.k))
                {
                    HWI.B(owner.vertical, fourthEnd, firstStart, 1);
                    HWI.B(owner.vertical, thirdStart, fourthEnd, 1);
                    HWI.B(owner.horizontal, fourthStart, secondStart, 1);
                }
                else if (fourth.d().Je(HaS.bwe))
                {
                    HWI.B(owner.vertical, firstStart, fourthEnd, 1);
                    HWI.B(owner.vertical, fourthEnd, thirdStart, 1);
                    HWI.B(owner.horizontal, secondStart, fourthStart, 1);
                }
                else if (fourth.d().Je(HaS.L))
                {
                    HWI.B(owner.horizontal, firstStart, fourthEnd, 1);
                    HWI.B(owner.horizontal, fourthEnd, thirdStart, 1);
                    HWI.B(owner.vertical, fourthStart, secondStart, 1);
                }
                else if (fourth.d().Je(HaS.x))
                {
                    HWI.B(owner.horizontal, fourthEnd, firstStart, 1);
                    HWI.B(owner.horizontal, thirdStart, fourthEnd, 1);
                    HWI.B(owner.vertical, secondStart, fourthStart, 1);
                }
                else
                {
                    // An unmatched direction is only reported. The list has already been
                    // rewritten, and true is still returned.
                    Sq.i((object)"Consistency Error in rect decomp.");
                }
                return true;
            }

            internal CornerRule(Hok owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Matches e() 0,0,0,1 with c() 1 on the second and third sides and 2 on the fourth. It
        /// rewrites the list as CornerRule does but makes a single HWI.B call between fourth.g()
        /// and first.b().
        /// </summary>
        internal sealed class NotchRule : Hok.pOD
        {
            private readonly Hok owner;

            public bool JH(ai b)
            {
                if (b.i < 4)
                {
                    return false;
                }
                Hu cell = b.V;
                HWv first = (HWv)cell.i;
                cell = cell.h();
                HWv second = (HWv)cell.i;
                cell = cell.h();
                HWv third = (HWv)cell.i;
                cell = cell.h();
                HWv fourth = (HWv)cell.i;
                if (fourth.e() != 1)
                {
                    return false;
                }
                if (third.e() != 0)
                {
                    return false;
                }
                if (second.e() != 0)
                {
                    return false;
                }
                if (first.e() != 0)
                {
                    return false;
                }
                if (fourth.c() != 2)
                {
                    return false;
                }
                if (third.c() != 1)
                {
                    return false;
                }
                if (second.c() != 1)
                {
                    return false;
                }
                b.B();
                b.B();
                b.B();
                b.B();
                HWv joined = new HWv(fourth.g(), second.b(), 0, second.d(), 2);
                b.Add(joined);
                b.Add(first);
                HWI fourthEnd = fourth.g();
                HWI firstStart = first.b();
                // k and bwe use vertical, L and x use horizontal; fourthEnd goes first for k and
                // x.
                if (fourth.d().Je(HaS.k))
                {
                    HWI.B(owner.vertical, fourthEnd, firstStart, 1);
                }
                else if (fourth.d().Je(HaS.bwe))
                {
                    HWI.B(owner.vertical, firstStart, fourthEnd, 1);
                }
                else if (fourth.d().Je(HaS.L))
                {
                    HWI.B(owner.horizontal, firstStart, fourthEnd, 1);
                }
                else if (fourth.d().Je(HaS.x))
                {
                    HWI.B(owner.horizontal, fourthEnd, firstStart, 1);
                }
                else
                {
                    Sq.i((object)"Consistency Error in rect decomp.");
                }
                return true;
            }

            internal NotchRule(Hok owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Matches e() 1,0,0,0 with c() 2 on the first side and 1 on the second and third. After
        /// three B() calls it adds a kind-0 side from fourth.b() to first.b() in first's direction.
        /// </summary>
        internal sealed class StepRule : Hok.pOD
        {
            private readonly Hok owner;

            public bool JH(ai b)
            {
                if (b.i < 4)
                {
                    return false;
                }
                Hu cell = b.V;
                HWv first = (HWv)cell.i;
                cell = cell.h();
                HWv second = (HWv)cell.i;
                cell = cell.h();
                HWv third = (HWv)cell.i;
                cell = cell.h();
                HWv fourth = (HWv)cell.i;
                if (fourth.e() != 0)
                {
                    return false;
                }
                if (third.e() != 0)
                {
                    return false;
                }
                if (second.e() != 0)
                {
                    return false;
                }
                if (first.e() != 1)
                {
                    return false;
                }
                if (first.c() != 2)
                {
                    return false;
                }
                if (third.c() != 1)
                {
                    return false;
                }
                if (second.c() != 1)
                {
                    return false;
                }
                b.B();
                b.B();
                b.B();
                HWv joined = new HWv(fourth.b(), first.b(), 0, first.d(), 2);
                b.Add(joined);
                HWI fourthEnd = fourth.g();
                HWI firstStart = first.b();
                // Here the graph and argument order follow second's direction, not fourth's.
                if (second.d().Je(HaS.k))
                {
                    HWI.B(owner.vertical, fourthEnd, firstStart, 1);
                }
                else if (second.d().Je(HaS.bwe))
                {
                    HWI.B(owner.vertical, firstStart, fourthEnd, 1);
                }
                else if (second.d().Je(HaS.L))
                {
                    HWI.B(owner.horizontal, firstStart, fourthEnd, 1);
                }
                else if (second.d().Je(HaS.x))
                {
                    HWI.B(owner.horizontal, fourthEnd, firstStart, 1);
                }
                else
                {
                    Sq.i((object)"Consistency Error in rect decomp.");
                }
                return true;
            }

            internal StepRule(Hok owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Matches the full e() pattern 1,0,0,1 (the "1001" in the exception text) with c() 2,1,1,2
        /// and hands the list to one of two split rules.
        /// </summary>
        internal sealed class DispatchRule : Hok.pOD
        {
            private Hok.FirstSplitRule firstRule;

            private Hok.SecondSplitRule secondRule;

            private readonly Hok owner;

            public bool JH(ai b)
            {
                // Requires six sides, more than the four the split rules check.
                if (b.i < 6)
                {
                    return false;
                }
                Hu cell = b.V;
                HWv first = (HWv)cell.i;
                cell = cell.h();
                HWv second = (HWv)cell.i;
                cell = cell.h();
                HWv third = (HWv)cell.i;
                cell = cell.h();
                HWv fourth = (HWv)cell.i;
                if (fourth.e() != 1)
                {
                    return false;
                }
                if (third.e() != 0)
                {
                    return false;
                }
                if (second.e() != 0)
                {
                    return false;
                }
                if (first.e() != 1)
                {
                    return false;
                }
                if (fourth.c() != 2)
                {
                    return false;
                }
                if (third.c() != 1)
                {
                    return false;
                }
                if (second.c() != 1)
                {
                    return false;
                }
                if (first.c() != 2)
                {
                    return false;
                }
                // first.a() is checked before fourth.f(), so it decides when both hold. The split
                // rules repeat the same checks on the unchanged list, so the delegated call always
                // gets past them.
                if (first.a())
                {
                    return firstRule.JH(b);
                }
                if (fourth.f())
                {
                    return secondRule.JH(b);
                }
                // When neither flag holds, no split applies and compaction stops with an
                // exception.
                throw new Exception("Cannot dispatch 1001 rule in KanCompactor !");
            }

            public DispatchRule(Hok owner)
            {
                this.owner = owner;
                // Both split rules are created once here and share the same owner.
                firstRule = new Hok.FirstSplitRule(this.owner);
                secondRule = new Hok.SecondSplitRule(this.owner);
            }
        }

        /// <summary>
        /// Rewrites the list and calls HWI.B exactly as StepRule does, but also requires e() 1 and
        /// c() 2 on the fourth side.
        /// </summary>
        internal sealed class FirstSplitRule : Hok.pOD
        {
            private readonly Hok owner;

            public bool JH(ai b)
            {
                if (b.i < 4)
                {
                    return false;
                }
                Hu cell = b.V;
                HWv first = (HWv)cell.i;
                cell = cell.h();
                HWv second = (HWv)cell.i;
                cell = cell.h();
                HWv third = (HWv)cell.i;
                cell = cell.h();
                HWv fourth = (HWv)cell.i;
                if (fourth.e() != 1)
                {
                    return false;
                }
                if (third.e() != 0)
                {
                    return false;
                }
                if (second.e() != 0)
                {
                    return false;
                }
                if (first.e() != 1)
                {
                    return false;
                }
                if (fourth.c() != 2)
                {
                    return false;
                }
                if (third.c() != 1)
                {
                    return false;
                }
                if (second.c() != 1)
                {
                    return false;
                }
                if (first.c() != 2)
                {
                    return false;
                }
                b.B();
                b.B();
                b.B();
                // The joined side starts at fourth.b(), whereas SecondSplitRule starts it at
                // fourth.g().
                HWv joined = new HWv(fourth.b(), first.b(), 0, first.d(), 2);
                b.Add(joined);
                HWI fourthEnd = fourth.g();
                HWI firstStart = first.b();
                if (second.d().Je(HaS.k))
                {
                    HWI.B(owner.vertical, fourthEnd, firstStart, 1);
                }
                else if (second.d().Je(HaS.bwe))
                {
                    HWI.B(owner.vertical, firstStart, fourthEnd, 1);
                }
                else if (second.d().Je(HaS.L))
                {
                    HWI.B(owner.horizontal, firstStart, fourthEnd, 1);
                }
                else if (second.d().Je(HaS.x))
                {
                    HWI.B(owner.horizontal, fourthEnd, firstStart, 1);
                }
                else
                {
                    Sq.i((object)"Consistency Error in rect decomp.");
                }
                return true;
            }

            internal FirstSplitRule(Hok owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Same checks as FirstSplitRule, but it makes four B() calls, joins fourth.g() to
        /// second.b(), and puts first back as CornerRule does.
        /// </summary>
        internal sealed class SecondSplitRule : Hok.pOD
        {
            private readonly Hok owner;

            public bool JH(ai b)
            {
                if (b.i < 4)
                {
                    return false;
                }
                Hu cell = b.V;
                HWv first = (HWv)cell.i;
                cell = cell.h();
                HWv second = (HWv)cell.i;
                cell = cell.h();
                HWv third = (HWv)cell.i;
                cell = cell.h();
                HWv fourth = (HWv)cell.i;
                if (fourth.e() != 1)
                {
                    return false;
                }
                if (third.e() != 0)
                {
                    return false;
                }
                if (second.e() != 0)
                {
                    return false;
                }
                if (first.e() != 1)
                {
                    return false;
                }
                if (fourth.c() != 2)
                {
                    return false;
                }
                if (third.c() != 1)
                {
                    return false;
                }
                if (second.c() != 1)
                {
                    return false;
                }
                if (first.c() != 2)
                {
                    return false;
                }
                b.B();
                b.B();
                b.B();
                b.B();
                HWv joined = new HWv(fourth.g(), second.b(), 0, second.d(), 2);
                b.Add(joined);
                b.Add(first);
                HWI fourthEnd = fourth.g();
                HWI firstStart = first.b();
                // Each direction passes the pair in the reverse order from FirstSplitRule; for k,
                // vertical gets firstStart before fourthEnd.
                if (second.d().Je(HaS.k))
                {
                    HWI.B(owner.vertical, firstStart, fourthEnd, 1);
                }
                else if (second.d().Je(HaS.bwe))
                {
                    HWI.B(owner.vertical, fourthEnd, firstStart, 1);
                }
                else if (second.d().Je(HaS.L))
                {
                    HWI.B(owner.horizontal, fourthEnd, firstStart, 1);
                }
                else if (second.d().Je(HaS.x))
                {
                    HWI.B(owner.horizontal, firstStart, fourthEnd, 1);
                }
                else
                {
                    Sq.i((object)"Consistency Error in rect decomp.");
                }
                return true;
            }

            internal SecondSplitRule(Hok owner)
            {
                this.owner = owner;
            }
        }
    }
}
