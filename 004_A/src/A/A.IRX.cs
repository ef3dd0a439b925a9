/*
 * Declares LHR, mapping VAR, OXR, IGR and YGR to UHR, RHR, WHR and AHR respectively.
 */
namespace A
{
 public interface LHR
 {
  UHR K(VAR R);
  RHR G(OXR R);
  WHR F(IGR R);
  AHR D(YGR R);
 }
}
