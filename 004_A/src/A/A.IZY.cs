/*
 * Declares OMR, whose SR and UR share one signature: JCR, HTR, ETR and PTR.
 */
namespace A
{
 public interface OMR
 {
  void SR(JCR R, HTR L, ETR S, PTR U);
  void UR(JCR R, HTR L, ETR S, PTR U);
 }
}
