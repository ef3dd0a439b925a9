/*
 * Before handing over to the base eG, turns per-edge insets and per-group sizes stored on graph F
 * into data on T. Each edge not marked by T.P gets a lower-left or an upper-right inset chosen by
 * its direction, scaled by bvj and converted to int, and the same inset is written to T.oB of the
 * edge. Edges are then grouped by the node that the FWO.H map gives them. Each group with a size
 * gets two FWp constraints from its RightDown corner to its LeftUp corner: the width along s and
 * the height along cgt.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed class FWv : Fgp
    {
        public override void eG()
        {
            Fs insets = F.xB((object)FWO.I);
            if (insets != null)
            {
                for (uF edges = F.Oi(); edges.l; edges.D())
                {
                    Fz edge = edges.W;
                    if (T.P(edge))
                    {
                        continue;
                    }
                    uv edgeInsets = ui.ws(insets.U(edge));
                    // The direction is read before the null check, but the result is used only
                    // when insets exist.
                    FWx direction = T.K(edge);
                    if (edgeInsets == null)
                    {
                        continue;
                    }
                    double lowerLeftInset = 0.0;
                    double upperRightInset = 0.0;
                    // At most one of the two insets is set, and a j direction matches none of the
                    // four, because oL returns false for j, so both insets stay 0.
                    if (direction.oL(FWx.E))
                    {
                        upperRightInset = edgeInsets.o;
                    }
                    else
                    {
                        if (direction.oL(FWx.s))
                        {
                            upperRightInset = edgeInsets.h;
                        }
                        else
                        {
                            if (direction.oL(FWx.cgt))
                            {
                                lowerLeftInset = edgeInsets.E;
                            }
                            else
                            {
                                if (direction.oL(FWx.cgu))
                                {
                                    lowerLeftInset = edgeInsets.a;
                                }
                            }
                        }
                    }
                    lowerLeftInset = Al.x(lowerLeftInset / bvj, 32, 73);
                    upperRightInset = Al.x(upperRightInset / bvj, 565, 604);
                    T.H(edge, ui.wf(lowerLeftInset));
                    // The same pair of values is written to the edge and to T.oB(edge), so both
                    // carry identical lower and upper insets.
                    T.H(T.oB(edge), ui.wf(lowerLeftInset));
                    T.O(edge, ui.wf(upperRightInset));
                    T.O(T.oB(edge), ui.wf(upperRightInset));
                }
            }
            Fs sizes = F.xB(Av.o);
            Fs borderInfo = F.xB((object)FWO.H);
            if (sizes != null && borderInfo != null)
            {
                uu groups = new uu();
                uc edgeLists = F.OK();
                for (uF edges = F.Oi(); edges.l; edges.D())
                {
                    Fz edge = edges.W;
                    // Edges marked by T.P or with no group in the H map are left out of every
                    // group.
                    uA group = (uA)borderInfo.U(edge);
                    if (T.P(edge))
                    {
                        continue;
                    }
                    if (group == null)
                    {
                        continue;
                    }
                    uW list = (uW)edgeLists.U(group);
                    // The first edge seen for a group creates its list and appends the group to
                    // groups, so groups are visited in order of first appearance.
                    if (list == null)
                    {
                        list = new uW(edge);
                        edgeLists.S(group, list);
                        groups.Add(group);
                    }
                    else
                    {
                        list.Add(edge);
                    }
                }
                for (uY nodes = groups.v(); nodes.l; nodes.D())
                {
                    uA group = nodes.t;
                    uW list = (uW)edgeLists.U(group);
                    Fq size = (Fq)sizes.U(group);
                    if (size == null)
                    {
                        continue;
                    }
                    // The size is scaled by bvj like the insets: l gives the width and D gives the
                    // height, each passed through Al.x and ui.wf.
                    int width = ui.wf(Al.x(size.l / bvj, 784, 889));
                    int height = ui.wf(Al.x(size.D / bvj, 930, 971));
                    FWv.Corners corners = this.FindCorners(list);
                    T.a(new FWp(corners.RightDown, corners.LeftUp, width, 1, FWx.s));
                    T.a(new FWp(corners.RightDown, corners.LeftUp, height, 1, FWx.cgt));
                }
                // Only the edge-list map is released here; groups is a local list.
                F.ww(edgeLists);
            }
            base.eG();
        }
        /// <summary>
        /// Examines the u node of each edge in the list, builds a string from the directions of
        /// that node's out-edges in cursor order, and matches it against direction pairs. A corner
        /// field that no node matches stays null, and a later match overwrites an earlier one.
        /// </summary>
        FWv.Corners FindCorners(uW edgeList)
        {
            FWv.Corners result = new FWv.Corners();
            uF edges = edgeList.Q();
            while (edges.l)
            {
                Fz edge = edges.W;
                uA node = edge.u;
                string directions = string.Empty;
                uF outEdges = node.l();
                while (outEdges.l)
                {
                    Fz outEdge = outEdges.W;
                    FWx direction = T.K(outEdge);
                    directions = zA.I<object, object>(directions, direction, 411, 403);
                    outEdges.D();
                }
                // For example, a node whose out-edges point > and then _ gives ">_" and becomes
                // RightDown; nodes with any other number or mix of out-edge directions match no
                // corner.
                if (lu.a<string, string>(directions, ">_", 115, 88) || lu.a<string, string>(directions, "_>", 568, 531))
                {
                    result.RightDown = node;
                }
                else
                {
                    if (directions.Equals("<_") || lu.a<string, string>(directions, "_<", 966, 1005))
                    {
                        result.LeftDown = node;
                    }
                    else
                    {
                        if (lu.a<string, string>(directions, ">^", 558, 517) || directions.Equals("^>"))
                        {
                            result.RightUp = node;
                        }
                        else
                        {
                            if (lu.a<string, string>(directions, "<^", 295, 268) || lu.a<string, string>(directions, "^<", 130, 169))
                            {
                                result.LeftUp = node;
                            }
                        }
                    }
                }
                edges.D();
            }
            return result;
        }

        internal sealed class Corners
        {
            internal uA RightDown;

            internal uA LeftDown;

            internal uA LeftUp;

            internal uA RightUp;
        }
    }
}
