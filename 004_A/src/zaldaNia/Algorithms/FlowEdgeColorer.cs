/*
 * Turns each face of an orthogonal representation into a cyclic list of corner entries (RPC) and
 * rewrites that list with pattern rules. Each rewrite adds weighted edges between the ADC items of
 * SEC sets to one of two constraint graphs. O stores the representation and both graphs in fields
 * that CompactFace, CollectRectangles, Separate and the nested rules all read, so O must set them
 * before any of those run. For each face, CompactFace builds the list and applies the reflex rules
 * until a full turn matches none; if the list does not end at four entries, it regroups the list
 * with Z and applies FinalReflexRule. SEC holds a list of ADC items, and its static K adds an edge
 * from each source item to each target item.
 */
using System;

namespace zaldaNia.Algorithms
{
    /// <summary>
    /// Splits the faces of an orthogonal representation into rectangles and adds the
    /// resulting separation constraints to two constraint graphs.
    /// </summary>
    internal class FEC : UDC
    {
        /// <summary>
        /// Cast from the graph given to O. CollectRectangles reads angle values, directions and
        /// edge flags from it.
        /// </summary>
        private VPC representation;
        /// <summary>
        /// Constraint graph given to O. Every edge this class adds goes into this graph or
        /// rightConstraints, always with weight 1.
        /// </summary>
        private QAC leftConstraints;
        /// <summary>
        /// Second constraint graph given to O. Which of the two graphs receives an edge depends on
        /// the direction tested at each call site.
        /// </summary>
        private QAC rightConstraints;
        /// <summary>
        /// Faces that O passes over. Null means no face is skipped.
        /// </summary>
        private XV skippedFaces;

        /// <summary>
        /// Replaces the skip set. O tests each face against it with Contains, so the new set
        /// applies from the next call of O onward.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void K(XV nodes)
        {
            this.skippedFaces = nodes;
        }

        /// <summary>
        /// Splits every face that is not skipped into rectangles.
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public virtual void O(CPC graph, QAC left, QAC right)
        {
            // The fields are set before the loop because CompactFace and the nested rules read
            // them instead of taking parameters. The cast throws InvalidCastException if graph is
            // not a VPC.
            this.representation = (VPC) graph;
            this.leftConstraints = left;
            this.rightConstraints = right;
            FJC it = this.representation.V();
            while (it.M) 
            {
                // With a null skip set every face is compacted.
                if (this.skippedFaces == null || !this.skippedFaces.Contains(it.BK()))
                {
                    CompactFace(it.BK());
                }
                it.G();
            }
        }

        /// <summary> Applies the rectangle rules to the corners of the specified face.</summary>
        private void CompactFace(OJC face)
        {
            // The list is used as a cycle: the rules only inspect its first four entries, and
            // ApplyRules moves the head to the tail when nothing matches.
            XV path = CollectRectangles(face);
            XV compactors = new XV();
            // The three patterns differ in at least one O() value among the first four entries
            // (1000, 0001 and 1001). At most one of them can match a given head, so this order
            // does not change which rule fires.
            compactors.P(new LeadingReflexRule(this));
            compactors.P(new TrailingReflexRule(this));
            compactors.P(new EnclosingReflexRule(this));
            ApplyRules(path, compactors);
            // Four entries is the only count at which ApplyRules may close the face. Any other
            // count goes through the grouping in Z and then FinalReflexRule, whose pattern ignores
            // the first entry and the I() values.
            if (path.Count != 4)
            {
                path = Z(path);
                XV ttCorners = new XV();
                ttCorners.P(new FinalReflexRule(this));
                ApplyRules(path, ttCorners);
            }
        }

