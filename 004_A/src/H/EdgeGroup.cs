/*
 * Puts edges under one shared capacity and weight: each added edge goes into the list W, and the
 * Edges array is rebuilt from W after every addition, sized to the current count. GetOther treats
 * the group as a pair of edges.
 */
using zaldaNia.jalsaTro.Algorithms;
using N=zaldaNia.jalsaTro.Algorithms.Node;
namespace H {
    internal sealed partial class EdgeGroup {
        public YC[] Edges;
        public int Capacity;
        public int Weight;
        public int Marker;
        /// <summary>
        /// Edges stays null after this constructor until AddEdge is first called.
        /// </summary>
        public EdgeGroup(int capacity) {
            W = new YP();
            Capacity = capacity;
        }
        public EdgeGroup(YC edge, int capacity) {
            W = new YP();
            Capacity = capacity;
            W.Add(edge);
            Edges = (YC[]) W.O((System.Array) new YC[1]);
        }
        public int GetCapacity() {
            return Capacity;
        }
        public void SetCapacity(int capacity) {
            Capacity = capacity;
        }
        public void AddEdge(YC edge) {
            W.Add(edge);
            Edges = (YC[]) W.O((System.Array) new YC[W.o]);
        }
        public YU GetEdgeCursor() {
            return W.f();
        }
        public YC[] GetEdges() {
            return Edges;
        }
        public int GetWeight() {
            return Weight;
        }
        public void SetWeight(int weight) {
            Weight = weight;
        }
        /// <summary>
        /// For an edge not in the group this returns Edges[0]; when edge is Edges[0], a second edge
        /// must exist.
        /// </summary>
        public YC GetOther(YC edge) {
            if (Edges[0] != edge) {
                return Edges[0];
            }
            return Edges[1];
        }
    }
}
