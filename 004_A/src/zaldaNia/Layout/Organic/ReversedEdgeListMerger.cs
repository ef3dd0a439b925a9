/*
 * Moves the lists kept in w for flagged edges of T onto a related edge before the base Ry runs,
 * then clears bne. For each flagged edge, the target is found through x.kM and C.TT. Both edge and
 * target are replaced by their C.TT counterpart when C.yo holds for them.
 */
namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Before running the base step, merges the lists stored for marked edges
    /// into the lists of their counterpart edges.
    /// </summary>
    internal class ReversedEdgeListMerger : YYb
    {
        public override void Ry()
        {
            MergeReversedEdgeLists();
            base.Ry();
            bne = false;
        }

        protected virtual void MergeReversedEdgeLists()
        {
            bool[] flags = C.vF();
            for (Rq edges = T.fp(); edges.h; edges.G())
            {
                Yh edge = edges.S;
                if (!flags[edge.p])
                {
                    continue;
                }
                Yh target = x.kM(C.TT(edge));
                if (C.yo(target))
                {
                    target = C.TT(target);
                }
                if (C.yo(edge))
                {
                    edge = C.TT(edge);
                }
                Rt edgeList = (Rt)w.j(edge);
                Rt targetList = (Rt)w.j(target);
                // The edge's entry is cleared first, and all its content ends up in target's
                // entry. When both lists exist, which one absorbs the other depends on C.yo for
                // the edge as first visited. If C.yo is false, the target list is appended to the
                // edge's list; if true, the edge's list is appended to the target's.
                w.j(edge, (object)null);
                if (targetList != null && edgeList != null)
                {
                    if (!C.yo(edges.S))
                    {
                        edgeList.x(targetList);
                        w.j(target, edgeList);
                    }
                    else
                    {
                        targetList.x(edgeList);
                        w.j(target, targetList);
                    }
                }
                else if (targetList != null)
                {
                    w.j(target, targetList);
                }
                else if (edgeList != null)
                {
                    w.j(target, edgeList);
                }
            }
        }
    }
}
