/*
 * Declares ISR, whose one method VC takes a JCR, an HTR and an ETR.
 */
namespace A
{
 public interface ISR { void VC(JCR R, HTR L, ETR S); }
}
