/*
 * Four read-only double properties and two void methods that each take two doubles.
 */
namespace A
{
  public interface WGN
  {
    double F
    { get; }

    double O
    { get; }

    double G
    { get; }

    double U
    { get; }

    void Z(double W, double S);
    void M(double W, double S);
  }
}
