/*
 * Declares SHR, whose single method R takes a VHR.
 */
namespace A
{
 public interface SHR { void R(VHR R); }
}
