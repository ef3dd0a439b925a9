/*
 * Declares NMR: G and D take a JCR, an HTR and an ETR, and F returns a double.
 */
namespace A
{
 public interface NMR
 {
  void G(JCR R, HTR L, ETR S);
  double F(JCR R, NTR L, ETR S, VAR U, VAR W);
  void D(JCR R, HTR L, ETR S);
 }
}
