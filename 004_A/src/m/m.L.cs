/*
 * Scores a clustering of a graph's edges (coverage, performance, modularity, a weighted mix of the
 * three, and a count of intra-cluster edges), with shared helpers for per-cluster node and edge
 * counts. Also accumulates shortest-path dependency values onto edges from breadth-first searches,
 * with optional source sampling, a depth cap and a node mask. eLv stores one value per item in
 * slot T of that item's E array and calls its owner when the array is too short. The remaining
 * types wrap an angle into one turn, step a table-driven state loop over an XML node, and hold an
 * integer as a long until an operation could overflow, then switch to eLR.
 */
using System;

namespace m
{
    internal sealed class eLx
    {
        private eLx()
        {
        }
    }
    /// <summary>
    /// Each subclass scores a clustering from the edges, a cluster id per node read through
    /// clusterIds.L, and the number of clusters; ids must lie in [0, clusterCount) or the array
    /// indexing in the helpers throws.
    /// </summary>
    internal abstract class eLK
    {
        internal abstract double gQ(Wv[] edges, WH clusterIds, int clusterCount);
        /// <summary>
        /// The weights are 0.2 coverage, 0.4 performance and 0.4 modularity, which sum to 1.
        /// </summary>
        internal static eLK r()
        {
            return (new eLK.WeightedQuality(0.2, 0.4, 0.4));
        }
        /// <summary>
        /// Returns a new counter on every call; Coverage and Performance use it to get the
        /// intra-cluster edge count.
        /// </summary>
        internal static eLK p()
        {
            return (new eLK.IntraClusterEdges());
        }
        /// <summary>
        /// Counts every node of the graph, not just those touching an edge. For example, ids 0,0,1
        /// with clusterCount 2 give {2,1}.
        /// </summary>
        internal static int[] v(zaldaNia.jalsaTro.Algorithms.Graph graph, WH clusterIds, int clusterCount)
        {
            int[] clusterSizes = new int[clusterCount];
            WB cursor = graph.VD();
            while (cursor.Q)
            {
                clusterSizes[clusterIds.L(cursor.f)]++;
                cursor.L();
            }

            return clusterSizes;
        }
        /// <summary>
        /// Row 0 holds intra-cluster edges per cluster and row 1 holds endpoints of crossing edges
        /// per cluster. Edges (a,b) in cluster 0 and (b,c) with c in cluster 1 give row 0 = {1,0}
        /// and row 1 = {1,1}.
        /// </summary>
        internal static double[][] X(Wv[] edges, WH clusterIds, int clusterCount)
        {
            double[][] counts = ((double[][])Wi.t(typeof(double), 2, clusterCount));
            for (int index = 0; index < edges.Length; index++)
            {
                Wv edge = edges[index];
                if (clusterIds.L(edge.c) != clusterIds.L(edge.M))
                {
                    // A crossing edge adds one endpoint to each side, so row 1 totals twice the
                    // number of crossing edges.
                    counts[1][clusterIds.L(edge.c)]++;
                    counts[1][clusterIds.L(edge.M)]++;
                    continue;
                }

                // An intra edge is counted once, under the shared cluster of both endpoints.
                counts[0][clusterIds.L(edge.c)]++;
            }

            return counts;
        }
        protected eLK()
        {
        }
        private sealed class WeightedQuality : eLK
        {
            private readonly double coverageWeight;
            private readonly double performanceWeight;
            private readonly double modularityWeight;
            private readonly eLK.Coverage coverage;
            private readonly eLK.Performance performance;
            private readonly eLK.Modularity modularity;
            internal WeightedQuality(double coverageFactor, double performanceFactor, double modularityFactor)
            {
                coverageWeight = coverageFactor;
                performanceWeight = performanceFactor;
                modularityWeight = modularityFactor;
                coverage = new eLK.Coverage();
                performance = new eLK.Performance();
                modularity = new eLK.Modularity();
            }
            /// <summary>
            /// Each component recounts the edges on its own, so one call makes several passes over
            /// the edge array.
            /// </summary>
            internal override double gQ(Wv[] edges, WH clusterIds, int clusterCount)
            {
                return coverageWeight * coverage.gQ(edges, clusterIds, clusterCount) + performanceWeight * performance.gQ(edges, clusterIds, clusterCount) + modularityWeight * modularity.gQ(edges, clusterIds, clusterCount);
            }
        }
        private sealed class Coverage : eLK
        {
            internal override double gQ(Wv[] edges, WH clusterIds, int clusterCount)
            {
                if (edges.Length == 0)
                {
                    return 0;
                }

                // Coverage is intra edges over all edges: 6 of 8 gives 0.75. The empty check above
                // keeps this from dividing by zero.
                double intraEdges = eLK.p().gQ(edges, clusterIds, clusterCount);
                return intraEdges / edges.Length;
            }
        }
        private sealed class Performance : eLK
        {
            internal override double gQ(Wv[] edges, WH clusterIds, int clusterCount)
            {
                if (edges.Length == 0)
                {
                    return 0;
                }

                // The graph comes from the first edge's endpoint, and cluster sizes are taken over
                // all of that graph's nodes.
                zaldaNia.jalsaTro.Algorithms.Graph graph = edges[0].c.p;
                double intraEdges = eLK.p().gQ(edges, clusterIds, clusterCount);
                int[] clusterSizes = eLK.v(graph, clusterIds, clusterCount);
                int pairCount = 0;
                for (int index = 0; index < clusterSizes.Length; index++)
                {
                    if (clusterSizes[index] <= 0)
                    {
                        continue;
                    }

                    // s(s-1) is twice the number of unordered node pairs in a cluster: a cluster
                    // of 3 adds 6, so 0.5 * pairCount is the number of intra pairs.
                    pairCount += clusterSizes[index] * (clusterSizes[index] - 1);
                }

                // This equals 1 - (intra pairs + edges - 2 * intra edges) / (n(n-1)/2), which is
                // the share of node pairs whose edge or non-edge agrees with the clustering. For n
                // = 4, clusters of 2 and 2, 3 edges with 2 intra: 1 - (2 + 3 - 4) / 6 = 5/6.
                return 1 - 2 / (double)(graph.A * (graph.A - 1)) * ((1 - 2 * intraEdges / (double)(edges.Length)) * edges.Length + 0.5 * pairCount);
            }
        }
        private sealed class Modularity : eLK
        {
            internal override double gQ(Wv[] edges, WH clusterIds, int clusterCount)
            {
                if (edges.Length == 0)
                {
                    // With no edges the score is fixed at -0.5, without reading any cluster ids.
                    return -0.5;
                }

                double result = 0;
                double[][] counts = eLK.X(edges, clusterIds, clusterCount);
                for (int cluster = 0; cluster < clusterCount; cluster++)
                {
                    // Adds the fraction of all edges that lie inside this cluster; the subtraction
                    // below then removes the expected share.
                    result += counts[0][cluster] / (edges.Length);

                    double sum = 2 * counts[0][cluster] + counts[1][cluster];
                    // Subtracts the squared share of edge endpoints in this cluster. counts[0] is
                    // doubled: an intra edge adds two endpoints but is counted once, so the sum
                    // is the endpoint count. With 10 edges, 3 intra and 2 crossing gives
                    // (8/20)^2 = 0.16.
                    result -= sum * sum / (4 * edges.Length * (double)(edges.Length));
                }

                return result;
            }
        }
        private sealed class IntraClusterEdges : eLK
        {
            /// <summary>
            /// Returns the count as a double. It is 0 for an empty edge array.
            /// </summary>
            internal override double gQ(Wv[] edges, WH clusterIds, int clusterCount)
            {
                int count = 0;
                for (int index = 0; index < edges.Length; index++)
                {
                    Wv edge = edges[index];
                    if (clusterIds.L(edge.c) != clusterIds.L(edge.M))
                    {
                        continue;
                    }

                    count++;
                }

                return count;
            }
        }
    }
    internal sealed partial class eLH
    {
        /// <summary>
        /// Depth cap used only when policy is 2. The setter rejects values of 1 or less.
        /// </summary>
        private int maxPathLength;
        /// <summary>
        /// When set, only nodes with a positive mask value take part; null admits every node. It is
        /// set only for the duration of v.
        /// </summary>
        private WR nodeMask;
        /// <summary>
        /// Policy 1 samples the BFS sources and policy 2 stops enqueuing nodes deeper than
        /// maxPathLength. Any other value uses every source at full depth.
        /// </summary>
        private int policy;
        /// <summary>
        /// Selects how dependency moves back to predecessors in p; false uses the
        /// path-count-weighted share.
        /// </summary>
        private bool simpleAccumulation;
        /// <summary>
        /// Defaults: policy 0, depth cap 10, weighted accumulation.
        /// </summary>
        internal eLH()
        {
            w(0);
            Jn(10);
            Jn(false);
        }
        /// <summary>
        /// Writes a random value on each edge whose far endpoint is also in nodes. The fixed seed
        /// 1234 gives the same values on every run, and an edge reached from both of its endpoints
        /// keeps the later value.
        /// </summary>
        private void o(zaldaNia.jalsaTro.Algorithms.Graph graph, Wp nodes, WO edgeValues)
        {
            pa random = new pa(1234L);
            WR marked = TJ.Y(new bool[graph.A]);
            for (WB cursor = nodes.r(); cursor.Q; cursor.L())
            {
                marked.O(cursor.f, true);
            }

            for (WB cursor = nodes.r(); cursor.Q; cursor.L())
            {
                for (Wv edge = cursor.f.m; edge != null; edge = edge.U)
                {
                    if (!marked.O(edge.c))
                    {
                        continue;
                    }

                    edgeValues.i(edge, random.q());
                }

                for (Wv edge = cursor.f.E; edge != null; edge = edge.S)
                {
                    if (!marked.O(edge.M))
                    {
                        continue;
                    }

                    edgeValues.i(edge, random.q());
                }
            }
        }
        /// <summary>
        /// Computes edge betweenness in two phases per source: a breadth-first search records
        /// distances, shortest-path counts and predecessor edges, then a backward pass pushes
        /// dependency to predecessors and adds it to the edge values. Values from all sources add
        /// together.
        /// </summary>
        private void p(zaldaNia.jalsaTro.Algorithms.Graph graph, Wp nodes, WO edgeValues)
        {
            // Indexed by node.s. Only nodes in the given set get a record, so a neighbor outside
            // the set stays null and the null check below skips it.
            eLH.NodeData[] data = new eLH.NodeData[graph.A];
            // Clears every edge between admitted nodes to 0 before totals are built up.
            s(nodes, edgeValues, 0);
            for (WB sources = Jn(nodes).r(); sources.Q; sources.L())
            {
                WC source = sources.f;
                if (!Jn(source))
                {
                    continue;
                }

                Wp visited = new Wp();
                // New records for each source, so distances and counts from the previous source do
                // not carry over.
                for (WB cursor = nodes.r(); cursor.Q; cursor.L())
                {
                    WC node = cursor.f;
                    data[node.s] = new eLH.NodeData(node);
                }

                Wp queue = new Wp();
                queue.Add(source);
                eLH.NodeData sourceData = data[source.s];
                // The source counts as one path of length 0. Other nodes start at distance
                // Int32.MinValue, which marks them unreached.
                sourceData.pathCount = 1;
                sourceData.distance = 0;
                while (!queue.k)
                {
                    WC current = queue.o();
                    // The backward loop takes nodes from visited. It needs each node's dependency
                    // to be complete before that node hands it to its predecessors.
                    visited.x(current);
                    eLH.NodeData currentData = data[current.s];
                    for (Wm edges = current.YV(); edges.Q; edges.L())
                    {
                        Wv edge = edges.M;
                        WC neighbor = edge.q(current);
                        if (!Jn(neighbor) || data[neighbor.s] == null)
                        {
                            continue;
                        }

                        eLH.NodeData neighborData = data[neighbor.s];
                        // First time this neighbor is reached: its distance is one more than the
                        // current node's.
                        if (neighborData.distance < 0)
                        {
                            neighborData.distance = currentData.distance + 1;
                            // Under policy 2, a node past the cap still gets a distance, path
                            // count and predecessor, but it is not enqueued, so the search goes no
                            // further through it.
                            if (w() != 2 || neighborData.distance <= this.m())
                            {
                                queue.Add(neighborData.o());
                            }
                        }

                        // Only edges to the next BFS level lie on shortest paths. Edges to the
                        // same or an earlier level are skipped.
                        if (neighborData.distance != currentData.distance + 1)
                        {
                            continue;
                        }

                        // Path counts add: a node reached from two predecessors that each have one
                        // path ends with 2.
                        neighborData.pathCount = neighborData.pathCount + currentData.pathCount;
                        neighborData.predecessors.Add(edge);
                    }
                }

                while (!visited.k)
                {
                    WC node = visited.o();
                    eLH.NodeData nodeData = data[node.s];
                    for (Wm edges = nodeData.predecessors.m(); edges.Q; edges.L())
                    {
                        Wv edge = edges.M;
                        eLH.NodeData predecessorData = data[edge.q(node).s];
                        // Simple mode adds dependency + 1 to the predecessor unchanged and scales
                        // the edge increment by the predecessor's path count. It does not divide
                        // by this node's path count.
                        if (o())
                        {
                            double dependency = nodeData.dependency + 1;
                            predecessorData.dependency = predecessorData.dependency + dependency;
                            edgeValues.i(edge, edgeValues.i(edge) + dependency * predecessorData.pathCount);
                            continue;
                        }

                        double share = 0;
                        if (nodeData.pathCount > 0)
                        {
                            // For example, a node with dependency 0 and 2 paths, reached from a
                            // predecessor with 1 path, gives (0 + 1) * 1 / 2 = 0.5 to that
                            // predecessor and its edge.
                            share = (nodeData.dependency + 1) * predecessorData.pathCount / nodeData.pathCount;
                        }

                        predecessorData.dependency = predecessorData.dependency + share;
                        edgeValues.i(edge, edgeValues.i(edge) + share);
                    }
                }
            }
        }
        protected bool Jn(WC node)
        {
            // Admits every node when no mask is set. Otherwise a mask value of 0 or below excludes
            // the node.
            return nodeMask == null || nodeMask.L(node) > 0;
        }
        protected Wp Jn(Wp nodes)
        {
            // Policy 1 draws sources without replacement using the fixed seed 1234, so the same
            // input gives the same sample on every run.
            if (w() == 1)
            {
                pa random = new pa(1234L);
                Wp sample = new Wp();
                Wz candidates = new Wz(nodes);
                // The sample size is derived from the node count through these helpers.
                int sampleSize = eDJ.ROR.l(nodes.u, (int)Wi.yt(evq.J(nodes.u, 'ķ', 339) / evq.J(2d, 'ρ', 933) * 10d), 361, 'ŝ');
                for (int count = 0; count < sampleSize; count++)
                {
                    // Takes a random candidate, then moves the last candidate into its place and
                    // removes the last entry. This removes one item in constant time and keeps the
                    // drawn one from being picked again.
                    int index = random.hP(candidates.get_Count());
                    sample.Add(candidates.I(index));
                    if (index != candidates.get_Count() - 1)
                    {
                        candidates.h(index, candidates.Remove(candidates.get_Count() - 1));
                    }
                    else
                    {
                        candidates.Remove(candidates.get_Count() - 1);
                    }
                }

                return sample;
            }

            return nodes;
        }
        internal void H(zaldaNia.jalsaTro.Algorithms.Graph graph, WO edgeValues)
        {
            // Runs over every node of the graph with no mask.
            q(graph, new Wp(graph.VD()), edgeValues);
        }
        internal void v(zaldaNia.jalsaTro.Algorithms.Graph graph, Wp nodes, WR mask, WO edgeValues)
        {
            // Returns without changes when graph.q is 0 or nodes is empty.
            if (graph.q == 0)return;
            if (nodes.k)return;
            // The mask applies only during q and is cleared afterwards, so later calls see no
            // mask.
            nodeMask = mask;
            q(graph, nodes, edgeValues);
            nodeMask = null;
        }
        internal void w(int value)
        {
            policy = value;
        }
        internal int w()
        {
            return policy;
        }
        internal int m()
        {
            return maxPathLength;
        }
        internal void Jn(int value)
        {
            // Values of 1 or less throw ArgumentException and leave the previous cap in place.
            if (value > 1)
            {
                maxPathLength = value;
            }
            else
            {
                throw new System.ArgumentException("Maximum path length must be greater than 1.");
            }
        }
        internal bool o()
        {
            return simpleAccumulation;
        }
        internal void Jn(bool value)
        {
            simpleAccumulation = value;
        }
        /// <summary>
        /// Sets value on every edge between two admitted nodes. Both of each node's edge lists are
        /// walked, so an edge is set from either endpoint.
        /// </summary>
        protected void s(Wp nodes, WO edgeValues, double value)
        {
            for (WB cursor = nodes.r(); cursor.Q; cursor.L())
            {
                WC node = cursor.f;
                if (!Jn(node))
                {
                    continue;
                }

                for (Wv edge = node.E; edge != null; edge = edge.S)
                {
                    if (Jn(edge.q(node)))
                    {
                        edgeValues.i(edge, value);
                    }
                }

                for (Wv edge = node.m; edge != null; edge = edge.U)
                {
                    if (!Jn(edge.q(node)))
                    {
                        continue;
                    }

                    edgeValues.i(edge, value);
                }
            }
        }
        /// <summary>
        /// Per-source search state for one node: dependency, number of shortest paths, BFS distance
        /// and the edges leading in from the previous level.
        /// </summary>
        private sealed class NodeData
        {
            private readonly WC node;
            internal double dependency;
            internal double pathCount;
            internal int distance;
            internal readonly Ws predecessors;
            internal NodeData(WC owner)
            {
                node = owner;
                dependency = 0.0;
                pathCount = 0.0;
                distance = System.Int32.MinValue;
                predecessors = new Ws();
            }
            internal WC o()
            {
                return node;
            }
        }
    }
    /// <summary>
    /// Stores one attribute per item in slot T of that item's object array E. Reads and writes cast
    /// the key to BL.
    /// </summary>
    internal sealed class eLv : WO
    {
        internal int T;
        internal string G;
        internal bool S;
        internal BW o;
        /// <summary>
        /// Shared boxed ints: q[i] holds i and M[i] holds -i for i in 0..126, so common small
        /// values reuse one box each.
        /// </summary>
        internal static readonly System.Nullable<int>[] q;
        internal static readonly System.Nullable<int>[] M;
        static eLv()
        {
            q = (new System.Nullable<int>[127]);
            M = (new System.Nullable<int>[127]);
            for (int index = q.Length - 1; index >= 0; index--)
            {
                q[index] = index;
            }

            for (int index = M.Length - 1; index >= 0; index--)
            {
                M[index] = -index;
            }
        }
        internal eLv(int index, string name, BW owner)
        {
            T = index;
            G = name;
            o = owner;
        }
        /// <summary>
        /// If E is too short, o.I is called with the item's current length and o.A, and the write
        /// is retried. The retry recurses until slot T exists, so the write finishes only once o.I
        /// has made room.
        /// </summary>
        public void U(object key, object value)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    ((BL)(key)).E[T] = value;
                }
                else
                {
                    BL item = (BL)(key);
                    o.I(item, item.E.Length, o.A);
                    U(key, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                U(key, value);
            }
        }
        /// <summary>
        /// Returns null when slot T is missing or empty. After an IndexOutOfRangeException it calls
        /// o.I and still returns null without re-reading.
        /// </summary>
        public object U(object key)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    return ((BL)(key)).E[T];
                }

                return null;
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                return null;
            }
        }
        public void O(object key, bool value)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    ((BL)(key)).E[T] = value;
                }
                else
                {
                    BL item = (BL)(key);
                    o.I(item, item.E.Length, o.A);
                    O(key, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                O(key, value);
            }
        }
        /// <summary>
        /// A missing slot or a null value reads as false. Otherwise the stored value is converted
        /// through Wi.p.
        /// </summary>
        public bool O(object key)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    object value = ((BL)(key)).E[T];
                    if (value != null)
                    {
                        return Wi.p((System.IConvertible)value);
                    }
                }

                return false;
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                return O(key);
            }
        }
        public void L(object key, int value)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    if (value >= 0)
                    {
                        // Values 0 to 126 store the cached box from q. Larger values are boxed
                        // fresh.
                        if (value < q.Length)
                        {
                            ((BL)(key)).E[T] = q[value];
                        }
                        else
                        {
                            ((BL)(key)).E[T] = value;
                        }
                    }
                    else
                    {
                        // Values -1 to -126 use M: -5 stores M[5], which holds -5. Values of -127
                        // or below are boxed fresh.
                        if (value > -M.Length)
                        {
                            ((BL)(key)).E[T] = M[-value];
                        }
                        else
                        {
                            ((BL)(key)).E[T] = value;
                        }
                    }
                }
                else
                {
                    BL item = (BL)(key);
                    o.I(item, item.E.Length, o.A);
                    L(key, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                L(key, value);
            }
        }
        /// <summary>
        /// A missing slot or a null value reads as 0. Otherwise the stored value is converted
        /// through Wi.s.
        /// </summary>
        public int L(object key)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    object value = ((BL)(key)).E[T];
                    if (value != null)
                    {
                        return Wi.s((System.IConvertible)value);
                    }
                }

                return 0;
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                return L(key);
            }
        }
        public void i(object key, double value)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    ((BL)(key)).E[T] = value;
                }
                else
                {
                    BL item = (BL)(key);
                    o.I(item, item.E.Length, o.A);
                    i(key, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                i(key, value);
            }
        }
        /// <summary>
        /// A missing slot or a null value reads as 0.0. Otherwise the stored value is converted
        /// through Wi.w.
        /// </summary>
        public double i(object key)
        {
            try
            {
                if (((BL)(key)).E.Length > T)
                {
                    object value = ((BL)(key)).E[T];
                    if (value != null)
                    {
                        return Wi.w((System.IConvertible)value);
                    }
                }

                return 0;
            }
            catch (System.IndexOutOfRangeException)
            {
                BL item = (BL)(key);
                o.I(item, item.E.Length, o.A);
                return i(key);
            }
        }
        public override string ToString()
        {
            return eeD.f<object>(this, 600, 602) + " : " + G + " : " + T;
        }
        /// <summary>
        /// S is a flag that starts false and is only set by Y; nothing here clears it.
        /// </summary>
        public bool b()
        {
            return S;
        }
        public void Y()
        {
            S = true;
        }
    }
    internal sealed class eLm
    {
        /// <summary>
        /// Adds delta and brings the sum back into [0, 2π) with at most one correction. For
        /// example, 6.0 + 0.5 gives about 0.217. The result is only in range when angle starts in
        /// [0, 2π) and delta is less than one full turn in size.
        /// </summary>
        public static double A(double angle, double delta)
        {
            double result = angle + delta;
            if (result >= 2 * Math.PI)
            {
                result -= 2 * Math.PI;
            }

            if (result < 0)
            {
                result += 2 * Math.PI;
            }

            return result;
        }
        public eLm()
        {
        }
        /// <summary>
        /// Loops over numbered states starting at 3, with later states read from entries of the
        /// char and byte tables. It returns either node.NodeType or XmlNodeType.None.
        /// </summary>
        internal static System.Xml.XmlNodeType L<T0>(T0 node, char key, short check) where T0:System.Xml.XmlNode
        {
            System.Xml.XmlNodeType result = default(System.Xml.XmlNodeType);
            char[] firstTable = TJ.cO.Rt;
            char[] secondTable = eTq.RGY.O;
            char[] thirdTable = OK.vU.yb;
            byte[] fourthTable = eHf.yV;
            int round = 0;
            int state = 3;
            while (true)
            {
                switch (state)
                {
                    case 1:
                    case 3:
                        // When the test on check, key and round fails, control goes to state 6,
                        // which sets the result to None.
                        state = ((check ^ key) - 9 ^ round) == 0 ? secondTable[194] - 27648 : 6;
                        break;
                    case 2:
                    case 9:
                        result = node.NodeType;
                        state = fourthTable[216] - 48;
                        break;
                    case 4:
                        round++;
                        state = 8;
                        break;
                    case 5:
                        round = 0;
                        state = 3;
                        break;
                    case 6:
                        result = System.Xml.XmlNodeType.None;
                        state = thirdTable[21] - 49708;
                        break;
                    case 8:
                        return result;
                    case 10:
                        state = thirdTable[299] - 20509;
                        break;
                    default:
                        state = firstTable[257] - 17217;
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Holds an integer as a long M while L is true, and switches to an eLR value when a result
    /// could overflow. Each operation returns a new instance.
    /// </summary>
    internal sealed class eLB : eLp
    {
        /// <summary>
        /// L is true when M holds the value. When an eLR value does not pass Y(), M is 1 and sign
        /// is 0, and neither is used for arithmetic.
        /// </summary>
        internal readonly bool L;
        internal readonly long M;
        private readonly int sign;
        internal eLR H;
        /// <summary>
        /// Cached leading-zero count. -1 means it has not been computed yet.
        /// </summary>
        internal int bop = -1;
        internal eLB(long value)
        {
            H = null;
            L = true;
            M = value;
            sign = value == 0 ? 0 : value > 0 ? 1 : -1;
        }
        /// <summary>
        /// Keeps the eLR value in H, and also copies it into M when value.Y() allows.
        /// </summary>
        internal eLB(eLR value)
        {
            H = value;
            if (value.Y())
            {
                L = true;
                M = value.r();
                sign = M == 0 ? 0 : M > 0 ? 1 : -1;
            }
            else
            {
                L = false;
                M = 1L;
                sign = 0;
            }
        }
        /// <summary>
        /// Builds the eLR form of M lazily on first use and keeps it for later calls.
        /// </summary>
        private eLR Big()
        {
            if (H == null)
            {
                H = eLR.q(M);
            }

            return H;
        }
        internal int p()
        {
            if (H == null)
            {
                return sign;
            }

            return H.q();
        }
        /// <summary>
        /// Operands of different sign cannot overflow a long. Same-sign operands each below 2^62 -
        /// 1 in size sum to below 2^63. For example, 5 + (-3) takes the long path. Two zeros match
        /// none of these branches and are added through eLR.
        /// </summary>
        public eLp Jc(eLp other)
        {
            eLB value = (eLB)(other);
            if (this.L && value.L)
            {
                if (sign != value.sign)
                {
                    return new eLB(M + value.M);
                }

                if (sign > 0)
                {
                    if (M < 4611686018427387903L)
                    {
                        if (value.M < 4611686018427387903L)
                        {
                            return new eLB(M + value.M);
                        }
                    }
                }
                else
                {
                    if (sign < 0)
                    {
                        if (M > -4611686018427387903L)
                        {
                            if (value.M > -4611686018427387903L)
                            {
                                return new eLB(M + value.M);
                            }
                        }
                    }
                }
            }

            // Any case not proven to fit falls back to eLR addition.
            return new eLB(Big().w(value.Big()));
        }
        public eLp Jx(eLp other)
        {
            eLB value = (eLB)(other);
            if (this.L && value.L)
            {
                // Same-sign subtraction cannot overflow. Mixed signs take the long path only when
                // each operand is below 2^62 - 1 in size.
                if (sign == value.sign)
                {
                    return new eLB(M - value.M);
                }

                if (sign > 0)
                {
                    if (M < 4611686018427387903L)
                    {
                        if (value.M > -4611686018427387903L)
                        {
                            return new eLB(M - value.M);
                        }
                    }
                }
                else
                {
                    if (sign < 0)
                    {
                        if (M > -4611686018427387903L)
                        {
                            if (value.M < 4611686018427387903L)
                            {
                                return new eLB(M - value.M);
                            }
                        }
                    }
                }
            }

            return new eLB(Big().QO(value.Big()));
        }
        public eLp JS(eLp other)
        {
            eLB value = (eLB)(other);
            if (this.L && value.L)
            {
                // More than 64 leading zeros in total means the two operands together need fewer
                // than 64 bits, so the product fits in a long.
                if (LeadingZeros() + value.LeadingZeros() > 64)
                {
                    return new eLB(M * value.M);
                }
            }

            return new eLB(Big().QP(value.Big()));
        }
        /// <summary>
        /// Counts leading zeros of the value returned by vD.w by halving the search width, and
        /// caches the result in bop. For 5 (binary 101), the shift by 2 leaves 1, so the count is
        /// 62; the final step subtracts that 1, giving 61.
        /// </summary>
        private int LeadingZeros()
        {
            if (bop >= 0)
            {
                return bop;
            }

            long magnitude = vD.w(M, 'p', '^');
            if (magnitude == 0)
            {
                bop = 64;
                return bop;
            }

            int count = 64;
            long shifted = magnitude >> 32;
            if (shifted != 0)
            {
                count -= 32;
                magnitude = shifted;
            }

            shifted = magnitude >> 16;
            if (shifted != 0)
            {
                count -= 16;
                magnitude = shifted;
            }

            shifted = magnitude >> 8;
            if (shifted != 0)
            {
                count -= 8;
                magnitude = shifted;
            }

            shifted = magnitude >> 4;
            if (shifted != 0)
            {
                count -= 4;
                magnitude = shifted;
            }

            shifted = magnitude >> 2;
            if (shifted != 0)
            {
                count -= 2;
                magnitude = shifted;
            }

            shifted = magnitude >> 1;
            if (shifted == 0)
            {
                // The remaining magnitude is 0 or 1 here, so the count drops by that amount.
                count = (int)(count - magnitude);
            }
            else
            {
                count -= 2;
            }

            bop = count;
            return bop;
        }
        public int RB()
        {
            if (!L)
            {
                return Big().q();
            }

            return sign;
        }
        public eLp Ry()
        {
            // long.MinValue has no positive long counterpart, so it is negated through eLR.
            if (!L || M == long.MinValue)
            {
                return new eLB(Big().s());
            }

            return new eLB(-M);
        }
        /// <summary>
        /// Compares as longs only when both operands are in long form; otherwise both are compared
        /// as eLR values.
        /// </summary>
        public int Jz(object other)
        {
            eLB value = (eLB)(other);
            if (!this.L)
            {
                return Big().RX(value.Big());
            }

            if (!value.L)
            {
                return Big().RX(value.Big());
            }

            return WD.o(M, value.M);
        }
        public double RJ()
        {
            if (L)
            {
                return M;
            }

            return Big().U();
        }
        public override bool Equals(object other)
        {
            if (!(other == this))
            {
                if (!(other is eLB))
                {
                    return false;
                }

                eLB value = (eLB)(other);
                // Values in different forms are never equal, so equality relies on each value
                // having a single form.
                if (L != value.L)
                {
                    return false;
                }

                if (L)
                {
                    return (M == value.M);
                }

                return vH.l<object, object>(Big(), value.Big(), 90, ' ');
            }

            return true;
        }
        public override int GetHashCode()
        {
            // Always hashes the eLR form, which builds H even for long values.
            return eev.RcW.q<object>(Big(), 'W', 100);
        }
        public override string ToString()
        {
            if (L)
            {
                if (sign < 0)
                {
                    // Negative values are written as a minus sign followed by the hex of the
                    // magnitude, not as Convert.ToString's two's-complement hex.
                    return eHW.RlI.E<string, string>("-", eKB.S(-M, 16, 'ζ', 1010), 'â', 151);
                }

                return System.Convert.ToString(M, 16);
            }

            return evH.i<object>(Big(), 740, 736);
        }
    }
}
