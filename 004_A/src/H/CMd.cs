using zaldaNia.jalsaTro.Algorithms;

namespace H
{
    internal sealed class CMd : sf
    {
        public CMd(YY b)
        {
            n = b;
        }


        public override void Ou(CCU b, YM c)
        {
        }


        // distribute the bends of all given edges
        public void T(CME b, CCU c, YM d, YP e)
        {
            bjj = c;
            W = (Ys)c.k();
            t = W.AH();
            I = null;

            ((Graph)W).L(sH.A, t);

            YU _queueCursor = e.f();
            while (_queueCursor.g)
            {
                YC edge = _queueCursor.v;
                YE bends = (YE)n.D(edge);
                if (bends != null && !bends.Empty)
                {
                    YP path = b.L(edge);
                    if (path != null)
                    {
                        if (b.eI(edge))
                            FilterPath(path, b);

                        AssignBends(edge, path.j());
                    }

                    if (I == null)
                    {
                        GE[] labels = W.PD(edge);
                        if (labels != null && labels.Length > 0)
                            I = labels[0].a;
                    }
                }

                _queueCursor.e();
            }

            c.b(this);
        }



        private void FilterPath(YP path, CME c)
        {
            YU cursor = path.f();
            while (cursor.g)
            {
                YC edge = cursor.v;
                if (c.RR(edge))
                    path.RemoveAt(cursor);

                cursor.e();
            }
        }



        private void AssignBends(YC edge, YC[] pathEdges)
        {
            YE bends = (YE)n.D(edge);
            if (bends == null || bends.Empty)
                return;

            if (pathEdges.Length == 0)
                return;

            if (pathEdges.Length == 1)
            {
                n.I(pathEdges[0], bends);
                return;
            }

            YE firstBends = new YE();
            YE middleBends = new YE();
            YE lastBends = new YE();
            CU cursor = bends.k();
            while (cursor.t)
            {
                Ko bend = (Ko)cursor.v();
                // The low three bits of V sort each bend: 1 goes to the first path edge, 2 to the
                // last, and any other value to the middle.
                int kind = (sbyte)bend.V & 7;
                if (kind == 1)
                    firstBends.Add(bend);
                else if (kind == 2)
                    lastBends.Add(bend);
                else
                    middleBends.Add(bend);
            }

            if (pathEdges.Length == 2)
            {
                n.I(pathEdges[0], firstBends);
                // With two path edges, the last bends are appended to the middle ones, so the
                // second edge carries both groups.
                middleBends.k((CY)lastBends);
                n.I(pathEdges[1], middleBends);
                return;
            }

            YC firstEdge = pathEdges[0];
            YC lastEdge = pathEdges[pathEdges.Length - 1];
            // Picks the middle edge by integer division: 3 edges give (3+1)/2-1 = 1, 4 edges give
            // (4+1)/2-1 = 1, and 5 edges give 2.
            int middle = (pathEdges.Length + 1) / 2 - 1;
            YC middleEdge = pathEdges[middle];
            n.I(firstEdge, firstBends);
            n.I(lastEdge, lastBends);
            n.I(middleEdge, middleBends);
        }
    }
}
