/*
 * Declares JSR, whose JC takes a JCR, a KRR and an int and returns a TAR array.
 */
namespace A
{
 public interface JSR { TAR[] JC(JCR R, KRR L, int S); }
}
