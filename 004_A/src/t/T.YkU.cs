/*
 * Scores how a set of edges is split into partitionCount groups, with each measure overriding xv.
 * Y builds a weighted mix of a coverage measure, bYA and a modularity measure. s returns a bYf,
 * which CoverageMeasure uses for its score. c counts the nodes in each group and expects
 * partition.T to return an index from 0 to partitionCount - 1.
 */
using zaldaNia.jalsaTro.Algorithms;
using vG.vZ;
using vq;
using Yj;
using vv;
namespace T {
    internal abstract partial class YkU {
        internal abstract double xv(YZ[] edges, Yl partition, int partitionCount);
        internal static YkU Y() {
            // The weights 0.2, 0.4 and 0.4 sum to 1, so the result is a weighted average of the
            // three scores.
            return new CombinedMeasure(0.2, 0.4, 0.4);
        }
        internal static YkU s() {
            return new bYf();
        }
        internal static int[] c(Graph graph, Yl partition, int partitionCount) {
            int[] sizes = new int[partitionCount];
            fN nodes = graph.xG();
            while (nodes.X) {
                // A group index outside 0..partitionCount - 1 throws IndexOutOfRangeException
                // here.
                sizes[partition.T(nodes.T)]++;
                nodes.v();
            }
            return sizes;
        }
        protected YkU() {
        }
        private sealed class CombinedMeasure : YkU {
            private readonly double coverageWeight;
            private readonly double secondWeight;
            private readonly double modularityWeight;
            private readonly YkU.CoverageMeasure coverage = new YkU.CoverageMeasure();
            private readonly YkU.bYA second = new YkU.bYA();
            private readonly YkU.ModularityMeasure modularity = new YkU.ModularityMeasure();
            internal CombinedMeasure(double firstFactor, double secondFactor, double thirdFactor) {
                this.coverageWeight = firstFactor;
                this.secondWeight = secondFactor;
                this.modularityWeight = thirdFactor;
            }
            internal override double xv(YZ[] edges, Yl partition, int partitionCount) {
                return this.coverageWeight * coverage.xv(edges, partition, partitionCount) + this.secondWeight * second.xv(edges, partition, partitionCount) + this.modularityWeight * modularity.xv(edges, partition, partitionCount);
            }
        }
        private sealed class CoverageMeasure : YkU {
            internal override double xv(YZ[] edges, Yl partition, int partitionCount) {
                // An edge array with no entries scores 0, which avoids dividing by zero.
                if (edges.Length == 0) {
                    return 0d;
                }
                else {
                    // A new bYf scores the edges, and its result is divided by the edge count; for
                    // example, 3 over 4 edges gives 0.75.
                    double total = YkU.s().xv(edges, partition, partitionCount);
                    return total / edges.Length;
                }
            }
        }
        private sealed partial class bYA : YkU {
        }
        private sealed class ModularityMeasure : YkU {
            internal override double xv(YZ[] edges, Yl partition, int partitionCount) {
                if (edges.Length == 0) {
                    // With no edges the score is fixed at -0.5, which avoids dividing by zero.
                    return -0.5;
                }
                else {
                    double result = 0;
                    double[][] counts = YkU.w(edges, partition, partitionCount);
                    for (int i = 0; i < partitionCount; i++) {
                        // For each group this adds counts[0][i]/m and subtracts
                        // ((2*counts[0][i]+counts[1][i])/(2m))^2. For example, with m=4 and counts 2
                        // and 2: 0.5 - 36/64 = -0.0625.
                        result += counts[0][i] / edges.Length;
                        double val = 2 * counts[0][i] + counts[1][i];
                        result -= (val * val) / (4d * edges.Length * edges.Length);
                    }
                    return result;
                }
            }
        }
        private sealed partial class bYf : YkU {
        }
    }
}
