/*
 * Declares USR, whose AC returns an int from a JCR, a KRR and a YXR.
 */
namespace A
{
 public interface USR { int AC(JCR R, KRR L, YXR S); }
}
