/*
 * Positions subtrees along one axis against nodes already placed in a graph. AssignLevels sweeps
 * the placed nodes, grouped by their extended top and bottom, into bands and records each band's
 * centre in levelPositions. GetLevelLines then chooses level lines for a subtree from the levels
 * of its placed predecessors and successors, adding a level at either end when no free one exists.
 * J repeats this for each subtree in turn and hands HM.m the offset from each subtree root to its
 * first line. y and l instead build an area for a subtree, either a band for a marked root or the
 * window best covered by edge slots, and turn it into candidate lines directly or through KMr.
 */
namespace W {
    using System;
    using System.Collections;
    sealed class KMB {
        /// <summary>
        /// Gap added between a root and its neighbours, and between an edge end and the slot
        /// position l derives from it; read and set through a().
        /// </summary>
        double spacing = 30;
        /// <summary>
        /// Step InsertLevel uses when fewer than two level positions exist to measure one from.
        /// </summary>
        private static double DefaultLevelDistance = 30;
        /// <summary>
        /// This field and the three below feed only the GetExtended methods, and nothing in this
        /// class changes them after these initial values.
        /// </summary>
        double extentFactor = 1;
        double maximumExtent = double.MaxValue;
        double minimumExtent;
        double extentPadding;
        /// <summary>
        /// Level index of each placed node, replaced by every AssignLevels call and raised by one
        /// for all nodes when InsertLevel adds a level at the front.
        /// </summary>
        si nodeLevels;
        /// <summary>
        /// Centre coordinate of each level, indexed by level number; GetLevelLines draws its lines
        /// at these positions.
        /// </summary>
        su levelPositions;
        internal KMr clh;
        /// <summary>
        /// Orders nodes by the value GetExtendedTop returns for each, and AssignLevels hands it to
        /// iK.h before its sweep; the sweep compares each node only with the band it is building,
        /// so it relies on that ordering.
        /// </summary>
        private sealed class NodeTopComparer : IComparer {
            private readonly sv graph;
            private readonly KMB owner;
            public NodeTopComparer(KMB owner, sv graph) {
                this.owner = owner;
                this.graph = graph;
            }
            public int Compare(object first, object second) {
                return Kd.N(this.owner.GetExtendedTop(this.graph, (sH) first), this.owner.GetExtendedTop(this.graph, (sH) second));
            }
        }
        public KMB() {
            this.clh = new KMr();
        }
        public double a() {
            return this.spacing;
        }
        public void a(double value) {
            this.spacing = value;
        }
        /// <summary>
        /// Returns, per subtree, the level lines chosen for it. Subtrees are handled in array order
        /// and each joins placed once handled, so later subtrees see earlier ones as placed
        /// neighbours and can get different levels than they would alone.
        /// </summary>
        public sg J(sv graph, ss[] subtrees, ss placedNodes) {
            ss placed = new ss(placedNodes);
            sg result = new cK();
            for (int index = 0; index < subtrees.Length; index++) {
                ss subtree = subtrees[index];
                KY lines = this.GetLevelLines(graph, subtree, placed);
                result.D(subtree, lines);
                // The first line decides the move: offset is its u coordinate minus graph.B of the
                // subtree root, e.g. a line at 160 and a root at 100 give 60, passed to HM.m as
                // the second coordinate for all subtree nodes.
                Kr first = (Kr) lines.J;
                double offset = first.y.u - graph.B(subtree.P());
                HM.m(graph, subtree.F(), 0, offset);
                placed.W(subtree);
            }
            return result;
        }
        /// <summary>
        /// Builds the candidate lines for one subtree. The area always comes from l, using the
        /// edges recorded for this subtree in edgesBySubtree; without snap the result is one fixed
        /// line through the area anchor, with snap KMr.L builds lines from the placed nodes inside
        /// that area.
        /// </summary>
        public KMl y(sv graph, ss subtree, ss placedNodes, si placedMarks, sg edgesBySubtree, Ki location, bool snap, KMn context, si rootMarks, si rootSizes) {
            sQ bounds = graph.Hk();
            double left = bounds.s;
            double right = bounds.I;
            se edges = (se) edgesBySubtree.HG(subtree);
            KMB.Obb area = this.l(graph, subtree, placedMarks, edges, location, context, rootMarks, rootSizes);
            KMl result = null;
            if (!snap) {
                result = new KcY(KMM.ObJ.t);
                // The line runs from one graph width before left to one width past right, e.g.
                // left 0 and right 100 give -100 to 200, with weight 0.
                KMM.ObJ line = new KMM.ObJ(new Ki(left - (right - left), area.a().u), new Ki(right + (right - left), area.a().u), 0);
                result.Add(line);
            } else {
                result = this.clh.L(graph, placedNodes, subtree, area, location, true);
            }
            return result;
        }
        /// <summary>
        /// Computes the area a subtree may occupy plus an anchor at location.w and a chosen
        /// coordinate. A subtree whose root is in rootMarks gets a band fitted between the root's
        /// neighbours and its stored size is updated; any other subtree gets the window picked from
        /// edge slots. Every area spans three graph widths, starting one width before left.
        /// </summary>
        public KMB.Obb l(sv graph, ss subtree, si placedMarks, se edges, Ki location, KMn context, si rootMarks, si rootSizes) {
            sQ bounds = graph.Hk();
            double left = bounds.s;
            double right = bounds.I;
            double top = ((KM) bounds).i;
            double bottom = ((KM) bounds).q;
            double height = bottom - top;
            KM subtreeBounds = HM.WW(graph, subtree.F());
            double subtreeTop = subtreeBounds.i;
            // Root branch: this resizes the root, writing the new size to rootSizes and the graph,
            // before returning.
            if (rootMarks.C(subtree.P())) {
                wT neighbours = new wT(graph);
                sH root = subtree.P();
                // A missing neighbour list becomes an empty one so both scans run.
                se above = neighbours.v(root) ?? new se();
                se below = neighbours.h(root) ?? new se();
                // With no neighbours on either side, the root's own Jl and JJ cursors are added in
                // their place.
                if (above.W == 0 && below.W == 0) {
                    above.W((KB) root.Jl());
                    below.W((KB) root.JJ());
                }
                // upper keeps the largest graph.B of an above edge's F end, starting at top, so
                // only values past top set hasUpper; the second scan mirrors this with the
                // smallest j end below bottom.
                double upper = top;
                bool hasUpper = false;
                sK upperCursor = above.d();
                while (upperCursor.W) {
                    Kz upperEdge = upperCursor.D;
                    if (graph.B(upperEdge.F) > upper) {
                        upper = graph.B(upperEdge.F);
                        hasUpper = true;
                    }
                    upperCursor.V();
                }
                double lower = bottom;
                bool hasLower = false;
                sK lowerCursor = below.d();
                while (lowerCursor.W) {
                    Kz lowerEdge = lowerCursor.D;
                    if (graph.B(lowerEdge.j) < lower) {
                        lower = graph.B(lowerEdge.j);
                        hasLower = true;
                    }
                    lowerCursor.V();
                }
                double available = 0;
                KQ size = (KQ) rootSizes.D(root);
                double oldHeight = size.R;
                double newHeight;
                // Only when both sides exist does the gap between them count as available space;
                // otherwise the root's old height is passed on.
                if (hasUpper && hasLower) {
                    available = lower - upper;
                } else {
                    available = oldHeight;
                }
                newHeight = Qf.aI.m(oldHeight, available, 'ψ', 934);
                KQ newSize = new KQ(size.J, newHeight);
                // Writing the size to rootSizes as well as the graph lets later calls start from
                // the updated height.
                rootSizes.V(root, newSize);
                graph.c(root, newSize);
                double center = 0;
                Kg insets = graph.Hj(HQ.P);
                sM inset = sf.CP(insets.D(root));
                // Both sides: centre midway, e.g. upper 100 and lower 200 give 150. One side:
                // centre sits half the height, spacing and the matching inset away, e.g. upper
                // 100, height 40, spacing 30 and inset.V 5 give 155. Neither side leaves centre at
                // 0.
                if (hasUpper && hasLower) {
                    center = upper + (lower - upper) / 2;
                } else if (hasUpper) {
                    center = upper + newSize.R / 2 + this.spacing + inset.V;
                } else if (hasLower) {
                    center = lower - newSize.R / 2 - this.spacing - inset.s;
                }
                double rootAreaLeft = left - (right - left);
                double rootAreaTop = center - newHeight / 2;
                double rootAreaWidth = (right - left) * 3;
                double rootAreaHeight = newHeight;
                KMB.Obb rootArea = new KMB.Obb(rootAreaLeft, rootAreaTop, rootAreaWidth, rootAreaHeight, new Ki(location.w, center));
                return rootArea;
            }
            // Each subtree node's offset from the subtree's top, taken from graph.o(node).u, so
            // the slot positions below refer to the subtree top rather than to the connecting
            // node.
            si offsets = graph.Jh();
            sc nodes = subtree.F();
            while (nodes.W) {
                sH node = nodes.I;
                double offset = graph.o(node).u - subtreeTop;
                offsets.k(node, offset);
                nodes.V();
            }
            // One slot per edge in edge order; count advances for every edge, so an edge with
            // neither end in placedMarks leaves a null slot, and when both ends are marked the
            // second assignment replaces the first.
            KMB.ObS[] slots = new KMB.ObS[edges.W];
            int count = 0;
            sK edgeCursor = edges.d();
            while (edgeCursor.W) {
                Kz edge = edgeCursor.D;
                // Placed F end: kind S slot past that node by half its graph.c plus spacing,
                // corrected by the j end's offset.
                if (placedMarks.C(edge.F)) {
                    double freePosition = graph.B(edge.F) + graph.c(edge.F) / 2 + this.spacing - offsets.f(edge.j);
                    slots[count] = new KMB.ObS(freePosition, KMB.ObS.S);
                }
                // Placed j end: kind cli slot before that node by half its graph.c, spacing and
                // the F end's full graph.c, corrected by the F end's offset.
                if (placedMarks.C(edge.j)) {
                    double sourceHeight = graph.c(edge.F);
                    double usedPosition = graph.B(edge.j) - graph.c(edge.j) / 2 - this.spacing - sourceHeight - offsets.f(edge.F);
                    slots[count] = new KMB.ObS(usedPosition, KMB.ObS.cli);
                }
                count++;
                edgeCursor.V();
            }
            graph.OJ(offsets);
            // With no non-null slot these defaults stay: position 0 and both distances equal to
            // the graph height.
            int bestCount = 0;
            double bestPosition = 0;
            double bestBelow = height;
            double bestAbove = height;
            // Each slot is tried as the position: every cli slot at or past it and every S slot at
            // or before it counts as a match, tracking the nearest of each kind, the candidate
            // itself included at distance 0. E.g. S at 50 and cli at 120 both score 2; the tie
            // keeps 50, with above 0 and below 70.
            for (int candidate = 0; candidate < slots.Length; candidate++) {
                if (slots[candidate] == null) {
                    continue;
                }
                double position = slots[candidate].a();
                int matches = 0;
                double below = height;
                double above = height;
                for (int other = 0; other < slots.Length; other++) {
                    if (slots[other] == null) {
                        continue;
                    }
                    double otherPosition = slots[other].a();
                    if (otherPosition >= position && slots[other].b() == KMB.ObS.cli) {
                        double distanceBelow = otherPosition - position;
                        if (distanceBelow < below) {
                            below = distanceBelow;
                        }
                        matches++;
                    }
                    if (otherPosition <= position && slots[other].b() == KMB.ObS.S) {
                        double distanceAbove = position - otherPosition;
                        if (distanceAbove < above) {
                            above = distanceAbove;
                        }
                        matches++;
                    }
                }
                // Strictly greater, so among equal scores the earliest slot wins.
                if (matches > bestCount) {
                    bestCount = matches;
                    bestPosition = position;
                    bestAbove = above;
                    bestBelow = below;
                }
            }
            // The chosen position is moved by half of subtreeBounds.p before the area is built
            // around it, reaching bestAbove before it and bestBelow after it.
            bestPosition += subtreeBounds.p / 2;
            double areaLeft = left - (right - left);
            double areaTop;
            double areaWidth = (right - left) * 3;
            areaTop = bestPosition - bestAbove;
            double areaHeight = bestAbove + bestBelow;
            KMB.Obb area = new KMB.Obb(areaLeft, areaTop, areaWidth, areaHeight, new Ki(location.w, bestPosition));
            return area;
        }
        /// <summary>
        /// Rebuilds the level data through AssignLevels and returns lines, each spanning left to
        /// right, at the levels a subtree should take. Its predecessors and successors in
        /// placedNodes give the highest predecessor level and lowest successor level; if at least
        /// one free level lies between, each free level becomes a line, otherwise one line goes
        /// just above the successors when they outnumber the predecessors, else just below the
        /// predecessors, adding a level at that end when needed.
        /// </summary>
        private KY GetLevelLines(sv graph, ss subtree, ss placedNodes) {
            // Lines run from one Q margin before graph.Hk().s to two margins past it.
            double margin = ((KM) graph.Hk()).Q;
            double left = graph.Hk().s - margin;
            double right = graph.Hk().s + 2 * margin;
            KY lines = new KY();
            int maxPredecessorLevel = 0;
            // Must run first: it rebuilds nodeLevels and levelPositions, which the lookups below
            // and InsertLevel use.
            int lastLevel = this.AssignLevels(graph, placedNodes);
            // Without placed successors min stays at the last level, and without placed
            // predecessors max stays at 0, so the free range is then bounded by the existing
            // levels.
            int minSuccessorLevel = lastLevel;
            int predecessorCount = 0;
            int successorCount = 0;
            sc nodes = subtree.F();
            while (nodes.W) {
                sH node = nodes.I;
                sc predecessors = node.JM();
                while (predecessors.W) {
                    sH predecessor = predecessors.I;
                    if (placedNodes.Contains(predecessor)) {
                        predecessorCount++;
                        int predecessorLevel = this.nodeLevels.U(predecessor);
                        if (predecessorLevel > maxPredecessorLevel) {
                            maxPredecessorLevel = predecessorLevel;
                        }
                    }
                    predecessors.V();
                }
                sc successors = node.Jt();
                while (successors.W) {
                    sH successor = successors.I;
                    if (placedNodes.Contains(successor)) {
                        successorCount++;
                        int successorLevel = this.nodeLevels.U(successor);
                        if (successorLevel < minSuccessorLevel) {
                            minSuccessorLevel = successorLevel;
                        }
                    }
                    successors.V();
                }
                nodes.V();
            }
            // E.g. max 1 and min 4 give lines at levels 2 and 3. With no placed neighbours this
            // branch is reached only when the last level is 2 or more, and then only the level 0
            // position is used.
            if (maxPredecessorLevel < minSuccessorLevel - 1) {
                if (predecessorCount == 0 && successorCount == 0) {
                    double firstPosition = sf.B((System.IConvertible) this.levelPositions.s(0));
                    Kr firstLine = new Kr(new Ki(left, firstPosition), new Ki(right, firstPosition));
                    lines.Add(firstLine);
                } else {
                    for (int level = maxPredecessorLevel + 1; level < minSuccessorLevel; level++) {
                        double levelPosition = sf.B((System.IConvertible) this.levelPositions.s(level));
                        Kr levelLine = new Kr(new Ki(left, levelPosition), new Ki(right, levelPosition));
                        lines.Add(levelLine);
                    }
                    // Applied only without placed predecessors and with more than two levels
                    // between, i.e. after at least three lines were collected.
                    if (predecessorCount == 0 && minSuccessorLevel - maxPredecessorLevel > 2) {
                        lines.D();
                    }
                }
            } else if (predecessorCount < successorCount) {
                // A successor at level 0 leaves no level above it, so a level is added at the
                // front; that raises every level by one, so min follows.
                if (minSuccessorLevel <= 0) {
                    this.InsertLevel(placedNodes, true, subtree);
                    minSuccessorLevel++;
                }
                double abovePosition = sf.B((System.IConvertible) this.levelPositions.s(minSuccessorLevel - 1));
                Kr aboveLine = new Kr(new Ki(left, abovePosition), new Ki(right, abovePosition));
                lines.Add(aboveLine);
            } else {
                // A predecessor on the last level leaves none below it, so a level is appended
                // first.
                if (maxPredecessorLevel >= lastLevel) {
                    this.InsertLevel(placedNodes, false, subtree);
                }
                double belowPosition = sf.B((System.IConvertible) this.levelPositions.s(maxPredecessorLevel + 1));
                Kr belowLine = new Kr(new Ki(left, belowPosition), new Ki(right, belowPosition));
                lines.Add(belowLine);
            }
            return lines;
        }
        /// <summary>
        /// Adds one level position at the front or end, spaced like the two nearest existing levels
        /// or by DefaultLevelDistance if fewer exist. A front insert also raises each placedNodes
        /// level by one so levels keep matching their positions.
        /// </summary>
        private void InsertLevel(ss placedNodes, bool atFront, ss subtree) {
            double distance = KMB.DefaultLevelDistance;
            if (atFront) {
                sc nodes = placedNodes.F();
                while (nodes.W) {
                    sH node = nodes.I;
                    int level = this.nodeLevels.U(node) + 1;
                    this.nodeLevels.T(node, level);
                    nodes.V();
                }
                double first = 0;
                if (this.levelPositions.Count > 0) {
                    first = sf.B((System.IConvertible) this.levelPositions.s(0));
                }
                if (this.levelPositions.Count > 1) {
                    double second = sf.B((System.IConvertible) this.levelPositions.s(1));
                    distance = second - first;
                }
                // E.g. positions 100 and 160 put the new first level at 40; an empty list gives
                // -30.
                double frontPosition = first - distance;
                this.levelPositions.n(0, frontPosition);
            } else {
                double last = 0;
                if (this.levelPositions.Count > 0) {
                    last = sf.B((System.IConvertible) this.levelPositions.s(this.levelPositions.Count - 1));
                }
                if (this.levelPositions.Count > 1) {
                    double previous = sf.B((System.IConvertible) this.levelPositions.s(this.levelPositions.Count - 2));
                    distance = last - previous;
                }
                // E.g. last two positions 100 and 160 put the new level at 220; a single position
                // 100 gives 130.
                double endPosition = last + distance;
                this.levelPositions.Add(endPosition);
            }
        }
        /// <summary>
        /// Assigns a level to each placed node and records each level's centre, returning the
        /// highest level index, or 0 with no placed nodes. Ordered nodes are swept once: a node
        /// whose extended top lies past the current band's bottom starts a new level, while an
        /// overlapping node joins the band and may stretch its bottom. E.g. nodes spanning 0..40,
        /// 30..70 and 100..140 give level 0 centred at 35 and level 1 at 120, returning 1.
        /// </summary>
        private int AssignLevels(sv graph, ss placedNodes) {
            int level = 0;
            this.nodeLevels = cJ.h();
            this.levelPositions = new su();
            sH[] nodes = placedNodes.x();
            iK.h(nodes, new KMB.NodeTopComparer(this, graph));
            if (nodes == null || nodes.Length <= 0) {
                this.levelPositions.n(level, Kcv.OnS.W(0, 'Ǌ', 497));
                return level;
            }
            // The first band is seeded from graph.q and graph.c of the first node, not from its
            // extended bounds.
            double top = graph.q(nodes[0]);
            double bottom = graph.c(nodes[0]) + top;
            this.nodeLevels.T(nodes[0], 0);
            for (int index = 1; index < nodes.Length; index++) {
                sH node = nodes[index];
                double nodeTop = this.GetExtendedTop(graph, node);
                double nodeBottom = this.GetExtendedBottom(graph, node);
                if (nodeTop > bottom) {
                    double center = top + (bottom - top) / 2;
                    this.levelPositions.n(level, center);
                    level++;
                    top = nodeTop;
                    bottom = nodeBottom;
                } else if (nodeBottom > bottom) {
                    bottom = nodeBottom;
                }
                this.nodeLevels.T(node, level);
            }
            double lastCenter = top + (bottom - top) / 2;
            this.levelPositions.n(level, lastCenter);
            return level;
        }
        /// <summary>
        /// Returns the top of an interval of length extent centred on the middle of the node's
        /// bounds, bounds.V plus half of bounds.c. extent comes from bounds.c times extentFactor
        /// plus twice extentPadding, passed with maximumExtent and minimumExtent through ni.YK.C
        /// and Qf.aI.m. E.g. V 10, c 20 and extent 40 give 0 here and 40 from GetExtendedBottom.
        /// </summary>
        protected double GetExtendedTop(sv graph, sH node) {
            iJ bounds = graph.HV(node);
            double extent = Qf.aI.m(this.minimumExtent, ni.YK.C(this.maximumExtent, this.extentPadding * 2 + bounds.c * this.extentFactor, 894, 873), '\u0019', 119);
            return bounds.V + 0.5 * (bounds.c - extent);
        }
        protected double GetExtendedBottom(sv graph, sH node) {
            iJ bounds = graph.HV(node);
            double extent = Qf.aI.m(this.minimumExtent, ni.YK.C(this.maximumExtent, this.extentPadding * 2 + bounds.c * this.extentFactor, 59, 44), 'ΐ', 1022);
            return bounds.V + 0.5 * (bounds.c + extent);
        }
        /// <summary>
        /// Same computation as the top and bottom pair, applied to bounds.d and bounds.I.
        /// </summary>
        protected double GetExtendedLeft(sv graph, sH node) {
            iJ bounds = graph.HV(node);
            double extent = Qf.aI.m(this.minimumExtent, ni.YK.C(this.maximumExtent, this.extentPadding * 2 + bounds.I * this.extentFactor, 116, 99), 'ǉ', 423);
            return bounds.d + 0.5 * (bounds.I - extent);
        }
        protected double GetExtendedRight(sv graph, sH node) {
            iJ bounds = graph.HV(node);
            double extent = Qf.aI.m(this.minimumExtent, ni.YK.C(this.maximumExtent, this.extentPadding * 2 + bounds.I * this.extentFactor, 74, 93), '˭', 643);
            return bounds.d + 0.5 * (bounds.I + extent);
        }
        /// <summary>
        /// A candidate position from one edge in l, with its kind: S slots come from placed F ends
        /// and count as space before a position, cli slots from placed j ends and count as space
        /// after it.
        /// </summary>
        internal sealed class ObS {
            double position;
            sbyte kind;
            internal ObS(double position, sbyte kind) {
                this.kind = kind;
                this.position = position;
            }
            public sbyte b() {
                return this.kind;
            }
            public void a(sbyte value) {
                this.kind = value;
            }
            public double a() {
                return this.position;
            }
            public void a(double value) {
                this.position = value;
            }
            public static sbyte S = 0;
            public static sbyte cli = 1;
            public static sbyte N = 2;
            public static sbyte r = 3;
        }
        /// <summary>
        /// Area returned by l: a rectangle plus an anchor point whose coordinates y and KMr read.
        /// </summary>
        public sealed class Obb : KT {
            Ki anchor;
            public Obb(double x, double y, double width, double height, Ki anchor) : base(x, y, width, height) {
                this.anchor = anchor;
            }
            public Ki a() {
                return this.anchor;
            }
            public void a(Ki value) {
                this.anchor = value;
            }
            /// <summary>
            /// Returns a new area covering this one and other, built through the KM.OX union, that
            /// keeps this area's anchor rather than any from other.
            /// </summary>
            public KMB.Obb a(KT other) {
                KM.OX ownBounds = new KM.OX(this.J, this.R, ((KQ) this).J, ((KQ) this).R);
                KM.OX otherBounds = new KM.OX(other.J, other.R, ((KQ) other).J, ((KQ) other).R);
                KM union = ownBounds.V(otherBounds);
                return new KMB.Obb(union.m, union.c, union.Q, union.p, this.a());
            }
        }
    }
}