        /// <summary> Builds a list of corner rectangles for the specified face.</summary>
        private XV CollectRectangles(OJC face)
        {
            XV path = new XV();
            TV faceIt = face.K();
            while (faceIt.M) 
            {
                KV dart = faceIt.XK;
                // A dart whose T value is 2 adds no entry. Values 1 and 3 add one entry, 4 adds
                // two, and any other value only prints an error.
                if (representation.T(dart) != 2)
                {
                    QAC startGraph;
                    QAC endGraph;
                    // The dart's direction picks which graph supplies the item for the edge side
                    // (start) and which supplies the item for the dart side (end). For bda or bdc,
                    // start comes from the right graph and end from the left graph; otherwise the
                    // roles swap.
                    if (representation.CK(dart) == WDC.bda || representation.CK(dart) == WDC.bdc)
                    {
                        startGraph = rightConstraints;
                        endGraph = leftConstraints;
                    }
                    else
                    {
                        startGraph = leftConstraints;
                        endGraph = rightConstraints;
                    }
                    SEC end = new SEC(endGraph.K(dart));
                    QR edge = dart.M;
                    SEC start = new SEC(startGraph.K(edge));
                    // kind is 2 by default, 1 if O(edge) holds and 0 if K(edge) holds. K is tested
                    // last, so it wins when both hold.
                    int kind = 2;
                    if (representation.O(edge))
                    {
                        kind = 1;
                    }
                    if (representation.K(edge))
                    {
                        kind = 0;
                    }
                    RPC newRP;
                    switch (representation.T(dart))
                    {
                        case 1:
                            // The third constructor argument is 0 here and 1 for T values 3 and 4.
                            newRP = new RPC(start, end, 0, representation.CK(dart), kind);
                            path.P(newRP);
                            break;
                        case 3:
                            newRP = new RPC(start, end, 1, representation.CK(dart), kind);
                            // The two flags are set only when S(edge) holds. K(true) is set when K
                            // holds for W(dart), and Z(true) when K holds for W of the dart that
                            // P().D returns.
                            if (representation.S(edge))
                            {
                                if (representation.K(representation.W(dart)))
                                {
                                    newRP.K(true);
                                }
                                if (representation.K(representation.W(representation.P().D(dart))))
                                {
                                    newRP.Z(true);
                                }
                            }
                            path.P(newRP);
                            break;
                        case 4:
                            // A T value of 4 yields two entries. The first swaps start and end and
                            // uses T() of the direction. The second is built as for value 3 but
                            // never gets the flags.
                            path.P(new RPC(end, start, 1, representation.CK(dart).T(), kind));
                            path.P(new RPC(start, end, 1, representation.CK(dart), kind));
                            break;
                        default:
                            // The dart is left out of the list, and the face is compacted without
                            // it.
                            Console.Error.WriteLine("Impossible Angle :" + representation.T(dart));
                            break;
                    }
                }
                faceIt.G();
            }
            return path;
        }

