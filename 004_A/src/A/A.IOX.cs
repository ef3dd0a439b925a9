/*
 * Declares KDR, whose AR maps a DGR to a single double.
 */
namespace A
{
 public interface KDR { double AR(DGR R); }
}
