/*
 * Declares PLR, whose SJ returns a bool for a JCR and whose AJ takes a JCR.
 */
namespace A
{
 public interface PLR
 {
  bool SJ(JCR R);
  void AJ(JCR R);
 }
}
