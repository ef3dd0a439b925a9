using zaldaNia.jalsaTro.Algorithms;

namespace A
{
    internal class SubtreeWidthRouter : JCC
    {
        /// <summary>
        /// Cache keyed by a node's G(), where -1 means not yet computed. It is sized to bqg.Length
        /// in Z.
        /// </summary>
        internal int[] cachedWidths;

        public SubtreeWidthRouter()
        {
        }

        internal SubtreeWidthRouter(PCC ordering) : base(ordering)
        {
        }

        internal override bool Z()
        {
            // A new array is made on every Z call, so widths from an earlier run are never reused.
            bool result = base.Z();
            cachedWidths = new int[bqg.Length];
            int i = 0;
            while (true)
            {
                if (i >= cachedWidths.Length)
                {
                    break;
                }
                cachedWidths[i] = -1;
                i++;
            }
            return result;
        }

        internal virtual int GetSubtreeWidth(VCC node)
        {
            // Computed once per node. For every joint from F().HE(), the walk adds the M() of each
            // link met while going around from the joint until it returns to it, plus the
            // recursive width of each VCC passed. Example: links with M() 1, 2 and 1 and children
            // of widths 3 and 0 give 1+3+2+0+1 = 7.
            if (cachedWidths[node.G()] == -1)
            {
                int width = 0;
                // A node whose F() is null has width 0.
                if (node.F() != null)
                {
                    HG joints = node.F().HE();
                    while (joints.I)
                    {
                        ACC joint = (ACC)joints.Z();
                        TCC link = joint.J();
                        LCC item = link.S((LCC)joint);
                        width += link.M();
                        while ((object)item != (object)joint)
                        {
                            width += GetSubtreeWidth((VCC)item);
                            link = item.L(link);
                            width += link.M();
                            item = link.S(item);
                        }
                    }
                }
                // The value is written only after the whole sum is done.
                cachedWidths[node.G()] = width;
            }
            return cachedWidths[node.G()];
        }

        protected override void Q(VCC node, int side, int targetId)
        {
            // Repeats while node.R(targetId) holds. Each round applies S with 2 plus the node's
            // width to the MCC from node.S, with the side pair swapped (side 1 gives arguments 0,
            // 1). The loop ends only when that call changes what R reports.
            while (true)
            {
                if (!node.R(targetId))
                {
                    break;
                }
                ((MCC)node.S(node.EE().R(), side ^ 1, side)).S(2 + GetSubtreeWidth(node));
            }
        }

