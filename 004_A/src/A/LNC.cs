/*
 * Base for routes that add points between consecutive channel points through the abstract F. R
 * walks the points from the base S pair by pair, appends each pair's start except the first
 * pair's, and lets F add points between start and end, so the first and last point are left out.
 * The result is then thinned by bend angle.
 */
using CO = A.HG;

namespace A
{
    internal abstract class LNC : PNC
    {
        protected abstract void F(MBE points, SO.BO start, SO.BO end, bool turnBefore, bool turnAfter);

        protected LNC()
        {
        }

        public override DBE R(DBE path, TNC[] channels)
        {
            MBE source = this.S(path, channels);
            MBE result = new MBE();
            SO.BO before = null;
            SO.BO start = null;
            QEE cell = source.LE;
            while (cell != null)
            {
                var end = (SO.BO)cell.K;
                if (start != null)
                {
                    // turnBefore is true when the aj order of this pair differs from the previous
                    // pair's, and a missing previous pair counts as ascending; e.g. aj 0, 10, 5
                    // makes the pair (10, 5) a turn.
                    var ascendingBefore = true;
                    if (before != null)
                    {
                        ascendingBefore = before.aj < start.aj;
                    }
                    var ascending = start.aj < end.aj;
                    var turnAfter = false;
                    if (cell.T() != null)
                    {
                        var next = (SO.BO)cell.T().K;
                        var ascendingAfter = end.aj < next.aj;
                        turnAfter = ascending != ascendingAfter;
                    }
                    // With bqu set, a pair touching aj 0 adds neither its start nor any F points.
                    if (!bqu || (start.aj != 0 && end.aj != 0))
                    {
                        if (before != null)
                        {
                            result.M((object)SO.BO.P(start.aj, start.ak));
                        }
                        F(result, start, end, ascendingBefore != ascending, turnAfter);
                    }
                }
                before = start;
                start = end;
                cell = cell.T();
            }
            this.S(result);
            return result;
        }
    }
}
