/*
 * Declares public IGR, an MGR that also exposes a GGR property V.
 */
namespace A
{
 public interface IGR : MGR
 { GGR V { get; } }
}
