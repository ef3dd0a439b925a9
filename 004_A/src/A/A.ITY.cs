/*
 * Declares MMR, whose single method O takes a JCR and a VAR.
 */
namespace A
{
 public interface MMR { void O(JCR R, VAR L); }
}
