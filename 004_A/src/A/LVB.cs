/*
 * Computes a value over a graph by collapsing each edge group to its first edge, sending a fixed
 * supply from source to sink and passing the rest to TCC.G.
 */
namespace A {
    using System;
    #pragma warning disable 108
    internal class LVB : VQB {
        public LVB() {
        }
        public virtual int IC(zaldaNia.jalsaTro.Algorithms.Graph graph, DBC source, DBC sink, MCC firstEdgeMap, MCC secondEdgeMap, int supply, ZCB groups, ZCB otherGroups, MCC thirdEdgeMap, MCC fourthEdgeMap) {
            // Every edge after the first in each group is hidden and the group's M() value is
            // stored on that first edge; hider.F() undoes the hiding before the result is
            // returned.
            OOM hider = new OOM(graph);
            MCC groupValues = DNM.U();
            int i = 0;
            while (i < groups.Count) {
                FXB group = (FXB)groups.PB(i);
                KGC[] edges = group.G();
                groupValues.Q(edges[0], group.M());
                for (int j = 1; j < edges.Length; j++) {
                    hider.W(edges[j]);
                }
                i++;
            }
            OCC result = DNM.I();
            GCC supplyMap = new RVB(source, supply, sink);
            int value = TCC.G(graph, groupValues, firstEdgeMap, supplyMap, secondEdgeMap, result);
            hider.F();
            return value;
        }
        private sealed class RVB : RJ {
            private readonly DBC source;
            private readonly int amount;
            private readonly DBC sink;
            public RVB(DBC source, int amount, DBC sink) {
                this.source = source;
                this.amount = amount;
                this.sink = sink;
            }
            /// <summary>
            /// With amount 7 the source yields 7, the sink -7 and every other item 0; if source
            /// equals sink, the source check wins and 7 is returned.
            /// </summary>
            public override int W(object item) {
                if (source.Equals(item)) {
                    return amount;
                }
                if (sink.Equals(item)) {
                    return -amount;
                }
                return 0;
            }
        }
    }
    #pragma warning restore 108
}
