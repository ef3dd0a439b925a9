/*
 * Builds a shape string for each edge of a graph held in an FWJ representation, turns those shapes
 * and the edge marks into edge costs, and hands both to an Ftc solver. The solver's result is
 * applied to the representation from a chosen start edge. FvY does this work in tR. Before tR it
 * needs the representation and every mark map set through its setters. While tR runs, an FvM
 * listener is registered on the editor and copies marks, bend flags and costs from edges onto
 * their parts. Fvc stores and restores the edge order around each node, and Fvq copies five mark
 * maps in the same way FvM does.
 */
using System;
using System.Collections;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace n
{

    /// <summary>
    /// Runs one shaping pass. The order of calls is: the setters first, then tR, then b1 to read
    /// the solver's number. tR reads every map field, so each one must be set before it runs.
    /// </summary>
    internal sealed class FvY : xL
    {
        /// <summary>
        /// Taken from representation.p() inside b0 and not set anywhere else. It is used to walk
        /// nodes and edges and to create and release the temporary maps.
        /// </summary>
        protected WW graph;
        protected FWJ representation;
        /// <summary>
        /// Edges whose cost drops to 5 when neither they nor their counterpart is marked or of kind
        /// 1 or 2.
        /// </summary>
        protected FL lowCostEdges;
        protected bool alternativeMode;
        private Fvn edgeInfo;
        private BG markedEdges;
        private BG excludedEdges;
        private BG secondaryMarkedEdges;
        /// <summary>
        /// Per-node flag. When it is set, the shapes around that node become "&lt;^", "&gt;^",
        /// "&gt;_" and "&lt;_", which do not depend on the edge kind.
        /// </summary>
        private Ba nodeFlags;
        private Fta mode;
        /// <summary>
        /// Copied from solver.b1() near the end of tR. Until tR has run, b1 returns the default 0.
        /// </summary>
        private int result;
        internal BG y;
        /// <summary>
        /// Starts as an Fth and is passed to the solver through its La interface on each tR.
        /// </summary>
        protected Fto policy;

        public FvY()
        {
            this.mode = Fta.v;
            this.y = null;
            this.policy = new Fth();
        }

        public void a(Fta value)
        {
            this.mode = value;
        }

        /// <summary>
        /// Also derives graph from the representation. That makes this the setter that must run
        /// before any other step that touches the graph.
        /// </summary>
        public void b0(FWJ value)
        {
            this.representation = value;
            this.graph = (WW)this.representation.p();
        }

        public void a(Fvn value)
        {
            this.edgeInfo = value;
        }

        public void d(BG value)
        {
            this.markedEdges = value;
        }

        public void a(Ba value)
        {
            this.nodeFlags = value;
        }

        public int b1()
        {
            return this.result;
        }

        public void a(FL value)
        {
            this.lowCostEdges = value;
        }

        public void e(BG value)
        {
            this.excludedEdges = value;
        }

        public void c(BG value)
        {
            this.secondaryMarkedEdges = value;
        }

        public void a(bool value)
        {
            this.alternativeMode = value;
        }

        public Fto a()
        {
            return this.policy;
        }

        public void a(Fto value)
        {
            this.policy = value;
        }

        /// <summary>
        /// Ties the listener, shape assignment, costs, solver and representation together. Every
        /// temporary map created here is released at the end. An exception thrown before that point
        /// leaves the listener registered and the maps unreleased.
        /// </summary>
        public void tR()
        {
            // bendFlags and costs are new edge maps from graph.YM. They exist only for this call
            // and are handed to JP at the end.
            BG bendFlags = this.graph.YM();
            BG costs = this.graph.YM();
            Fan editor = (Fan)this.representation.o();
            // The listener shares the same four maps that AssignShapes, AssignCosts and the solver
            // use. Anything it copies therefore lands where those steps read.
            FaJ listener = new FvM(editor, this.markedEdges, this.excludedEdges, bendFlags, costs);
            editor.b(listener);
            this.AssignShapes(bendFlags);
            this.AssignCosts(costs);
            FoW helper = new FoW();
            helper.a(this.representation);
            helper.a(this.edgeInfo);
            // nodeMap from YK is given to FoW and then to the solver, and it is released with Jx
            // at the end.
            Ba nodeMap = this.graph.YK();
            helper.a(nodeMap);
            Ftc solver = new Ftc();
            solver.b0(this.representation);
            // The cost map is cast to FL for the solver, the same type used for lowCostEdges.
            solver.a((FL)costs);
            solver.a(nodeMap);
            solver.b(bendFlags);
            solver.a(this.alternativeMode);
            ((La)solver).a(this.policy);
            // resultMap is handed to the solver before tR and then passed on to representation.M.
            BG resultMap = this.graph.YM();
            solver.a(resultMap);
            solver.tR();
            // graph.d is the default start edge. It is kept only when no eligible edge's shape
            // passes the qY.l check against "^".
            Fz startEdge = this.graph.d;
            BF edges = this.graph.YD();
            while (edges.g)
            {
                Fz edge = edges.J;
                string shape = this.representation.gI(edge);
                // Only the first edge in YD order that satisfies all three conditions is used. The
                // null test keeps shape-less edges out of the string check.
                if (this.IsEligible(edge) && shape != null && qY.l<string, string>(shape, "^", 376, '\u010C'))
                {
                    startEdge = edge;
                    break;
                }
                edges.x();
            }
            // Runs after solver.tR, so resultMap holds whatever the solver wrote into it.
            this.representation.M(resultMap, startEdge, this.mode);
            this.representation.PI();
            // The result is read between PI and Pk, after the representation has been updated.
            this.result = solver.b1();
            this.representation.Pk();
            // Unregisters the same listener registered above, so the editor holds no reference to
            // these maps after the call.
            editor.a(listener);
            this.graph.JP(resultMap);
            this.graph.JP(costs);
            this.graph.JP(bendFlags);
            this.graph.Jx(nodeMap);
        }

        /// <summary>
        /// An edge qualifies when it is not in excludedEdges and its edgeInfo kind is non-zero.
        /// </summary>
        private bool IsEligible(Fz edge)
        {
            return !this.excludedEdges.H(edge) && this.edgeInfo.a(edge) != 0;
        }

        private bool IsFirstKind(Fz edge)
        {
            return this.edgeInfo.a(edge) == 1;
        }

        private bool IsSecondKind(Fz edge)
        {
            return this.edgeInfo.a(edge) == 2;
        }

        private bool IsEitherKind(Fz edge)
        {
            // Kinds 1 and 2 are the only values the helpers below test for. Kind 0 means
            // ineligible in IsEligible.
            return this.edgeInfo.a(edge) == 1 || this.edgeInfo.a(edge) == 2;
        }

        /// <summary>
        /// Counts an edge as marked when either it or the edge gp returns for it is in markedEdges.
        /// Both directions of a pair therefore always agree.
        /// </summary>
        private bool IsMarked(Fz edge)
        {
            Fz reverse = this.representation.gp(edge);
            return this.markedEdges.H(edge) || this.markedEdges.H(reverse);
        }

        private bool IsSecondaryMarked(Fz edge)
        {
            Fz reverse = this.representation.gp(edge);
            return this.secondaryMarkedEdges.H(edge) || this.secondaryMarkedEdges.H(reverse);
        }

        /// <summary>
        /// Costs go in priority order: marked gives 700, kind 1 or 2 gives 500, low-cost in either
        /// direction gives 5, and anything else gives 1. For example, a marked kind-1 edge gets 700
        /// because the first test wins.
        /// </summary>
        private void AssignCosts(BG costs)
        {
            BF edges = this.graph.YD();
            while (edges.g)
            {
                Fz edge = edges.J;
                if (this.IsMarked(edge))
                    costs.G(edge, 700);
                else if (this.IsEitherKind(edge))
                    costs.G(edge, 500);
                else if (this.lowCostEdges.H(edge))
                    costs.G(edge, 5);
                else if (this.lowCostEdges.H(this.representation.gp(edge)))
                    costs.G(edge, 5);
                else
                    costs.G(edge, 1);
                edges.x();
            }
        }

        /// <summary>
        /// Uses two passes of shape strings: shapes is indexed by an edge's M and reverseShapes by
        /// its counterpart's M. The order of steps is: plain nodes, then crossings, then merge into
        /// the representation, then check, simplify, fix crossings and shorten. Each step reads
        /// what the earlier steps stored.
        /// </summary>
        private void AssignShapes(BG bendFlags)
        {
            // Both arrays have graph.Q slots, so every edge's M must lie below Q.
            string[] shapes = new string[this.graph.Q];
            string[] reverseShapes = new string[this.graph.Q];
            Bt nodes = this.graph.Ya();
            while (nodes.g)
            {
                BI node = nodes.X;
                // Nodes for which gs is true are skipped here and handled in the crossing loop
                // further down.
                if (!this.representation.gs(node))
                {
                    Fz firstEdge = this.edgeInfo.E(node);
                    if (firstEdge != null)
                    {
                        // middle is the position that gets the straight shape. Positions before it
                        // get a left-turning shape and positions after it a right-turning one.
                        int middle = -1;
                        BR candidates = new BR();
                        int count = 0;
                        BF cursor = node.r(firstEdge);
                        // After this walk, count holds the position of the last kind-1 edge, so
                        // edges of other kinds that lie between kind-1 edges are inside the range.
                        // When there is no kind-1 edge at all, count stays 0 and becomes 1, so
                        // only firstEdge gets shaped.
                        for (int index = 0; index < cursor.f; index++)
                        {
                            Fz edge = cursor.J;
                            if (this.IsFirstKind(edge))
                            {
                                count = index;
                                if (this.IsMarked(edge))
                                    middle = index;
                                if (this.IsSecondaryMarked(edge))
                                    candidates.Add(index);
                            }
                            cursor.dI();
                        }
                        count++;
                        if (middle < 0)
                        {
                            // The middle secondary candidate is used, taking the lower one when
                            // there is an even number. Without candidates, count / 2 is used:
                            // count 4 gives middle 2, and count 5 also gives 2.
                            if (candidates.get_Count() > 0)
                                middle = Bn.FG((IConvertible)candidates.n((candidates.get_Count() - 1) / 2));
                            else
                                middle = count / 2;
                        }
                        cursor = node.r(firstEdge);
                        // Example with count 3, all kind 1 and no node flag: the shapes are "^<^",
                        // "^" and "^>^". An edge of another kind gets the "+" variant, such as
                        // "^<+".
                        for (int index = 0; index < count; index++)
                        {
                            Fz edge = cursor.J;
                            string shape;
                            if (index < middle)
                            {
                                if (this.nodeFlags.H(node))
                                    shape = "<^";
                                else
                                    shape = this.IsFirstKind(edge) ? "^<^" : "^<+";
                                bendFlags.H(edge, true);
                            }
                            else if (index == middle)
                            {
                                // With the node flag set and an even count, the middle edge is not
                                // straight but turns left like those before it. For example, count
                                // 4 with middle 2 gives three "<^" and one ">^".
                                if (this.nodeFlags.H(node) && count % 2 != 1)
                                {
                                    shape = "<^";
                                    bendFlags.H(edge, true);
                                }
                                else
                                {
                                    shape = this.IsFirstKind(edge) ? "^" : "^+";
                                    bendFlags.H(edge, false);
                                }
                            }
                            else
                            {
                                if (this.nodeFlags.H(node))
                                    shape = ">^";
                                else
                                    shape = this.IsFirstKind(edge) ? "^>^" : "^>+";
                                bendFlags.H(edge, true);
                            }
                            shapes[edge.M] = shape;
                            // The counterpart receives the FWJ.rN form of this shape, which the
                            // check loop further down requires.
                            reverseShapes[this.representation.gp(edge).M] = FWJ.rN(shape);
                            cursor.dI();
                        }
                    }
                    // The kind-2 side mirrors the kind-1 side, using "_" in place of "^" and
                    // swapped turn directions. If an edge lies in both walks, this write
                    // overwrites the earlier one.
                    Fz lastEdge = this.edgeInfo.a(node);
                    if (lastEdge != null)
                    {
                        int middle = -1;
                        BR candidates = new BR();
                        int count = 0;
                        bool ambiguous = false;
                        BF cursor = node.r(lastEdge);
                        for (int index = 0; index < cursor.f; index++)
                        {
                            Fz edge = cursor.J;
                            if (this.IsSecondKind(edge))
                            {
                                count = index;
                                if (this.IsMarked(edge))
                                {
                                    // A second marked kind-2 edge sets ambiguous. The position of
                                    // the marked edge is then dropped in favour of the centre
                                    // position.
                                    if (middle != -1)
                                        ambiguous = true;
                                    middle = index;
                                }
                                if (this.IsSecondaryMarked(edge))
                                    candidates.Add(index);
                            }
                            cursor.dI();
                        }
                        count++;
                        if (middle >= 0)
                        {
                            if (ambiguous)
                                middle = (count - 1) / 2;
                        }
                        else
                        {
                            // The default here is the lower centre, (count - 1) / 2. So count 4
                            // gives 1 on this side but 2 on the kind-1 side.
                            middle = (count - 1) / 2;
                            if (candidates.get_Count() > 0)
                                middle = Bn.FG((IConvertible)candidates.n((candidates.get_Count() - 1) / 2));
                        }
                        cursor = node.r(lastEdge);
                        for (int index = 0; index < count; index++)
                        {
                            Fz edge = cursor.J;
                            string shape;
                            if (index < middle)
                            {
                                if (this.nodeFlags.H(node))
                                    shape = ">_";
                                else
                                    shape = this.IsSecondKind(edge) ? "_>_" : "_>+";
                                bendFlags.H(edge, true);
                            }
                            else if (index == middle)
                            {
                                if (this.nodeFlags.H(node) && count % 2 != 1)
                                {
                                    shape = ">_";
                                    bendFlags.H(edge, true);
                                }
                                else
                                {
                                    shape = this.IsSecondKind(edge) ? "_" : "_+";
                                    bendFlags.H(edge, false);
                                }
                            }
                            else
                            {
                                if (this.nodeFlags.H(node))
                                    shape = "<_";
                                else
                                    shape = this.IsSecondKind(edge) ? "_<_" : "_<+";
                                bendFlags.H(edge, true);
                            }
                            shapes[edge.M] = shape;
                            reverseShapes[this.representation.gp(edge).M] = FWJ.rN(shape);
                            cursor.dI();
                        }
                    }
                }
                nodes.x();
            }
            // Handles the nodes for which gs is true and that have an E entry. Each must have
            // exactly four edges around it, or an exception is thrown.
            Bt crossings = this.graph.Ya();
            while (crossings.g)
            {
                BI crossing = crossings.X;
                Fz crossingEdge = this.edgeInfo.E(crossing);
                if (this.representation.gs(crossing) && crossingEdge != null)
                {
                    BF around = crossing.r(crossingEdge);
                    if (around.f != 4)
                        throw new Exception("Node " + crossing + " is not a crossing!!");
                    Fz first = around.J;
                    // All four edges around the node lose their bend flag, whichever shape they
                    // receive.
                    bendFlags.H(first, false);
                    around.dI();
                    Fz second = around.J;
                    bendFlags.H(second, false);
                    around.dI();
                    Fz third = around.J;
                    bendFlags.H(third, false);
                    around.dI();
                    Fz fourth = around.J;
                    bendFlags.H(fourth, false);
                    // When the second edge is not kind 1, only the first and third edges get
                    // shapes, "^" and "_". The second and fourth keep whatever was stored earlier.
                    if (!this.IsFirstKind(second))
                    {
                        shapes[first.M] = "^";
                        shapes[third.M] = "_";
                        reverseShapes[this.representation.gp(first).M] = FWJ.rN(shapes[first.M]);
                        reverseShapes[this.representation.gp(third).M] = FWJ.rN(shapes[third.M]);
                    }
                    else
                    {
                        // Marking the second edge shifts the straight shapes from the first and
                        // third edges onto the second and fourth.
                        if (!this.IsMarked(second))
                        {
                            shapes[first.M] = "^";
                            shapes[second.M] = ">^";
                            shapes[third.M] = "_";
                            shapes[fourth.M] = "<_";
                        }
                        else
                        {
                            shapes[first.M] = "<^";
                            shapes[second.M] = "^";
                            shapes[third.M] = ">_";
                            shapes[fourth.M] = "_";
                        }
                        reverseShapes[this.representation.gp(first).M] = FWJ.rN(shapes[first.M]);
                        reverseShapes[this.representation.gp(second).M] = FWJ.rN(shapes[second.M]);
                        reverseShapes[this.representation.gp(third).M] = FWJ.rN(shapes[third.M]);
                        reverseShapes[this.representation.gp(fourth).M] = FWJ.rN(shapes[fourth.M]);
                    }
                }
                crossings.x();
            }
            BF allEdges = this.graph.YD();
            while (allEdges.g)
            {
                Fz edge = allEdges.J;
                int id = edge.M;
                // When both directions supplied a shape, the two are combined with FnW.k.
                // Otherwise whichever one exists is written, and an edge with neither is left
                // untouched.
                if (shapes[id] != null && reverseShapes[id] != null)
                    this.representation.QU(edge, FnW.k<string, string>(shapes[id], reverseShapes[id], '\u00C6', 128));
                else if (shapes[id] != null)
                    this.representation.QU(edge, shapes[id]);
                else if (reverseShapes[id] != null)
                    this.representation.QU(edge, reverseShapes[id]);
                allEdges.x();
            }
            BF checkedEdges = this.graph.YD();
            while (checkedEdges.g)
            {
                Fz edge = checkedEdges.J;
                // Invariant check: every edge with a shape needs a shaped counterpart whose rN
                // form passes qY.l against its own shape, or an exception is thrown.
                if (this.representation.gI(edge) != null)
                {
                    if (this.representation.gI(this.representation.gp(edge)) == null)
                        throw new Exception("Reverse shape of " + edge + " is null !");
                    if (!qY.l<string, string>(this.representation.gI(edge), FWJ.rN(this.representation.gI(this.representation.gp(edge))), 401, '\u01E5'))
                        throw new Exception("Reverse shape of " + edge + " shape: " + this.representation.gI(edge) + " = " + this.representation.gI(this.representation.gp(edge)));
                }
                checkedEdges.x();
            }
            BF simplifiedEdges = this.graph.YD();
            while (simplifiedEdges.g)
            {
                Fz edge = simplifiedEdges.J;
                string shape = this.representation.gI(edge);
                // Each shape is simplified, written back, and then passed to gF.
                if (shape != null)
                {
                    shape = this.Simplify(shape);
                    this.representation.QU(edge, shape);
                    this.representation.gF(edge);
                }
                simplifiedEdges.x();
            }
            Bt crossingNodes = this.graph.Ya();
            while (crossingNodes.g)
            {
                BI crossing = crossingNodes.X;
                if (this.representation.gs(crossing))
                {
                    // Here the four edges come from Qu rather than from E, and no count check is
                    // made before the fourth one is read.
                    BF around = crossing.Qu();
                    Fz edge1 = around.J;
                    string shape1 = this.representation.gI(edge1);
                    around.dI();
                    Fz edge2 = around.J;
                    string shape2 = this.representation.gI(edge2);
                    around.dI();
                    Fz edge3 = around.J;
                    string shape3 = this.representation.gI(edge3);
                    around.dI();
                    Fz edge4 = around.J;
                    string shape4 = this.representation.gI(edge4);
                    // When all four shapes pass the same Matches test (kind 1 or kind 0), each one
                    // is rewritten with Bn.O(shape, 1), passed to gF, and has its bend flag
                    // cleared.
                    if (this.AllMatch(1, shape1, shape2, shape3, shape4) || this.AllMatch(0, shape1, shape2, shape3, shape4))
                    {
                        this.representation.QU(edge1, Bn.O(shape1, 1));
                        this.representation.gF(edge1);
                        bendFlags.H(edge1, false);
                        this.representation.QU(edge2, Bn.O(shape2, 1));
                        this.representation.gF(edge2);
                        bendFlags.H(edge2, false);
                        this.representation.QU(edge3, Bn.O(shape3, 1));
                        this.representation.gF(edge3);
                        bendFlags.H(edge3, false);
                        this.representation.QU(edge4, Bn.O(shape4, 1));
                        this.representation.gF(edge4);
                        bendFlags.H(edge4, false);
                    }
                }
                crossingNodes.x();
            }
            BF shapedEdges = this.graph.YD();
            while (shapedEdges.g)
            {
                Fz edge = shapedEdges.J;
                string shape = this.representation.gI(edge);
                if (shape != null)
                {
                    // The patterns depend on which endpoints, edge.X and edge.y, satisfy gs. Both
                    // calls test the shape read above, so the second call does not see the first
                    // call's replacement.
                    if (this.representation.gs(edge.X) && this.representation.gs(edge.y))
                    {
                        this.ReplaceShape(edge, shape, "<_<", "<");
                        this.ReplaceShape(edge, shape, ">_>", ">");
                    }
                    else if (this.representation.gs(edge.X))
                    {
                        this.ReplaceShape(edge, shape, "<_<_", "<_");
                        this.ReplaceShape(edge, shape, ">_>_", ">_");
                    }
                    else if (this.representation.gs(edge.y))
                    {
                        this.ReplaceShape(edge, shape, "_<_<", "_<");
                        this.ReplaceShape(edge, shape, "_>_>", "_>");
                    }
                    else
                    {
                        this.ReplaceShape(edge, shape, "_<_<_", "_<_");
                        this.ReplaceShape(edge, shape, "_>_>_", "_>_");
                    }
                }
                shapedEdges.x();
            }
        }

        /// <summary>
        /// Writes replacement only when qY.l accepts shape against pattern, and calls gF after each
        /// write.
        /// </summary>
        protected void ReplaceShape(Fz edge, string shape, string pattern, string replacement)
        {
            if (qY.l<string, string>(shape, pattern, 856, '\u032C'))
            {
                this.representation.QU(edge, replacement);
                this.representation.gF(edge);
            }
        }

        /// <summary>
        /// Requires all four shapes to pass Matches with the same kind. A single null or
        /// one-character shape makes the result false.
        /// </summary>
        private bool AllMatch(int kind, string shape1, string shape2, string shape3, string shape4)
        {
            return (this.Matches(kind, shape1) && this.Matches(kind, shape2) && this.Matches(kind, shape3) && this.Matches(kind, shape4));
        }

        private bool Matches(int kind, string shape)
        {
            if (shape == null)
                return false;
            // Shapes of fewer than two characters never match.
            if (Jt.K<string>(shape, 111, 31) < 2)
                return false;
            char first = YY.iM.v<string>(shape, 0, 260, 329);
            char second = YY.iM.v<string>(shape, 1, 924, 977);
            // The four symbols appear twice in cyclic order. A search for the second character
            // starting at firstIndex can then be found up to three places later. For example, "^>"
            // gives a difference of 1 and "^<" gives 3.
            string directions = "^>_<^>_<";
            int firstIndex = Fao.V<string>(directions, first, '\u01EE', 490);
            int secondIndex = FhW.t<string>(directions, second, firstIndex, 530, 582);
            // kind 1 needs the next symbol in the cycle. Any other kind needs the symbol three
            // places on.
            return kind == 1 ? secondIndex - firstIndex == 1 : secondIndex - firstIndex == 3;
        }

        /// <summary>
        /// Collapses runs of a repeated character into one, but '&lt;' and '&gt;' are always kept.
        /// For example, "^^&lt;&lt;__" becomes "^&lt;&lt;_".
        /// </summary>
        private string Simplify(string shape)
        {
            StringBuilder stringBuilder = new StringBuilder();
            char previous = ' ';
            for (int i = 0; i < Jt.K<string>(shape, 761, 649); i++)
            {
                char current = YY.iM.v<string>(shape, i, 604, 529);
                if (current == '>' || current == '<' || current != previous)
                    stringBuilder.Append(current);
                previous = current;
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Keeps four edge maps consistent for the editor. tQ copies values from one edge onto several
    /// parts, and tp copies values from parts back onto one edge. Both directions of each edge are
    /// written.
    /// </summary>
    internal sealed class FvM : FaJ
    {
        private BG markedEdges;
        private BG bendFlags;
        private BG excludedEdges;
        private BG costs;
        private Fan editor;

        public FvM(Fan editor, BG markedEdges, BG excludedEdges, BG bendFlags, BG costs)
        {
            this.markedEdges = markedEdges;
            this.excludedEdges = excludedEdges;
            this.bendFlags = bendFlags;
            this.costs = costs;
            this.editor = editor;
        }

        /// <summary>
        /// Each part and its counterpart get the edge's marked and excluded states for their own
        /// direction. Both get the edge's cost. Bend flags are only ever set here, never cleared.
        /// </summary>
        public void tQ(Fz edge, Fz[] parts)
        {
            bool marked = this.markedEdges.H(edge);
            bool excluded = this.excludedEdges.H(edge);
            bool bent = this.bendFlags.H(edge);
            int cost = this.costs.G(edge);
            Fz reverse = this.editor.Gn(edge);
            bool reverseMarked = reverse != null && this.markedEdges.H(reverse);
            bool reverseExcluded = reverse != null && this.excludedEdges.H(reverse);
            // The counterpart's bend flag goes only to the counterpart of the last part, because
            // reversePart keeps its value from the last loop pass.
            bool reverseBent = reverse != null && this.bendFlags.H(this.editor.Gn(edge));
            Fz reversePart = null;
            for (int i = 0; i < parts.Length; i++)
            {
                Fz part = parts[i];
                reversePart = this.editor.Gn(part);
                this.markedEdges.H(part, marked);
                this.markedEdges.H(reversePart, reverseMarked);
                this.excludedEdges.H(part, excluded);
                this.excludedEdges.H(reversePart, reverseExcluded);
                this.costs.G(part, cost);
                this.costs.G(reversePart, cost);
            }
            if (reverseBent)
                this.bendFlags.H(reversePart, true);
            // The edge's own bend flag is passed only to the first part.
            if (bent)
                this.bendFlags.H(parts[0], true);
        }

        /// <summary>
        /// A bend flag on any part sets the flag on edge, and the same holds for the counterparts.
        /// Marks, exclusion and cost come from parts[0] alone, so parts must hold at least one
        /// element.
        /// </summary>
        public void tp(Fz[] parts, Fz edge)
        {
            bool anyBent = false;
            bool anyReverseBent = false;
            for (int i = 0; i < parts.Length; i++)
            {
                Fz part = parts[i];
                Fz reversePart = this.editor.Gn(part);
                if (this.bendFlags.H(part))
                    anyBent = true;
                if (this.bendFlags.H(reversePart))
                    anyReverseBent = true;
            }
            if (anyBent)
                this.bendFlags.H(edge, true);
            if (anyReverseBent)
                this.bendFlags.H(this.editor.Gn(edge), true);
            bool marked = this.markedEdges.H(parts[0]);
            bool excluded = this.excludedEdges.H(parts[0]);
            int cost = this.costs.G(parts[0]);
            Fz reverseFirst = this.editor.Gn(parts[0]);
            bool reverseMarked = this.markedEdges.H(reverseFirst);
            bool reverseExcluded = this.excludedEdges.H(reverseFirst);
            Fz reverse = this.editor.Gn(edge);
            this.markedEdges.H(edge, marked);
            this.markedEdges.H(reverse, reverseMarked);
            this.excludedEdges.H(edge, excluded);
            this.excludedEdges.H(reverse, reverseExcluded);
            this.costs.G(edge, cost);
            // The counterpart gets the same cost as edge, matching how tQ spreads a single cost
            // over both directions.
            this.costs.G(reverse, cost);
        }

        /// <summary>
        /// Leaves every map unchanged.
        /// </summary>
        public void BQ(Fz edge, FtY[] first, FtY[] second)
        {
        }

        public void Bp(Fz edge, FtY[] first, FtY[] second)
        {
        }
    }

    /// <summary>
    /// Wraps another Fax and holds helpers that store, restore and detach edges. The g accessor
    /// throws unless the executed flag is true.
    /// </summary>
    internal sealed class Fvc : Fax
    {
        private Fax inner;
        private Fan editor;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private Bv edgeList;
        private bool executed;
        public Fvc(Fax inner)
        {
            this.inner = null;
            this.inner = inner;
            this.edgeList = new Bv();
            this.executed = false;
        }

        /// <summary>
        /// The exception guards against reading edgeList before the flag has been set.
        /// </summary>
        public Bv g()
        {
            if (!this.executed)
                throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
            return this.edgeList;
        }

        /// <summary>
        /// Records, per node, the edges in Qu order. If orders already holds a list for a node, the
        /// edges are appended to it rather than replacing it, so running this twice doubles the
        /// entries.
        /// </summary>
        protected void StoreEdgeOrder(Ba orders)
        {
            Bt nodes = this.graph.Ya();
            while (nodes.g)
            {
                BI node = nodes.X;
                Bv order = (Bv)orders.t((object)node);
                if (order == null)
                {
                    order = new Bv();
                    orders.t(node, order);
                }
                BF edges = node.Qu();
                while (edges.g)
                {
                    order.Add(edges.J);
                    edges.x();
                }
                nodes.x();
            }
        }

        /// <summary>
        /// Re-sorts each node's edges by their positions in the list stored by StoreEdgeOrder. It
        /// therefore expects StoreEdgeOrder to have run on the same orders map first.
        /// </summary>
        private void RestoreEdgeOrder(Ba orders)
        {
            Bt nodes = this.graph.Ya();
            while (nodes.g)
            {
                BI node = nodes.X;
                Bv order = (Bv)orders.t(node);
                node.wM(new EdgeOrderComparer(order));
                nodes.x();
            }
        }

        /// <summary>
        /// Collects every edge of target in YD order and passes each to target.dp while iterating.
        /// It returns the collected list.
        /// </summary>
        private Bv DetachEdges(zaldaNia.jalsaTro.Algorithms.Graph target)
        {
            Bv bv = new Bv();
            BF edges = target.YD();
            while (edges.g)
            {
                Fz edge = edges.J;
                bv.Add(edge);
                target.dp(edge);
                edges.x();
            }
            return bv;
        }

        public void O()
        {
        }

        /// <summary>
        /// Orders two edges by their indices in the stored list, compared through FP.q.
        /// </summary>
        private sealed class EdgeOrderComparer : System.Collections.IComparer
        {
            private readonly Bv order;

            public EdgeOrderComparer(Bv order)
            {
                this.order = order;
            }

            public int Compare(object first, object second)
            {
                Fz edge1 = (Fz)first;
                Fz edge2 = (Fz)second;
                return FP.q(this.order.IndexOf(edge1), this.order.IndexOf(edge2));
            }
        }
    }

    /// <summary>
    /// Keeps five mark maps in step with edge changes in the same way as FvM, but without bend
    /// flags or costs. sharedMarks always gets one value for both directions, taken from the edge
    /// side only.
    /// </summary>
    internal sealed class Fvq : FaJ
    {
        private BG marksA;
        private BG marksB;
        private BG sharedMarks;
        private BG marksC;
        private BG marksD;
        private Fan editor;

        public Fvq(Fan editor, BG marksA, BG marksB, BG sharedMarks, BG marksC, BG marksD)
        {
            this.marksA = marksA;
            this.marksB = marksB;
            this.sharedMarks = sharedMarks;
            this.marksC = marksC;
            this.marksD = marksD;
            this.editor = editor;
        }

        /// <summary>
        /// Each part takes the edge's values, and each part's counterpart takes the edge
        /// counterpart's values. When the edge has no counterpart, the counterpart values are
        /// false.
        /// </summary>
        public void tQ(Fz edge, Fz[] parts)
        {
            bool flag = this.marksA.H(edge);
            bool flag2 = this.marksB.H(edge);
            bool flag3 = this.sharedMarks.H(edge);
            bool flag4 = this.marksC.H(edge);
            bool flag5 = this.marksD.H(edge);
            Fz reverse = this.editor.Gn(edge);
            bool flag6 = reverse != null && this.marksA.H(reverse);
            bool flag8 = reverse != null && this.marksB.H(reverse);
            bool flag7 = reverse != null && this.marksC.H(reverse);
            bool flag9 = reverse != null && this.marksD.H(reverse);
            for (int i = 0; i < parts.Length; i++)
            {
                Fz part = parts[i];
                Fz reversePart = this.editor.Gn(part);
                this.marksA.H(part, flag);
                this.marksA.H(reversePart, flag6);
                this.marksC.H(part, flag4);
                this.marksC.H(reversePart, flag7);
                this.marksB.H(part, flag2);
                this.marksB.H(reversePart, flag8);
                this.marksD.H(part, flag5);
                this.marksD.H(reversePart, flag9);
                this.sharedMarks.H(part, flag3);
                this.sharedMarks.H(reversePart, flag3);
            }
        }

        /// <summary>
        /// All values come from parts[0] and its counterpart. parts must therefore be non-empty.
        /// </summary>
        public void tp(Fz[] parts, Fz edge)
        {
            bool c = this.marksA.H(parts[0]);
            bool c2 = this.sharedMarks.H(parts[0]);
            bool c3 = this.marksC.H(parts[0]);
            bool c4 = this.marksB.H(parts[0]);
            bool c5 = this.marksD.H(parts[0]);
            Fz reverseFirst = this.editor.Gn(parts[0]);
            bool c6 = this.marksA.H(reverseFirst);
            bool c7 = this.marksC.H(reverseFirst);
            bool c8 = this.marksB.H(reverseFirst);
            bool c9 = this.marksD.H(reverseFirst);
            Fz reverse = this.editor.Gn(edge);
            this.marksA.H(edge, c);
            this.marksA.H(reverse, c6);
            this.marksB.H(edge, c4);
            this.marksB.H(reverse, c8);
            this.marksC.H(edge, c3);
            this.marksC.H(reverse, c7);
            this.sharedMarks.H(edge, c2);
            this.sharedMarks.H(reverse, c2);
            this.marksD.H(edge, c5);
            this.marksD.H(reverse, c9);
        }

        public void BQ(Fz edge, FtY[] first, FtY[] second)
        {
        }

        public void Bp(Fz edge, FtY[] first, FtY[] second)
        {
        }

        /// <summary>
        /// Returns the enumerator of the given XmlNodeList. seed and key are not used.
        /// </summary>
        internal static IEnumerator k<T0>(T0 list, int seed, short key) where T0 : System.Xml.XmlNodeList
        {
            return list.GetEnumerator();
        }
    }
}