        /// <summary> Groups the remaining rectangles of a path into larger rectangles.</summary>
        internal virtual XV Z(XV path)
        {
            // First pass: rotate the list (read the head, remove it, append it to the tail) until
            // the entry just appended is a valid place to begin grouping. state tracks O() values:
            // an O() of 0 sets 1, each following O() of 1 steps 1→2→3→4→5, and anything else
            // resets to 0.
            int state_Renamed = 0;
            RPC rectangle = null;
            RPC rectanglePred = null;

            while (true)
            {
                rectanglePred = rectangle;
                rectangle = (RPC) path.XK(0);
                path.YK();
                path.P(rectangle);
                // An entry with I() of 2 ends the pass at once with state 0.
                if (rectangle.I() == 2)
                {
                    state_Renamed = 0;
                    break;
                }
                // An O() of 0 ends the pass when the entries since the last 0 held one, three or
                // four O() values of 1. For example, O() values 0, 1, 0 give states 1 and 2, and
                // the second 0 stops the pass.
                if (rectangle.O() == 0 && (state_Renamed == 2 || state_Renamed == 4 || state_Renamed == 5))
                {
                    break;
                }
                if (rectangle.O() == 1 && state_Renamed == 4)
                {
                    state_Renamed = 5;
                }
                else if (rectangle.O() == 1 && state_Renamed == 3)
                {
                    state_Renamed = 4;
                }
                else if (rectangle.O() == 1 && state_Renamed == 2)
                {
                    state_Renamed = 3;
                }
                else if (rectangle.O() == 1 && state_Renamed == 1)
                {
                    state_Renamed = 2;
                }
                else if (rectangle.O() == 0)
                {
                    state_Renamed = 1;
                }
                else
                {
                    state_Renamed = 0;
                }
            }

            // The stop entry now sits at the tail. The second pass removes entries from the head
            // without re-appending them, so it reaches this entry after one full turn and then
            // ends.
            RPC first = rectangle;
            SEC firstGroup = null;
            SEC firstGroupStart = null;
            SEC start = null;
            WDC compass = null;
            SEC end = new SEC();
            // If the pass stopped on an O() of 0, the first group's end set also takes an item
            // from the previous entry's S() set. Since SEC.K() yields a single item, groups carry
            // one item from each contributing entry.
            if (state_Renamed != 0)
            {
                end.K(rectanglePred.S().K());
            }
            end.K(rectangle.Z().K());
            XV compacted = new XV();
            int type = -1;
            rectangle = null;

            // Each outer turn reads one group. The inner loop accepts O() values 0, 1, 1, 0 in a
            // cycle (states 0→1→2→3→0) and adds an item from Z() to end on the 1→2 and 3→0 steps.
            // It stops when an entry leaves the state unchanged, or when an entry has I() of 2
            // (state -1).
            while (rectangle != first)
            {
                state_Renamed = 0;
                SEC groupStart = null;
                while (true)
                {
                    rectanglePred = rectangle;
                    rectangle = (RPC) path.XK(0);
                    path.YK();
                    // groupStart keeps the Z() set of the group's first entry, which Separate
                    // uses.
                    if (groupStart == null)
                    {
                        groupStart = rectangle.Z();
                    }
                    if (rectangle.I() == 2)
                    {
                        state_Renamed = -1;
                        break;
                    }
                    int lastState = state_Renamed;
                    if (state_Renamed == 0 && rectangle.O() == 0)
                    {
                        state_Renamed = 1;
                    }
                    else if (state_Renamed == 1 && rectangle.O() == 1)
                    {
                        end.K(rectangle.Z().K());
                        state_Renamed = 2;
                    }
                    else if (state_Renamed == 2 && rectangle.O() == 1)
                    {
                        state_Renamed = 3;
                    }
                    else if (state_Renamed == 3 && rectangle.O() == 0)
                    {
                        end.K(rectangle.Z().K());
                        state_Renamed = 0;
                    }
                    if (lastState == state_Renamed)
                    {
                        break;
                    }
                }

                // The first group's end and start sets are saved because its RPC is built only
                // after the last group, to close the cycle.
                if (firstGroup == null)
                {
                    firstGroup = end;
                    firstGroupStart = groupStart;
                }
                else
                {
                    // Each later group emits the RPC for the previous group (start, end, type,
                    // compass), always with 2 as the last argument.
                    compacted.P(new RPC(start, end, type, compass, 2));
                    // SEC does not overload !=, so this is a reference comparison. Separate is
                    // skipped only when both are the same SEC object.
                    if (groupStart != rectangle.Z())
                    {
                        Separate(compass, start, groupStart);
                    }
                }
                start = end;
                end = new SEC();

                // The state that ended the group decides the next end set, compass and type. State
                // -1 takes the I()==2 entry as it is. State 2 joins an item from the previous
                // entry's S() set with one from this entry's Z() set as type 0. State 3 looks
                // ahead.
                if (state_Renamed == -1)
                {
                    end.K(rectangle.Z().K());
                    compass = rectangle.U();
                    type = rectangle.O();
                }
                else if (state_Renamed == 0 || state_Renamed == 1)
                {
                    // A group can stop in state 0 (an entry with O() other than 0 at the start) or
                    // in state 1 (an entry with O() other than 1 after a 0). Neither fits the
                    // grouping, so both throw.
                    throw new Exception("Consistency error: State == " + state_Renamed);
                }
                else if (state_Renamed == 2)
                {
                    end.K(rectanglePred.S().K());
                    end.K(rectangle.Z().K());
                    compass = rectangle.U();
                    type = 0;
                }
                else if (state_Renamed == 3)
                {
                    // State 3 consumes the next entry. If that entry has O() 0, it joins this
                    // group. Otherwise an extra RPC with T() of the compass is emitted, and a new
                    // end set is built from the current entry and the one after it, which is
                    // consumed as well.
                    end.K(rectangle.S().K());
                    RPC nextRectangle = (RPC) path.XK(0);
                    path.YK();
                    if (nextRectangle.O() == 0)
                    {
                        end.K(nextRectangle.Z().K());
                        type = 1;
                        compass = nextRectangle.U();
                        rectangle = nextRectangle;
                    }
                    else
                    {
                        type = 1;
                        compass = rectangle.U();
                        compacted.P(new RPC(start, end, 1, compass.T(), 2));
                        start = end;
                        end = new SEC();
                        end.K(rectangle.Z().K());
                        RPC following = (RPC) path.XK(0);
                        path.YK();
                        end.K(following.Z().K());
                        rectangle = following;
                    }
                }
            }
            // Closes the cycle: the last group's RPC ends at the first group's end set, and
            // Separate uses the first group's start set.
            compacted.P(new RPC(start, firstGroup, type, compass, 2));
            Separate(compass, start, firstGroupStart);
            return compacted;
        }

