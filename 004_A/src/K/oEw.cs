/*
 * Two string constants used as shared key objects; each field holds one instance.
 */
namespace K {
internal class oEw {
    internal oEw() {
    }
    internal static readonly object j = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";
    internal static readonly object X = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
}
}
