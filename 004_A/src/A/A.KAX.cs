/*
 * Declares WIR, whose L takes a JCR, an ETR and two HTR arguments.
 */
namespace A
{
 public interface WIR { void L(JCR R, ETR L, HTR S, HTR U); }
}