        /// <summary>
        /// Adds weight-1 edges between the items of X and E for each of four directions whose Z
        /// test holds on T() of direction. bda and bdc add left-graph edges (X→E and E→X); bdd and
        /// bdb add right-graph edges (E→X and X→E). The tests are independent, so one call may add
        /// edges for more than one of them. A null direction is only reported through TBZ.U.
        /// </summary>
        private void Separate(WDC direction, SEC X, SEC E)
        {
            if (direction == null)
            {
                TBZ.U("Error: Corner separate: direction == null");
                return ;
            }
            WDC opposite = direction.T();
            if (opposite.Z(WDC.bda))
            {
                SEC.K(this.leftConstraints, X, E, 1);
            }
            if (opposite.Z(WDC.bdc))
            {
                SEC.K(this.leftConstraints, E, X, 1);
            }
            if (opposite.Z(WDC.bdd))
            {
                SEC.K(this.rightConstraints, E, X, 1);
            }
            if (opposite.Z(WDC.bdb))
            {
                SEC.K(this.rightConstraints, X, E, 1);
            }
        }

        /// <summary>
        /// Applies the rules until none matches for a whole turn of the path and closes a
        /// remaining rectangle of four convex corners.
        /// </summary>
        private void ApplyRules(XV path, XV rules)
        {
            // unchanged counts rotations since the last rewrite, and count is the list size at
            // that rewrite. For example, a six-entry list that no rule matches is rotated six
            // times, so each entry is head once, and the loop ends with the original order.
            int unchanged = 0;
            int count = path.Count;
            while (unchanged < count)
            {
                bool applied = false;
                UH it = rules.WK();
                // The first rule that reports a change ends the attempt for this head. A rewrite
                // resets the counter, so the whole new list gets a fresh turn.
                while (it.M && !applied)
                {
                    IRectangleRule rule = (IRectangleRule) it.CK;
                    applied = rule.Apply(path);
                    it.G();
                }
                if (applied)
                {
                    unchanged = 0;
                    count = path.Count;
                }
                else
                {
                    // Moves the head to the tail so the rules see the next four entries.
                    path.P(path.YK());
                    unchanged++;
                }
            }

            // The face is closed only when exactly four entries remain and every one of them has
            // O() of 0.
            if (path.Count != 4)
            {
                return ;
            }
            RPC[] corners = new RPC[4];
            corners[0] = (RPC) path.XK(0);
            corners[1] = (RPC) path.XK(1);
            corners[2] = (RPC) path.XK(2);
            corners[3] = (RPC) path.XK(3);
            if (corners[0].O() != 0 || corners[1].O() != 0 || corners[2].O() != 0 || corners[3].O() != 0)
            {
                return ;
            }
            // index is the first corner whose U() satisfies Z(bda). For example, with index 2 the
            // right graph gets edges from corners[3].Z() to corners[2].S(), and the left graph
            // gets edges from corners[1].S() to corners[2].Z().
            int index = 0;
            while (index < 4 && !corners[index].U().Z(WDC.bda))
            {
                index++;
            }
            SEC.K(this.rightConstraints, corners[(index + 1) % 4].Z(), corners[index].S(), 1);
            SEC.K(this.leftConstraints, corners[(index + 3) % 4].S(), corners[index].Z(), 1);
        }

        /// <summary>
        /// Contract of the rewrite rules: Apply inspects the head of the list. It returns false
        /// without touching the list, or true after it has changed the list.
        /// </summary>
        internal interface IRectangleRule
        {
            bool Apply(XV path);
        }

