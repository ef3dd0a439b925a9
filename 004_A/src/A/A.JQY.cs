/*
 * Declares SOR: WR takes a JCR, an ETR and an HTR, and MR adds a trailing NMR.
 */
namespace A
{
 public interface SOR
 {
  void WR(JCR R, ETR L, HTR S);
  void MR(JCR R, ETR L, HTR S, NMR U);
 }
}
