/*
 * Six methods, each taking a QPN first; F, O and G return a VI, and U, Z and M return an NJ.
 */
namespace A
{
  public interface ZPN
  {
    VI F(QPN W, KJ S, object H);
    VI O(QPN W, object S);
    VI G(QPN W, object S);
    NJ U(QPN W, VI S, VI H, object K, bool F);
    NJ Z(QPN W, VI S, VI H, object K);
    NJ M(QPN W, VI S, VI H, object K, object F);
  }
}