        /// <summary>
        /// Walks from start toward the joint whose G() equals targetId and returns true when it is
        /// met. Each outer round scans both directions (0 and 1) from current and sums widths. It
        /// then moves on to the last joint met and resets count.
        /// </summary>
        protected override bool M(VCC target, VCC start, TCC connector)
        {
            int targetId = target.G();
            bool found = false;
            // Counts directions that ended on a VCC matching L(targetId) in this round. Reaching
            // two makes M return false.
            int count = 0;
            int[] widths = new int[2];
            bool[] done = new bool[2];
            VCC current = start;
            ACC previousJoint = null;
            int previousSide = 0;
            LCC anchor = current;
            int anchorSide = 0;
            // bqh[dir] receives each new link made while walking direction dir. bqi starts with
            // connector and later takes the chosen bqh.
            bqh[0].T();
            bqh[1].T();
            bqi.T();
            bqi.R(connector);
            int side = 0;
            bool reached = false;
            bool passed = false;
            while (!found && count < 2)
            {
                // Once reached is true it stays true for the rest of the call. passed carries over
                // a target VCC hit in an earlier round.
                reached = reached || passed || current.L(targetId);
                // Direction 0 is skipped when current.O() is false.
                done[0] = !current.O();
                done[1] = false;
                widths[0] = 0;
                widths[1] = 0;
                LCC item = null;
                TCC link = null;
                ACC joint = null;
                int jointSide = 0;
                if (!reached && current.R(targetId))
                {
                    Q(current, 1, targetId);
                }
                for (int dir = 0; dir < 2; dir++)
                {
                    if (done[dir])
                    {
                        continue;
                    }
                    anchor = current;
                    anchorSide = dir;
                    // On direction 1, before the target is reached and after the first joint, the
                    // walk starts at current itself using its opposite-side link instead of
                    // stepping past it.
                    if (dir == 1 && !reached && previousJoint != null)
                    {
                        item = current;
                        side = dir;
                        link = current.F(dir ^ 1);
                    }
                    else
                    {
                        link = current.F(dir);
                        item = link.S((LCC)current);
                        // Both the first link and current's own width count toward this direction.
                        widths[dir] += link.M();
                        widths[dir] += GetSubtreeWidth(current);
                    }
                    bool stop = false;
                    while (!stop && !done[dir])
                    {
                        if (item is ACC)
                        {
                            ACC nextJoint = (ACC)item;
                            stop = true;
                            if (reached)
                            {
                                // After the target is reached, direction 1 settles the pair. The
                                // wider of widths[0] and widths[1] goes to JCC.P and is marked
                                // done, and a tie marks direction 0. Example: widths 4 and 6
                                // finish direction 1, so direction 0 continues.
                                if (dir == 1 && !done[0])
                                {
                                    if (widths[0] < widths[1])
                                    {
                                        link = joint.L(JCC.P(anchor, (LCC)joint, anchorSide, jointSide ^ 1, widths[1]));
                                        done[1] = true;
                                    }
                                    else
                                    {
                                        JCC.P((LCC)current, (LCC)joint, 0, jointSide, widths[0]);
                                        done[0] = true;
                                    }
                                }
                            }
                            else if (dir != 1)
                            {
                                // Before the target is reached, direction 0 always joins anchor to
                                // the joint it hits, using widths[0].
                                link = JCC.P(anchor, (LCC)nextJoint, anchorSide, nextJoint.S(link, dir ^ 1), widths[0]);
                            }
                            else if (!done[0] && widths[0] < widths[1])
                            {
                                // Direction 1 finishes itself only when it is strictly wider than
                                // an unfinished direction 0. Otherwise direction 0 is marked done.
                                done[1] = true;
                                link = joint.L(JCC.P(anchor, (LCC)joint, anchorSide, jointSide ^ 1, widths[1]));
                            }
                            else
                            {
                                done[0] = true;
                            }
                            // The last joint met is kept with its side, for direction 1 and for
                            // the outer step.
                            joint = nextJoint;
                            jointSide = nextJoint.S(link, dir ^ 1);
                        }
                        else if (item is VCC)
                        {
                            VCC child = (VCC)item;
                            widths[dir] += GetSubtreeWidth(child);
                            // A target-matching VCC ends this direction. Its width so far goes to
                            // JCC.P and widths[dir] resets. stop is set only while direction 0 is
                            // still open.
                            if (child.L(targetId))
                            {
                                count++;
                                done[dir] = true;
                                JCC.P(anchor, item, anchorSide, child.S(link, 1 ^ side), widths[dir]);
                                widths[dir] = 0;
                                passed = true;
                                stop = !done[0];
                            }
                            else
                            {
                                if (child.P(targetId))
                                {
                                    // A child that satisfies P(targetId) flips the side relative
                                    // to the link it was entered by. Unless child.P().G holds, it
                                    // becomes the new anchor with a PE link attached on that side,
                                    // and widths[dir] restarts at 0.
                                    side = child.S(link, side ^ 1) ^ 1;
                                    if (child.R(targetId))
                                    {
                                        Q(child, side, targetId);
                                    }
                                    if (!child.P().G)
                                    {
                                        TCC newLink = child.PE();
                                        anchorSide = side;
                                        anchor = child;
                                        widths[dir] = 0;
                                        if (anchorSide == 1)
                                        {
                                            child.K(newLink);
                                        }
                                        else
                                        {
                                            child.R(newLink);
                                        }
                                        link = newLink;
                                        bqh[dir].R(newLink);
                                        // Once the target is reached, the new anchor also ends the
                                        // opposite direction, which is counted only if it was
                                        // still open.
                                        if (reached)
                                        {
                                            if (dir == 1 && !done[0])
                                            {
                                                JCC.P((LCC)current, (LCC)joint, 0, jointSide, widths[0]);
                                            }
                                            if (!done[dir ^ 1])
                                            {
                                                count++;
                                            }
                                            done[dir ^ 1] = true;
                                        }
                                    }
                                }
                                // Each link traversed adds its M() to this direction's width.
                                link = item.L(link);
                                item = link.S(item);
                                widths[dir] += link.M();
                            }
                        }
                    }
                }
                // Both directions ended on target VCCs, so there is no joint to continue from.
                if (count >= 2)
                {
                    break;
                }
                // The open direction is carried on: chosenSide is 1 when direction 0 is done, and
                // 0 otherwise.
                int chosenSide = done[0] ? 1 : 0;
                // In the first round, connector is attached to current on chosenSide. Later rounds
                // join current's D() to the previous joint's D(), calling previousJoint.S() first
                // when the sides match.
                if (previousJoint == null)
                {
                    if (chosenSide != 0)
                    {
                        current.R(connector);
                    }
                    else
                    {
                        current.K(connector);
                    }
                    current.PE();
                }
                else
                {
                    if (previousSide == chosenSide)
                    {
                        previousJoint.S();
                    }
                    if (chosenSide != 0)
                    {
                        current.D().R(previousJoint.D());
                    }
                    else
                    {
                        current.D().P(previousJoint.D());
                    }
                }
                // Links from the chosen direction are kept. Before the target is reached, the
                // other direction's links are also passed to bqi.K.
                bqi.R(bqh[chosenSide]);
                if (!reached)
                {
                    bqi.K(bqh[chosenSide ^ 1]);
                }
                // If the last joint is not the target, the walk continues from joint.BE() with
                // count reset.
                if (joint.G() != targetId)
                {
                    joint.P();
                    previousJoint = joint;
                    previousSide = jointSide;
                    current = joint.BE();
                    count = 0;
                }
                else
                {
                    found = true;
                    // Each gathered link gets P(joint) and Z(). bqi is then handed to the joint's
                    // D() on jointSide's side and cleared.
                    HG links = bqi.R();
                    while (links.I)
                    {
                        TCC collected = (TCC)links.Z();
                        collected.P((LCC)joint);
                        collected.Z();
                    }
                    if (jointSide != 0)
                    {
                        joint.D().S(bqi);
                    }
                    else
                    {
                        joint.D().P(bqi);
                    }
                    bqi.T();
                }
                bqh[0].T();
                bqh[1].T();
            }
            return found;
        }

        public override bool I(AGS structure)
        {
            // The base setup runs first with a plain TreeOrdering. Only on success is bqk replaced
            // by a SizeSortedTreeOrdering of the same AGS, and the second base result is returned.
            bqk = new TreeOrdering();
            if (base.I(structure))
            {
                bqk = new SizeSortedTreeOrdering(structure);
                return base.I(structure);
            }
            return false;
        }

        internal override void J(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            // Follows I's two-step pattern on a new AGS over graph, calling Z directly on success
            // and base.J otherwise. The temporary AGS gets LE() in both cases.
            bqf = graph;
            bqk = new TreeOrdering();
            AGS structure = new AGS(graph);
            if (base.I(structure))
            {
                bqk = new SizeSortedTreeOrdering(structure);
                Z();
            }
            else
            {
                base.J(graph);
            }
            structure.LE();
        }
    }
}
