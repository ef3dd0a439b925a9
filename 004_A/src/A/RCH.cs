/*
 * Three methods; KN returns the nested type CRH.HRH and FN returns a QMH.
 */
namespace A
{
  public interface RCH
  {
    void GN(VI W, LJ S);
    CRH.HRH KN(ZJ W, ZJ S, WEN H, VI K, YLH F);
    QMH FN(CRH W, WEN S, VI H);
  }
}
