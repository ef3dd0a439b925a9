/*
 * Produces a node ordering greedily: each step takes a node of smallest remaining degree,
 * preferring neighbours of the node placed just before it, and lowers the degree of that node's
 * unplaced neighbours. fu must run before kC, because it sizes the degree, visited and scratch
 * lists for the graph and builds H from m. a(bool) switches tie breaking from the first candidate
 * to one picked through H.
 */
namespace W;

using System;

internal class KfH {
    protected zaldaNia.jalsaTro.Algorithms.Graph A;
    protected bool t;
    protected int[] V;
    protected bool[] L;
    protected sl B;
    protected sl cgz;
    protected sl s;
    protected wv H;
    protected long m = 1306737L;

    public virtual void fu(zaldaNia.jalsaTro.Algorithms.Graph graph) {
        A = graph;
        V = new int[graph.J];
        L = new bool[graph.J];
        B = new su(graph.J);
        cgz = new su(graph.J);
        s = new su(graph.J);
        H = new wv(m);
    }

    public virtual void a(bool value) {
        t = value;
    }

    public virtual void kC(ss ordering) {
        jW();
        ordering.Clear();
        B.Clear();
        for (sc cursor = A.S(); cursor.W; cursor.V()) {
            B.Add(cursor.I);
        }
        if (B.h) {
            return;
        }
        // The first node is a minimum-degree node of the whole graph; for example, degrees 3, 1, 1
        // give two candidates, and without random ties the first one listed is taken.
        jE(B, s);
        if (s.h) {
            throw new System.Exception("Graph consists only of directed circles");
        }
        Hk(B, s, cgz, ordering);
        while (!B.h) {
            // Candidates come from the neighbours freed by the last placement; only when there are
            // none does the search fall back to every remaining node.
            jE(cgz, s);
            if (s.h) {
                jE(B, s);
            }
            if (s.h) {
                throw new System.Exception("Graph contains a directed circle");
            }
            Hk(B, s, cgz, ordering);
        }
    }

    protected virtual void jW() {
        // Counts and flags are reset, then each edge is counted once at both ends, so V holds node
        // degrees; a self-loop adds 2 to its one node.
        for (int i = 0; i < A.l; i++) {
            V[i] = 0;
            L[i] = false;
        }
        for (sK cursor = A.A(); cursor.W; cursor.V()) {
            Kz edge = cursor.D;
            V[edge.j.X]++;
            V[edge.F.X]++;
        }
    }

    protected virtual void jE(sl candidates, sl result) {
        result.Clear();
        int minimum = int.MaxValue;
        for (int i = 0; i < candidates.W; i++) {
            sH node = (sH)candidates.s(i);
            int degree = V[node.X];
            // A smaller degree restarts the tie list, so result ends up holding every candidate
            // that shares the minimum; empty candidates leave result empty.
            if (degree < minimum) {
                minimum = degree;
                result.Clear();
            }
            if (degree == minimum) {
                result.Add(node);
            }
        }
    }

    public virtual void Hk(sl remaining, sl candidates, sl neighbors, ss ordering) {
        sH node = t ? a(candidates) : (sH)candidates.s(0);
        int index = remaining.IndexOf(node);
        if (index >= 0) {
            remaining.Remove(index);
        }
        ordering.Add(node);
        neighbors.Clear();
        // Marking the node before the edge loop means a self-loop neither lowers the node's own
        // degree nor lists the node as its own neighbour.
        L[node.X] = true;
        for (sK cursor = node.K(); cursor.W; cursor.V()) {
            Kz edge = cursor.D;
            sH opposite = edge.g(node);
            int oppositeIndex = opposite.X;
            if (!L[oppositeIndex]) {
                // Degrees come to count only edges to unplaced nodes. A parallel edge lowers the
                // count once per edge and lists the same neighbour once per edge.
                V[oppositeIndex]--;
                neighbors.Add(opposite);
            }
        }
    }

    protected virtual sH a(sl nodes) {
        if (nodes.W == 0) {
            throw new System.Exception("Given an empty list!");
        }
        int index = H.pQ(nodes.W);
        return (sH)nodes.s(index);
    }
}