        /// <summary>
        /// Dispatcher for the 1001 pattern that needs at least six entries. It checks the same
        /// pattern that both sub-rules check again, then picks one of them by flags on the first
        /// and fourth entries.
        /// </summary>
        internal class EnclosingReflexRule : FEC.IRectangleRule
        {
            private FEC.EnclosingReflexStartRule startRule;
            private FEC.EnclosingReflexEndRule endRule;
            private readonly FEC owner;

            public EnclosingReflexRule(FEC enclosing_instance)
            {
                owner = enclosing_instance;
                startRule = new FEC.EnclosingReflexStartRule(owner);
                endRule = new FEC.EnclosingReflexEndRule(owner);
            }

            /// <summary>
            /// 1001
            /// </summary>
            public virtual bool Apply(XV K)
            {
                if (K.Count < 6)
                {
                    return false;
                }
                RPC first = (RPC) K.FK.F;
                RPC second = (RPC) K.FK.O().F;
                RPC third = (RPC) K.FK.O().O().F;
                RPC fourth = (RPC) K.FK.O().O().O().F;
                // The summary digits are the O() values of the first to fourth entries. The I()
                // values must also be 2, 1, 1, 2.
                if (fourth.O() != 1 || third.O() != 0 || second.O() != 0 || first.O() != 1)
                    return false;
                else if (fourth.I() != 2 || third.I() != 1 || second.I() != 1 || first.I() != 2)
                    return false;

                // first.K() is tested before fourth.F(), so the start rule runs when both hold.
                // When neither holds, the exception is not caught in ApplyRules, CompactFace or O.
                if (first.K())
                {
                    return startRule.Apply(K);
                }
                else
                if (fourth.F())
                {
                    return endRule.Apply(K);
                }
                else
                    throw new System.Exception("Cannot dispatch 1001 rule in KanCompactor !");
            }
        }

        /// <summary>
        /// Rewrites a head with O() values 0, 0, 0, 1 and I() values 1, 1, 2 on the second to
        /// fourth entries. The first entry's I() is not checked.
        /// </summary>
        internal class TrailingReflexRule : FEC.IRectangleRule
        {
            private readonly FEC owner;

            internal TrailingReflexRule(FEC enclosing_instance)
            {
                owner = enclosing_instance;
            }

            /// <summary>
            /// 0001
            /// </summary>
            public virtual bool Apply(XV K)
            {
                if (K.Count < 4)
                {
                    return false;
                }
                RPC first = (RPC) K.FK.F;
                RPC second = (RPC) K.FK.O().F;
                RPC third = (RPC) K.FK.O().O().F;
                RPC fourth = (RPC) K.FK.O().O().O().F;
                if (fourth.O() != 1 || third.O() != 0 || second.O() != 0 || first.O() != 0)
                    return false;
                else if (fourth.I() != 2 || third.I() != 1 || second.I() != 1)
                    return false;

                // After the four IK calls, a new entry spanning fourth's S() set and second's Z()
                // set is appended, and first is appended after it.
                K.IK();
                K.IK();
                K.IK();
                K.IK();
                RPC newRP = new RPC(fourth.S(), second.Z(), 0, second.U(), 2);
                K.P(newRP);
                K.P(first);
                SEC fourthStart = fourth.S();
                SEC firstEnd = first.Z();
                // Only one edge is added, chosen by fourth's U(): bdd and bdb put it in the left
                // graph, bdc and bda in the right graph, with opposite directions within each
                // pair. Any other direction only reports an error, and true is still returned
                // because the list has already changed.
                if (fourth.U().Z(WDC.bdd))
                {
                    SEC.K(this.owner.leftConstraints, fourthStart, firstEnd, 1);
                }
                else if (fourth.U().Z(WDC.bdb))
                {
                    SEC.K(this.owner.leftConstraints, firstEnd, fourthStart, 1);
                }
                else if (fourth.U().Z(WDC.bdc))
                {
                    SEC.K(this.owner.rightConstraints, firstEnd, fourthStart, 1);
                }
                else if (fourth.U().Z(WDC.bda))
                {
                    SEC.K(this.owner.rightConstraints, fourthStart, firstEnd, 1);
                }
                else
                {
                    TBZ.U("Consistency Error in rect decomp.");
                }
                return true;
            }
        }

