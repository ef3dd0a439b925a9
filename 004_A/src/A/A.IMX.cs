/*
 * Declares JGR with four read-only doubles and two methods that each take two doubles.
 */
namespace A
{
 public interface JGR
 {
  double W { get; }
  double M { get; }
  double I { get; }
  double V { get; }
  void J(double R, double L);
  void T(double R, double L);
 }
}
