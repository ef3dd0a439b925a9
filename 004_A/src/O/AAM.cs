/*
 * Runs an optional inner layouter J and then, for each group node flagged in the graph's oF.t
 * data, passes the area inside that group's insets to bA.O. Before the group pass, every node that
 * is not a flagged group is mapped to its nearest flagged ancestor in a temporary node map. That
 * map feeds a QZ, which is told about each group through A and finished with r. Insets are 5 on
 * each side unless the yF.y data yields a yh through AR.C.
 */
using System;
namespace O
{
    internal sealed class AAM : yR
    {
        public AAM()
        {

        }

        /// <summary>
        /// Reports true for every graph, so no input is refused before Dl runs.
        /// </summary>
        public override bool DJ(yW graph)
        {
            return true;
        }

        public override void Dl(yW graph)
        {
            // J runs before the checks below, so an early return still leaves its result in place
            // and skips only the group pass.
            if(J != null)
            {
                J.Dl(graph);
            }

            Dx layouterProps = graph.DV(yF.y);
            Dx groupProps = graph.DV(oF.t);

            bool noGroupNode = yk.Y(graph);
            if (noGroupNode)
            {
                return;
            }
            if (groupProps == null)
            {
                return;
            }

            // Holds, for each node that is not a flagged group, its nearest flagged ancestor, or
            // groups.S when there is none; it is given back through graph.Gw at the end.
            Ds insets = graph.pk();
            yk groups = new yk(graph);

            double border = 5.0;
            yh borderThickness = new yh(border, border, border, border);
            QQ groupNodes = new QQ();

            Do nodeCursor = graph.po();
            while (nodeCursor.S)
            {
                ag node = nodeCursor.C;
                // Group nodes without the flag take the else branch and are mapped like ordinary
                // nodes.
                if (groups.o(node) && groupProps.z(node))
                {
                    groupNodes.Add(node);
                }
                else
                {
                    ag parent = groups.q(node);
                    // Climbs past unflagged ancestors and stops at groups.S, so a node with no
                    // flagged ancestor is mapped to groups.S itself.
                    while (parent != groups.S && !groupProps.z(parent))
                    {
                        parent = groups.q(parent);
                    }
                    insets.u(node, parent);
                }
                nodeCursor.R();
            }

            // QZ is built only after every node has its entry in insets.
            QZ partition = new QZ(graph, insets);
            Ay groupCursor = groupNodes.E();
            while (groupCursor.V)
            {
                ag group = (ag)groupCursor.M();
                partition.A(group);
                yh groupInsets = borderThickness;
                if (layouterProps != null)
                {
                    yh customInsets = AR.C(layouterProps.p(group));
                    if (customInsets != null)
                    {
                        groupInsets = customInsets;
                    }
                }

                // v and H move the origin, while v + E and H + u shrink the size: a group at (100,
                // 50) sized 200×120 with the default 5 gives (105, 55) sized 190×110.
                double left = graph.j(group) + groupInsets.v;
                double top = graph.g(group) + groupInsets.H;
                double width = graph.A(group) - groupInsets.v - groupInsets.E;
                double height = graph.L(group) - groupInsets.H - groupInsets.u;

                // A new yc is made per group but used only when hV.agu data exists: nodes whose
                // flag there is false go to hider.DC before bA.O, and hider.e is called right
                // after.
                yc hider = new yc(graph);
                Dx layoutNodes = graph.DV(hV.agu);
                if (layoutNodes != null)
                {
                    Do cursor = graph.po();
                    while (cursor.S)
                    {
                        ag node = cursor.C;
                        if (!layoutNodes.z(node))
                        {
                            hider.DC(node);
                        }
                        cursor.R();
                    }
                }
                bA.O(graph, left, top, width, height);
                if (layoutNodes != null)
                {
                    hider.e();
                }
            }

            // partition.r runs once, after all groups; then the map is handed to graph.Gw and
            // groups.e is called.
            partition.r();
            graph.Gw(insets);
            groups.e();
        }

        /// <summary>
        /// The state loop starts at 5, which writes AAF.O[170] and takes its next state from a
        /// shared table. States 0, 1 and 4 always return, because c*c + c is c*(c+1), a product of
        /// consecutive integers and so even. In state 8, (d ^ c) - 83 equal to counter leads to
        /// Convert.ToInt32 on a as a string in base b. That call accepts only bases 2, 8, 10 and
        /// 16, and the cast fails if a is not a string. Any other value sets result to 11.
        /// </summary>
        internal static int x<T0>(T0 a, int b, short c, char d) where T0 : class
        {
            int result = default(int);
            int counter = 0;
            int state = 5;
            byte[] bytes = RA.qG.uB;
            int[] numbers = Es.uD;
            byte[] table = Ao.uK;
            for (; ; )
            {
                switch (state)
                {
                    case 0:
                    case 1:
                    case 4:
                        if (state == 4)
                        {
                            counter++;
                        }
                        if ((c * c + c) % 2 == 0)
                        {
                            state = 9;
                        }
                        else
                        {
                            state = 7;
                        }
                        break;
                    case 2:
                        result = 11;
                        state = 4;
                        break;
                    case 5:
                        counter = 0;
                        AAF.O[170] = (byte)(AAF.O[170] * c & 215);
                        state = bytes[161] - 9;
                        break;
                    case 6:
                        state = table[35];
                        break;
                    case 7:
                        state = numbers[208] - 5518;
                        break;
                    case 8:
                        switch ((d ^ c) - 83 ^ counter)
                        {
                            case 0:
                                state = 10;
                                break;
                            default:
                                state = 2;
                                break;
                        }
                        break;
                    case 9:
                        return result;
                    case 10:
                        result = Convert.ToInt32((string)(object)a, b);
                        state = 4;
                        break;
                    default:
                        state = 5;
                        break;
                }
            }
        }
    }
}
