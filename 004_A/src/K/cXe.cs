/*
 * Holds two static read-only key objects whose values are fixed qualified strings.
 */
namespace k {
internal class cXe {
internal cXe() {
}
internal static readonly object N = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";
internal static readonly object u = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
}
}
