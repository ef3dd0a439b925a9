/*
 * Runs a graph computation whose settings live in fields: mode C, maximum path length T and flag
 * h. s chooses the algorithm by mode: mode 3 goes to i and any other mode goes to Q. Both G and s
 * return early on an empty graph or an empty node set. G installs a node filter in o for one run
 * only, and We(fU) then skips nodes that the filter scores at zero or below. In mode 1, We(fG)
 * swaps the node set for a random sample.
 */
using System;
using System.Collections.Generic;
using vq;
using zaldaNia.jalsaTro.Algorithms;
using vv;
using Yj;
using vJ;
using vY;
using vR;
using Yz;
using Yw;
namespace T {
    internal sealed partial class YkB {
        private int T;
        private fA o;
        private int C;
        private bool h;
        /// <summary>
        /// The defaults are mode 0, maximum length 10 and the flag off.
        /// </summary>
        internal YkB() {
            this.X(0);
            this.We(10);
            this.We(false);
        }
        protected bool We(fU node) {
            return o == null || o.T(node) > 0;
        }
        protected fG We(fG nodes) {
            if (this.s() == 1) {
                // The generator's seed is a constant, not a time-based value.
                qv random = new qv(1234L);
                fG sample = new fG();
                vv candidates = new vv((vf) nodes);
                int sampleSize = xw.xI.d(nodes.X, (int) fR.r(OJ.V(nodes.X, 303, 277) / OJ.V(2d, 971, 1009) * 10d), 536, 537);
                for (int i = 0; i < sampleSize; i++) {
                    int index = random.xo(candidates.get_Count());
                    sample.Add(candidates.H(index));
                    // Swap-remove: the last candidate moves into the picked slot, so the list
                    // shrinks by one per draw and no node is drawn twice. When the last slot
                    // itself was picked, it is simply dropped.
                    if (index != candidates.get_Count() - 1) {
                        candidates.x(index, candidates.Remove(candidates.get_Count() - 1));
                    }
                    else {
                        candidates.Remove(candidates.get_Count() - 1);
                    }
                }
                return sample;
            }
            return nodes;
        }
        internal void O(Graph graph, fY result) {
            this.s(graph, new fG(graph.xG()), result);
        }
        internal void s(Graph graph, fG nodes, fY result) {
            if (graph.v == 0) {
                return;
            }
            if (nodes.T) {
                return;
            }
            if (this.s() == 3) {
                this.i(graph, nodes, result);
            }
            else {
                this.Q(graph, nodes, result);
            }
        }
        internal void G(Graph graph, fG nodes, fA nodeFilter, fY result) {
            if (graph.f == 0) {
                return;
            }
            if (nodes.T) {
                return;
            }
            // The filter applies only during this call and is cleared afterwards, so later runs
            // without a filter see o as null.
            this.o = nodeFilter;
            this.s(graph, nodes, result);
            this.o = null;
        }
        internal void X(int mode) {
            this.C = mode;
        }
        internal int s() {
            return this.C;
        }
        internal int M() {
            return T;
        }
        internal void We(int maxLength) {
            // A length of 1 throws, so 2 is the smallest accepted value.
            if (maxLength <= 1) {
                throw new System.ArgumentException("Maximum path length must be greater than 1.");
            }
            this.T = maxLength;
        }
        internal bool G() {
            return h;
        }
        internal void We(bool value) {
            h = value;
        }
        protected void G(fG nodes, fY edgeValues, double value) {
            // For each accepted node, the outgoing list (linked through X) and the incoming list
            // (linked through M) are both walked. An edge gets value only when its endpoint
            // M(node) also passes the filter, so edges leaving the accepted set keep their old
            // value. An edge with both ends in nodes is visited from each side and is set twice to
            // the same value.
            for (fN cursor = nodes.k(); cursor.X; cursor.v()) {
                fU node = cursor.T;
                if (We(node)) {
                    YZ outEdge = node.T;
                    while (outEdge != null) {
                        if (We(outEdge.M(node))) {
                            edgeValues.y(outEdge, value);
                        }
                        outEdge = outEdge.X;
                    }
                    YZ inEdge = node.c;
                    while (inEdge != null) {
                        if (We(inEdge.M(node))) {
                            edgeValues.y(inEdge, value);
                        }
                        inEdge = inEdge.M;
                    }
                }
            }
        }
        private sealed partial class bYV {
            private readonly fU g;
            internal double t = 0;
            internal double f = 0;
            /// <summary>
            /// U starts at Int32.MinValue, below any other int, while t and f start at zero.
            /// </summary>
            internal int U = System.Int32.MinValue;
            internal bYV(fU node) {
                g = node;
                w = new fB();
            }
            internal fU h() {
                return g;
            }
        }
    }
}
