/*
 * Declares TRR, whose single method S takes an MRR.
 */
namespace A
{
 public interface TRR { void S(MRR R); }
}