        /// <summary>
        /// Rewrites a head with O() values 1, 0, 0, 0. The I() check covers first, second and
        /// third, but not fourth. The rule calls IK three times and appends one new entry from
        /// fourth's Z() set to first's Z() set, keeping fourth's S() set for the constraint.
        /// </summary>
        internal class LeadingReflexRule : FEC.IRectangleRule
        {
            private readonly FEC owner;

            internal LeadingReflexRule(FEC enclosing_instance)
            {
                owner = enclosing_instance;
            }

            /// <summary>
            /// 1000
            /// </summary>
            public virtual bool Apply(XV K)
            {
                if (K.Count < 4)
                {
                    return false;
                }
                RPC firstRectangle = (RPC) K.FK.F;
                RPC secondRectangle = (RPC) K.FK.O().F;
                RPC thirdRectangle = (RPC) K.FK.O().O().F;
                RPC fourthRectangle = (RPC) K.FK.O().O().O().F;
                if (fourthRectangle.O() != 0 || thirdRectangle.O() != 0 || secondRectangle.O() != 0 || firstRectangle.O() != 1)
                    return false;
                else if (firstRectangle.I() != 2 || thirdRectangle.I() != 1 || secondRectangle.I() != 1)
                    return false;

                K.IK();
                K.IK();
                K.IK();
                RPC newRP = new RPC(fourthRectangle.Z(), firstRectangle.Z(), 0, firstRectangle.U(), 2);
                K.P(newRP);
                SEC fourthStart = fourthRectangle.S();
                SEC firstEnd = firstRectangle.Z();
                // The edge is chosen by second's U(), not first's, with the same mapping as in
                // TrailingReflexRule.
                if (secondRectangle.U().Z(WDC.bdd))
                {
                    SEC.K(this.owner.leftConstraints, fourthStart, firstEnd, 1);
                }
                else if (secondRectangle.U().Z(WDC.bdb))
                {
                    SEC.K(this.owner.leftConstraints, firstEnd, fourthStart, 1);
                }
                else if (secondRectangle.U().Z(WDC.bdc))
                {
                    SEC.K(this.owner.rightConstraints, firstEnd, fourthStart, 1);
                }
                else if (secondRectangle.U().Z(WDC.bda))
                {
                    SEC.K(this.owner.rightConstraints, fourthStart, firstEnd, 1);
                }
                else
                {
                    TBZ.U("Consistency Error in rect decomp.");
                }
                return true;
            }
        }

        /// <summary>
        /// Matches like EnclosingReflexRule but needs only four entries. The rewrite follows
        /// TrailingReflexRule (four IK calls, a new entry, first re-appended), while the edge is
        /// chosen by second's U().
        /// </summary>
        internal class EnclosingReflexEndRule : FEC.IRectangleRule
        {
            private readonly FEC owner;

            internal EnclosingReflexEndRule(FEC enclosing_instance)
            {
                owner = enclosing_instance;
            }

            /// <summary>
            /// 1001, closed at the last reflex corner.
            /// </summary>
            public virtual bool Apply(XV K)
            {
                if (K.Count < 4)
                {
                    return false;
                }

                RPC firstRectangle = (RPC) K.FK.F;
                RPC secondRectangle = (RPC) K.FK.O().F;
                RPC thirdRectangle = (RPC) K.FK.O().O().F;
                RPC fourthRectangle = (RPC) K.FK.O().O().O().F;
                if (fourthRectangle.O() != 1 || thirdRectangle.O() != 0 || secondRectangle.O() != 0 || firstRectangle.O() != 1)
                {
                    return false;
                }
                else if (fourthRectangle.I() != 2 || thirdRectangle.I() != 1 || secondRectangle.I() != 1 || firstRectangle.I() != 2)
                {
                    return false;
                }

                K.IK();
                K.IK();
                K.IK();
                K.IK();
                RPC newRP = new RPC(fourthRectangle.S(), secondRectangle.Z(), 0, secondRectangle.U(), 2);
                K.P(newRP);
                K.P(firstRectangle);
                SEC fourthStart = fourthRectangle.S();
                SEC firstEnd = firstRectangle.Z();
                // Each direction adds the reverse of the edge that LeadingReflexRule and
                // EnclosingReflexStartRule add for it. For example, bdd gives firstEnd→fourthStart
                // in the left graph.
                if (secondRectangle.U().Z(WDC.bdd))
                {
                    SEC.K(this.owner.leftConstraints, firstEnd, fourthStart, 1);
                }
                else if (secondRectangle.U().Z(WDC.bdb))
                {
                    SEC.K(this.owner.leftConstraints, fourthStart, firstEnd, 1);
                }
                else if (secondRectangle.U().Z(WDC.bdc))
                {
                    SEC.K(this.owner.rightConstraints, fourthStart, firstEnd, 1);
                }
                else if (secondRectangle.U().Z(WDC.bda))
                {
                    SEC.K(this.owner.rightConstraints, firstEnd, fourthStart, 1);
                }
                else
                {
                    TBZ.U("Consistency Error in rect decomp.");
                }
                return true;
            }
        }

