/*
 * Declares YGR, an MGR that adds read-only KGR and OQR properties.
 */
namespace A
{
 public interface YGR : MGR { KGR V { get; } OQR T { get; } }
}
