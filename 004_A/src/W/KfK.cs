/*
 * Measures how far each node's labels stick out of its box, stores those margins per node, and
 * later uses them to return a shrunk inner box plus the labels placed around its centre. The first
 * js must run before the second; otherwise the second returns only the plain node box. S calls c
 * on the insets handler and drops it, but the stored margins stay.
 */
namespace W;


internal sealed class KfK {
    private KXn insetsHandler;
    private si nodeInsets;

    public void js(sv graph, int mode) {
        insetsHandler = new KXn(graph, mode);
        Kg labelProvider = graph.Hj(wJ.t);
        nodeInsets = cJ.h();
        if (labelProvider != null) {
            for (sc cursor = graph.S(); cursor.W; cursor.V()) {
                sH node = cursor.I;
                KT bounds = graph.F(node);
                wo[] labels = (wo[])labelProvider.D(cursor.I);
                if (labels != null && labels.Length > 0) {
                    for (int i = 0; i < labels.Length; i++) {
                        wo label = labels[i];
                        // Here labels are placed relative to graph.L(node), and bounds grows to
                        // cover each label in turn.
                        KT labelBox = MoveTo(label.c.E, graph.L(node));
                        bounds = Union(bounds, labelBox);
                    }
                }
                KT nodeBox = graph.F(node);
                // Nodes for which Ke.v holds on the two boxes get no stored margins, so the second
                // js gives them only their plain box.
                if (!Ke.v<object, object>(nodeBox, bounds, 586, 613)) {
                    // Margins are the overhang on each side; for example, a node at R=10 with
                    // height 20 and bounds at R=4 with height 30 give top 10-4 = 6 and bottom
                    // 4+30-10-20 = 4.
                    double top = nodeBox.R - bounds.R;
                    double bottom = bounds.R + ((KQ)bounds).R - nodeBox.R - ((KQ)nodeBox).R;
                    double left = nodeBox.J - bounds.J;
                    double right = bounds.J + ((KQ)bounds).J - nodeBox.J - ((KQ)nodeBox).J;
                    KXn.OSV insets = insetsHandler.y(node, top, bottom, left, right);
                    nodeInsets.V(node, insets);
                }
            }
        }
    }

    public KY js(sv graph, sH node) {
        KY result = new KY();
        Kg labelProvider = graph.Hj(wJ.t);
        KT nodeBox = graph.F(node);
        KXn.OSV insets = nodeInsets != null ? (KXn.OSV)nodeInsets.D(node) : null;
        if (labelProvider != null && insets != null) {
            double top = insets.a();
            double bottom = insets.h();
            double left = insets.c();
            double right = insets.b();
            // Each margin is taken back from the node box; for example, a box at (0,0) sized 40 by
            // 30 with left 2, right 3, top 6 and bottom 4 gives a box at (2,6) sized 35 by 20.
            KT innerBox = new KT(nodeBox.J + left, nodeBox.R + top, ((KQ)nodeBox).J - left - right, ((KQ)nodeBox).R - top - bottom);
            result.Add(innerBox);
            wo[] labels = (wo[])labelProvider.D(node);
            if (labels != null) {
                for (int i = 0; i < labels.Length; i++) {
                    wo label = labels[i];
                    // In this pass labels are placed around the inner box centre rather than
                    // around graph.L(node) as in the measuring pass.
                    KT labelBox = MoveTo(label.c.E, GetCenter(innerBox));
                    result.Add(labelBox);
                }
            }
        } else {
            result.Add(nodeBox);
        }
        return result;
    }

    private Ki GetCenter(KT box) {
        return new Ki(box.J + ((KQ)box).J * 0.5, box.R + ((KQ)box).R * 0.5);
    }

    private KT MoveTo(KT box, Ki point) {
        // Keeps the box size and moves its corner to the point shifted by the box's own dy and S
        // values.
        return new KT(point.L + box.dy, point.t + box.S, ((KQ)box).J, ((KQ)box).R);
    }

    public void S() {
        if (insetsHandler != null) {
            insetsHandler.c();
        }
        insetsHandler = null;
    }

    private KT Union(KT first, KT second) {
        double minX = ni.YK.C(first.J, second.J, 611, 628);
        double maxX = Qf.aI.m(first.J + ((KQ)first).J, second.J + ((KQ)second).J, 'ƙ', 503);
        double minY = ni.YK.C(first.R, second.R, 134, 145);
        double maxY = Qf.aI.m(first.R + ((KQ)first).R, second.R + ((KQ)second).R, '̾', 848);
        return new KT(minX, minY, maxX - minX, maxY - minY);
    }

    public KfK() {
        insetsHandler = null;
        nodeInsets = null;
    }
}
