/*
 * Nine members, six of which take or return a VI; Z and L yield bool, R an int.
 */
namespace A
{
  public interface KUH
  {
    void K(VI W, object S);
    void F(VI W, object S);
    VI O();
    VI G { get; }
    void U();
    bool Z(VI W);
    object M(VI W);
    bool L { get; }
    int R();
  }
}