        /// <summary>
        /// Rewrites the list and adds edges exactly as LeadingReflexRule does. It differs only in
        /// its match: 1001 instead of 1000, with I() checked on all four entries.
        /// </summary>
        internal class EnclosingReflexStartRule : FEC.IRectangleRule
        {
            private readonly FEC owner;

            internal EnclosingReflexStartRule(FEC enclosing_instance)
            {
                owner = enclosing_instance;
            }

            /// <summary>
            /// 1001, closed at the first reflex corner.
            /// </summary>
            public virtual bool Apply(XV K)
            {
                if (K.Count < 4)
                {
                    return false;
                }

                RPC firstRectangle = (RPC) K.FK.F;
                RPC secondRectangle = (RPC) K.FK.O().F;
                RPC thirdRectangle = (RPC) K.FK.O().O().F;
                RPC fourthRectangle = (RPC) K.FK.O().O().O().F;
                if (fourthRectangle.O() != 1 || thirdRectangle.O() != 0 || secondRectangle.O() != 0 || firstRectangle.O() != 1)
                {
                    return false;
                }
                else if (fourthRectangle.I() != 2 || thirdRectangle.I() != 1 || secondRectangle.I() != 1 || firstRectangle.I() != 2)
                {
                    return false;
                }

                K.IK();
                K.IK();
                K.IK();
                RPC ACCUMULATOR = new RPC(fourthRectangle.Z(), firstRectangle.Z(), 0, firstRectangle.U(), 2);
                K.P(ACCUMULATOR);
                SEC fourthStart = fourthRectangle.S();
                SEC firstEnd = firstRectangle.Z();
                if (secondRectangle.U().Z(WDC.bdd))
                {
                    SEC.K(this.owner.leftConstraints, fourthStart, firstEnd, 1);
                }
                else if (secondRectangle.U().Z(WDC.bdb))
                {
                    SEC.K(this.owner.leftConstraints, firstEnd, fourthStart, 1);
                }
                else if (secondRectangle.U().Z(WDC.bdc))
                {
                    SEC.K(this.owner.rightConstraints, firstEnd, fourthStart, 1);
                }
                else if (secondRectangle.U().Z(WDC.bda))
                {
                    SEC.K(this.owner.rightConstraints, fourthStart, firstEnd, 1);
                }
                else
                {
                    TBZ.U("Consistency Error in rect decomp.");
                }
                return true;
            }
        }

        /// <summary>
        /// Used only after Z. It ignores b1's values and all I() values, and needs O() of 0 on the
        /// second and third entries and 1 on the fourth. Its rewrite matches TrailingReflexRule's,
        /// but it adds three edges, keyed on b1plus1's U().
        /// </summary>
        internal class FinalReflexRule : FEC.IRectangleRule
        {
            private readonly FEC owner;

            internal FinalReflexRule(FEC enclosing_instance)
            {
                owner = enclosing_instance;
            }

