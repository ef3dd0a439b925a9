/*
 * Declares VCR, whose methods map an object to a JGR, an SGR, an IGR array or a YGR array, plus DL
 * returning a QP.
 */
namespace A
{
 public interface VCR
 {
  JGR KL(object R);
  SGR CL(object R);
  IGR[] GL(object R);
  YGR[] FL(object R);
  QP DL();
 }
}