            /// <summary>
            /// any 0 0 1
            /// </summary>
            public virtual bool Apply(XV K)
            {
                if (K.Count < 4)
                {
                    return false;
                }
                RPC b1 = (RPC) K.FK.F;
                RPC b2 = (RPC) K.FK.O().F;
                RPC b3 = (RPC) K.FK.O().O().F;
                RPC b1plus1 = (RPC) K.FK.O().O().O().F;
                if (b1plus1.O() != 1)
                    return false;
                else if (b3.O() != 0 || b2.O() != 0)
                    return false;

                K.IK();
                K.IK();
                K.IK();
                K.IK();
                RPC ACCUMULATOR = new RPC(b1plus1.S(), b2.Z(), 0, b2.U(), 2);
                K.P(ACCUMULATOR);
                K.P(b1);
                SEC reflexStart = b1plus1.S();
                SEC firstEnd = b1.Z();
                SEC reflexEnd = b1plus1.Z();
                SEC secondEnd = b2.Z();
                SEC thirdEnd = b3.Z();
                // In one graph, each case links the fourth entry's S() set with the first and
                // third entries' Z() sets; in the other graph, it links the fourth entry's Z() set
                // with the second entry's Z() set. For bdd: left edges reflexStart→firstEnd and
                // thirdEnd→reflexStart, and right edge reflexEnd→secondEnd.
                if (b1plus1.U().Z(WDC.bdd))
                {
                    SEC.K(this.owner.leftConstraints, reflexStart, firstEnd, 1);
                    SEC.K(this.owner.leftConstraints, thirdEnd, reflexStart, 1);
                    SEC.K(this.owner.rightConstraints, reflexEnd, secondEnd, 1);
                }
                else if (b1plus1.U().Z(WDC.bdb))
                {
                    SEC.K(this.owner.leftConstraints, firstEnd, reflexStart, 1);
                    SEC.K(this.owner.leftConstraints, reflexStart, thirdEnd, 1);
                    SEC.K(this.owner.rightConstraints, secondEnd, reflexEnd, 1);
                }
                else if (b1plus1.U().Z(WDC.bdc))
                {
                    SEC.K(this.owner.rightConstraints, firstEnd, reflexStart, 1);
                    SEC.K(this.owner.rightConstraints, reflexStart, thirdEnd, 1);
                    SEC.K(this.owner.leftConstraints, reflexEnd, secondEnd, 1);
                }
                else if (b1plus1.U().Z(WDC.bda))
                {
                    SEC.K(this.owner.rightConstraints, reflexStart, firstEnd, 1);
                    SEC.K(this.owner.rightConstraints, thirdEnd, reflexStart, 1);
                    SEC.K(this.owner.leftConstraints, secondEnd, reflexEnd, 1);
                }
                else
                {
                    TBZ.U("Consistency Error in rect decomp.");
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Ordered list of ADC items that acts as one endpoint group whenever constraint edges are
    /// added.
    /// </summary>
    internal class SEC
    {
        private XV items;

        public SEC()
        {
            items = new XV();
        }

        public SEC(ADC item)
            : this()
        {
            this.K(item);
        }

        public virtual void K(ADC item)
        {
            items.P(item);
        }

        public virtual UH Z()
        {
            return items.WK();
        }

        /// <summary>
        /// Returns the item the iterator reports first. Z grouping passes only this one item from
        /// set to set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual ADC K()
        {
            UH it = Z();
            ADC t = (ADC) it.CK;
            return t;
        }

        /// <summary>
        /// Adds an edge of the given weight from every source item to every target item. For
        /// example, two sources and three targets give six graph.K calls.
        /// </summary>
        public static void K(QAC graph, SEC sources, SEC targets, int weight)
        {
            UH it = sources.Z();
            while ((it.M) != false)
            {
                ADC t = (ADC) it.CK;
                UH it2 = targets.Z();
                while ((it2.M) != false)
                {
                    ADC o = (ADC) it2.CK;
                    graph.K(t, o, weight);
                    it2.G();
                }
                it.G();
            }
        }

        /// <summary>
        /// Joins the items' ToString results, each followed by two spaces.
        /// </summary>
        public override System.String ToString()
        {
            System.Text.StringBuilder xBuffer = new System.Text.StringBuilder();
            UH it = Z();
            while ((it.M) != false)
            {
                ADC t = (ADC) it.CK;
                xBuffer.Append(t.ToString() + "  ");
                it.G();
            }

            return xBuffer.ToString();
        }
    }
}
